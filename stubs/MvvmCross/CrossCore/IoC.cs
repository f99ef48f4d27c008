// Stand-in for MvvmCross CrossCore: the IoC container that constructs and injects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Exceptions;

namespace Cirrious.CrossCore.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type tInterface, Type tConstruct);
        T Create<T>() where T : class;
        T GetSingleton<T>() where T : class;
        void CallbackWhenRegistered<T>(Action<T> action) where T : class;
        object IoCConstruct(Type type);
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class MvxInjectAttribute : Attribute
    {
    }

    public class MvxSimpleIoCContainer : MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
    {
        public static IMvxIoCProvider Initialize()
        {
            if (Instance != null)
                return Instance;
            return new MvxSimpleIoCContainer();
        }

        private interface IResolver
        {
            object Resolve();
            bool Singleton { get; }
        }

        private class ConstructingResolver : IResolver
        {
            private readonly Type _type;
            private readonly MvxSimpleIoCContainer _parent;
            public ConstructingResolver(Type type, MvxSimpleIoCContainer parent) { _type = type; _parent = parent; }
            public object Resolve() { return _parent.IoCConstruct(_type); }
            public bool Singleton { get { return false; } }
        }

        private class FuncResolver : IResolver
        {
            private readonly Func<object> _constructor;
            public FuncResolver(Func<object> constructor) { _constructor = constructor; }
            public object Resolve() { return _constructor(); }
            public bool Singleton { get { return false; } }
        }

        private class SingletonResolver : IResolver
        {
            private readonly object _theObject;
            public SingletonResolver(object theObject) { _theObject = theObject; }
            public object Resolve() { return _theObject; }
            public bool Singleton { get { return true; } }
        }

        private class ConstructingSingletonResolver : IResolver
        {
            private readonly object _syncObject = new object();
            private readonly Func<object> _constructor;
            private object _theObject;
            public ConstructingSingletonResolver(Func<object> constructor) { _constructor = constructor; }
            public object Resolve()
            {
                if (_theObject != null)
                    return _theObject;
                lock (_syncObject)
                {
                    if (_theObject == null)
                        _theObject = _constructor();
                }
                return _theObject;
            }
            public bool Singleton { get { return true; } }
        }

        private readonly Dictionary<Type, IResolver> _resolvers = new Dictionary<Type, IResolver>();
        private readonly Dictionary<Type, List<Action>> _waiters = new Dictionary<Type, List<Action>>();
        private readonly object _lockObject = new object();
        private readonly List<Type> _resolving = new List<Type>();

        public bool CanResolve<T>() where T : class { return CanResolve(typeof(T)); }

        public bool CanResolve(Type type)
        {
            lock (_lockObject)
                return _resolvers.ContainsKey(type);
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            object item;
            var toReturn = TryResolve(typeof(T), out item);
            resolved = (T)item;
            return toReturn;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            lock (_lockObject)
                return InternalTryResolve(type, out resolved);
        }

        public T Resolve<T>() where T : class { return (T)Resolve(typeof(T)); }

        public object Resolve(Type t)
        {
            lock (_lockObject)
            {
                object resolved;
                if (!InternalTryResolve(t, out resolved))
                    throw new MvxException("Failed to resolve type {0}", t.FullName);
                return resolved;
            }
        }

        public T GetSingleton<T>() where T : class
        {
            lock (_lockObject)
            {
                IResolver resolver;
                object resolved;
                if (!_resolvers.TryGetValue(typeof(T), out resolver) || !resolver.Singleton || !InternalTryResolve(typeof(T), out resolved))
                    throw new MvxException("Failed to resolve singleton {0}", typeof(T).FullName);
                return (T)resolved;
            }
        }

        public T Create<T>() where T : class
        {
            lock (_lockObject)
            {
                IResolver resolver;
                object resolved;
                if (!_resolvers.TryGetValue(typeof(T), out resolver) || resolver.Singleton || !InternalTryResolve(typeof(T), out resolved))
                    throw new MvxException("Failed to create {0}", typeof(T).FullName);
                return (T)resolved;
            }
        }

        public void RegisterType<TInterface, TToConstruct>() where TInterface : class where TToConstruct : class, TInterface
        {
            RegisterType(typeof(TInterface), typeof(TToConstruct));
        }

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            InternalSetResolver(typeof(TInterface), new FuncResolver(constructor));
        }

        public void RegisterType(Type tInterface, Type tConstruct)
        {
            InternalSetResolver(tInterface, new ConstructingResolver(tConstruct, this));
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), theObject);
        }

        public void RegisterSingleton(Type tInterface, object theObject)
        {
            InternalSetResolver(tInterface, new SingletonResolver(theObject));
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            InternalSetResolver(typeof(TInterface), new ConstructingSingletonResolver(() => theConstructor()));
        }

        public void CallbackWhenRegistered<T>(Action<T> action) where T : class
        {
            lock (_lockObject)
            {
                if (!_resolvers.ContainsKey(typeof(T)))
                {
                    List<Action> actions;
                    if (!_waiters.TryGetValue(typeof(T), out actions))
                        _waiters[typeof(T)] = actions = new List<Action>();
                    actions.Add(() => action(Resolve<T>()));
                    return;
                }
            }
            action(Resolve<T>());
        }

        public object IoCConstruct(Type type)
        {
            // Constructors are tried from most parameters to fewest, and the first one whose
            // parameters all resolve, or are optional, is used. MvvmCross's container takes only
            // the first public constructor and throws when one of its parameters cannot be
            // resolved.
            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public)
                .OrderByDescending(c => c.GetParameters().Length);
            Exception lastError = null;
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var arguments = new List<object>();
                var ok = true;
                foreach (var parameter in parameters)
                {
                    object argument;
                    if (TryResolve(parameter.ParameterType, out argument))
                        arguments.Add(argument);
                    else if (parameter.IsOptional)
                        arguments.Add(parameter.DefaultValue);
                    else
                    {
                        ok = false;
                        break;
                    }
                }
                if (!ok)
                    continue;
                try
                {
                    var toReturn = constructor.Invoke(arguments.ToArray());
                    InjectProperties(toReturn);
                    return toReturn;
                }
                catch (TargetInvocationException exception)
                {
                    lastError = exception.InnerException;
                    throw new MvxException(lastError, "Failed to construct {0}", type.Name);
                }
            }
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            throw new MvxException("Failed to construct and initialize object of type {0} - no constructor whose parameters can all be resolved", type.FullName);
        }

        private void InjectProperties(object toReturn)
        {
            var properties = toReturn.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanWrite && p.GetCustomAttributes(typeof(MvxInjectAttribute), true).Any());
            foreach (var property in properties)
            {
                object value;
                if (TryResolve(property.PropertyType, out value))
                    property.SetValue(toReturn, value, null);
            }
        }

        private bool InternalTryResolve(Type type, out object resolved)
        {
            IResolver resolver;
            if (!_resolvers.TryGetValue(type, out resolver))
            {
                resolved = type.IsValueType ? Activator.CreateInstance(type) : null;
                return false;
            }
            if (_resolving.Contains(type))
                throw new MvxException("Recursive resolve of {0}", type.FullName);
            _resolving.Add(type);
            try
            {
                resolved = resolver.Resolve();
                return true;
            }
            finally
            {
                _resolving.Remove(type);
            }
        }

        private void InternalSetResolver(Type tInterface, IResolver resolver)
        {
            List<Action> actions;
            lock (_lockObject)
            {
                _resolvers[tInterface] = resolver;
                if (_waiters.TryGetValue(tInterface, out actions))
                    _waiters.Remove(tInterface);
            }
            if (actions != null)
                foreach (var action in actions)
                    action();
        }
    }
}
