// Stand-in for MvvmCross: the views container (view model to view lookup) and view helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Views
{
    public class MvxViewsContainer : IMvxViewsContainer
    {
        private readonly Dictionary<Type, Type> _bindingMap = new Dictionary<Type, Type>();
        private readonly List<IMvxViewFinder> _secondaryViewFinders = new List<IMvxViewFinder>();
        private IMvxViewFinder _lastResortViewFinder;

        public void AddAll(IDictionary<Type, Type> viewModelViewLookup)
        {
            foreach (var pair in viewModelViewLookup)
                Add(pair.Key, pair.Value);
        }

        public void Add(Type viewModelType, Type viewType)
        {
            _bindingMap[viewModelType] = viewType;
        }

        public void Add<TViewModel, TView>() where TViewModel : IMvxViewModel where TView : IMvxView
        {
            Add(typeof(TViewModel), typeof(TView));
        }

        public Type GetViewType(Type viewModelType)
        {
            Type binding;
            if (_bindingMap.TryGetValue(viewModelType, out binding))
                return binding;
            foreach (var finder in _secondaryViewFinders)
            {
                binding = finder.GetViewType(viewModelType);
                if (binding != null)
                    return binding;
            }
            if (_lastResortViewFinder != null)
            {
                binding = _lastResortViewFinder.GetViewType(viewModelType);
                if (binding != null)
                    return binding;
            }
            throw new KeyNotFoundException("Could not find view for " + viewModelType);
        }

        public void AddSecondary(IMvxViewFinder finder)
        {
            _secondaryViewFinders.Add(finder);
        }

        public void SetLastResort(IMvxViewFinder finder)
        {
            _lastResortViewFinder = finder;
        }
    }

    public static class MvxViewExtensionMethods
    {
        public static void OnViewCreate(this IMvxView view, Func<IMvxViewModel> viewModelLoader)
        {
            if (view.ViewModel != null)
                return;
            var viewModel = viewModelLoader();
            if (viewModel == null)
            {
                MvxTrace.Warning("ViewModel not loaded for view {0}", view.GetType().Name);
                return;
            }
            view.ViewModel = viewModel;
        }

        public static void OnViewDestroy(this IMvxView view)
        {
        }

        public static Type FindAssociatedViewModelTypeOrNull(this IMvxView view)
        {
            if (view == null)
                return null;
            var property = view.GetType().GetProperties().Where(p => p.Name == "ViewModel" && typeof(IMvxViewModel).IsAssignableFrom(p.PropertyType))
                .OrderBy(p => p.DeclaringType == view.GetType() ? 0 : 1).FirstOrDefault();
            return property == null || property.PropertyType == typeof(IMvxViewModel) ? null : property.PropertyType;
        }
    }

    /// <summary>
    /// Maps each view model type to the view class whose typed ViewModel property names it, or by
    /// the naming convention FooViewModel -> FooView.
    /// </summary>
    public class MvxViewModelViewTypeFinder : IMvxViewFinder
    {
        private readonly Dictionary<Type, Type> _byViewModel = new Dictionary<Type, Type>();
        private readonly Dictionary<string, Type> _byName = new Dictionary<string, Type>();
        private readonly Dictionary<Type, Type> _byInheritedViewModel = new Dictionary<Type, Type>();

        /// <summary>
        /// The MvvmCross class of this name is built from a view model name lookup and a name
        /// mapping, and finds a view type's view model type; this one instead takes candidate view
        /// types and finds a view type for a view model type.
        /// </summary>
        public MvxViewModelViewTypeFinder(IEnumerable<Type> candidateViewTypes)
        {
            var inherited = _byInheritedViewModel;
            foreach (var viewType in candidateViewTypes)
            {
                if (viewType.IsAbstract || viewType.IsGenericTypeDefinition)
                    continue;
                _byName[viewType.Name] = viewType;
                var property = viewType.GetProperties().Where(p => p.Name == "ViewModel" && typeof(IMvxViewModel).IsAssignableFrom(p.PropertyType))
                    .OrderBy(p => Depth(viewType, p.DeclaringType)).FirstOrDefault();
                if (property == null || property.PropertyType == typeof(IMvxViewModel))
                    continue;
                var target = property.DeclaringType == viewType ? _byViewModel : inherited;
                if (!target.ContainsKey(property.PropertyType))
                    target[property.PropertyType] = viewType;
            }
        }

        private static int Depth(Type type, Type declaring)
        {
            var depth = 0;
            for (var t = type; t != null && t != declaring; t = t.BaseType)
                depth++;
            return depth;
        }

        public Type GetViewType(Type viewModelType)
        {
            Type viewType;
            if (_byViewModel.TryGetValue(viewModelType, out viewType))
                return viewType;
            var name = viewModelType.Name;
            if (name.EndsWith("ViewModel"))
                name = name.Substring(0, name.Length - "Model".Length);
            if (_byName.TryGetValue(name, out viewType))
                return viewType;
            if (_byInheritedViewModel.TryGetValue(viewModelType, out viewType))
                return viewType;
            return null;
        }
    }
}
