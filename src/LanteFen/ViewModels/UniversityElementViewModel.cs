/*
 * Builds one row of the university panel for a single structure. The parent panel sets Structure
 * and StructureRating, then calls Init. Init reads the user's boosts for that structure from
 * UserModel and fills in the bonus percentages, the total rating, the per-type max flags and the
 * items needed for the next rating. GoCommand opens the structure boost panel unless the rating is
 * 30, and subscribes to button-click messages so that, when that panel reports a click, the
 * subscription is dropped and the parent rebuilds its list. The three boost types are handled in
 * the fixed order speed_up, coin, xp, and the parallel lists depend on that order.
 */
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using UnityEngine;

namespace LanteFen.ViewModels
{
	public class UniversityElementViewModel : BaseViewModel
	{
		public class Parameters
		{
			public int QuestId { get; set; }
			public int UserDynamicQuestId { get; set; }
			public int InitialSelbeTiaQuestId { get; set; }
		}

		private Cirrious.MvvmCross.Plugins.Messenger.MvxSubscriptionToken _onButtonClickedToken;

		public static string BorderSpriteName = "border";
		public static string MoreSpriteName = "more_item";

        public LanteFen.Models.DB.ICustomUserQuest IUserQuest { get; set; }
        public LanteFen.Models.DB.UserQuest UserQuest { get; set; }
        public LanteFen.Models.DB.UserDynamicQuest UserDynamicQuest { get; set; }

        public LanteFen.Models.DB.IQuestDescribable IQuestDescribable { get; set; }
        public LanteFen.Models.DB.ICustomQuest IQuest { get; set; }
        public LanteFen.Models.DB.Quest Quest { get; set; }
        public LanteFen.Models.DB.DynamicQuest DynamicQuest { get; set; }
        public LanteFen.Models.DB.DynamicQuestTemplate DynamicQuestTemplate { get; set; }

        public EvdaFen.SelbeTia.ClientQuestData InitialSelbeTiaQuest { get; set; }

		public string QuestTitle { get; set; }
        public string QuestManualLabel { get; set; }
        public LanteFen.Models.DB.Character Character { get; set; }
        /// <summary>
        /// Structure associated with this element
        /// </summary>
        public LanteFen.Models.DB.Structure Structure { get; set; }
        public LanteFen.Models.DB.StructureBoost StructureBoost { get; set; }
        public LanteFen.Models.DB.StructureRating StructureRating { get; set; }
        /// <summary>
        /// Sum of the user's boost ratings over the three types, assigned at the end of Init's try
        /// block; it keeps its previous value if any step of the bonus calculation throws.
        /// </summary>
        public int CurrentRating { get; set; }
        /// <summary>
        /// The bonus percentages are the user's rating times the definition's multiplier times 100,
        /// or 0 when the user has no boost of that type (or, for coin and xp, when there is no
        /// definition).
        /// </summary>
        public float TimeBonus { get; set; }
        public float CoinsBonus { get; set; }
        public float XPBonus { get; set; }
        /// <summary>
        /// Items required for the next boost step, taken from UserModel.StructureBoostItemList;
        /// StorageCount holds the user's quantity for each entry at the same index.
        /// </summary>
        public System.Collections.Generic.List<LanteFen.Models.DB.StructureBoostItem> Requirements { get; set; }

        /// <summary>
        /// Holds the user's speed_up, coin and xp boost records in that order, with null in any
        /// slot where the user has no record of that type.
        /// </summary>
        public System.Collections.Generic.List<LanteFen.Models.DB.UserStructureBoost> UserStructureBoostList { get; set; }
        public System.Collections.Generic.List<int> StorageCount { get; set; }
        /// <summary>
        /// One flag per boost type in the same speed_up, coin, xp order; a flag is true when the
        /// user's rating has reached the definition's BoostCount.
        /// </summary>
        public System.Collections.Generic.List<bool> BoostMax { get; set; }

		/// <summary>
		/// List of task items
		/// </summary>
        private System.Collections.ObjectModel.ObservableCollection<QuestTaskIconElementViewModel> _questTaskList;
		public System.Collections.ObjectModel.ObservableCollection<QuestTaskIconElementViewModel> QuestTaskList
		{
			get { return _questTaskList; }
			set { _questTaskList = value;}
		}

		/// <summary>
		/// Total number of tasks completed
		/// </summary>
        private int _completeTaskCount;
		public int CompleteTaskCount
		{
			get { return _completeTaskCount; }
			set 
			{ 
				_completeTaskCount = value; 
				RaisePropertyChanged(() => CompleteTaskCount);
			}
		}
		
