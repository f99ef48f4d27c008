/*
 * Shows a collection of user characters bound to the view model's List and opens one shared guest
 * info panel over a chosen character. ViewDidLoad binds the list source, and InitGuestInfoView
 * creates the panel from a prefab and subscribes to the open and close messages. Opening runs
 * UpdateCurrentGuestCommand, moves the panel under that character's UIOverlay, binds its widgets
 * to ViewModel.Current under the "GuestInfoView" clear key, sets the remaining labels directly and
 * subscribes to camera taps. Closing moves the panel back under this view, hides it and clears the
 * bindings with that key, so the next open can bind to another guest.
 */
using System;
using System.Linq;

using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Binding.BindingContext;

using UnityEngine;
using Cirrious.CrossCore.Unity.Views;
using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.Views;

[MvxUnityView("Views/UserCharacterListView")]
public class UserCharacterListView : BaseCollectionViewController {
	/// <summary>
	/// Token of the CameraTapMessage subscription made by each open, kept so CloseGuestInfoView can
	/// unsubscribe it.
	/// </summary>
	MvxSubscriptionToken _closeGuestInfoToken;
	
	/// <summary>
	/// One panel instance reused for every guest; null until InitGuestInfoView runs, and both open
	/// and close return early while it is null.
	/// </summary>
	protected GuestInfoView guestInfoView;

	public UICollectionView List;

