/*
 * Typed base for tab bar view controllers; its ViewModel reads the base property through a cast
 * and writes straight through to it.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Unity.Views;
namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
	public abstract class BaseTabBarViewController<TViewModel> : BaseTabBarViewController where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel
		{
			get { return (TViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}
	}
}
