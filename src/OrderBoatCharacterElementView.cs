/*
 * Shows one character in an order boat character list as a cell bound to an
 * OrderBoatCharacterElementViewModel, with a portrait, a selection button, a glow and a frame. The
 * bindings are declared in Awake but wrapped in DelayBind, so they are applied only once a view
 * model is attached to the cell.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
using LanteFen.Messages;

public class OrderBoatCharacterElementView : BaseCollectionViewCell
{
    public UITexture CharacterPortrait;
    public UIButton CharacterButton;
    public UISprite GlowSprite;
    public UISprite FrameSprite;

    public new OrderBoatCharacterElementViewModel ViewModel
    {
        get { return (OrderBoatCharacterElementViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void Awake()
    {
        base.Awake();

        this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<OrderBoatCharacterElementView, OrderBoatCharacterElementViewModel>();

                set.Bind(this.CharacterPortrait).To(vm => vm.Character.IconPath);
                set.Bind(this.CharacterButton).To(vm => vm.SelectCharacterCommand);
                // The glow's whole game object is bound to IsSelected, so the glow shows only on
                // the selected character.
                set.Bind(this.GlowSprite.gameObject).To(vm => vm.IsSelected);
                set.Bind(this.FrameSprite).To(vm => vm.FrameSpriteName);

                set.Apply();
            });
    }
}
