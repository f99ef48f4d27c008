/*
 * Defines an empty messenger message that carries only its sender.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.Services
{
    public class TickMessage : MvxMessage
    {
        public TickMessage(object sender)
            : base(sender)
        {
        }
    }
}
