/*
 * Extends INotifyPropertyChanged with a get and set method pair for a user-interface-thread flag.
 * It offers three ways to raise a change: by expression, by event arguments or by property name.
 * The result enum lets an interceptor leave a change alone, force it to be raised or suppress it.
 */
using System.ComponentModel;
using System.Linq.Expressions;

namespace Cirrious.MvvmCross.ViewModels
{
    public enum MvxInpcInterceptionResult
    {
        /// <summary>
        /// This is the zero value, so an uninitialized result counts as not intercepted.
        /// </summary>
        NotIntercepted,
        RaisePropertyChanged,
        DoNotRaisePropertyChanged,
    }

    public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        bool ShouldAlwaysRaiseInpcOnUserInterfaceThread();
        void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value);
        void RaisePropertyChanged<T>(Expression<System.Func<T>> property);
        void RaisePropertyChanged(PropertyChangedEventArgs changedArgs);
        void RaisePropertyChanged(string whichProperty);
    }
}
