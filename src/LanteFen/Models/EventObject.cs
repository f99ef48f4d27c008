/*
 * Wraps one event, Raised, in an object so it can be passed around and subscribed to weakly. Raise
 * invokes whatever handlers are attached. GetEvent returns the reflection EventInfo for Raised,
 * which the WeakSubscribe extension passes, together with the handler, to an MvvmCross weak
 * subscription.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Cirrious.CrossCore.WeakSubscription;

namespace LanteFen.Models
{
    public class EventObject<TEventArgs>
        where TEventArgs : EventArgs
    {
        private EventInfo _eventInfo;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler<TEventArgs> Raised;

        public void Raise(object sender, TEventArgs e)
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot lead to invoking null.
            var local = this.Raised;
            if (local != null)
            {
                local(sender, e);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventInfo GetEvent()
        {
            // Looks up Raised on the runtime type the first time and caches it; later calls return
            // the cached EventInfo.
            return this._eventInfo ?? (this._eventInfo = this.GetType().GetEvent("Raised"));
        }
    }

    public static class EventObjectExtensionMethods
    {
        public static MvxWeakEventSubscription<EventObject<TEventArgs>, TEventArgs> WeakSubscribe<TEventArgs>(
            this EventObject<TEventArgs> source, EventHandler<TEventArgs> eventHandler) where TEventArgs : EventArgs
        {
            return new MvxWeakEventSubscription<EventObject<TEventArgs>, TEventArgs>(source, source.GetEvent(),
                eventHandler);
        }
    }
}
