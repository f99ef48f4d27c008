/*
 * Merges binding-context ownership, view creation, the view contract and the data-consumer
 * contract into one Unity view type. That type also holds a settable view model request.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Unity.Views
{
    public interface IMvxUnityView
        : IMvxBindingContextOwner, IMvxCanCreateUnityView, IMvxView, IMvxDataConsumer
    {
        MvxViewModelRequest Request { get; set; }
    }
}
