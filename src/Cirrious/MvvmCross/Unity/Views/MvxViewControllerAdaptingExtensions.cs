/*
 * Wraps an event-source view controller in a view controller adapter and a binding adapter, both
 * built directly from the view.
 */
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Unity.Views;

namespace Cirrious.MvvmCross.Unity.Views
{
	public static class MvxViewControllerAdaptingExtensions
	{
		public static void AdaptForBinding (this IMvxEventSourceViewController view)
		{
			var bindableHolder = new MvxViewControllerAdapter(view);
			var bindableViewHolder = new MvxBindingViewControllerAdapter(view);
		}
	}
}
