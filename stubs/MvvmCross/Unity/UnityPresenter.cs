// Stand-in for the MvvmCross Unity port: view creation from [MvxUnityView] prefabs, the presenter and the view dispatcher.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using UnityEngine;

namespace Cirrious.MvvmCross.Unity.Views
{
    /// <summary>
    /// Finds the view class of a view model and builds it: the prefab named by the class's
    /// [MvxUnityView] url is loaded through Resources.Load and instantiated, and the view component
    /// on it receives the request.
    /// </summary>
    public class MvxUnityViewsContainer : MvxViewsContainer, IMvxUnityViewCreator, IMvxCurrentRequest
    {
        public MvxViewModelRequest CurrentRequest { get; private set; }

        public IMvxUnityView CreateView(MvxViewModelRequest request)
        {
            try
            {
                CurrentRequest = request;
                var viewType = GetViewType(request.ViewModelType);
                if (viewType == null)
                    throw new MvxException("View Type not found for " + request.ViewModelType);
                var view = CreateViewOfType(viewType, request);
                view.Request = request;
                return view;
            }
            finally
            {
                CurrentRequest = null;
            }
        }

        public IMvxUnityView CreateView(IMvxViewModel viewModel)
        {
            var request = new MvxViewModelInstanceRequest(viewModel);
            var view = CreateView(request);
            return view;
        }

        protected virtual IMvxUnityView CreateViewOfType(Type viewType, MvxViewModelRequest request)
        {
            var gameObject = MvxUnityViewLoader.InstantiateViewObject(viewType);
            var view = gameObject.GetComponent(viewType) as IMvxUnityView;
            if (view == null)
                view = gameObject.AddComponent(viewType) as IMvxUnityView;
            if (view == null)
                throw new MvxException("View type {0} is not an IMvxUnityView", viewType.Name);
            return view;
        }
    }

    public static class MvxUnityViewLoader
    {
        public static string PrefabPathFor(Type viewType)
        {
            var attribute = viewType.GetCustomAttributes(typeof(MvxUnityViewAttribute), true).OfType<MvxUnityViewAttribute>().FirstOrDefault();
            return attribute != null ? attribute.Url : viewType.Name;
        }

        public static GameObject InstantiateViewObject(Type viewType)
        {
            return InstantiatePrefab(PrefabPathFor(viewType), viewType.Name);
        }

        public static GameObject InstantiatePrefab(string path, string fallbackName)
        {
            var prefab = Resources.Load(path) as GameObject;
            if (prefab == null)
            {
                Mvx.Warning("Prefab not found at {0}", path);
                return new GameObject(fallbackName);
            }
            return (GameObject)UnityEngine.Object.Instantiate(prefab);
        }
    }
}

namespace Cirrious.MvvmCross.Unity.Views.Presenters
{
    /// <summary>
    /// Shows each requested view: modal views stack above the current one, any other view replaces
    /// the current one; a close hint disposes and destroys the view of that view model.
    /// </summary>
    public class MvxUnityViewPresenter : IMvxUnityViewPresenter
    {
        private readonly List<IMvxUnityView> _views = new List<IMvxUnityView>();
        private readonly List<IMvxUnityView> _modalViews = new List<IMvxUnityView>();

        public Transform Root { get; set; }

        public virtual void Show(MvxViewModelRequest request)
        {
            var view = this.CreateViewControllerFor(request);
            Show(view);
        }

        public virtual void Show(IMvxUnityView view)
        {
            if (view is IMvxModalUnityView)
            {
                PresentModalViewController(view, false);
                return;
            }
            foreach (var previous in _views.ToList())
                Hide(previous);
            _views.Add(view);
            Attach(view);
            LoadAndAppear(view);
        }

        public virtual bool PresentModalViewController(IMvxUnityView view, bool animated)
        {
            _modalViews.Add(view);
            Attach(view);
            LoadAndAppear(view);
            return true;
        }

        public virtual void NativeModalViewControllerDisappearedOnItsOwn()
        {
            if (_modalViews.Count > 0)
                _modalViews.RemoveAt(_modalViews.Count - 1);
        }

        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
            var closeHint = hint as MvxClosePresentationHint;
            if (closeHint != null)
            {
                Close(closeHint.ViewModelToClose);
                return;
            }
            MvxTrace.Warning("Hint ignored {0}", hint == null ? "null" : hint.GetType().Name);
        }

        public virtual void Close(IMvxViewModel toClose)
        {
            var view = _modalViews.LastOrDefault(v => v.ViewModel == toClose) ?? _views.LastOrDefault(v => v.ViewModel == toClose);
            if (view == null)
            {
                MvxTrace.Warning("Ignoring close for viewmodel - no view shown for {0}", toClose == null ? "null" : toClose.GetType().Name);
                return;
            }
            _modalViews.Remove(view);
            _views.Remove(view);
            Hide(view);
            var controller = view as UIViewController;
            if (controller != null)
            {
                controller.Dispose();
                UnityEngine.Object.Destroy(controller.gameObject);
            }
        }

        public IMvxViewModel GetCurrentViewModel()
        {
            var view = _views.LastOrDefault();
            return view == null ? null : view.ViewModel;
        }

        public IMvxViewModel GetVisibleViewModel()
        {
            var view = _modalViews.LastOrDefault() ?? _views.LastOrDefault();
            return view == null ? null : view.ViewModel;
        }

        private void Attach(IMvxUnityView view)
        {
            var component = view as Component;
            if (component != null && Root != null)
                component.transform.parent = Root;
        }

        private static void LoadAndAppear(IMvxUnityView view)
        {
            var controller = view as UIViewController;
            if (controller == null)
                return;
            controller.LoadViewIfNeeded();
            controller.Appear(false);
        }

        private static void Hide(IMvxUnityView view)
        {
            var controller = view as UIViewController;
            if (controller != null)
                controller.Disappear(false);
        }
    }

    public class MvxUnityViewDispatcher : MvxUnityUIThreadDispatcher, IMvxViewDispatcher
    {
        private readonly IMvxViewPresenter _presenter;

        public MvxUnityViewDispatcher(IMvxViewPresenter presenter, Action<Action> dispatcher)
            : base(dispatcher)
        {
            _presenter = presenter;
        }

        public bool ShowViewModel(MvxViewModelRequest request)
        {
            return RequestMainThreadAction(() => _presenter.Show(request));
        }

        public bool ChangePresentation(MvxPresentationHint hint)
        {
            return RequestMainThreadAction(() => _presenter.ChangePresentation(hint));
        }
    }
}
