// Stand-in for MvvmCross CrossCore: singletons, the main-thread dispatcher and small core types.
using System;
using System.Collections.Generic;
using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.Platform;

namespace Cirrious.CrossCore.Core
{
    public abstract class MvxSingleton : IDisposable
    {
        private static readonly List<MvxSingleton> Singletons = new List<MvxSingleton>();

        protected MvxSingleton()
        {
            lock (Singletons)
                Singletons.Add(this);
        }

        ~MvxSingleton()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }

        public static void ClearAllSingletons()
        {
            List<MvxSingleton> toDispose;
            lock (Singletons)
            {
                toDispose = new List<MvxSingleton>(Singletons);
                Singletons.Clear();
            }
            foreach (var singleton in toDispose)
                singleton.Dispose();
        }
    }

    public abstract class MvxSingleton<TInterface> : MvxSingleton where TInterface : class
    {
        public static TInterface Instance { get; private set; }

        protected MvxSingleton()
        {
            if (Instance != null)
                throw new MvxException("You cannot create more than one instance of MvxSingleton<{0}>", typeof(TInterface).Name);
            Instance = this as TInterface;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && ReferenceEquals(Instance, this))
                Instance = null;
            base.Dispose(isDisposing);
        }
    }

    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action);
    }

    public abstract class MvxMainThreadDispatcher : MvxSingleton<IMvxMainThreadDispatcher>
    {
        protected static void ExceptionMaskedAction(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                var inner = exception is System.Reflection.TargetInvocationException && exception.InnerException != null
                    ? exception.InnerException : exception;
                MvxTrace.Trace(MvxTraceLevel.Error, "Exception masked {0}", inner.ToLongString());
            }
        }
    }

    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }

    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
