/*
 * A messenger message with no payload; subscribers learn only who sent it.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.Messages
{
    public class UninstallMessage : MvxMessage
    {
        public UninstallMessage(object sender)
            : 
              base(sender)
        {

        }
    }
}
