/*
 * Creates a view from either a view model request or an existing view model, and exposes the
 * current request.
 */
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Unity.Views
{
    public interface IMvxUnityViewCreator
        : IMvxCurrentRequest
    {
        IMvxUnityView CreateView(MvxViewModelRequest request);
        IMvxUnityView CreateView(IMvxViewModel viewModel);
    }
}
