// Stand-in for the MvvmCross Unity port: view controllers (MonoBehaviours) with their lifecycle and binding context.
using System;
using System.Runtime.CompilerServices;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Unity.Views;
using UnityEngine;

namespace Cirrious.CrossCore.Unity.Views
{
    /// <summary>
    /// Per-instance state kept outside the component's fields, so that copying a component
    /// (Instantiate of a prefab) never shares a binding context or event handlers with the original.
    /// </summary>
    internal class MvxUnityViewState
    {
        private static readonly ConditionalWeakTable<object, MvxUnityViewState> States = new ConditionalWeakTable<object, MvxUnityViewState>();

        public static MvxUnityViewState For(object view)
        {
            return States.GetValue(view, key => new MvxUnityViewState());
        }

        public bool Initialized;
        public bool IsViewLoaded;
        public bool IsDisposed;
        public bool IsVisible;
        public IMvxBindingContext BindingContext;
        public MvxViewModelRequest Request;
        public EventHandler ViewDidLoadCalled;
        public EventHandler<MvxValueEventArgs<bool>> ViewWillAppearCalled;
        public EventHandler<MvxValueEventArgs<bool>> ViewDidAppearCalled;
        public EventHandler<MvxValueEventArgs<bool>> ViewWillDisappearCalled;
        public EventHandler<MvxValueEventArgs<bool>> ViewDidDisappearCalled;
        public EventHandler DisposeCalled;
    }

    public interface IMvxEventSourceViewController
    {
        event EventHandler ViewDidLoadCalled;
        event EventHandler<MvxValueEventArgs<bool>> ViewWillAppearCalled;
        event EventHandler<MvxValueEventArgs<bool>> ViewDidAppearCalled;
        event EventHandler<MvxValueEventArgs<bool>> ViewWillDisappearCalled;
        event EventHandler<MvxValueEventArgs<bool>> ViewDidDisappearCalled;
        event EventHandler DisposeCalled;
    }

    /// <summary>
    /// A view controller living on a GameObject: ViewDidLoad runs once (from the presenter, or at
    /// Start for one placed in the scene), the appear/disappear calls follow, and destroying the
    /// object disposes it.
    /// </summary>
    public class UIViewController : MonoBehaviour
    {
        internal MvxUnityViewState ViewState
        {
            get { return MvxUnityViewState.For(this); }
        }

        public bool IsViewLoaded
        {
            get { return ViewState.IsViewLoaded; }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            LoadViewIfNeeded();
        }

        protected virtual void OnDestroy()
        {
            Dispose();
        }

        public void LoadViewIfNeeded()
        {
            var state = ViewState;
            if (state.IsViewLoaded || state.IsDisposed)
                return;
            state.IsViewLoaded = true;
            ViewDidLoad();
        }

        protected virtual void ViewDidLoad()
        {
        }

        public virtual void ViewWillAppear(bool animated)
        {
        }

        public virtual void ViewDidAppear(bool animated)
        {
        }

        public virtual void ViewWillDisappear(bool animated)
        {
        }

        public virtual void ViewDidDisappear(bool animated)
        {
        }

        internal void Appear(bool animated)
        {
            var state = ViewState;
            if (state.IsVisible || state.IsDisposed)
                return;
            ViewWillAppear(animated);
            state.IsVisible = true;
            ViewDidAppear(animated);
        }

        internal void Disappear(bool animated)
        {
            var state = ViewState;
            if (!state.IsVisible || state.IsDisposed)
                return;
            ViewWillDisappear(animated);
            state.IsVisible = false;
            ViewDidDisappear(animated);
        }

        public void Dispose()
        {
            var state = ViewState;
            if (state.IsDisposed)
                return;
            state.IsDisposed = true;
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class MvxEventSourceViewController : UIViewController, IMvxEventSourceViewController
    {
        protected override void ViewDidLoad()
        {
            base.ViewDidLoad();
            Raise(ViewState.ViewDidLoadCalled);
        }

        public override void ViewWillAppear(bool animated)
        {
            base.ViewWillAppear(animated);
            Raise(ViewState.ViewWillAppearCalled, animated);
        }

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
            Raise(ViewState.ViewDidAppearCalled, animated);
        }

        public override void ViewWillDisappear(bool animated)
        {
            base.ViewWillDisappear(animated);
            Raise(ViewState.ViewWillDisappearCalled, animated);
        }

        public override void ViewDidDisappear(bool animated)
        {
            base.ViewDidDisappear(animated);
            Raise(ViewState.ViewDidDisappearCalled, animated);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Raise(ViewState.DisposeCalled);
            base.Dispose(disposing);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void Raise(EventHandler<MvxValueEventArgs<bool>> handler, bool value)
        {
            if (handler != null)
                handler(this, new MvxValueEventArgs<bool>(value));
        }

        public event EventHandler ViewDidLoadCalled
        {
            add { ViewState.ViewDidLoadCalled += value; }
            remove { ViewState.ViewDidLoadCalled -= value; }
        }

        public event EventHandler<MvxValueEventArgs<bool>> ViewWillAppearCalled
        {
            add { ViewState.ViewWillAppearCalled += value; }
            remove { ViewState.ViewWillAppearCalled -= value; }
        }

        public event EventHandler<MvxValueEventArgs<bool>> ViewDidAppearCalled
        {
            add { ViewState.ViewDidAppearCalled += value; }
            remove { ViewState.ViewDidAppearCalled -= value; }
        }

        public event EventHandler<MvxValueEventArgs<bool>> ViewWillDisappearCalled
        {
            add { ViewState.ViewWillDisappearCalled += value; }
            remove { ViewState.ViewWillDisappearCalled -= value; }
        }

        public event EventHandler<MvxValueEventArgs<bool>> ViewDidDisappearCalled
        {
            add { ViewState.ViewDidDisappearCalled += value; }
            remove { ViewState.ViewDidDisappearCalled -= value; }
        }

        public event EventHandler DisposeCalled
        {
            add { ViewState.DisposeCalled += value; }
            remove { ViewState.DisposeCalled -= value; }
        }
    }
}

namespace Cirrious.MvvmCross.Unity.Views
{
    using Cirrious.CrossCore.Unity.Views;
    using Cirrious.MvvmCross.Views;

