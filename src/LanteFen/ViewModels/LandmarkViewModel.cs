/*
 * A landmark structure whose ordinary click does nothing. Clicking it while it is locked, once the
 * tutorial has ended, shows the structure's description in an alert with a single OK button.
 */
using LanteFen.Messages;
using UnityEngine;

namespace LanteFen.ViewModels
{
    public class LandmarkViewModel : UserStructureViewModel
    {
        bool _showBubble;

        public LandmarkViewModel()
        {
        }

        public LanteFen.Models.DB.ImoTrigger ImoTrigger { get; set; }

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

        public override void Init(UserStructureViewModel.Parameters parameters)
        {
            base.Init(parameters);
        }

        protected override void DoStructureClickWhenNone()
        {
        }

        /// <summary>
        /// Locked landmarks ignore clicks until the tutorial has ended; after that, a
        /// ClosePanelMessage is published before the alert opens.
        /// </summary>
        protected override void DoStructureClickWhenLocked()
        {
            if (!UserModel.IsTutorialEnded())
            {
                return;
            }
            Publish(new ClosePanelMessage(this));
            var viewParameter = new AlertViewModel.Parameters();
            viewParameter.Message = Structure.StructureDescription;
            viewParameter.ButtonTexts = "OK";
            viewParameter.UpdateUIProcess = true;
            ShowViewModel<AlertViewModel>(viewParameter, true);
        }
    }
}
