/*
 * Extension methods that turn a view-model type with parameters, a request or an existing view
 * model into a Unity view. A parameter object is flattened to a string dictionary, wrapped in a
 * bundle and then in a request marked as a user action. Every path ends in the
 * IMvxUnityViewCreator resolved from the container at call time, so that creator must be
 * registered before any of these methods run.
 */
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Unity.Views
{
	public static class MvxCanCreateUnityViewExtensionMethods
	{
		public static IMvxUnityView CreateViewControllerFor<TTargetViewModel> (
			this IMvxCanCreateUnityView view, object parameterObject)
			where TTargetViewModel : class, IMvxViewModel
		{

			// A null parameter object becomes a null dictionary, which is then passed to the
			// bundle.
			return view.CreateViewControllerFor<TTargetViewModel> (parameterObject != null
				? parameterObject.ToSimplePropertyDictionary ()
				: null);
		}

		public static IMvxUnityView CreateViewControllerFor<TTargetViewModel> (
			this IMvxCanCreateUnityView view, IDictionary<string, string> parameterValues = null)
			where TTargetViewModel : class, IMvxViewModel
		{

			var bundle = new MvxBundle (parameterValues);
			var request = new MvxViewModelRequest<TTargetViewModel> (bundle, null, MvxRequestedBy.UserAction);
			return view.CreateViewControllerFor (request);
		}

		public static IMvxUnityView CreateViewControllerFor<TTargetViewModel> (
			this IMvxCanCreateUnityView view, MvxViewModelRequest request)
			where TTargetViewModel : class, IMvxViewModel
		{

			// The type argument is not read here, so the request alone decides which view is
			// created.
			var unityViewCreator = 
				Mvx.Resolve<IMvxUnityViewCreator>();
			return unityViewCreator.CreateView (request);
		}

		public static IMvxUnityView CreateViewControllerFor (this IMvxCanCreateUnityView view, MvxViewModelRequest request)
		{
			var unityViewCreator = 
				Mvx.Resolve<IMvxUnityViewCreator>();
			return unityViewCreator.CreateView (request);
		}

		public static IMvxUnityView CreateViewControllerFor (this IMvxCanCreateUnityView view, IMvxViewModel viewModel)
		{
			var unityViewCreator = 
				Mvx.Resolve<IMvxUnityViewCreator>();
			return unityViewCreator.CreateView (viewModel);
		}
	}
}
