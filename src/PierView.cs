/*
 * Adds pier-specific bindings to the shared structure info view when it opens: the boat's
 * remaining time, its icon, the pier upgrade command with its enabled state, and the rush cost
 * label. Each binding carries the "InfoView" clear key, so they can be cleared as a group along
 * with the info view.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.CrossCore.Converters;

using LanteFen.Models.DB;
using LanteFen.ViewModels;
using LanteFen.Interactivity;

public class PierView :
StructureView
{		
public new PierViewModel	ViewModel{
get{
return base.ViewModel as PierViewModel;
}
set{
base.ViewModel = value;
}
}


protected override void Awake ()
{
base.Awake ();
}

protected override void OnStructureInfoViewOpened(object sender, InteractionRequestedEventArgs e)
{
base.OnStructureInfoViewOpened(sender, e);

var set = this.CreateBindingSet<PierView, PierViewModel>();
set.Bind<UILabel>(infoView.BoatRemainTimeLabel)		.To (vm => vm.BoatRemainTimeText)	.WithClearBindingKey("InfoView");
set.Bind<UITexture>(infoView.BoatIcon)			.To (vm => vm.Vehicle.IconPath)		.WithClearBindingKey("InfoView");

set.Bind<UIButton>(infoView.PierUpgradeButton)		.To (vm => vm.PierUpgradeCommand)	.WithClearBindingKey("InfoView");
// Binds the button's isEnabled property, not its command, so the upgrade button is disabled once
// MaxRating is true.
set.Bind<UIButton>(infoView.PierUpgradeButton).For("isEnabled")
.To (vm => vm.MaxRating)					.WithConversion(Converters.Not)	.WithClearBindingKey("InfoView");

// The speed-up button is hidden here, even though its label is still bound below.
infoView.SpeedUpBoatButton.gameObject.SetActive(false);
set.Bind<UILabel>(infoView.SpeedUpBoatLabel)		.To (vm => vm.Vehicle.RushGem)		.WithConversion(Converters.StringFormat, "Rush [gem] {0}")	.WithClearBindingKey("InfoView");

set.Apply();
}

}
