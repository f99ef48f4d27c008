// Stand-in for MvvmCross CrossCore: weak event subscriptions (WeakSubscribe).
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;

namespace Cirrious.CrossCore.WeakSubscription
{
    /// <summary>
    /// Subscribes to a source's event while holding the handler's target weakly, as MvvmCross does:
    /// the handler stops being called once its target is collected, and Dispose unsubscribes.
    /// </summary>
    public class MvxWeakEventSubscription<TSource, TEventArgs> : IDisposable
        where TSource : class
    {
        private readonly WeakReference _targetReference;
        private readonly WeakReference _sourceReference;
        private readonly MethodInfo _eventHandlerMethodInfo;
        private readonly EventInfo _sourceEventInfo;
        private readonly Delegate _ourEventHandler;
        private bool _subscribed;

        public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler<TEventArgs> targetEventHandler)
            : this(source, typeof(TSource).GetEvent(sourceEventName) ?? FindEvent(source, sourceEventName), targetEventHandler)
        {
        }

        public MvxWeakEventSubscription(TSource source, EventInfo sourceEventInfo, EventHandler<TEventArgs> targetEventHandler)
            : this(source, sourceEventInfo, (Delegate)targetEventHandler)
        {
        }

        protected MvxWeakEventSubscription(TSource source, EventInfo sourceEventInfo, Delegate targetEventHandler)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (sourceEventInfo == null)
                throw new ArgumentNullException("sourceEventInfo", "missing source event info in MvxWeakEventSubscription");

