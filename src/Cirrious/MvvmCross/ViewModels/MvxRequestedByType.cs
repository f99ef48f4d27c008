/*
 * Records what kind of source made a request. Unknown is the zero and default value.
 */
namespace Cirrious.MvvmCross.ViewModels
{
    public enum MvxRequestedByType
    {
        Unknown,
        UserAction,
        Bookmark,
        AutomatedService,
        Other,
    }
}
