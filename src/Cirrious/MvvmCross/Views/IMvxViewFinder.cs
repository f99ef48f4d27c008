/*
 * Returns the view type for a given view model type.
 */
using System;

namespace Cirrious.MvvmCross.Views
{
    public interface IMvxViewFinder
    {
        Type GetViewType(Type viewModelType);
    }
}
