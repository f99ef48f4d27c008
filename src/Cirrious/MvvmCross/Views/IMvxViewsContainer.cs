/*
 * Registers pairs of view model type and view type, either singly, in bulk from a dictionary, or
 * through generic arguments constrained to view model and view. It also adds secondary finders and
 * sets one last-resort finder, and it extends the view finder contract.
 */
using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Views
{
    public interface IMvxViewsContainer : IMvxViewFinder
    {
        void AddAll(IDictionary<Type, Type> viewModelViewLookup);
        void Add(Type viewModelType, Type viewType);
        void Add<TViewModel, TView>() where TViewModel : IMvxViewModel where TView : IMvxView;

        void AddSecondary(IMvxViewFinder finder);
        void SetLastResort(IMvxViewFinder finder);
    }
}