	/// <summary>
	/// Hides the base ViewModel with a typed view; the getter's cast throws InvalidCastException if
	/// the base holds any other type.
	/// </summary>
	public new LanteFen.ViewModels.UserCharacterListViewModel ViewModel {
		get { return (LanteFen.ViewModels.UserCharacterListViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();
		
		this.InitGuestInfoView ();

		var set = this.CreateBindingSet<UserCharacterListView, LanteFen.ViewModels.UserCharacterListViewModel>();

		// The source wraps the List collection view and is both assigned as its Source and bound
		// to vm.List, so list changes reach the displayed cells.
		UserCharacterSource _source = new UserCharacterSource (this.List);

		List.Source = _source;
		
		set.Bind (_source).To (vm => vm.List);

		set.Apply ();
	}

	private void InitGuestInfoView(){
		// Resources.Load yields null when nothing is found at this path, and the as cast also
		// yields null for an asset that is not a GameObject.
		GameObject prefab = Resources.Load("Views/UserInterfaces/_Components/GuestInfoView") as GameObject;

		GameObject newUI1 = NGUITools.AddChild(this.gameObject, prefab);
		
		this.guestInfoView = newUI1.GetComponent<GuestInfoView>();
		
		// These two subscriptions stay for the view's lifetime, unlike the camera tap subscription
		// that each open adds.
		this.Subscribe<OpenGuestInfoMessage>(OpenGuestInfoView);
		this.Subscribe<CloseGuestInfoMessage>(CheckCloseGuestInfoView);
	}

	private void OpenGuestInfoView(OpenGuestInfoMessage message){
		Debug.Log("Open guest info view for :"+message.UserCharacterId);

		if(this.guestInfoView == null){
			return;
		}

		Debug.Log("Really opening");

		// Runs before any read of ViewModel.Current below, so the bindings, labels and layout all
		// use the state after this command has run for the message's id.
		this.ViewModel.UpdateCurrentGuestCommand.Execute(message.UserCharacterId);

		// Takes the CharacterView component of each child cell and picks the first whose
		// UserCharacterId equals the one in the message.
		CharacterView characterView = this.List.ChildList.Select(x => x.GetComponent<CharacterView>()).FirstOrDefault( x => x.ViewModel.UserCharacter.UserCharacterId == message.UserCharacterId);

		// FindChild matches by name among the direct children of the character's transform.
		Transform uiOverlay = characterView.transform.FindChild("UIOverlay");

		// After reparenting, the local position, scale and rotation are reset so the panel sits at
		// the overlay's origin whatever its previous parent was.
		this.guestInfoView.gameObject.transform.parent = uiOverlay;

		this.guestInfoView.gameObject.transform.localPosition = new Vector3(0,0,0);
		this.guestInfoView.gameObject.transform.localScale = new Vector3(1,1,1);
		this.guestInfoView.gameObject.transform.localEulerAngles = new Vector3(0,0,0);

		var set = this.CreateBindingSet<UserCharacterListView, LanteFen.ViewModels.UserCharacterListViewModel>();
		// Every binding here carries the "GuestInfoView" clear key, so ClearBindings on close
		// removes exactly these and leaves the list binding from ViewDidLoad in place.
		set.Bind(this.guestInfoView.ItemOrderPanelItemButton).To(vm => vm.Current.ShowBuyItemPanelCommand).WithClearBindingKey("GuestInfoView");

		set.Bind(this.guestInfoView.RejectButton).To(vm => vm.Current.RejectItemOrderCommand).WithClearBindingKey("GuestInfoView");

		set.Bind(this.guestInfoView.ServeButton).To(vm => vm.Current.ServeItemOrderCommand).WithClearBindingKey("GuestInfoView");

		set.Bind(this.guestInfoView.ServeButton.gameObject).To(vm => vm.Current.CanCompleteItemOrder).WithClearBindingKey("GuestInfoView");

		set.Bind(this.guestInfoView.SkipButton).To(vm => vm.Current.SkipItemOrderCommand).WithClearBindingKey("GuestInfoView");

		// Serve and Skip are bound to the same CanCompleteItemOrder flag, Skip through
		// Converters.Not, so they show in opposite cases.
		set.Bind(this.guestInfoView.SkipButton.gameObject).To(vm => vm.Current.CanCompleteItemOrder).WithConversion(Converters.Not, null).WithClearBindingKey("GuestInfoView");

		set.Bind(this.guestInfoView.SkipGemLabel).To(vm => vm.Current.UserItemOrderViewModel.Item.ItemOrderSkipGem).WithConversion(Converters.StringFormat, "Restock [gem] {0}").WithClearBindingKey("GuestInfoView");

		// Holding 3 of an order for 5 gives "[FF0000]3/5", while holding 5 of 5 gives
		// "[43BF00]5/5".
		set.Bind(this.guestInfoView.ItemOrderQuantityLabel).To("Format('{0}{1}/{2}', If(Current.UserItemOrderViewModel.UserItem.Quantity < Current.UserItemOrderViewModel.UserItemOrder.Quantity, '[FF0000]', '[43BF00]'), Current.UserItemOrderViewModel.UserItem.Quantity, Current.UserItemOrderViewModel.UserItemOrder.Quantity)").WithClearBindingKey("GuestInfoView");

		// The same held-versus-ordered comparison picks the background sprite: 'ui_item_bg1' while
		// short, 'ui_item_bg3' otherwise.
		set.Bind(this.guestInfoView.ItemOrderItemBackground).To("If(Current.UserItemOrderViewModel.UserItem.Quantity < Current.UserItemOrderViewModel.UserItemOrder.Quantity, 'ui_item_bg1','ui_item_bg3')").WithClearBindingKey("GuestInfoView");
		
		// Each desire button is shown only while its desire value is not null.
		set.Bind(this.guestInfoView.HouseDesireButton.gameObject).To(vm => vm.Current.DesireHouseRating).WithConversion(Converters.NotNull, null).WithClearBindingKey("GuestInfoView");
		
		set.Bind(this.guestInfoView.FacilityDesireButton.gameObject).To(vm => vm.Current.DesireFacilityRating).WithConversion(Converters.NotNull, null).WithClearBindingKey("GuestInfoView");
		
		set.Bind(this.guestInfoView.ItemDesireButton.gameObject).To(vm => vm.Current.DesireItem).WithConversion(Converters.NotNull, null).WithClearBindingKey("GuestInfoView");
		
		set.Bind(this.guestInfoView.HouseDesireButton).To(vm => vm.Current.HouseDesireCommand).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.HouseDesireIcon).To(vm => vm.Current.DesireHouseRating.IconPath).WithClearBindingKey("GuestInfoView");
		
		set.Bind(this.guestInfoView.HouseDesireSatisfied.gameObject).To(vm => vm.Current.HouseSatisfied).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.HouseDesireUnsatisfied.gameObject).To(vm => vm.Current.HouseUnsatisfied).WithClearBindingKey("GuestInfoView");
		// The background switches to 'ui_item_bg2' when the house desire is satisfied.
		set.Bind(this.guestInfoView.HouseDesireBackground).To("If(Current.HouseSatisfied,'ui_item_bg2', 'ui_item_bg1')").WithClearBindingKey("GuestInfoView");
		
		set.Bind(this.guestInfoView.FacilityDesireButton).To(vm => vm.Current.FacilityDesireCommand).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.FacilityDesireIcon).To(vm => vm.Current.DesireFacilityRating.IconPath).WithClearBindingKey("GuestInfoView");
		
