/*
 * Maps one name string to another.
 */
namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxNameMapping
    {
        string Map(string inputName);
    }
}