            _eventHandlerMethodInfo = targetEventHandler.Method;
            _targetReference = new WeakReference(targetEventHandler.Target);
            _sourceReference = new WeakReference(source);
            _sourceEventInfo = sourceEventInfo;
            _ourEventHandler = CreateEventHandler(sourceEventInfo.EventHandlerType);
            AddEventHandler();
        }

        private static EventInfo FindEvent(TSource source, string name)
        {
            return source == null ? null : source.GetType().GetEvent(name);
        }

        private Delegate CreateEventHandler(Type handlerType)
        {
            var method = GetType().GetMethod("OnSourceEvent", BindingFlags.Instance | BindingFlags.NonPublic);
            return Delegate.CreateDelegate(handlerType, this, method);
        }

        protected void OnSourceEvent(object sender, TEventArgs e)
        {
            var target = _targetReference.Target;
            // A static handler, whose target is always null, is still called here. MvvmCross's
            // subscription treats a null target as collected and unsubscribes.
            if (target != null || _eventHandlerMethodInfo.IsStatic)
                _eventHandlerMethodInfo.Invoke(target, new object[] { sender, e });
            else
                RemoveEventHandler();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                RemoveEventHandler();
        }

        private void RemoveEventHandler()
        {
            if (!_subscribed)
                return;
            var source = (TSource)_sourceReference.Target;
            if (source != null)
            {
                _sourceEventInfo.RemoveEventHandler(source, _ourEventHandler);
                _subscribed = false;
            }
        }

        private void AddEventHandler()
        {
            if (_subscribed)
                throw new InvalidOperationException("Should not call _subscribed twice");
            var source = (TSource)_sourceReference.Target;
            if (source != null)
            {
                _sourceEventInfo.AddEventHandler(source, _ourEventHandler);
                _subscribed = true;
            }
        }
    }

    public class MvxWeakEventSubscription<TSource> : MvxWeakEventSubscription<TSource, EventArgs>
        where TSource : class
    {
        public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler targetEventHandler)
            : base(source, typeof(TSource).GetEvent(sourceEventName) ?? source.GetType().GetEvent(sourceEventName), targetEventHandler)
        {
        }

        public MvxWeakEventSubscription(TSource source, EventInfo sourceEventInfo, EventHandler targetEventHandler)
            : base(source, sourceEventInfo, targetEventHandler)
        {
        }
    }

    public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        private static readonly EventInfo PropertyChangedEventInfo = typeof(INotifyPropertyChanged).GetEvent("PropertyChanged");

        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, PropertyChangedEventInfo, targetEventHandler)
        {
        }
    }

    public class MvxNamedNotifyPropertyChangedEventSubscription<T> : MvxNotifyPropertyChangedEventSubscription
    {
        private readonly string _propertyName;
        private readonly EventHandler<PropertyChangedEventArgs> _handler;

        public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : this(source, GetPropertyName(property), targetEventHandler)
        {
        }

        public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, string propertyName, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : this(source, propertyName, new Filter(propertyName, targetEventHandler))
        {
        }

        private MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, string propertyName, Filter filter)
            : base(source, filter.Handle)
        {
            _propertyName = propertyName;
            _keepAlive = filter;
        }

        private readonly Filter _keepAlive;

        private class Filter
        {
            private readonly string _propertyName;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;

            public Filter(string propertyName, EventHandler<PropertyChangedEventArgs> handler)
            {
                _propertyName = propertyName;
                _target = new WeakReference(handler.Target);
                _method = handler.Method;
            }

            public void Handle(object sender, PropertyChangedEventArgs e)
            {
                if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _propertyName)
                    return;
                var target = _target.Target;
                // Once the handler's target is collected, the event is just ignored. The wrapping
                // subscription stays attached to the source until Dispose, because _keepAlive
                // holds this filter alive. In MvvmCross, the next matching event after collection
                // removes the subscription.
                if (target != null || _method.IsStatic)
                    _method.Invoke(target, new object[] { sender, e });
            }
        }

        private static string GetPropertyName(Expression<Func<T>> property)
        {
            var body = property.Body;
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            var member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("WeakSubscribe expects a property expression", "property");
            return member.Member.Name;
        }
    }

    public class MvxCanExecuteChangedEventSubscription : MvxWeakEventSubscription<ICommand, EventArgs>
    {
        private static readonly EventInfo CanExecuteChangedEventInfo = typeof(ICommand).GetEvent("CanExecuteChanged");

        public MvxCanExecuteChangedEventSubscription(ICommand source, EventHandler<EventArgs> eventHandler)
            : base(source, CanExecuteChangedEventInfo, eventHandler)
        {
        }
    }

    public class MvxNotifyCollectionChangedEventSubscription : MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>
    {
        private static readonly EventInfo CollectionChangedEventInfo = typeof(INotifyCollectionChanged).GetEvent("CollectionChanged");

        public MvxNotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
            : base(source, CollectionChangedEventInfo, eventHandler)
        {
        }
    }

    public static class MvxWeakSubscriptionExtensionMethods
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
        }

        public static MvxNamedNotifyPropertyChangedEventSubscription<T> WeakSubscribe<T>(this INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNamedNotifyPropertyChangedEventSubscription<T>(source, property, eventHandler);
        }

        public static MvxNamedNotifyPropertyChangedEventSubscription<object> WeakSubscribe(this INotifyPropertyChanged source, string property, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNamedNotifyPropertyChangedEventSubscription<object>(source, property, eventHandler);
        }

        public static MvxNotifyCollectionChangedEventSubscription WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
        {
            return new MvxNotifyCollectionChangedEventSubscription(source, eventHandler);
        }

        public static MvxCanExecuteChangedEventSubscription WeakSubscribe(this ICommand source, EventHandler<EventArgs> eventHandler)
        {
            return new MvxCanExecuteChangedEventSubscription(source, eventHandler);
        }

        public static MvxWeakEventSubscription<TSource> WeakSubscribe<TSource>(this TSource source, string eventName, EventHandler eventHandler)
            where TSource : class
        {
            return new MvxWeakEventSubscription<TSource>(source, eventName, eventHandler);
        }

        public static MvxWeakEventSubscription<TSource, TEventArgs> WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler)
            where TSource : class
        {
            return new MvxWeakEventSubscription<TSource, TEventArgs>(source, eventName, eventHandler);
        }
    }
}

namespace Cirrious.MvvmCross.ExtensionMethods.WeakSubscription
{
    using Cirrious.CrossCore.WeakSubscription;

    /// <summary>
    /// The same weak property subscription under the namespace older views import.
    /// </summary>
    public static class MvxWeakSubscriptionExtensionMethods
    {
        public static MvxNamedNotifyPropertyChangedEventSubscription<T> WeakSubscribe<T>(this INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNamedNotifyPropertyChangedEventSubscription<T>(source, property, eventHandler);
        }
    }
}
