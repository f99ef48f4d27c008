/*
 * Holds one settable Boolean flag about raising Inpc on the user interface thread.
 */
namespace Cirrious.MvvmCross.Platform
{
    public interface IMvxSettings
    {
        bool AlwaysRaiseInpcOnUserInterfaceThread { get; set; }
    }
}
