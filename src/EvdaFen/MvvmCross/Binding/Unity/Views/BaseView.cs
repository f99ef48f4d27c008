/*
 * Gives BaseView a ViewModel typed as TViewModel, cast on read from the base property.
 */
using Cirrious.MvvmCross.ViewModels;
namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
	public abstract class BaseView<TViewModel> : BaseView where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel
		{
			get { return (TViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}
	}
}
