/*
 * Gives a data consumer a settable view model.
 */
namespace Cirrious.MvvmCross.Views
{
    public interface IMvxView
        : Cirrious.CrossCore.Core.IMvxDataConsumer
    {
        Cirrious.MvvmCross.ViewModels.IMvxViewModel ViewModel { get; set; }
    }
}
