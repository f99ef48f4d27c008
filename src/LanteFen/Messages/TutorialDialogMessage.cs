/*
 * A messenger message carrying a dialog name and a close flag, both assigned by the publisher
 * after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;


namespace LanteFen.Messages
{
    public class TutorialDialogMessage : MvxMessage
    {
        public TutorialDialogMessage(object sender) : 
                base(sender)
        {
        }

        public bool ClosePanel { get; set; }

        /// <summary>
        /// Null unless set, since the constructor never assigns it.
        /// </summary>
        public string TutorialDialogName { get; set; }
    }
}
