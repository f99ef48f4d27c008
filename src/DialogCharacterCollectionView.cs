using System;
using UnityEngine;
using Object = UnityEngine.Object;
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;

[MvxUnityView("Views/DialogCharacterCollectionView")]
public class DialogCharacterCollectionView : BaseCollectionViewController
{
    public new DialogCharacterCollectionViewModel ViewModel
    {
        get { return (DialogCharacterCollectionViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    public UICollectionView List;

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        // Init ui elements
        // Must set parent before setting local transform,
        // otherwise scale will be relative to its root transform and cause we always get 1.
        transform.parent = NGUITools.FindCameraForLayer(gameObject.layer).transform.parent;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        // The source must be assigned to List before binding, so that items pushed by the binding
        // have a collection to render into.
        var gridSource = new MvxCollectionViewSource(List);
        List.Source = gridSource;

        // Binds the view model's List to the source; each item is shown by a cell such as
        // DialogCharacterView.
        this.CreateBinding(gridSource).To<DialogCharacterCollectionViewModel>(vm => vm.List).Apply();

    }
}
