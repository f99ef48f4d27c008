/*
 * A messenger message with no payload; it carries only the sender passed to the MvvmCross base
 * class.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.Messages
{
    public class StorageFullMessage : MvxMessage
    {
        public StorageFullMessage(object sender)
            : base(sender)
        {
        }
    }
}
