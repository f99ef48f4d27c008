/*
 * Merges view creation, view presenting and modal hosting into one presenter. It adds separate
 * queries for the current view model and the visible view model.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using Cirrious.CrossCore.Unity.Views;

namespace Cirrious.MvvmCross.Unity.Views.Presenters
{
    public interface IMvxUnityViewPresenter
        : IMvxCanCreateUnityView, IMvxViewPresenter, IMvxUnityModalHost
    {
        IMvxViewModel GetCurrentViewModel();
        IMvxViewModel GetVisibleViewModel();
    }
}