        private int _readyToCompleteCount;
		public int ReadyToCompleteCount
		{
			get { return _readyToCompleteCount;}
			set 
			{ 
				_readyToCompleteCount = value; 
				RaisePropertyChanged(() => ReadyToCompleteCount);
			}
		}
		
		/// <summary>
		/// How many tasks this element has
		/// </summary>
        private int _totalTaskCount;
		public int TotalTaskCount
		{
			get { return _totalTaskCount; }
			set { _totalTaskCount = value; RaisePropertyChanged(() => TotalTaskCount); }
		}

        private bool _canFinish;
		public bool CanFinish
		{
			get { return _canFinish;}
			set { _canFinish = value; RaisePropertyChanged(() => CanFinish); }
		}

		#region Parent
        private UniversityPanelViewModel _parent;
        /// <summary>
        /// The panel that created this element; it is set once in the constructor and asked to
        /// rebuild its list after the boost panel closes.
        /// </summary>
        public UniversityPanelViewModel Parent
		{
			get { return _parent;}
		}
		#endregion

		public UniversityElementViewModel(UniversityPanelViewModel parent)
		{
			_parent = parent;
		}

        /// <summary>
        /// Structure must be set before this is called, because every lookup filters by
        /// Structure.StructureId. Every list is recreated on each call, so calling Init again
        /// replaces earlier results instead of appending to them.
        /// </summary>
        public void Init(Parameters parameters)
        {
            BoostMax = new System.Collections.Generic.List<bool>();
            UserStructureBoostList = new System.Collections.Generic.List<LanteFen.Models.DB.UserStructureBoost>();
            // FirstOrDefault keeps only the first record of each type and yields null when the
            // user has none; the branches below treat null as a zero bonus.
            LanteFen.Models.DB.UserStructureBoost timeBoost = UserModel.UserStructureBoostList.Where(x => x.StructureId == this.Structure.StructureId && x.BoostType == "speed_up").FirstOrDefault();
            LanteFen.Models.DB.UserStructureBoost coinBoost = UserModel.UserStructureBoostList.Where(x => x.StructureId == this.Structure.StructureId && x.BoostType == "coin").FirstOrDefault();
            LanteFen.Models.DB.UserStructureBoost XPBoost = UserModel.UserStructureBoostList.Where(x => x.StructureId == this.Structure.StructureId && x.BoostType == "xp").FirstOrDefault();

            //Categories
            UserStructureBoostList.Add(timeBoost);
            UserStructureBoostList.Add(coinBoost);
            UserStructureBoostList.Add(XPBoost);
            LanteFen.Models.DB.StructureBoost boost;
            // This is a local running total. Requirements below uses it even when the try block
            // exits early, while CurrentRating receives it only on success.
            int TotalRating = 0;
            try
            {
                if (timeBoost != null)
                {
                    boost = UserModel.StructureBoostList.Where(x => x.StructureId == this.Structure.StructureId && x.StructureBoostType == "speed_up").FirstOrDefault();
                    // Example: BoostRating 3 with BoostMultiplier 0.05 gives 3 * 0.05 * 100 = 15,
                    // a 15 percent time bonus.
                    TimeBonus = timeBoost.BoostRating * boost.BoostMultiplier * 100;
                    UnityEngine.Debug.LogError("StartBoost rating:" + boost.StartBoostRating);
                    TotalRating += timeBoost.BoostRating;
                    // A rating at or above BoostCount marks this type as maxed. Each completed
                    // branch adds exactly one flag, so indices stay aligned with
                    // UserStructureBoostList.
                    if (timeBoost.BoostRating >= boost.BoostCount) BoostMax.Add(true);
                    else BoostMax.Add(false);
                }
                else
                {
                    TimeBonus = 0;
                    BoostMax.Add(false);
                }
                if (coinBoost != null)
                {
                    boost = UserModel.StructureBoostList.Where(x => x.StructureId == this.Structure.StructureId && x.StructureBoostType == "coin").FirstOrDefault();
                    // Unlike the speed branch, the coin and xp branches check for a missing
                    // definition and fall back to a zero bonus and an unmaxed flag.
                    if (boost != null)
                    {
                        CoinsBonus = coinBoost.BoostRating * boost.BoostMultiplier * 100;
                        TotalRating += coinBoost.BoostRating;
                        if (coinBoost.BoostRating >= boost.BoostCount) BoostMax.Add(true);
                        else BoostMax.Add(false);
                    }
                    else {
                        CoinsBonus = 0;
                        BoostMax.Add(false);
                    }                    
                }
                else {
                    CoinsBonus = 0;
                    BoostMax.Add(false);
                }
                if (XPBoost != null)
                {
                    boost = UserModel.StructureBoostList.Where(x => x.StructureId == this.Structure.StructureId && x.StructureBoostType == "xp").FirstOrDefault();
                    if (boost != null)
                    {
                        XPBonus = XPBoost.BoostRating * boost.BoostMultiplier * 100;
                        TotalRating += XPBoost.BoostRating;
                        if (XPBoost.BoostRating >= boost.BoostCount) BoostMax.Add(true);
                        else BoostMax.Add(false);
                    }
                    else {
                        XPBonus = 0;
                        BoostMax.Add(false);
                    }
                }
                else {
                    XPBonus = 0;
                    BoostMax.Add(false);
                }
                CurrentRating = TotalRating;
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed, so Init still goes on to build Requirements;
                // BoostMax may then hold fewer than three entries.
                Debug.LogException(ex);
            }
            // The speed definition's StartBoostRating is used as the base for all three types. If
            // no speed definition exists, boost is null and Requirements is left empty.
            boost = UserModel.StructureBoostList.Where(x => x.StructureId == this.Structure.StructureId && x.StructureBoostType == "speed_up").FirstOrDefault();
            if (boost != null) UnityEngine.Debug.LogError("Structure start boost rating:" + boost.StartBoostRating);
            // Example: user ratings 2, 1 and 0 give TotalRating 3; with StartBoostRating 1, the
            // items whose BoostRating is 4 are selected.
            Requirements = boost != null ? UserModel.StructureBoostItemList.Where(x => x.BoostRating == TotalRating + (boost.StartBoostRating)).ToList() : new System.Collections.Generic.List<LanteFen.Models.DB.StructureBoostItem>();
            StorageCount = new System.Collections.Generic.List<int>();
            for(int i = 0; i < Requirements.Count; i ++){
                LanteFen.Models.DB.StructureBoostItem item = Requirements[i];
                // Items the user does not hold count as 0, so StorageCount has one entry per
                // requirement.
                int count = 0;
                LanteFen.Models.DB.UserItem userItem = UserModel.GetUserItem(item.ItemId);
                if (userItem != null) {
                    count = userItem.Quantity;
                }
                StorageCount.Add(count);
            }
        }

