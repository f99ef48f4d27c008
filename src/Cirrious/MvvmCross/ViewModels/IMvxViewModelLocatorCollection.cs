/*
 * Finds the view model locator to use for a request.
 */
namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxViewModelLocatorCollection
    {
        IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request);
    }
}
