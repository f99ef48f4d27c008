/*
 * Adds settable default converter and default text source names to the binding parser contract.
 */
namespace Cirrious.MvvmCross.Binding.Parse.Binding.Lang
{
    public interface IMvxLanguageBindingParser
        : IMvxBindingParser
    {
        string DefaultConverterName { get; set; }
        string DefaultTextSourceName { get; set; }
    }
}
