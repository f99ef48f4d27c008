/*
 * An item cell whose only additions over BaseItemElementView are typing ViewModel as
 * MarketSellItemElementViewModel and an Awake that just calls the base.
 */
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;


public class MarketSellItemElementView : BaseItemElementView {
	new public MarketSellItemElementViewModel ViewModel
	{
		get { return (MarketSellItemElementViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();
	}
}
