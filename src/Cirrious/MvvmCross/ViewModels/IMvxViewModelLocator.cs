/*
 * Tries to load a view model of a given type from parameter and saved-state bundles.
 */
using System;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxViewModelLocator
    {
        bool TryLoad(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState, out IMvxViewModel model);
    }
}
