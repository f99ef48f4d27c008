/*
 * A messenger message whose settable properties pass a tile group id and two display flags to
 * subscribers; the publisher sets them after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.Messages
{
    public class TileGroupHintMessage : MvxMessage
    {
        public TileGroupHintMessage(object sender) : 
                base(sender)
        {
        }

        /// <summary>
        /// Stays 0 unless the publisher assigns it.
        /// </summary>
        public int TileGroupId { get; set; }

        public bool ShowHintButton { get; set; }

        public bool FocusCamera { get; set; }
    }
}
