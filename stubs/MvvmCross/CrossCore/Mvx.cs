// Stand-in for MvvmCross CrossCore: the static Mvx entry point (IoC and trace).
using System;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;

namespace Cirrious.CrossCore
{
    public static class Mvx
    {
        private static IMvxIoCProvider Container
        {
            // When no container exists yet, this stub creates one on first use. MvvmCross's Mvx
            // reads the existing singleton and does not create a container for you.
            get { return MvxSimpleIoCContainer.Instance ?? MvxSimpleIoCContainer.Initialize(); }
        }

        public static bool CanResolve<TService>() where TService : class
        {
            return Container.CanResolve<TService>();
        }

        public static bool CanResolve(Type serviceType)
        {
            return Container.CanResolve(serviceType);
        }

        public static TService Resolve<TService>() where TService : class
        {
            return Container.Resolve<TService>();
        }

        public static object Resolve(Type serviceType)
        {
            return Container.Resolve(serviceType);
        }

        public static bool TryResolve<TService>(out TService service) where TService : class
        {
            return Container.TryResolve(out service);
        }

        public static bool TryResolve(Type serviceType, out object service)
        {
            return Container.TryResolve(serviceType, out service);
        }

        public static TService Create<TService>() where TService : class
        {
            return Container.Create<TService>();
        }

        public static TService GetSingleton<TService>() where TService : class
        {
            return Container.GetSingleton<TService>();
        }

        public static void RegisterSingleton<TInterface>(TInterface service) where TInterface : class
        {
            Container.RegisterSingleton(service);
        }

        public static void RegisterSingleton<TInterface>(Func<TInterface> serviceConstructor) where TInterface : class
        {
            Container.RegisterSingleton(serviceConstructor);
        }

        public static void RegisterSingleton(Type interfaceType, object service)
        {
            Container.RegisterSingleton(interfaceType, service);
        }

        public static void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            Container.RegisterType<TFrom, TTo>();
        }

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Container.RegisterType(constructor);
        }

        public static void RegisterType(Type tFrom, Type tTo)
        {
            Container.RegisterType(tFrom, tTo);
        }

        public static void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            RegisterSingleton<TInterface>(IocConstruct<TType>());
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            RegisterSingleton<TInterface>(() => IocConstruct<TType>());
        }

        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            RegisterSingleton(constructor);
        }

        public static T IocConstruct<T>() where T : class
        {
            return (T)Container.IoCConstruct(typeof(T));
        }

        public static object IocConstruct(Type type)
        {
            return Container.IoCConstruct(type);
        }

        public static void CallbackWhenRegistered<T>(Action<T> action) where T : class
        {
            Container.CallbackWhenRegistered(action);
        }

        public static void Trace(string format, params object[] args)
        {
            MvxTrace.Trace(MvxTraceLevel.Diagnostic, format, args);
        }

        public static void Trace(MvxTraceLevel level, string format, params object[] args)
        {
            MvxTrace.Trace(level, format, args);
        }

        public static void Warning(string format, params object[] args)
        {
            MvxTrace.Trace(MvxTraceLevel.Warning, format, args);
        }

        public static void Error(string format, params object[] args)
        {
            MvxTrace.Trace(MvxTraceLevel.Error, format, args);
        }

        public static void TaggedTrace(string tag, string format, params object[] args)
        {
            MvxTrace.TaggedTrace(MvxTraceLevel.Diagnostic, tag, format, args);
        }

        public static void TaggedTrace(MvxTraceLevel level, string tag, string format, params object[] args)
        {
            MvxTrace.TaggedTrace(level, tag, format, args);
        }

        public static void TaggedWarning(string tag, string format, params object[] args)
        {
            MvxTrace.TaggedTrace(MvxTraceLevel.Warning, tag, format, args);
        }

        public static void TaggedError(string tag, string format, params object[] args)
        {
            MvxTrace.TaggedTrace(MvxTraceLevel.Error, tag, format, args);
        }
    }
}
