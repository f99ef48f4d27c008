/*
 * Shows an information panel about an order. Init fills a fixed title and subtitle, takes the body
 * text and a character id from its parameters, and loads that character with its idle panel
 * animation. The UpdateUIProcess flag decides whether the close-panel message is subscribed. Kept
 * in _updateUI, it also decides whether DoClose clears the user's panel-open flag.
 */
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Services;
using LanteFen.Models;
using LanteFen.Messages;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
    public class InfoPanelViewModel : BaseViewModel
    {
        public InfoPanelViewModel()
        {
        }

        string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        string _subtitle;
        public string Subtitle
        {
            get
            {
                return _subtitle;
            }
            set
            {
                _subtitle = value;
                RaisePropertyChanged(() => Subtitle);
            }
        }
        string _content;
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                RaisePropertyChanged(() => Content);
            }
        }

        /// <summary>
        /// Init overwrites this, so the initial true only matters if DoClose runs before Init.
        /// </summary>
        bool _updateUI = true;

        public void Init(Parameters parameters)
        {
            Title = "Information";
            Subtitle = "About this order";
            Content = parameters.Content;
            InitCharacter(parameters.characterId);

            _updateUI = parameters.UpdateUIProcess;
            if (parameters.UpdateUIProcess)
            {
                SubscribeClosePanelMessage();
            }
        }

        /// <summary>
        /// The panel-open flag is cleared before the base close, and only when this panel was
        /// opened with UpdateUIProcess set.
        /// </summary>
        protected override bool DoClose()
        {
            if (_updateUI)
            {
                UpdateUIPanelOpened(false);
            }
            return base.DoClose();
        }
        public Character Character { get; set; }

        public PanelAnimation PanelAnimation { get; set; }
        void InitCharacter(int id)
        {
            // The animation lookup dereferences the loaded Character, so the id must resolve to a
            // character.
            Character = UserModel.GetCharacter(id);
            PanelAnimation = UserModel.GetPanelIdleAnimationByCharacter(Character.CharacterId);
        }

        public class Parameters : BaseViewModelParameters
        {
            public Parameters()
            {
            }
            public string Content { get; set; }
            public int characterId { get; set; }
        }


    }
}
