/*
 * Exposes the text an editable text view currently holds.
 */
namespace Cirrious.MvvmCross.Binding.ExtensionMethods
{
    public interface IMvxEditableTextView
    {
        string CurrentText { get; }
    }
}
