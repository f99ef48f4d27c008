/*
 * A messenger message with no data of its own, only the sender handed to the MvxMessage
 * constructor.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.Messages
{
    public class StructureListLoadedMessage : MvxMessage
    {
        public StructureListLoadedMessage(object sender)
            : 
              base(sender)
        {

        }
    }
}
