/*
 * Loads the rewards, title, item and character for one quest so the reward panel can show them,
 * and on close publishes a reward message carrying those amounts. Init picks one of three quest
 * kinds from its parameters: a regular quest, a user dynamic quest or an initial SelbeTia quest.
 * It fills only that kind's property. DoClose branches on which property is set to choose the
 * message type, and for a regular quest it may also open a farewell dialog.
 */
using System.Linq;
using LanteFen.Models.DB;
using LanteFen.Messages;
using EvdaFen.SelbeTia;

namespace LanteFen.ViewModels
{
    public class QuestRewardPanelViewModel : BaseViewModel
    {
        #region Parameters
        /// <summary>
        /// Init checks QuestId first, then UserDynamicQuestId, and otherwise falls back to
        /// InitialSelbeTiaQuestId. The first positive id wins, so QuestId=3 with
        /// UserDynamicQuestId=8 loads the regular quest.
        /// </summary>
        public new class Parameters : BaseViewModel.BaseViewModelParameters
        {
            public int QuestId { get; set; }
            public int UserDynamicQuestId { get; set; }
            public int InitialSelbeTiaQuestId { get; set; }
        }
        #endregion

        public QuestRewardPanelViewModel() { }

        public UserQuest UserQuest { get; set; }
        public UserDynamicQuest UserDynamicQuest { get; set; }
        public ClientQuestData InitialSelbeTiaQuest { get; set; }
        public string TitleText { get; set; }
        public int RewardXp { get; set; }
        public int RewardCoin { get; set; }
        public int RewardGem { get; set; }
        /// <summary>
        /// IQuest and IQuestDescribable stay null for initial SelbeTia quests and are set for the
        /// other two kinds.
        /// </summary>
        public ICustomQuest IQuest { get; set; }
        public IQuestDescribable IQuestDescribable { get; set; }
        public Character Character { get; set; }
        public Item Item { get; set; }

        public void Init(Parameters parameters)
        {
			Publish(new AutoPopUpPanelMessage(this));
			
            // The panel listens for close-panel messages only when the caller set UpdateUIProcess.
            if (parameters.UpdateUIProcess)
            {
                SubscribeClosePanelMessage();
            }

            UpdatePanelHideMainMenu(true);

            if (parameters.QuestId > 0)
            {
                UserQuest = UserModel.GetUserQuest(parameters.QuestId);
                var quest = UserModel.GetQuest(parameters.QuestId);

                // For a regular quest, one quest object supplies both the rewards and the
                // description. Dynamic quests take these from two separate lookups.
                IQuest = quest;
                IQuestDescribable = quest;

                // Only the first item reward is kept; with no item rewards, FirstOrDefault leaves
                // Item null.
                Item = UserModel.GetQuestItemRewardByQuestId(parameters.QuestId)
                                .Select(x => UserModel.GetItem(x.ItemId))
                                .FirstOrDefault();
                RewardXp = IQuest.RewardXp;
                RewardCoin = IQuest.RewardCoin;
                RewardGem = IQuest.RewardGem;
                TitleText = quest.QuestTitle;
            }
            else if (parameters.UserDynamicQuestId > 0)
            {
                UserDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);
                var dynamicQuest = UserModel.GetDynamicQuest(UserDynamicQuest.QuestType, UserDynamicQuest.UserLevel);

                IQuest = dynamicQuest;

                var dynamicQuestTemplate = UserModel.GetDynamicQuestTemplate(UserDynamicQuest.QuestType, UserDynamicQuest.UserLevel);
                IQuestDescribable = dynamicQuestTemplate;

                // An ItemId of zero or less means no item, and Item stays null.
                if (UserDynamicQuest.ItemId > 0)
                {
                    Item = UserModel.GetItem(UserDynamicQuest.ItemId);
                }

                RewardXp = IQuest.RewardXp;

                // Give quests take a coin reward computed for this user dynamic quest; every other
                // type uses the dynamic quest's RewardCoin.
                if (UserDynamicQuest.QuestType == "give")
                {
                    RewardCoin = UserModel.GetGiveQuestRewardCoin(UserDynamicQuest.UserDynamicQuestId);
                }
                else
                {
                    RewardCoin = IQuest.RewardCoin;
                }
                RewardGem = IQuest.RewardGem;
                TitleText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
            }
            else
            {
                InitialSelbeTiaQuest = UserModel.GetInitialSelbeTiaQuest(parameters.InitialSelbeTiaQuestId);

                // For this kind the XP reward is always zero.
                RewardXp = 0;
                RewardCoin = InitialSelbeTiaQuest.RewardCoins;
                RewardGem = InitialSelbeTiaQuest.RewardGems;
                TitleText = InitialSelbeTiaQuest.QuestTitle;
            }

            // This check must come first because the initial-quest branch never sets
            // IQuestDescribable, so reading QuestCharacterId there would dereference null. A
            // character id of zero or less also means no character.
            if (InitialSelbeTiaQuest != null)
            {
                Character = null;    
            }
            else if (IQuestDescribable.QuestCharacterId > 0)
            {
                Character = UserModel.GetCharacter(IQuestDescribable.QuestCharacterId);
            }
            else
            {
                Character = null;
            }

            UnityEngine.Debug.Log("Quest reward panel initializing QuestId:" + parameters.QuestId);
            UnityEngine.Debug.Log("Quest reward panel initializing UserDynamicQuestID:" + parameters.UserDynamicQuestId);
        }

        /// <summary>
        /// Publishes the amounts computed in Init, so a give quest's coin value reaches the message
        /// unchanged. The branches test UserQuest, then UserDynamicQuest, in the same order as
        /// Init's id checks.
        /// </summary>
        protected override bool DoClose()
        {
            base.DoClose();

            UpdatePanelHideMainMenu(false);
            UpdateUIPanelOpened(false);

            if (UserQuest != null)
            {
				Publish(new QuestRewardMessage(this)
				{
					QuestId = UserQuest.QuestId,
					RewardXp = RewardXp,
					RewardCoin = RewardCoin,
					RewardGem = RewardGem,
				});

                // A farewell dialog opens only when some SelbeTia quest in the accepted state
                // targets this regular quest; the first match is used.
                var farewellSelbeTiaQuest = UserModel.TargetSelbeTiaQuestList.FirstOrDefault(x => x.TargetClientQuestId == UserQuest.QuestId && x.QuestState == "accepted");
                if (farewellSelbeTiaQuest != null)
                {
                    ShowViewModel<DialogPanelViewModel>(new DialogPanelViewModel.Parameters
                    {
                        SelbeTiaQuestId = farewellSelbeTiaQuest.QuestId,
                        SelbeTiaDialogType = "farewell",
                        UpdateUIProcess = true
                    }, true);
                }
            }
            else if (UserDynamicQuest != null)
            {
                Publish(new DynamicQuestRewardMessage(this)
                {
                    UserDynamicQuestId = UserDynamicQuest.UserDynamicQuestId,
                    RewardXp = RewardXp,
                    RewardCoin = RewardCoin,
                    RewardGem = RewardGem,
                });
            }
			else
			{
                // Reached when neither UserQuest nor UserDynamicQuest is set.
                Publish(new InitialSelbeTiaQuestRewardMessage(this) 
				{ 
					InitialSelbeTiaQuestId = InitialSelbeTiaQuest.QuestId,
					RewardXp = RewardXp,
					RewardCoin = RewardCoin,
					RewardGem = RewardGem,
				});
			}

            // Always reports the close as handled, whatever base.DoClose returned.
            return true;
        }
    }
}
