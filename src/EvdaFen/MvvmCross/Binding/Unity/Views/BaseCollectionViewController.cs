/*
 * Typed base for collection view controllers: ViewModel hides the untyped base property and casts
 * on read, throwing InvalidCastException if another view-model type was stored.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Unity.Views;
namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
	public abstract class BaseCollectionViewController<TViewModel> : BaseCollectionViewController where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel
		{
			get { return (TViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}
	}
}
