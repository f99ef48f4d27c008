/*
 * Checks that an MvxMessenger delivers a published TutorialDialogMessage, with its sender and
 * dialog name, to a typed subscriber. It also checks that the subscriber ignores other message
 * types and receives nothing once its token is unsubscribed.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Messages;
using Xunit;

namespace Tests.MvvmCross
{
    public class MessengerTests
    {
        [Fact]
        public void TutorialDialogMessageReachesItsSubscriberUntilUnsubscribed()
        {
            var messenger = new MvxMessenger();
            TutorialDialogMessage received = null;
            var token = messenger.Subscribe<TutorialDialogMessage>(message => received = message);

            messenger.Publish(new TutorialDialogMessage(this) { TutorialDialogName = "BuildHousePanel" });

            Assert.NotNull(received);
            Assert.Same(this, received.Sender);
            Assert.Equal("BuildHousePanel", received.TutorialDialogName);

            // other message types are not delivered to it, and after Unsubscribe nothing is
            received = null;
            messenger.Publish(new StorageFullMessage(this));
            messenger.Unsubscribe<TutorialDialogMessage>(token);
            messenger.Publish(new TutorialDialogMessage(this));
            Assert.Null(received);
            // HasSubscriptionsFor turning false shows the unsubscribe removed the only
            // subscription, not merely that this delivery was skipped.
            Assert.False(messenger.HasSubscriptionsFor<TutorialDialogMessage>());
            // Keeps the token reachable until after the asserts, so the subscription cannot lapse
            // through garbage collection while the test runs.
            System.GC.KeepAlive(token);
        }
    }
}
