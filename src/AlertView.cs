using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;
using UnityEngine;

/// <summary>
/// Modal message box: a title, a message, a row of item icons with their texts, one button per
/// button text, a confirm button when a confirm text is given, and a close button.
/// </summary>
[MvxUnityView("Views/UserInterfaces/AlertView")]
public class AlertView : BaseViewController, IMvxModalUnityView
{
    #region INSPECTOR FIELDS

    public UISprite Background;

    public UILabel TitleLabel;
    public UILabel MessageLabel;

    public UIButton CloseButton;

    public UIButton ConfirmButton;
    public UILabel ConfirmButtonLabel;

    // One copy of ButtonPrefab a button text, named by its index, each carrying a copy of
    // ButtonLabelPrefab.
    public UIGrid ButtonGrid;
    public UIButton ButtonPrefab;
    public UILabel ButtonLabelPrefab;

    // One copy of ItemSpritePrefab an item sprite, each carrying a copy of ItemLabelPrefab with
    // its paired text.
    public UIGrid ItemGrid;
    public UISprite ItemSpritePrefab;
    public UILabel ItemLabelPrefab;

    #endregion

    #region INITIALIZERS

    public new AlertViewModel ViewModel
    {
        get { return (AlertViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        // The large layout is sized before the bindings are applied.
        if (ViewModel.Large)
        {
            Background.SetDimensions(340, 180);
            MessageLabel.width = 290;
        }

        // Bindings
        var set = this.CreateBindingSet<AlertView, AlertViewModel>();
        set.Bind(TitleLabel).To(vm => vm.Title);
        set.Bind(MessageLabel).To(vm => vm.Message);
        set.Bind(CloseButton).To(vm => vm.CloseCommand);
        set.Bind(CloseButton.gameObject).To(vm => vm.ShowCloseButton);
        set.Bind(ConfirmButton).To(vm => vm.ConfirmButtonClickCommand);
        set.Bind(ConfirmButtonLabel).To(vm => vm.ConfirmButtonText);
        // The confirm button shows only when a confirm text is given.
        set.Bind(ConfirmButton.gameObject).To(vm => vm.ConfirmButtonText).WithConversion(Converters.NotNull, null);

        for (int i = 0; i < ViewModel.ButtonTexts.Count; i++)
        {
            UIButton button = NGUITools.AddChild(ButtonGrid.gameObject, ButtonPrefab.gameObject).GetComponent<UIButton>();
            button.name = i.ToString();
            NGUITools.AddChild(button.gameObject, ButtonLabelPrefab.gameObject).GetComponent<UILabel>().text = ViewModel.ButtonTexts[i];
            // Each button sends its own index as the command parameter.
            set.Bind(button).To(vm => vm.ButtonClickCommand).CommandParameter(i);
        }
        ButtonGrid.Reposition();

        for (int i = 0; i < ViewModel.ItemSpriteNames.Count; i++)
        {
            UISprite itemSprite = NGUITools.AddChild(ItemGrid.gameObject, ItemSpritePrefab.gameObject).GetComponent<UISprite>();
            itemSprite.spriteName = ViewModel.ItemSpriteNames[i];
            NGUITools.AddChild(itemSprite.gameObject, ItemLabelPrefab.gameObject).GetComponent<UILabel>().text = ViewModel.ItemIconTexts[i];
        }
        ItemGrid.Reposition();

        set.Apply();
    }

    #endregion
}
