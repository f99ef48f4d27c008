// Stand-in for the MvvmCross Unity port: default bindings of the NGUI widgets and the collection view's NGUI grid.
using System;
using System.Windows.Input;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using UnityEngine;

namespace Cirrious.CrossCore.Unity.Views
{
    public partial class UICollectionView
    {
        public UIGrid Grid;

        partial void FindCellParent(ref Transform parent)
        {
            if (Grid != null)
                parent = Grid.transform;
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Unity
{
    public static partial class MvxUnityBindingDefaults
    {
        static partial void FillWidgetTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<UIButton>("onClick", button => new MvxUIButtonClickTargetBinding(button));
            registry.RegisterCustomBindingFactory<UIButton>("onPress", button => new MvxPressTargetBinding(button.gameObject));
            registry.RegisterCustomBindingFactory<GameObject>("onClick", target => new MvxUIEventListenerClickTargetBinding(target));
            registry.RegisterCustomBindingFactory<UIButtonMessage>("onClick", button => new MvxUIEventListenerClickTargetBinding(button.gameObject));
            registry.RegisterCustomBindingFactory<UIToggle>("onClick", toggle => new MvxUIEventListenerClickTargetBinding(toggle.gameObject));
            registry.RegisterCustomBindingFactory<UIToggle>("value", toggle => new MvxUIToggleValueTargetBinding(toggle));
            registry.RegisterCustomBindingFactory<GameObject>("onPress", target => new MvxPressTargetBinding(target));
            registry.RegisterCustomBindingFactory<UITexture>("mainTexture", texture => new MvxUITextureResourceTargetBinding(texture));
        }

        static partial void FillWidgetBindingNames(IMvxBindingNameRegistry registry)
        {
            registry.AddOrOverwrite(typeof(UILabel), "text");
            registry.AddOrOverwrite(typeof(UISprite), "spriteName");
            registry.AddOrOverwrite(typeof(UIButton), "onClick");
            registry.AddOrOverwrite(typeof(UIButtonMessage), "onClick");
            registry.AddOrOverwrite(typeof(UITexture), "mainTexture");
            registry.AddOrOverwrite(typeof(UIToggle), "value");
            registry.AddOrOverwrite(typeof(UISlider), "value");
            registry.AddOrOverwrite(typeof(UIProgressBar), "value");
        }
    }

    /// <summary>
    /// Runs the bound command when the button is clicked (through its onClick list, so a disabled
    /// button runs nothing).
    /// </summary>
    public class MvxUIButtonClickTargetBinding : MvxTargetBinding
    {
        private ICommand _command;
        private readonly UIButton _button;

        public MvxUIButtonClickTargetBinding(UIButton target)
            : base(target)
        {
            _button = target;
            EventDelegate.Add(_button.onClick, OnClick);
        }

        public override Type TargetType
        {
            get { return typeof(ICommand); }
        }

        public override void SetValue(object value)
        {
            _command = value as ICommand;
        }

        private void OnClick()
        {
            var command = _command;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _button != null)
                EventDelegate.Remove(_button.onClick, OnClick);
            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Runs the bound command when the object is clicked (the NGUI event listener's onClick).
    /// </summary>
    public class MvxUIEventListenerClickTargetBinding : MvxTargetBinding
    {
        private ICommand _command;
        private readonly UIEventListener _listener;

        public MvxUIEventListenerClickTargetBinding(GameObject target)
            : base(target)
        {
            _listener = UIEventListener.Get(target);
            _listener.onClick += OnClick;
        }

        public override Type TargetType
        {
            get { return typeof(ICommand); }
        }

        public override void SetValue(object value)
        {
            _command = value as ICommand;
        }

        private void OnClick(GameObject go)
        {
            var command = _command;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _listener != null)
                _listener.onClick -= OnClick;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Binds the toggle's value both ways: the bound value sets it, and a change of the toggle
    /// (a click, through its onChange list) goes back to the bound property.
    /// </summary>
    public class MvxUIToggleValueTargetBinding : MvxTargetBinding
    {
        private readonly UIToggle _toggle;

        public MvxUIToggleValueTargetBinding(UIToggle target)
            : base(target)
        {
            _toggle = target;
        }

        public override Type TargetType
        {
            get { return typeof(bool); }
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.TwoWay; }
        }

        public override void SubscribeToEvents()
        {
            EventDelegate.Add(_toggle.onChange, OnChange);
        }

        public override void SetValue(object value)
        {
            _toggle.value = (bool)typeof(bool).MakeSafeValue(value);
        }

        private void OnChange()
        {
            FireValueChanged(_toggle.value);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _toggle != null)
                EventDelegate.Remove(_toggle.onChange, OnChange);
            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Receives the OnPress event NGUI sends to the object.
    /// </summary>
    public class MvxPressListener : MonoBehaviour
    {
        public event Action<bool> Pressed;

        private void OnPress(bool isPressed)
        {
            var handler = Pressed;
            if (handler != null)
                handler(isPressed);
        }

        public static MvxPressListener Get(GameObject go)
        {
            var listener = go.GetComponent<MvxPressListener>();
            if (listener == null)
                listener = go.AddComponent<MvxPressListener>();
            return listener;
        }
    }

    /// <summary>
    /// Runs the bound command with the press state when the object is pressed or released.
    /// </summary>
    public class MvxPressTargetBinding : MvxTargetBinding
    {
        private ICommand _command;
        private readonly MvxPressListener _listener;

        public MvxPressTargetBinding(GameObject target)
            : base(target)
        {
            _listener = MvxPressListener.Get(target);
            _listener.Pressed += OnPress;
        }

        public override Type TargetType
        {
            get { return typeof(ICommand); }
        }

        public override void SetValue(object value)
        {
            _command = value as ICommand;
        }

        private void OnPress(bool pressed)
        {
            var command = _command;
            if (command != null && command.CanExecute(pressed))
                command.Execute(pressed);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _listener != null)
                _listener.Pressed -= OnPress;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Shows the texture at the bound resource path (Resources.Load); an empty path clears it.
    /// </summary>
    public class MvxUITextureResourceTargetBinding : MvxTargetBinding<UITexture, string>
    {
        public MvxUITextureResourceTargetBinding(UITexture target)
            : base(target)
        {
        }

        protected override void SetValue(UITexture target, string value)
        {
            target.mainTexture = string.IsNullOrEmpty(value) ? null : Resources.Load(value) as Texture;
        }
    }
}
