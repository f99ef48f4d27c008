/*
 * Holds the scene references for a guest's info panel on top of CharacterInfoView. These cover an
 * item order section with quantity and reward labels; skip, reject and serve buttons; and the
 * guest name. They also cover three desire slots for house, facility and item, and an interaction
 * panel with a remaining-time label and a rush button with its cost. It declares fields only and
 * has no behaviour.
 */
using UnityEngine;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Views;
using LanteFen.ViewModels;

public class GuestInfoView : CharacterInfoView
{
	public GameObject ItemOrderPanel;
	public GameObject ItemOrderPanelContainer;
	public UIButton ItemOrderPanelItemButton;
	public UISprite ItemOrderPanelItemIcon;
	public UILabel ItemOrderQuantityLabel;
	public UISprite ItemOrderItemBackground;
	public UILabel ItemOrderPanelRewardLabel;

	public UIButton SkipButton;
	public UILabel SkipGemLabel;
	public UIButton RejectButton;
	public UIButton ServeButton;

	public GameObject GuestNameContainer;
	public UILabel GuestNameLabel;

	public UIPanel  DesirePanel;
	public UIButton HouseDesireButton;
	public UITexture HouseDesireIcon;
	public UISprite HouseDesireBackground;
	public UISprite HouseDesireSatisfied;
	public UISprite HouseDesireUnsatisfied;
	public UILabel HouseDesireLabel;

	public UIButton FacilityDesireButton;
	public UITexture FacilityDesireIcon;
	public UISprite FacilityDesireBackground;
	public UISprite FacilityDesireSatisfied;
	public UISprite FacilityDesireUnsatisfied;
	public UILabel FacilityDesireLabel;

	/// <summary>
	/// The item desire slot uses a UISprite icon and a rejected sprite. The house and facility
	/// slots use a UITexture icon and an unsatisfied sprite instead.
	/// </summary>
	public UIButton ItemDesireButton;
	public UISprite ItemDesireIcon;
	public UISprite ItemDesireBackground;
	public UISprite ItemDesireSatisfied;
	public UISprite ItemDesireRejected;
	public UILabel ItemDesireLabel;

	public UIPanel InteractionPanel;
	public UILabel ProgressRemainingTimeLeft;
	public UILabel RushCost;
	public UIButton RushButton;
	public UILabel InteractionName;
	public UISprite InteractionIconName;
}
