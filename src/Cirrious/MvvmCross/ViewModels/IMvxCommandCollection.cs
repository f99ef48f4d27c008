/*
 * Builds, for a given owner object, a collection whose string indexer returns commands by name.
 */
namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxCommandCollection
    {
        IMvxCommand this[string name] { get; }
    }

    public interface IMvxCommandCollectionBuilder
    {
        IMvxCommandCollection BuildCollectionFor(object owner);
    }
}
