using System.Collections.Generic;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.Messages
{
    /// <summary>
    /// The attribution SDK reports that the game was opened from a notification.
    /// </summary>
    public class AppsflyerOnNotificationOpenMessage : MvxMessage
    {
        public AppsflyerOnNotificationOpenMessage(object sender) : base(sender)
        {
        }

        public Dictionary<string, string> Attributes { get; set; }
    }

    /// <summary>
    /// The attribution SDK reports the deep link the game was installed through.
    /// </summary>
    public class AppsflyerOnDeferredDeeplinkMessage : MvxMessage
    {
        public AppsflyerOnDeferredDeeplinkMessage(object sender) : base(sender)
        {
        }

        public Dictionary<string, string> Attributes { get; set; }
    }
}
