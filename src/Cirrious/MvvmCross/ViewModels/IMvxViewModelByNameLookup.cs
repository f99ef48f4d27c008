/*
 * Looks up a view model type by short name or by full name, reporting success through a bool and
 * an out value.
 */
using System;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxViewModelByNameLookup
    {
        bool TryLookupByName(string name, out Type viewModelType);
        bool TryLookupByFullName(string name, out Type viewModelType);
    }
}
