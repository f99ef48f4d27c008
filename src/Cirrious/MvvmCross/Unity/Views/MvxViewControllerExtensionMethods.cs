/*
 * Gives a Unity view's creation step a way to get its view model. LoadViewModel fills a missing
 * request from the current request and returns a ready instance if the request carries one.
 * Otherwise it loads one through the registered loader.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Exceptions;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Unity.Views
{
	public static class MvxViewControllerExtensionMethods
	{
		public static void OnViewCreate (this IMvxUnityView unityView)
		{
			unityView.OnViewCreate(() => LoadViewModel(unityView));
		}

		private static IMvxViewModel LoadViewModel (this IMvxUnityView unityView, IMvxBundle savedState = null)
		{
			if (unityView.Request == null) {
				unityView.Request = Mvx.Resolve<IMvxCurrentRequest> ().CurrentRequest;
			}

			var instanceRequest = unityView.Request as MvxViewModelInstanceRequest;

			if (instanceRequest != null) {
				return instanceRequest.ViewModelInstance;
			}

			var viewModelLoader = Mvx.Resolve<IMvxViewModelLoader> ();
			var viewModel = viewModelLoader.LoadViewModel (unityView.Request, savedState);
			if (viewModel == null) {
				// A null result from the loader fails here, and the message names the requested
				// view-model type.
				throw new MvxException ("ViewModel not loaded for " + unityView.Request.ViewModelType);
			}
			return viewModel;
		}
	}
}