		set.Bind(this.guestInfoView.FacilityDesireSatisfied.gameObject).To(vm => vm.Current.FacilitySatisfied).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.FacilityDesireUnsatisfied.gameObject).To(vm => vm.Current.FacilityUnsatisfied).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.FacilityDesireBackground).To("If(Current.FacilitySatisfied,'ui_item_bg2', 'ui_item_bg1')").WithClearBindingKey("GuestInfoView");
		
		set.Bind(this.guestInfoView.ItemDesireButton).To(vm => vm.Current.ItemDesireCommand).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.ItemDesireIcon).To(vm => vm.Current.DesireItem.ItemSpriteName).WithClearBindingKey("GuestInfoView");
		
		set.Bind(this.guestInfoView.ItemDesireSatisfied.gameObject).To(vm => vm.Current.ItemSatisfied).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.ItemDesireRejected.gameObject).To(vm => vm.Current.ItemRejected).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.ItemDesireBackground).To("If(Current.ItemSatisfied,'ui_item_bg2', 'ui_item_bg1')").WithClearBindingKey("GuestInfoView");
		
		set.Bind(this.guestInfoView.RushButton).To(vm => vm.Current.DoRushClickCommand).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.ProgressRemainingTimeLeft).To(vm => vm.Current.RemainingTime).WithConversion(Converters.TimerText, 2).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.RushCost).To(vm => vm.Current.RushCost).WithConversion(Converters.StringFormat, "Rush [gem] {0}").WithClearBindingKey("GuestInfoView");

		set.Bind(this.guestInfoView.InteractionName).To(vm => vm.Current.InteractionName).WithClearBindingKey("GuestInfoView");
		set.Bind(this.guestInfoView.InteractionIconName).To(vm => vm.Current.InteractionIconName).WithClearBindingKey("GuestInfoView");

		set.Apply();
		
		// Unique guests show their DisplayName in the name container; others hide the container
		// and the label gets "Guest".
		if((this.ViewModel.Current.Character as Guest).IsUnique){
			this.guestInfoView.GuestNameContainer.SetActive(true);
			this.guestInfoView.GuestNameLabel.text = this.ViewModel.Current.Character.DisplayName;
		}
		else{
			this.guestInfoView.GuestNameContainer.SetActive(false);
			this.guestInfoView.GuestNameLabel.text = "Guest";
		}
		
		// Rewards are set once here rather than bound: a coin reward takes precedence over gems,
		// e.g. EarnCoin 0, EarnGem 2, EarnXp 10 gives "[gem] 2  [exp] 10"; with neither above zero
		// the label keeps its earlier text.
		if(this.ViewModel.Current.UserItemOrderViewModel != null){
			if(this.ViewModel.Current.UserItemOrderViewModel.UserItemOrder.EarnCoin > 0){
				this.guestInfoView.ItemOrderPanelRewardLabel.text = string.Format("[coin] {0}  [exp] {1}", this.ViewModel.Current.UserItemOrderViewModel.UserItemOrder.EarnCoin, this.ViewModel.Current.UserItemOrderViewModel.UserItemOrder.EarnXp);
			}
			else if(this.ViewModel.Current.UserItemOrderViewModel.UserItemOrder.EarnGem > 0){
				this.guestInfoView.ItemOrderPanelRewardLabel.text = string.Format("[gem] {0}  [exp] {1}", this.ViewModel.Current.UserItemOrderViewModel.UserItemOrder.EarnGem, this.ViewModel.Current.UserItemOrderViewModel.UserItemOrder.EarnXp);
			}
			
			this.guestInfoView.ItemOrderPanelItemIcon.spriteName = this.ViewModel.Current.UserItemOrderViewModel.Item.ItemSpriteName;
		}
		

		if(this.ViewModel.Current.DesireHouseRating != null){
			// "Send" when the user already has a structure with the desired StructureId and
			// Rating, "Build" otherwise.
			if(this.ViewModel.UserModel.GetUserStructure(this.ViewModel.Current.DesireHouseRating.StructureId, this.ViewModel.Current.DesireHouseRating.Rating) != null){
				this.guestInfoView.HouseDesireLabel.text = "Send";
			}
			else{
				this.guestInfoView.HouseDesireLabel.text = "Build";
			}

			// The action label shows only while the desire is neither satisfied nor unsatisfied.
			this.guestInfoView.HouseDesireLabel.gameObject.SetActive(!this.ViewModel.Current.HouseSatisfied && !this.ViewModel.Current.HouseUnsatisfied);
		}

		if(this.ViewModel.Current.DesireFacilityRating != null){
			if(this.ViewModel.UserModel.GetUserStructure(this.ViewModel.Current.DesireFacilityRating.StructureId, this.ViewModel.Current.DesireFacilityRating.Rating) != null){
				this.guestInfoView.FacilityDesireLabel.text = "Send";
			}
			else{
				this.guestInfoView.FacilityDesireLabel.text = "Build";
			}

			this.guestInfoView.FacilityDesireLabel.gameObject.SetActive(!this.ViewModel.Current.FacilitySatisfied && !this.ViewModel.Current.FacilityUnsatisfied);

		}

		// Places the present desire buttons left to right 35 units apart from -35, keeping y and
		// z; with no house desire but facility and item desires, facility goes to -35 and item to
		// 0.
		float x = -35f;
		if(this.ViewModel.Current.DesireHouseRating != null){
			this.guestInfoView.HouseDesireButton.transform.localPosition = new Vector3(x, this.guestInfoView.HouseDesireButton.transform.localPosition.y, this.guestInfoView.HouseDesireButton.transform.localPosition.z);

			x += 35f;
		}

		if(this.ViewModel.Current.DesireFacilityRating != null){
			this.guestInfoView.FacilityDesireButton.transform.localPosition = new Vector3(x, this.guestInfoView.FacilityDesireButton.transform.localPosition.y, this.guestInfoView.FacilityDesireButton.transform.localPosition.z);

			x += 35f;
		}

		if(this.ViewModel.Current.DesireItem != null){
			this.guestInfoView.ItemDesireButton.transform.localPosition = new Vector3(x, this.guestInfoView.ItemDesireButton.transform.localPosition.y, this.guestInfoView.ItemDesireButton.transform.localPosition.z);
		}

		// Desire and item order panels are the default; an "interact" action type swaps them for
		// the interaction panel alone.
		this.guestInfoView.InteractionPanel.gameObject.SetActive(false);
		this.guestInfoView.DesirePanel.gameObject.SetActive(true);
		this.guestInfoView.ItemOrderPanel.gameObject.SetActive(true);

		if(this.ViewModel.Current.UserCharacter.ActionType == "interact"){
			Debug.Log("Setting interaction info active");
			this.guestInfoView.InteractionPanel.gameObject.SetActive(true);
			this.guestInfoView.DesirePanel.gameObject.SetActive(false);
			this.guestInfoView.ItemOrderPanel.gameObject.SetActive(false);
		}

		// Runs after the bindings are applied, so the bound Serve and Skip buttons follow the
		// updated flag.
		this.ViewModel.Current.UpdateCanCompleteCommand.Execute(null);
		
		this.guestInfoView.gameObject.SetActive(true);

		Debug.LogError("Show item panel in Character list view");

		this.ViewModel.Current.ShowItemOrderPanel = true;
		
		// Each open makes a new tap subscription and stores its token for the close path.
		this._closeGuestInfoToken = this.Subscribe<CameraTapMessage>(this.CloseGuestInfoView);
	}

	private void CheckCloseGuestInfoView(CloseGuestInfoMessage message){
		// Current is null until a guest has been opened, so there is no guest to compare against.
		if(ViewModel.Current == null){
			return;
		}

		// Closes only when the message names the guest currently shown; the null argument is never
		// read by CloseGuestInfoView.
		if(message.UserCharacterId == ViewModel.Current.UserCharacter.UserCharacterId){
			this.CloseGuestInfoView(null);
		}
	}
	private void CloseGuestInfoView(CameraTapMessage message){
		Debug.Log("Told to close");
		if(this.guestInfoView == null){
			return;
		}


		// While the BuildRecource tutorial is started, close returns before unsubscribing, so the
		// panel stays open and taps keep reaching this method.
		if(ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildRecource)){
			return;
		}

		if(_closeGuestInfoToken != null){
			Unsubscribe(_closeGuestInfoToken);
		}

		// An already hidden panel needs nothing more; the tap subscription was removed just above.
		if(!this.guestInfoView.gameObject.activeSelf){
			return;
		}

		this.ViewModel.Current.CloseItemOrderPanelCommand.Execute(null);

		// Moves the panel back under this view so it is not left hanging under a character cell.
		this.guestInfoView.gameObject.transform.parent = this.transform;
		
		this.guestInfoView.gameObject.SetActive(false);
		
		// Removes only the bindings with this key; the next open binds again against the new
		// Current.
		this.ClearBindings("GuestInfoView");
	}
}
