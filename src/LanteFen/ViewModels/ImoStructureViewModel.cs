/*
 * Backs a map structure tied to an ImoTrigger record. Init loads the trigger, derives the bubble
 * and flash flags from it, and subscribes to quest completions so the flash flag can change later.
 * A click reaches DoStructureClickWhenNone either through the base class or through
 * BubbleButtonCommand. It then opens a dialog panel for the trigger's dialog group, or, when the
 * trigger has none, reports the trigger to the quest requirements and suppresses the flash.
 */
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Windows.Input;
using LanteFen.Messages;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.ViewModels
{
    public class ImoStructureViewModel : UserStructureViewModel
    {
        bool _showBubble;
        public ImoTrigger ImoTrigger { get; set; }
        public bool ShowBubble
        {
            get
            {
                return _showBubble;
            }
            set
            {
                _showBubble = value;
                RaisePropertyChanged(() => ShowBubble);
            }
        }

        bool _blockFlashEffect;
        public bool BlockFlashEffect
        {
            get
            {
                return _blockFlashEffect;
            }
            set
            {
                _blockFlashEffect = value;
                RaisePropertyChanged(() => BlockFlashEffect);
            }
        }

        public override void Init(UserStructureViewModel.Parameters parameters)
        {
            base.Init(parameters);
            ImoTrigger = UserModel.GetImoTrigger(UserStructure.ImoTriggerId);
            // Blocked from the start if the trigger's disappear quest is already finished;
            // OnUserQuestFinished keeps the flag current afterwards.
            BlockFlashEffect = UserModel.IsImoTriggerDisappearQuestFinished(UserStructure.ImoTriggerId);
            // A null or empty bubble sprite name means the trigger has no bubble to show.
            ShowBubble = !String.IsNullOrEmpty(ImoTrigger.BubbleSpriteName);

            AddDisposable(UserModel.UserQuestFinished.WeakSubscribe((s, e) => OnUserQuestFinished (s, e)));
        }
        protected override void DoStructureClickWhenNone()
        {
            // The bubble is hidden before the open-panel check below, so it disappears even when
            // the dialog is then not shown.
            if (ImoTrigger.HideBubbleAfterDialog)
            {
                ShowBubble = false;
            }
            // A DialogGroupId of 0 or less selects the quest branch instead, so such a trigger
            // never opens a dialog.
            if (ImoTrigger.DialogGroupId > 0)
            {
                if (UserModel.UserData.IsUIPanelOpened)
                {
                    return;
                }
                var parameter = new DialogPanelViewModel.Parameters();
                parameter.ImoTriggerId = ImoTrigger.ImoTriggerId;
                parameter.DialogGroupId = ImoTrigger.DialogGroupId;
                parameter.AnimatePanel = true;
                parameter.UpdateUIProcess = true;
                ShowViewModel<DialogPanelViewModel>(parameter, true);
            }
            else
            {
                var userTilegroup = UserModel.GetUserTileGroup(UserStructure.PositionX, UserStructure.PositionZ);
                // Only a structure standing on a user tile group counts toward the quest
                // requirement; otherwise the click has no further effect.
                if (userTilegroup != null)
                {
                    UserModel.UpdateUserQuestImoRequirement(ImoTrigger.ImoTriggerId);
                    BlockFlashEffect = true;
                }
            }
        }

        void OnUserQuestFinished(object sender, UserQuestFinishedEventArgs e)
        {
            // Completions of other quests are ignored, and for a match the flag is re-read from
            // the model rather than simply set to true.
            if (e.QuestId == ImoTrigger.DisappearQuestId)
            {
                BlockFlashEffect = UserModel.IsImoTriggerDisappearQuestFinished(UserStructure.ImoTriggerId);
            }
        }
        ICommand _bubbleButtonCommand;

        public ICommand BubbleButtonCommand
        {
            get
            {
                return _bubbleButtonCommand ?? (_bubbleButtonCommand = new MvxCommand(DoStructureClickWhenNone));
            }
        }
    }
}
