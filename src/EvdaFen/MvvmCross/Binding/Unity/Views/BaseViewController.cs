/*
 * Typed base for view controllers; ViewModel wraps the base property, storing any TViewModel and
 * casting it back on read.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Unity.Views;
namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
	public abstract class BaseViewController<TViewModel> : BaseViewController where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel
		{
			get { return (TViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}
	}
}
