/*
 * Registers view model types one at a time or all at once from an assembly. Only the generic
 * overload constrains its type to IMvxViewModel at compile time.
 */
using System;
using System.Reflection;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxViewModelByNameRegistry
    {
        void Add(Type viewModelType);
        void Add<TViewModel>()
            where TViewModel : IMvxViewModel;
        void AddAll(Assembly assembly);
    }
}
