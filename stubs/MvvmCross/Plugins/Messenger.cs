// Stand-in for the MvvmCross Messenger plugin: publish/subscribe hub with tokens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Messenger.ThreadRunners;

namespace Cirrious.MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");
            Sender = sender;
        }

        public object Sender { get; private set; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _disposeMe;
        private readonly object[] _dependentObjects;

        public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
        {
            Id = id;
            _disposeMe = disposeMe;
            _dependentObjects = dependentObjects;
        }

        public Guid Id { get; private set; }

        public void Dispose()
        {
            _disposeMe();
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage;
        bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;
        int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage;
        bool HasSubscriptionsForTag<TMessage>(string tag) where TMessage : MvxMessage;
        int CountSubscriptionsForTag<TMessage>(string tag) where TMessage : MvxMessage;
        IList<string> GetSubscriptionTagsFor<TMessage>() where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
        void Publish(MvxMessage message);
        void Publish(MvxMessage message, Type messageType);
        void RequestPurge(Type messageType);
        void RequestPurgeAll();
    }

    public class MvxMessenger : IMvxMessenger
    {
        private abstract class Subscription
        {
            protected Subscription(Guid id, IMvxActionRunner runner, string tag)
            {
                Id = id;
                Runner = runner;
                Tag = tag;
            }

            public Guid Id { get; private set; }
            public string Tag { get; private set; }
            protected IMvxActionRunner Runner { get; private set; }
            public abstract bool IsAlive { get; }
            public abstract bool Invoke(object message);
        }

        private class StrongSubscription<TMessage> : Subscription where TMessage : MvxMessage
        {
            private readonly Action<TMessage> _action;

            public StrongSubscription(IMvxActionRunner runner, Action<TMessage> action, string tag)
                : base(Guid.NewGuid(), runner, tag)
            {
                _action = action;
            }

            public override bool IsAlive { get { return true; } }

            public override bool Invoke(object message)
            {
                var typedMessage = (TMessage)message;
                Runner.Run(() => _action(typedMessage));
                return true;
            }
        }

        private class WeakSubscription<TMessage> : Subscription where TMessage : MvxMessage
        {
            private readonly WeakReference _weakReference;

            public WeakSubscription(IMvxActionRunner runner, Action<TMessage> listener, string tag)
                : base(Guid.NewGuid(), runner, tag)
            {
                _weakReference = new WeakReference(listener);
            }

            public override bool IsAlive { get { return _weakReference.IsAlive; } }

            public override bool Invoke(object message)
            {
                var action = _weakReference.Target as Action<TMessage>;
                if (action == null)
                    return false;
                var typedMessage = (TMessage)message;
                Runner.Run(() => action(typedMessage));
                return true;
            }
        }

        private class SimpleActionRunner : IMvxActionRunner
        {
            public void Run(Action action) { action(); }
        }

        private class MainThreadActionRunner : IMvxActionRunner
        {
            public void Run(Action action)
            {
                var dispatcher = MvxSingleton<IMvxMainThreadDispatcher>.Instance;
                if (dispatcher == null)
                {
                    Mvx.Warning("Not able to deliver message - no ui thread dispatcher available");
                    return;
                }
                dispatcher.RequestMainThreadAction(action);
            }
        }

        private class ThreadPoolActionRunner : IMvxActionRunner
        {
            public void Run(Action action) { ThreadPool.QueueUserWorkItem(state => action()); }
        }

        private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            return SubscribeInternal(deliveryAction, new SimpleActionRunner(), reference, tag);
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            return SubscribeInternal(deliveryAction, new MainThreadActionRunner(), reference, tag);
        }

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            return SubscribeInternal(deliveryAction, new ThreadPoolActionRunner(), reference, tag);
        }

        private MvxSubscriptionToken SubscribeInternal<TMessage>(Action<TMessage> deliveryAction, IMvxActionRunner actionRunner, MvxReference reference, string tag) where TMessage : MvxMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException("deliveryAction");

            Subscription subscription;
            switch (reference)
            {
                case MvxReference.Strong:
                    subscription = new StrongSubscription<TMessage>(actionRunner, deliveryAction, tag);
                    break;
                default:
                    subscription = new WeakSubscription<TMessage>(actionRunner, deliveryAction, tag);
                    break;
            }

            lock (this)
            {
                Dictionary<Guid, Subscription> messageSubscriptions;
                if (!_subscriptions.TryGetValue(typeof(TMessage), out messageSubscriptions))
                    _subscriptions[typeof(TMessage)] = messageSubscriptions = new Dictionary<Guid, Subscription>();
                // The MvvmCross messenger also publishes a subscriber change message when
                // subscriptions for a message type are added, removed or purged; this stub
                // publishes none.
                messageSubscriptions[subscription.Id] = subscription;
            }

            return new MvxSubscriptionToken(subscription.Id, () => InternalUnsubscribe<TMessage>(subscription.Id), deliveryAction);
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage
        {
            if (mvxSubscriptionId == null)
                return;
            InternalUnsubscribe<TMessage>(mvxSubscriptionId.Id);
        }

        private void InternalUnsubscribe<TMessage>(Guid subscriptionGuid) where TMessage : MvxMessage
        {
            lock (this)
            {
                Dictionary<Guid, Subscription> messageSubscriptions;
                if (_subscriptions.TryGetValue(typeof(TMessage), out messageSubscriptions))
                    messageSubscriptions.Remove(subscriptionGuid);
            }
        }

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage
        {
            return CountSubscriptionsFor<TMessage>() > 0;
        }

        public int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage
        {
            lock (this)
            {
                Dictionary<Guid, Subscription> messageSubscriptions;
                return _subscriptions.TryGetValue(typeof(TMessage), out messageSubscriptions) ? messageSubscriptions.Count : 0;
            }
        }

        public bool HasSubscriptionsForTag<TMessage>(string tag) where TMessage : MvxMessage
        {
            return CountSubscriptionsForTag<TMessage>(tag) > 0;
        }

        public int CountSubscriptionsForTag<TMessage>(string tag) where TMessage : MvxMessage
        {
            lock (this)
            {
                Dictionary<Guid, Subscription> messageSubscriptions;
                return _subscriptions.TryGetValue(typeof(TMessage), out messageSubscriptions) ? messageSubscriptions.Values.Count(x => x.Tag == tag) : 0;
            }
        }

        public IList<string> GetSubscriptionTagsFor<TMessage>() where TMessage : MvxMessage
        {
            lock (this)
            {
                Dictionary<Guid, Subscription> messageSubscriptions;
                return _subscriptions.TryGetValue(typeof(TMessage), out messageSubscriptions)
                    ? messageSubscriptions.Values.Select(x => x.Tag).Distinct().ToList()
                    : new List<string>();
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            // The MvvmCross messenger logs a warning before switching to the message's runtime
            // type in this case; this stub switches silently.
            if (typeof(TMessage) == typeof(MvxMessage))
            {
                Publish(message, message.GetType());
                return;
            }
            Publish(message, typeof(TMessage));
        }

        public void Publish(MvxMessage message)
        {
            Publish(message, message.GetType());
        }

        public void Publish(MvxMessage message, Type messageType)
        {
            if (message == null)
                throw new ArgumentNullException("message");

            List<Subscription> toNotify;
            lock (this)
            {
                Dictionary<Guid, Subscription> messageSubscriptions;
                if (!_subscriptions.TryGetValue(messageType, out messageSubscriptions))
                    return;
                toNotify = messageSubscriptions.Values.ToList();
            }

            var allSucceeded = true;
            foreach (var subscription in toNotify)
                allSucceeded &= subscription.Invoke(message);

            if (!allSucceeded)
                RequestPurge(messageType);
        }

        /// <summary>
        /// This stub removes dead weak subscriptions at once, on the calling thread; the MvvmCross
        /// messenger instead schedules the purge to run later on a thread pool thread.
        /// </summary>
        public void RequestPurge(Type messageType)
        {
            lock (this)
            {
                Dictionary<Guid, Subscription> messageSubscriptions;
                if (!_subscriptions.TryGetValue(messageType, out messageSubscriptions))
                    return;
                foreach (var dead in messageSubscriptions.Values.Where(x => !x.IsAlive).Select(x => x.Id).ToList())
                    messageSubscriptions.Remove(dead);
            }
        }

        public void RequestPurgeAll()
        {
            List<Type> types;
            lock (this)
                types = _subscriptions.Keys.ToList();
            foreach (var type in types)
                RequestPurge(type);
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (Mvx.CanResolve<IMvxMessenger>())
                return;
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessenger());
        }
    }
}
