/*
 * A payload-free messenger message, plus a subclass of it that adds one boolean set after
 * construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.Messages
{
   public class UserMainMenuMessage : MvxMessage
    {
        public UserMainMenuMessage(object sender)
            : 
              base(sender)
        {

        }
    }

    /// <summary>
    /// Inherits the sender-only constructor chain and adds a single flag.
    /// </summary>
    public class EnableDisableBuildPanelMessage : UserMainMenuMessage
    {
        public EnableDisableBuildPanelMessage(object sender)
            : 
              base(sender)
        {

        }

        /// <summary>
        /// False unless the publisher sets it.
        /// </summary>
        public bool EnableBuild { get; set; }

    }
}
