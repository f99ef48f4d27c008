/*
 * Gives a collection cell a typed view model, kept in the base property so both views share one
 * value.
 */
using Cirrious.MvvmCross.ViewModels;

namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
    public abstract class BaseCollectionViewCell<TViewModel>
        : BaseCollectionViewCell
        where TViewModel : class, IMvxViewModel
    {
        protected BaseCollectionViewCell()
        {
        }

        public new TViewModel ViewModel
        {
            // A view model of another type throws InvalidCastException; null passes through.
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
