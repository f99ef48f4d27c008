/*
 * Drives a modal NGUI panel for a guest's item order by binding its buttons, labels and sprites to
 * a GuestItemOrderPanelViewModel and switching between a craft container and a collect container.
 * On load it hides the overlay camera, saves the current camera zoom in the user model and forces
 * the zoom to 2. The panel starts transparent and fades in only once the requirement list reports
 * completion, or at once when there is nothing to wait for. Only after that fade-in finishes is
 * the close collider hooked up. Clicking it fades the panel out and runs the close command, and
 * the saved zoom comes back when the view model raises RestoreCamera.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/GuestItemOrderPanelView")]
public class GuestItemOrderPanelView : BaseCollectionViewController, IMvxModalUnityView
{
	public UIButton SkipButton;

	public UILabel SkipGemLabel;

	public UIButton RejectButton;

	public UIButton ServeButton;

	public UILabel RewardLabel;

	public UIPanel GuestItemOrderPanel;

	public GameObject PopUpPanel;

	public GameObject PopupGlow;

	public UISprite PopupBackground;

	public UISprite PopupIcon;

	public UILabel PopupIconLabel;

	public GameObject CraftContainer;

	public UICollectionView ItemRequirementList;

	public UIButton CraftButton;

	public UILabel CraftLabel;

	public GameObject DropContainer;

	public UISprite DropIcon;

	public UIButton DropButton;

	public UILabel DropLabel;

	public GameObject CloseCollider;

	public GuestItemOrderPanelView()
	{
	}

	/// <summary>
	/// The cast throws InvalidCastException if a view model of another type was assigned to the
	/// base property.
	/// </summary>
	public GuestItemOrderPanelViewModel ViewModel
	{
		get
		{
			return (GuestItemOrderPanelViewModel)base.ViewModel;
		}
		set
		{
			base.ViewModel = value;
		}
	}

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();
		MvxFluentBindingDescriptionSet<GuestItemOrderPanelView, GuestItemOrderPanelViewModel> guestItemOrderPanelViewModel = this.CreateBindingSet<GuestItemOrderPanelView, GuestItemOrderPanelViewModel>();
		guestItemOrderPanelViewModel.Bind<UIButton>(this.RejectButton).To((GuestItemOrderPanelViewModel vm) => vm.RejectCommand);
		guestItemOrderPanelViewModel.Bind<UIButton>(this.ServeButton).To((GuestItemOrderPanelViewModel vm) => vm.SellCommand);
		// The Skip button's object below gets the same flag through the Not converter, so Serve
		// and Skip always take opposite values.
		guestItemOrderPanelViewModel.Bind(this.ServeButton.gameObject).To((GuestItemOrderPanelViewModel vm) => vm.CanComplete);
		guestItemOrderPanelViewModel.Bind<UIButton>(this.SkipButton).To((GuestItemOrderPanelViewModel vm) => vm.SkipCommand);
		guestItemOrderPanelViewModel.Bind(this.SkipButton.gameObject).To((GuestItemOrderPanelViewModel vm) => vm.CanComplete).WithConversion(Converters.Not, null);
		// With ItemOrderSkipGem of 5, the label reads "Restock [gem] 5".
		guestItemOrderPanelViewModel.Bind<UILabel>(this.SkipGemLabel).To((GuestItemOrderPanelViewModel vm) => vm.Item.ItemOrderSkipGem).WithConversion(Converters.StringFormat, "Restock [gem] {0}");
		// The direct call fills the containers and icons before the first frame. Later calls come
		// from the weak subscription on NeedToCraft, which is registered as a disposable so it
		// ends with the view.
		this.UpdateContainerPanel(null, null);
		base.AddDisposable(this.ViewModel.WeakSubscribe<bool>(() => this.ViewModel.NeedToCraft, new System.EventHandler<System.ComponentModel.PropertyChangedEventArgs>(this.UpdateContainerPanel)));
		guestItemOrderPanelViewModel.Bind<UIButton>(this.CraftButton).To((GuestItemOrderPanelViewModel vm) => vm.CraftCommand);
		guestItemOrderPanelViewModel.Bind<UIButton>(this.DropButton).To((GuestItemOrderPanelViewModel vm) => vm.CollectCommand);
		// A coin reward wins over a gem reward. If neither EarnCoin nor EarnGem is above zero, the
		// label keeps whatever text it already had.
		if (this.ViewModel.UserItemOrder.EarnCoin > 0)
		{
			this.RewardLabel.text = string.Format("[coin] {0} [exp] {1}", this.ViewModel.CoinReward, this.ViewModel.XPReward);
		}
		else if (this.ViewModel.UserItemOrder.EarnGem > 0)
		{
			this.RewardLabel.text = string.Format("[gem] {0} [exp] {1}", this.ViewModel.UserItemOrder.EarnGem, this.ViewModel.XPReward);
		}
		// The overlay camera stays off while the panel is open and is only switched back on in
		// UpdateRestoreCamera.
		GameObject.FindGameObjectWithTag("OverlayCamera").GetComponent<Camera>().enabled = false;
		guestItemOrderPanelViewModel.Bind<UnityEngine.GameObject>(this.PopupGlow.gameObject).To("CanComplete || HasCraftMaterial");
		guestItemOrderPanelViewModel.Bind<UISprite>(this.PopupBackground).To("If(CanComplete, 'ui_bubble03', 'ui_bubble01')");
		// Marks whether the fade-in can start now instead of waiting for the requirement list's
		// ProgressCompleted event. An empty ItemList also reveals at once.
		bool revealNow = false;
		if (this.ViewModel.NeedToCraft)
		{
			MvxCollectionViewSource mvxCollectionViewSource = new MvxCollectionViewSource(this.ItemRequirementList);
			this.ItemRequirementList.Source = mvxCollectionViewSource;
			guestItemOrderPanelViewModel.Bind<MvxCollectionViewSource>(mvxCollectionViewSource).To((GuestItemOrderPanelViewModel vm) => vm.ItemList);
			if (this.ViewModel.ItemList.Count == 0)
			{
				revealNow = true;
			}
			this.ItemRequirementList.ProgressCompleted += new ProgressChangedEventHandler(this.OnItemListCompleted);
		}
		else
		{
			revealNow = true;
		}
		// Apply must follow every Bind call, since bindings described after it would not be
		// applied by this call.
		guestItemOrderPanelViewModel.Apply();
		// The panel starts fully transparent, and OnItemListCompleted fades it to 1.
		this.GuestItemOrderPanel.alpha = 0f;
		// The zoom is stored before being forced to 2 so that UpdateRestoreCamera can put it back.
		this.ViewModel.UserModel.SetCurrentCameraZoomAmount(GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount);
		if (GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount != 2f)
		{
			GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 2f;
		}
		if (revealNow)
		{
			this.OnItemListCompleted(this, null);
		}
		base.AddDisposable(this.ViewModel.WeakSubscribe<bool>(() => this.ViewModel.RestoreCamera, new System.EventHandler<System.ComponentModel.PropertyChangedEventArgs>(this.UpdateRestoreCamera)));
	}

	/// <summary>
	/// Acts only when RestoreCamera becomes true. The saved zoom is reapplied only if one is stored
	/// and the user model says the camera is not zoomed.
	/// </summary>
	private void UpdateRestoreCamera(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (this.ViewModel.RestoreCamera)
		{
			GameObject.FindGameObjectWithTag("OverlayCamera").GetComponent<Camera>().enabled = true;
			if (this.ViewModel.UserModel.CanGetCurrentCameraZoomAmount() && !this.ViewModel.UserModel.GetIsCameraZoomed())
			{
				GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = this.ViewModel.UserModel.GetCurrentCameraZoomAmount();
			}
		}
	}

	/// <summary>
	/// The default arguments let ViewDidLoad call this directly as well as through the
	/// property-change subscription.
	/// </summary>
	private void UpdateContainerPanel(object sender = null, PropertyChangedEventArgs e = null)
	{
		NGUITools.SetActive(this.CraftContainer.gameObject, this.ViewModel.NeedToCraft);
		NGUITools.SetActive(this.DropContainer.gameObject, this.ViewModel.NeedToCollect);
		this.DropIcon.spriteName = this.ViewModel.CollectStructureSpriteName;
		this.DropLabel.text = this.ViewModel.CollectLabel;
		this.PopupIcon.spriteName = this.ViewModel.Item.ItemSpriteName;
		this.PopupIconLabel.text = this.ViewModel.Item.ItemName;
	}

	/// <summary>
	/// Runs SubscribeCloseCommand and enables the grid. It then waits 0.2 s and fades the panel
	/// from 0 to 1 over another 0.2 s, so it is visible about 0.4 s after the call.
	/// </summary>
	private void OnItemListCompleted(object sender, System.EventArgs e)
	{
		this.ViewModel.SubscribeCloseCommand.Execute(null);
		if (this.ItemRequirementList.Grid != null)
		{
			this.ItemRequirementList.Grid.enabled = true;
		}
		Sequence sequence = new Sequence();
		sequence.AppendInterval(0.2f);
		sequence.AppendCallback(delegate()
		{
			HOTween.To(this.GuestItemOrderPanel, 0.2f, new TweenParms().Prop("alpha", 1f).OnComplete(delegate(TweenEvent data)
			{
				// Detaching here is harmless on the revealNow path, where the handler was never
				// attached. Wiring the close click only now means the panel cannot be closed
				// mid-fade.
				this.ItemRequirementList.ProgressCompleted -= new ProgressChangedEventHandler(this.OnItemListCompleted);
				UIEventListener.Get(this.CloseCollider).onClick += this.OnCloseButtonClick;
			}, new object[0]));
		});
		sequence.Play();
	}

	private void OnCloseButtonClick(GameObject go)
	{
		// Clicks do nothing until the tutorial has ended. Otherwise the panel fades out over 0.1 s
		// and only then runs CloseCommand.
		if (!this.ViewModel.UserModel.IsTutorialEnded())
		{
			return;
		}
		HOTween.To(this.GuestItemOrderPanel, 0.1f, new TweenParms().Prop("alpha", 0f).OnComplete(delegate(TweenEvent data)
		{
			this.ViewModel.CloseCommand.Execute(null);
		}, new object[0]));
	}

	protected override void Dispose(bool disposing)
	{
		// Removes the click handler added after the fade-in. The null check skips this when the
		// collider reference is missing or already destroyed.
		if (disposing && this.CloseCollider != null)
		{
			UIEventListener.Get(this.CloseCollider).onClick -= new UIEventListener.VoidDelegate(this.OnCloseButtonClick);
		}
		base.Dispose(disposing);
	}
}
