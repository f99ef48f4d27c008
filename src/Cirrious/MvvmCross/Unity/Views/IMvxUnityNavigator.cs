/*
 * Navigates to a view model request and closes a given view model.
 */
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Unity.Views
{
    public interface IMvxUnityNavigator
    {
        void NavigateTo(MvxViewModelRequest request);
        void Close(IMvxViewModel toClose);
    }
}
