// Stand-in for the MvvmCross Unity port's binding layer: default target bindings for engine objects.
using System;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using UnityEngine;

namespace Cirrious.MvvmCross.Binding.Unity
{
    public class MvxUnityBindingBuilder : MvxBindingBuilder
    {
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            MvxUnityBindingDefaults.FillTargetFactories(registry);
        }

        protected override void FillDefaultBindingNames(IMvxBindingNameRegistry registry)
        {
            base.FillDefaultBindingNames(registry);
            MvxUnityBindingDefaults.FillBindingNames(registry);
        }
    }

    /// <summary>
    /// The default binding of each engine and widget type, and the custom bindings that are not a
    /// plain property: a GameObject's active state, clicks and presses into commands.
    /// </summary>
    public static partial class MvxUnityBindingDefaults
    {
        public static void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            registry.RegisterCustomBindingFactory<GameObject>("active", target => new MvxGameObjectActiveTargetBinding(target));
            registry.RegisterCustomBindingFactory<GameObject>("Active", target => new MvxGameObjectActiveTargetBinding(target));
            FillWidgetTargetFactories(registry);
        }

        public static void FillBindingNames(IMvxBindingNameRegistry registry)
        {
            registry.AddOrOverwrite(typeof(GameObject), "active");
            registry.AddOrOverwrite(typeof(Behaviour), "enabled");
            registry.AddOrOverwrite(typeof(Views.MvxCollectionViewSource), "ItemsSource");
            FillWidgetBindingNames(registry);
        }

        static partial void FillWidgetTargetFactories(IMvxTargetBindingFactoryRegistry registry);

        static partial void FillWidgetBindingNames(IMvxBindingNameRegistry registry);
    }

    public class MvxGameObjectActiveTargetBinding : MvxTargetBinding<GameObject, bool>
    {
        public MvxGameObjectActiveTargetBinding(GameObject target)
            : base(target)
        {
        }

        protected override void SetValue(GameObject target, bool value)
        {
            target.SetActive(value);
        }
    }
}
