/*
 * Shows an alert with an optional callback that receives an alert. It also defines action styles
 * and text field styles, and Default is the zero value of each.
 */
using System;

namespace Cirrious.MvvmCross.Plugins.UserInteraction
{
    public enum AlertActionStyle
    {
        Default,
        Cancel,
        Destructive
    }

    public enum AlertTextFieldStyle
    {
        Default,
        Password
    }

    public interface IMvxUserInteraction
    {
        void ShowAlert(Alert notification, Action<Alert> callback = null);
    }
}
