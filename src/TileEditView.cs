/*
 * Holds OK and Cancel buttons plus status and build-coin labels as public fields, with no
 * behaviour.
 */
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;



public class TileEditView : UIViewController
{
    public UIButton OkButton;
    public UIButton CancelButton;
    public UILabel StatusLabel;
    public UILabel BuildCoinLabel;
}
