/*
 * Returns text for an entry key, with an overload that also takes arguments.
 */
namespace Cirrious.MvvmCross.Localization
{
    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
        string GetText(string entryKey, params object[] args);
    }
}
