/*
 * Drives a dialog panel in one of two modes, chosen in Init: a slide sequence for a SelbeTia quest
 * when SelbeTiaQuestId is positive, or a dialog group loaded from the user model. Init fills the
 * shared display state (DialogText, Character, the face and body animation ids, IconPath and
 * IsLastDialog) from the first entry. DoGo, bound through GoCommand, moves that same state forward
 * one entry per call. DoGo picks its mode by whether SelbeTiaQuest is non-null. On the last entry
 * it closes the panel and then publishes a finish message carrying the ids of what was shown. Init
 * must run before DoGo, because DoGo reads the lists and the current dialog that Init sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Cirrious.CrossCore.Platform;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;
using LanteFen.Services;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Sound;
using EvdaFen.SelbeTia;

namespace LanteFen.ViewModels
{
    public class DialogPanelViewModel : BaseViewModel
    {
        /// <summary>
        /// Position in CrossPromoSlideList of the slide on screen. It starts at 0, so Init shows
        /// the first slide, and DoGo adds one per step. It is a plain public field and raises no
        /// change notice.
        /// </summary>
        public int CrossPromoSlideIndex = 0;

        private ImoTrigger _imoTrigger;
        public ImoTrigger ImoTrigger
        {
            get { return _imoTrigger; }
            set { _imoTrigger = value; }
        }

        private UserQuest _userQuest;
        public UserQuest UserQuest
        {
            get { return _userQuest; }
            set { _userQuest = value; }
        }

        private Quest _quest;
        public Quest Quest
        {
            get { return _quest; }
            set { _quest = value; }
        }

        private Character _character;
        public Character Character
        {
            get { return _character; }
            set { _character = value; }
        }

        private DialogGroup _dialogGroup;
        public DialogGroup DialogGroup
        {
            get { return _dialogGroup; }
            set { _dialogGroup = value; }
        }

        public string IconPath { get; set; }


        private Dialog _dialog;
        public Dialog Dialog
        {
            get { return _dialog; }
            // Setting Dialog raises a property change. DialogText, Character and the animation ids
            // are plain properties with no notification.
            set
            {
                _dialog = value;
                this.RaisePropertyChanged(() => Dialog);
            }
        }

        public List<Dialog> DialogList { get; set; }

        public List<CrossPromoSlide> CrossPromoSlideList { get; set; }

        private bool _isLastDialog;
        public bool IsLastDialog
        {
            get { return _isLastDialog; }
            // Notifies bindings, and DoGo reads it to choose between finishing and advancing.
            set
            {
                _isLastDialog = value;
                this.RaisePropertyChanged(() => IsLastDialog);
            }
        }

        /// <summary>
        /// Non-null only in slide mode; DoGo uses this to choose its branch.
        /// </summary>
        public ClientQuestData SelbeTiaQuest { get; set; }
        public string SelbeTiaDialogType { get; set; }

        public string DialogText { get; set; }
        public int FaceAnimationId { get; set; }
        public int BodyAnimationId { get; set; }
        public bool AnimatePanel { get; set; }

        public void Init(Parameters parameters)
        {
            // Announces the panel, marks it open and hides the main menu before any early return
            // below, so DoClose can undo both even when the panel closes at once.
            this.Publish(new AutoPopUpPanelMessage(this));
            UpdateUIPanelOpened(true);
            UpdatePanelHideMainMenu(true);

            AnimatePanel = parameters.AnimatePanel;
            // A positive id selects slide mode; zero or a negative id takes the dialog group path
            // below.
            if (parameters.SelbeTiaQuestId > 0)
            {

                SelbeTiaDialogType = parameters.SelbeTiaDialogType;
                // Only "opening" and "closing" use the initial-quest lookup. Every other value,
                // including "greeting", "farewell" and null, goes to the target lookup.
                if (SelbeTiaDialogType == "opening" || 
                    SelbeTiaDialogType == "closing")
                {
                    SelbeTiaQuest = UserModel.GetInitialSelbeTiaQuest(parameters.SelbeTiaQuestId);
                }
                else
                {
                    SelbeTiaQuest = UserModel.GetTargetSelbeTiaQuest(parameters.SelbeTiaQuestId);
                }

                // This check runs after the lookup above, so a null type has already gone through
                // GetTargetSelbeTiaQuest.
                if (SelbeTiaDialogType == null)
                {
                    EvdaFenDebugTrace.TaggedWarning(this.GetType().Name, "SelbeTiaDialogType=null");
                    DoClose();
                    return;
                }

                // Each of the four known types takes the matching slide list from the quest; any
                // other value assigns nothing here.
                switch (SelbeTiaDialogType)
                {
                    case "opening":
                        CrossPromoSlideList = SelbeTiaQuest.OpeningSlideList;
                        break;
                    case "closing":
                        CrossPromoSlideList = SelbeTiaQuest.ClosingSlideList;
                        break;
                    case "greeting":
                        CrossPromoSlideList = SelbeTiaQuest.GreetingSlideList;
                        break;
                    case "farewell":
                        CrossPromoSlideList = SelbeTiaQuest.FarewellSlideList;
                        break;
                }

                // The index is still 0 at this point, so only an empty list makes this true. The
                // log format puts the type third through {2}.
                if (CrossPromoSlideList.Count==0 || CrossPromoSlideIndex>CrossPromoSlideList.Count)
                {
                    EvdaFenDebugTrace.TaggedWarning(this.GetType().Name, "SelbeTiaDialogType={2} CrossPromoSlideList.length={0}, CrossPromoSlideIndex={1}", CrossPromoSlideList.Count, CrossPromoSlideIndex, SelbeTiaDialogType);
                    DoClose();
                    return;
                }

                // All four values come from the same slide. The content goes through custom
                // formatting, the avatar becomes a Character, and the asset-library animation ids
                // are mapped to local animation ids.
                DialogText = UserModel.GetCustomFormattedText(CrossPromoSlideList[CrossPromoSlideIndex].Content);
                Character = UserModel.GetCharacter(CrossPromoSlideList[CrossPromoSlideIndex].Avatar);
                FaceAnimationId = UserModel.GetAnimationIdByAssetLibraryAnimationId(CrossPromoSlideList[CrossPromoSlideIndex].FaceAnimId);
                BodyAnimationId = UserModel.GetAnimationIdByAssetLibraryAnimationId(CrossPromoSlideList[CrossPromoSlideIndex].BodyAnimId);
                // Example: with 3 slides, index 0 gives 0 >= 2, which is false. After two DoGo
                // steps the index is 2, which gives true, so the next DoGo finishes.
                IsLastDialog = (CrossPromoSlideIndex >= CrossPromoSlideList.Count - 1 ? true : false);

            }
            else
            {
                // The trigger and the quest load only for positive ids; otherwise they keep their
                // current values. A null ImoTrigger later becomes 0 in the finish message.
                if (parameters.ImoTriggerId > 0)
                {
                    ImoTrigger = UserModel.GetImoTrigger(parameters.ImoTriggerId);
                }

                if (parameters.QuestId > 0)
                {
                    UserQuest = UserModel.GetUserQuest(parameters.QuestId);
                    Quest = UserModel.GetQuest(parameters.QuestId);
                }

                DialogGroup = UserModel.GetDialogGroup(parameters.DialogGroupId);

                DialogList = UserModel.GetDialogByDialogGroupId(parameters.DialogGroupId).ToList();

                // Enumerable.First throws when the list is empty or no dialog has the requested
                // id.
                if (parameters.DialogId == 0)
                {   //get the first dialog from dialogGroup
                    Dialog = DialogList.First();
                }
                else
                {   //get the target dialog
                    Dialog = DialogList.First(x => x.DialogId == parameters.DialogId);
                }

                // A non-positive CharacterId clears Character, so a previous speaker does not
                // carry over.
                if (Dialog.CharacterId > 0)
                {
                    Character = UserModel.GetCharacter(Dialog.CharacterId);
                }
                else
                {
                    Character = null;
                }

                // ItemId takes precedence over StructureId, and a structure shows the icon of
                // rating 1. When neither is set, IconPath keeps its previous value.
                if (Dialog.ItemId > 0)
                {   //might need reward
                    IconPath = UserModel.GetItem(Dialog.ItemId).ItemIconPath;
                }
                else if (Dialog.StructureId > 0)
                {
                    IconPath = UserModel.GetStructureRating(Dialog.StructureId, 1).IconPath;
                }
                // IndexOf compares by reference against the loaded list. Example: with 4 dialogs,
                // the one at index 3 sets true.
                IsLastDialog = (DialogList.IndexOf(Dialog) == DialogList.Count - 1 ? true : false);

                DialogText = UserModel.GetCustomFormattedText(Dialog.DialogText);
                FaceAnimationId = Dialog.FaceAnimation;
                BodyAnimationId = Dialog.BodyAnimation;
            }
        }

        public class Parameters : BaseViewModelParameters
        {
            public int ImoTriggerId { get; set; }
            public int QuestId { get; set; }
            public int DialogGroupId { get; set; }
            public int DialogId { get; set; }
            public int SelbeTiaQuestId { get; set; }
            public string SelbeTiaDialogType { get; set; }
            public bool AnimatePanel { get; set; }
        }

        ICommand _goCommand;
        /// <summary>
        /// The command is created on first access and cached afterwards.
        /// </summary>
        public ICommand GoCommand { get { return _goCommand ?? (_goCommand = new MvxCommand(DoGo)); } }

        public void DoGo()
        {
            if (SelbeTiaQuest != null)
            {
                if (IsLastDialog)
                {
                    // DoClose runs first, so the panel-opened and hide-main-menu flags are already
                    // reset when the finish message goes out.
                    DoClose();
                    var msg = new FinishSelbeTiaDialogMessage(this);
                    msg.SelbeTiaQuestId = SelbeTiaQuest.QuestId;
                    msg.SelbeTiaDialogType = SelbeTiaDialogType;
                    this.Publish(msg);
                }
                else
                {
                    // IsLastDialog being false means the index is below Count - 1, so after the
                    // increment it is still a valid position.
                    CrossPromoSlideIndex++;
                    DialogText = UserModel.GetCustomFormattedText(CrossPromoSlideList[CrossPromoSlideIndex].Content);
                    Character = UserModel.GetCharacter(CrossPromoSlideList[CrossPromoSlideIndex].Avatar);
                    FaceAnimationId = UserModel.GetAnimationIdByAssetLibraryAnimationId(CrossPromoSlideList[CrossPromoSlideIndex].FaceAnimId);
                    BodyAnimationId = UserModel.GetAnimationIdByAssetLibraryAnimationId(CrossPromoSlideList[CrossPromoSlideIndex].BodyAnimId);
                    IsLastDialog = (CrossPromoSlideIndex >= CrossPromoSlideList.Count - 1 ? true : false);
                }
            }
            else
            {
                Item rewardItem;
                // The voice-over plays on every DoGo for a dialog with an item, including the last
                // one before the panel closes.
                if (Dialog.ItemId > 0)
                {   //might need reward
                    rewardItem = UserModel.GetItem(Dialog.ItemId);
                    IVoiceOverService.Play("gainquestitem_" + rewardItem.ItemSpriteName);
                }

                if (IsLastDialog)
                {
                    DoClose();
                    var msg = new FinishDialogGroupMessage(this);
                    msg.ImoTriggerId = (ImoTrigger == null ? 0 : ImoTrigger.ImoTriggerId);
                    msg.DialogGroupId = DialogGroup.DialogGroupId;
                    this.Publish(msg);
                }
                else
                {
                    // Skips up to the current DialogId and takes the entry after it. Example: ids
                    // [5, 8, 9] with current 8 give 9. When the current entry is last or missing,
                    // the result is null and nothing changes.
                    Dialog nextDialog = DialogList.SkipWhile(x => !(x.DialogId == Dialog.DialogId)).Skip(1).FirstOrDefault();

                    if(nextDialog != null)
                    {
                        Dialog = nextDialog;

                        DialogText = UserModel.GetCustomFormattedText(Dialog.DialogText);
                        FaceAnimationId = Dialog.FaceAnimation;
                        BodyAnimationId = Dialog.BodyAnimation;

                        if (Dialog.CharacterId > 0)
                        {
                            Character = UserModel.GetCharacter(Dialog.CharacterId);
                        }
                        else
                        {
                            Character = null;
                        }

                        if (Dialog.ItemId > 0)
                        {   //might need reward
                            IconPath = UserModel.GetItem(Dialog.ItemId).ItemIconPath;
                        }
                        else if (Dialog.StructureId > 0)
                        {
                            IconPath = UserModel.GetStructureRating(Dialog.StructureId, 1).IconPath;
                        }

                        // Recomputed for the new dialog, so the next DoGo finishes once the last
                        // entry is on screen.
                        IsLastDialog = (DialogList.IndexOf(Dialog) == DialogList.Count - 1 ? true : false);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes both flags set at the start of Init, after the base close.
        /// </summary>
        protected override bool DoClose()
        {
            base.DoClose();
            UpdateUIPanelOpened(false);
            UpdatePanelHideMainMenu(false);
            return true;
        }
    }
}
