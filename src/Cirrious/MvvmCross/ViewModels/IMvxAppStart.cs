/*
 * Starts the application, with an optional hint object that defaults to null.
 */
namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }
}
