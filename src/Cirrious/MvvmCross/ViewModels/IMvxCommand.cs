/*
 * Extends ICommand with parameterless execute and can-execute calls and a method that signals
 * can-execute changes.
 */
using System.Windows.Input;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }
}
