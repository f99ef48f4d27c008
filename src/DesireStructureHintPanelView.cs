/*
 * Modal NGUI panel that shows a hint about a structure: once the view loads, its close and
 * structure buttons run view model commands, and its name label and icon texture show the
 * structure's display name and the icon path of its rating.
 */
using System;

using Object = UnityEngine.Object;
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.Efa;
using EvdaFen.Loader;
using EvdaFen.WebService;

[MvxUnityView("Views/UserInterfaces/DesireStructureHintPanelView")]
public class DesireStructureHintPanelView : BaseCollectionViewController, IMvxModalUnityView
{
    public new DesireStructureHintPanelViewModel ViewModel
    {
        get { return (DesireStructureHintPanelViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    public UIButton CloseButton;
    public UILabel StructureNameLabel;
    public UIButton StructureButton;
    public UITexture StructureIcon;

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        // Bound after the base setup has run; the label and icon use nested paths through
        // Structure and StructureRating on the view model.
        this.CreateBindingSet<DesireStructureHintPanelView, DesireStructureHintPanelViewModel>()
            .Bind(CloseButton).To(vm => vm.CloseCommand)
            .Bind(StructureNameLabel).To(vm => vm.Structure.DisplayName)
            .Bind(StructureButton).To(vm => vm.StructureButtonCommand)
            .Bind(StructureIcon).To(vm => vm.StructureRating.IconPath)
            .Apply();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) {
        }

        base.Dispose(disposing);
    }
}