    public interface IMvxCanCreateUnityView
    {
    }

    public interface IMvxModalUnityView
    {
    }

    public interface IMvxUnityModalHost
    {
        bool PresentModalViewController(IMvxUnityView view, bool animated);
        void NativeModalViewControllerDisappearedOnItsOwn();
    }

    public class MvxBaseViewControllerAdapter
    {
        private readonly IMvxEventSourceViewController _eventSource;

        protected MvxBaseViewControllerAdapter(IMvxEventSourceViewController eventSource)
        {
            _eventSource = eventSource;
            _eventSource.ViewDidLoadCalled += HandleViewDidLoadCalled;
            _eventSource.ViewWillAppearCalled += HandleViewWillAppearCalled;
            _eventSource.ViewDidAppearCalled += HandleViewDidAppearCalled;
            _eventSource.ViewDidDisappearCalled += HandleViewDidDisappearCalled;
            _eventSource.DisposeCalled += HandleDisposeCalled;
        }

        protected IMvxEventSourceViewController EventSource
        {
            get { return _eventSource; }
        }

        public virtual void HandleViewDidLoadCalled(object sender, EventArgs e)
        {
        }

        public virtual void HandleViewWillAppearCalled(object sender, MvxValueEventArgs<bool> e)
        {
        }

        public virtual void HandleViewDidAppearCalled(object sender, MvxValueEventArgs<bool> e)
        {
        }

        public virtual void HandleViewDidDisappearCalled(object sender, MvxValueEventArgs<bool> e)
        {
        }

        public virtual void HandleDisposeCalled(object sender, EventArgs e)
        {
        }
    }

    public class MvxViewControllerAdapter : MvxBaseViewControllerAdapter
    {
        public MvxViewControllerAdapter(IMvxEventSourceViewController eventSource)
            : base(eventSource)
        {
        }

        protected IMvxUnityView UnityView
        {
            get { return (IMvxUnityView)EventSource; }
        }

        public override void HandleViewDidLoadCalled(object sender, EventArgs e)
        {
            UnityView.OnViewCreate();
            base.HandleViewDidLoadCalled(sender, e);
        }

        public override void HandleDisposeCalled(object sender, EventArgs e)
        {
            UnityView.OnViewDestroy();
            base.HandleDisposeCalled(sender, e);
        }
    }

    public class MvxBindingViewControllerAdapter : MvxBaseViewControllerAdapter
    {
        public MvxBindingViewControllerAdapter(IMvxEventSourceViewController eventSource)
            : base(eventSource)
        {
        }

        public override void HandleDisposeCalled(object sender, EventArgs e)
        {
            ((IMvxBindingContextOwner)EventSource).BindingContext.ClearAllBindings();
            base.HandleDisposeCalled(sender, e);
        }
    }

    /// <summary>
    /// The MvvmCross view controller: its data context is the view model, bindings live in its
    /// binding context, and the view model is loaded from its request when the view loads.
    /// </summary>
    public class MvxViewController : MvxEventSourceViewController, IMvxUnityView
    {
        private MvxUnityViewState State
        {
            get
            {
                var state = ViewState;
                if (!state.Initialized)
                {
                    state.Initialized = true;
                    state.BindingContext = new MvxBindingContext();
                    this.AdaptForBinding();
                }
                return state;
            }
        }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        public MvxViewModelRequest Request
        {
            get { return State.Request; }
            set { State.Request = value; }
        }

        public IMvxBindingContext BindingContext
        {
            get { return State.BindingContext; }
            set { State.BindingContext = value; }
        }

        protected override void ViewDidLoad()
        {
            var state = State;
            base.ViewDidLoad();
        }

        protected virtual void OnViewModelSet()
        {
        }
    }

    public class MvxCollectionViewController : MvxViewController
    {
    }

    public class MvxTabBarViewController : MvxViewController
    {
    }
}
