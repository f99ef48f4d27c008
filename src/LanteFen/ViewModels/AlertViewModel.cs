/*
 * Shows a message box built from comma-separated texts, records which button ended it, and
 * publishes that answer once the box has closed. Init splits the button and item lists and decides
 * whether the close button shows. Each button command stores a ButtonClickMessage and then runs
 * CloseCommand. CloseCommand reaches DoClose, which closes the view, clears the opened-panel mark
 * for boxes opened by the UI process, and publishes the stored message or a default "Close"
 * answer.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

using Cirrious.MvvmCross.ViewModels;

using LanteFen.Messages;

namespace LanteFen.ViewModels
{
    /// <summary>
    /// A message box with a title, a text, optional item icons and up to a few buttons. The
    /// answer goes out as one ButtonClickMessage when the box closes: the chosen button's text,
    /// "Confirm" for the confirm button, or "Close" when it is dismissed.
    /// </summary>
    public class AlertViewModel : BaseViewModel
    {
        /// <summary>
        /// Copy of UpdateUIProcess from Init; DoClose uses it to clear the opened-panel mark that
        /// SubscribeClosePanelMessage set.
        /// </summary>
        private bool _updateUI;

        /// <summary>
        /// Holds the answer between a click and DoClose. It stays null when the box closes any
        /// other way, such as the close button or a ClosePanelMessage, and that gives the -1
        /// "Close" answer.
        /// </summary>
        private ButtonClickMessage _buttonClickMessage;

        public AlertViewModel()
            : base()
        {
        }

        #region Properties

        private Collection<string> _buttonTexts = new Collection<string>();
        public Collection<string> ButtonTexts
        {
            get { return _buttonTexts; }
            set { _buttonTexts = value; }
        }

        private Collection<string> _itemSpriteNames = new Collection<string>();
        public Collection<string> ItemSpriteNames
        {
            get { return _itemSpriteNames; }
            set { _itemSpriteNames = value; }
        }

        private Collection<string> _itemIconTexts = new Collection<string>();
        public Collection<string> ItemIconTexts
        {
            get { return _itemIconTexts; }
            set { _itemIconTexts = value; }
        }

        private string _confirmButtonText;
        public string ConfirmButtonText
        {
            get { return _confirmButtonText; }
            set
            {
                _confirmButtonText = value;
                RaisePropertyChanged<string>(() => ConfirmButtonText);
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private bool _large;
        public bool Large
        {
            get { return _large; }
            set
            {
                _large = value;
                RaisePropertyChanged<bool>(() => Large);
            }
        }

        private bool _showCloseButton;
        public bool ShowCloseButton
        {
            get { return _showCloseButton; }
            set
            {
                _showCloseButton = value;
                RaisePropertyChanged<bool>(() => ShowCloseButton);
            }
        }

        #endregion

        public class Parameters : BaseViewModelParameters
        {
            public Parameters()
            {
                // The close button is on by default, but Init can still hide it, for example when
                // there are exactly two buttons.
                this.ShowCloseButton = true;
            }

            public bool Large { get; set; }

            public string Title { get; set; }

            public string Message { get; set; }

            public bool ShowCloseButton { get; set; }

            /// <summary>
            /// Comma separated, one text a button.
            /// </summary>
            public string ButtonTexts { get; set; }

            /// <summary>
            /// Comma separated, paired with ItemIconTexts.
            /// </summary>
            public string ItemSpriteNames { get; set; }

            public string ItemIconTexts { get; set; }

            public string ConfirmButtonText { get; set; }
        }

        public void Init(Parameters parameters)
        {
            _updateUI = parameters.UpdateUIProcess;
            // SubscribeClosePanelMessage also marks a panel as opened at once, before any field is
            // set.
            if (parameters.UpdateUIProcess)
            {
                SubscribeClosePanelMessage();
            }

            Large = parameters.Large;
            Title = parameters.Title;
            Message = parameters.Message;
            ConfirmButtonText = parameters.ConfirmButtonText;
            ButtonTexts = Split(parameters.ButtonTexts);
            ItemSpriteNames = Split(parameters.ItemSpriteNames);
            ItemIconTexts = Split(parameters.ItemIconTexts);

            // With no buttons the close button is the only way out; with two buttons (a choice)
            // it is hidden; otherwise the caller decides.
            ShowCloseButton = ButtonTexts.Count == 0 || ((ButtonTexts.Count != 2) && (parameters.ShowCloseButton));
        }

        private static Collection<string> Split(string texts)
        {
            var list = new Collection<string>();
            // Null or empty input gives an empty collection, never null, so Count is safe to read
            // in Init.
            if (string.IsNullOrEmpty(texts))
            {
                return list;
            }

            // Item lists end each entry with a comma, which leaves no entry after it.
            foreach (var text in texts.TrimEnd(',').Split(','))
            {
                list.Add(text);
            }

            return list;
        }

        #region Commands

        private ICommand _buttonClickCommand;

        public ICommand ButtonClickCommand
        {
            get
            {
                // Created on first use and then reused, so a view always binds to the same command
                // object.
                _buttonClickCommand = _buttonClickCommand ?? new MvxCommand<int>(OnButtonClick);
                return _buttonClickCommand;
            }
        }

        private void OnButtonClick(int buttonIndex)
        {
            // The index must lie within ButtonTexts. ButtonAction carries the button's text, which
            // is what listeners match on.
            _buttonClickMessage = new ButtonClickMessage(this) { ButtonIndex = buttonIndex, ButtonAction = ButtonTexts[buttonIndex] };
            CloseCommand.Execute(null);
        }

        private ICommand _confirmButtonClickCommand;

        public ICommand ConfirmButtonClickCommand
        {
            get
            {
                _confirmButtonClickCommand = _confirmButtonClickCommand ?? new MvxCommand(OnConfirmButtonClick);
                return _confirmButtonClickCommand;
            }
        }

        private void OnConfirmButtonClick()
        {
            // Confirm reports index 0, the same index as the first ordinary button, so listeners
            // must tell them apart by the "Confirm" action.
            _buttonClickMessage = new ButtonClickMessage(this) { ButtonIndex = 0, ButtonAction = "Confirm" };
            CloseCommand.Execute(null);
        }

        #endregion

        /// <summary>
        /// The answer is published after the box is closed, so a handler may open the next panel.
        /// </summary>
        protected override bool DoClose()
        {
            // The base close unsubscribes from ClosePanelMessage, closes the view and disposes
            // subscriptions. Its result is ignored, and this override always returns true.
            base.DoClose();
            if (_updateUI)
            {
                UpdateUIPanelOpened(false);
            }

            var msg = _buttonClickMessage ?? new ButtonClickMessage(this) { ButtonIndex = -1, ButtonAction = "Close" };
            // Cleared after reading, so a later close cannot send the earlier button's answer a
            // second time.
            _buttonClickMessage = null;
            // Published through the messenger after disposal, so a handler that shows another
            // panel does so with this box already gone.
            Publish(msg);
            return true;
        }
    }
}
