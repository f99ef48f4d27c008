/*
 * Chooses whether a held reference is weak or strong. Weak is the zero value and therefore the
 * default.
 */
namespace Cirrious.MvvmCross.Plugins.Messenger
{
    public enum MvxReference
    {
        Weak,
        Strong
    }
}
