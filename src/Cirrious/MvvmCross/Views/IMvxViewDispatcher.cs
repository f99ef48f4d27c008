/*
 * Adds to a main-thread dispatcher the showing of view model requests and presentation changes,
 * each returning a bool.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.Core;

namespace Cirrious.MvvmCross.Views
{
    public interface IMvxViewDispatcher
        : IMvxMainThreadDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);

        bool ChangePresentation(MvxPresentationHint hint);
    }
}
