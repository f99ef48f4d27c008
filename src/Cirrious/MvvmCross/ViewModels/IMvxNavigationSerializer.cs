/*
 * Exposes a text serializer for navigation.
 */
using Cirrious.CrossCore.Platform;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxNavigationSerializer
    {
        IMvxTextSerializer Serializer { get; }
    }
}
