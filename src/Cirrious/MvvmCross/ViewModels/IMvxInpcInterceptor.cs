/*
 * Inspects a property-changed notification from a sender and returns an interception result.
 */
using System.ComponentModel;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxInpcInterceptor
    {
        MvxInpcInterceptionResult Intercept(IMvxNotifyPropertyChanged sender, PropertyChangedEventArgs args);
    }
}
