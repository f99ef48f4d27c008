// Stand-in for the MvvmCross UserInteraction plugin's alert, which IMvxUserInteraction.ShowAlert takes and hands back.
namespace Cirrious.MvvmCross.Plugins.UserInteraction
{
    public class Alert
    {
    }
}
