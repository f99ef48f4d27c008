// Stand-in for MvvmCross Binding's command parameter: a bound command wrapped so it always runs with a fixed parameter.
using System;
using System.Globalization;
using System.Windows.Input;
using Cirrious.CrossCore.Converters;

namespace Cirrious.MvvmCross.Binding
{
    /// <summary>
    /// Runs the wrapped command with the given parameter, whatever parameter it is called with.
    /// </summary>
    public class MvxWrappingCommand : ICommand
    {
        private readonly ICommand _wrapped;
        private readonly object _commandParameterOverride;

        public MvxWrappingCommand(ICommand wrapped, object commandParameterOverride)
        {
            _wrapped = wrapped;
            _commandParameterOverride = commandParameterOverride;
        }

        public event EventHandler CanExecuteChanged
        {
            add { _wrapped.CanExecuteChanged += value; }
            remove { _wrapped.CanExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _wrapped.CanExecute(_commandParameterOverride);
        }

        public void Execute(object parameter)
        {
            _wrapped.Execute(_commandParameterOverride);
        }
    }
}

namespace Cirrious.MvvmCross.Binding.ValueConverters
{
    /// <summary>
    /// Converts a bound command into one that runs with the converter parameter.
    /// </summary>
    public class MvxCommandParameterValueConverter : MvxValueConverter<ICommand, ICommand>
    {
        protected override ICommand Convert(ICommand value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : new MvxWrappingCommand(value, parameter);
        }
    }
}