        private System.Windows.Input.ICommand _goCommand;

        /// <summary>
        /// The command is created on first access, reused afterwards, and runs DoGo.
        /// </summary>
        public System.Windows.Input.ICommand GoCommand
        {
            get { return _goCommand = _goCommand ?? new MvxCommand(DoGo); }
        }

        /// <summary>
        /// While subscribed, this receives every ButtonClickMessage but acts only on those sent by
        /// the boost panel; any other sender leaves the subscription in place.
        /// </summary>
        private void BoostPanelClosed(LanteFen.Messages.ButtonClickMessage message)
        {
            //check what panel
            if (message.Sender is UniversityStructureBoostPanelViewModel)
            {
                Unsubscribe(_onButtonClickedToken);
                if (_parent != null)
                {
                    // UpdateUI replaces the parent's whole element list, so this element is
                    // dropped and a fresh one with recomputed ratings takes its place.
                    _parent.UpdateUI();
                }
                else {
                    Debug.LogError("parent is null unable to refresh");
                }
            }
        }

		public void DoGo()
		{
            // A total rating of exactly 30 counts as fully boosted: nothing is subscribed and no
            // panel opens.
            if (CurrentRating == 30)
            {
                Debug.LogError("Maxed out");
                return;
            }
            // The subscription is made before the panel is shown so its closing click is received.
            // The token is overwritten on each call, and BoostPanelClosed unsubscribes the latest
            // one.
            _onButtonClickedToken = this.Subscribe<LanteFen.Messages.ButtonClickMessage>(BoostPanelClosed);
            UniversityStructureBoostPanelViewModel.Parameters parameters = new UniversityStructureBoostPanelViewModel.Parameters();
            parameters.StructureID = this.Structure.StructureId;
            this.ShowViewModel<UniversityStructureBoostPanelViewModel>(parameters);
		}

		private QuestTaskIconElementViewModel CreateViewModel()
		{				
			return null;
		}
	}
}
