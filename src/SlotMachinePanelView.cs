/*
 * Drives a three-reel slot machine panel. On load it binds the wallet labels, subscribes to
 * view-model property changes, builds the reel cells from the SpinSlot and BoatsRaces settings and
 * sends those settings to the view model, then slides the panel in. A reel button calls
 * TriggerRoll, which runs the SlotSpinFlowHandler coroutine: it locks clicks, spins, stops on the
 * prize the view model picked, pays it out in batches and unlocks. Each paid spin also animates a
 * boat race from view-model distances; winner 1 turns on free-spin mode, while winner 2 pays a
 * consolation coin reward. Reels are mostly addressed through the strings in _type and GetSlot.
 */
#region

#endregion

#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using EvdaFen;
using UnityEngine;
using LanteFen.Interactivity;

using LanteFen.ViewModels;
using LanteFen.Messages;
using LanteFen.Views.SlotMachine;
using LanteFen.Models.DB;
using Animation = UnityEngine.Animation;

#endregion

[MvxUnityView("Views/UserInterfaces/SlotMachinePanelView")]
public class SlotMachinePanelView : BaseCollectionViewController, IMvxModalUnityView
{
	#region

	/// <summary>
	/// Hides the base property with a typed view; the getter casts, so a view model of another type
	/// throws InvalidCastException on first access.
	/// </summary>
	public new SlotMachinePanelViewModel ViewModel
	{
		get { return (SlotMachinePanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	#endregion

	#region Class

	/// <summary>
	/// Inspector references for the coin and gem counters; the icons are the fly-to targets of the
	/// collect effects, and their animations pulse when a balance changes mid-spin.
	/// </summary>
	[Serializable]
	public class WalletConfig
	{
		public UISprite CoinIcon;
		public UILabel CoinLabel;

		public GameObject EarnCoinPrefab;

		public UISprite GemIcon;
		public UILabel GemLabel;

		public GameObject EarnGemPrefab;
	}

	/// <summary>
	/// Inspector references for the boat race bar and free-spin visuals; the two progress bars
	/// carry the enemy and player boat positions as values between 0 and 1.
	/// </summary>
	[Serializable]
	public class FreeSpinConfig
	{
		public UIProgressBar EnemyBoat;
		public UIProgressBar PlayerBoat;

		public UISprite Ocean;
		public UISprite EndPoint;

		public ParticleSystem RewardEffect;

		public FreeSpinAnime WinAnime;
		public FreeSpinAnime FailAnime;
	}

	/// <summary>
	/// Race tuning that is copied into a SlotMachineConfig and sent to the view model on load;
	/// LoseRaceReward is also read directly whenever a race is lost.
	/// </summary>
	[Serializable]
	public class BoatsRacesConfig
	{
		public float TotalStep = 100;
		public float RandomDistanceMin = 2.5f;
		public float RandomDistanceMax = 10.0f;

		public float SlotLeftMultipliter = 1.0f;
		public float SlotCenterMultipliter = 1.2f;
		public float SlotRightMultipliter = 1.5f;

		public int LoseRaceReward = 10;
	}

	/// <summary>
	/// Reel cell prefab, icon atlases and spin timing; the wait times are read on every spin, so
	/// changing them affects the next spin, and RealSpinItemQueue sets how many cells each reel
	/// gets.
	/// </summary>
	[Serializable]
	public class SpinSLotConfig
	{
		public GameObject SlotElement;
		public UIAtlas coinAtlas;
		public UIAtlas gemAtlas;
		public UIAtlas itemAtlas;
		[Range(0.1f, 10f)]
		public float FakeWaitTimeMin = 1f;
		[Range(0.1f, 10f)]
		public float FakeWaitTimeMax = 3f;
		[Range(0.1f, 10f)]
		public float LastWaitTimeMin = 1;
		[Range(0.1f, 10f)]
		public float LastWaitTimeMax = 2f;
		[Range(1, 10)]
		public int RealSpinItemQueue = 10;
        public string defaultCoinSprite = "coin";
        public string defaultGemSprite = "gem";
        public string defaultItemSprite = "icon_info";
	}

	#endregion

	#region Fields

	public  SingleSlot      SlotLeft;
	public  SingleSlot      SlotCenter;
	public  SingleSlot      SlotRight;
	public  UIButton        CloseButton;
	public  UITexture       CharacterImage;
	[Header("Wallet", "Coins & Gems")]
	public  string          WalletHeader;
	public  WalletConfig    Wallet;
	[Header("Free Spin", "Effect config")]
	public  string          FreeSpinHeader;
	public  FreeSpinConfig  FreeSpin;
	[Header("Boats Races", "Config of boats distance, step")]
	public  string          BoatsRacesHeader;
	public  BoatsRacesConfig BoatsRaces;
	public  SpinSLotConfig  SpinSlot;
    public  UIPanel         SlotMachinePanel;
    public  UIPanel         BlackBase;

	/// <summary>
	/// Reel keys in left, center, right order; every per-reel loop walks this array and resolves
	/// each key through GetSlot.
	/// </summary>
	private string[]		_type = new string[3]{"left","center","right"};
	/// <summary>
	/// Id of the character this panel published with CharacterAddMessage; 0 means none, and
	/// AddCharacter and RemoveCharacter use that to avoid duplicate adds and removes.
	/// </summary>
	private int 			_addedCharacterId = 0;
	
	#endregion

	/// <summary>
	/// Bound to the view model's collect requests in ViewDidLoad; raising them runs
	/// ShowCollectGemEffect or ShowCollectCoinEffect.
	/// </summary>
	public InteractionRequestTrigger DisplayCollectGemTrigger = new InteractionRequestTrigger();
	public InteractionRequestTrigger DisplayCollectCoinTrigger = new InteractionRequestTrigger();

	#region Debug Support

	/// <summary>
	/// Debug window drawn through the DevManager registration in OnEnable; the sliders and fields
	/// write straight into the inspector configs.
	/// </summary>
	[DevGUICallBack("Slot Machine", 300, 400, 0, 0, false)]
	public void OnDebugHandle()
	{
		GUILayout.Label("Spin config");

		GUILayout.Label("Fake Wait Time " + string.Format( "{0:N2}", SpinSlot.FakeWaitTimeMin ));
		SpinSlot.FakeWaitTimeMin = GUILayout.HorizontalSlider(SpinSlot.FakeWaitTimeMin, 0.1f, 10f);
		GUILayout.Label("Fake Wait Time " + string.Format( "{0:N2}", SpinSlot.FakeWaitTimeMax ));
		SpinSlot.FakeWaitTimeMax = GUILayout.HorizontalSlider(SpinSlot.FakeWaitTimeMax, 0.1f, 10f);
		
		GUILayout.Label("Last Wait Time " + string.Format( "{0:N2}", SpinSlot.LastWaitTimeMin ));
		SpinSlot.LastWaitTimeMin = GUILayout.HorizontalSlider(SpinSlot.LastWaitTimeMin, 0.1f, 10f);
		GUILayout.Label("Last Wait Time " + string.Format( "{0:N2}", SpinSlot.LastWaitTimeMax ));
		SpinSlot.LastWaitTimeMax = GUILayout.HorizontalSlider(SpinSlot.LastWaitTimeMax, 0.1f, 10f);
		
		GUILayout.Space(20);
		
		GUILayout.Label("Boat racer");

		if ( GUILayout.Button("Trigger Free Spin"))
			ViewModel.FreeSpinCommand.Execute(true);
		
		if ( GUILayout.Button("End Free Spin"))
			ViewModel.FreeSpinCommand.Execute(false);

		GUILayout.Label("Min Distance");
		BoatsRaces.RandomDistanceMin = GUILayout.HorizontalSlider(BoatsRaces.RandomDistanceMin, 0f, BoatsRaces.TotalStep);
		GUILayout.Label("Max Distance");
		BoatsRaces.RandomDistanceMax = GUILayout.HorizontalSlider(BoatsRaces.RandomDistanceMax, 0f, BoatsRaces.TotalStep);
		GUILayout.Label("Fail reward");
		// TryParse sets the out value to 0 when the text does not parse, so clearing a field sets
		// the setting to 0 until a number is typed.
		int.TryParse( GUILayout.TextField(BoatsRaces.LoseRaceReward.ToString()), out BoatsRaces.LoseRaceReward);
		
		GUILayout.Space(10);
		GUILayout.Label("Left");
		float.TryParse( GUILayout.TextField(BoatsRaces.SlotLeftMultipliter.ToString()), out BoatsRaces.SlotLeftMultipliter);
		GUILayout.Label("Center");
		float.TryParse( GUILayout.TextField(BoatsRaces.SlotCenterMultipliter.ToString()), out BoatsRaces.SlotCenterMultipliter);
		GUILayout.Label("Right");
		float.TryParse( GUILayout.TextField(BoatsRaces.SlotRightMultipliter.ToString()), out BoatsRaces.SlotRightMultipliter);
		GUILayout.Space(20);

    }

	#endregion

	#region Initializing

	/// <summary>
	/// Order matters: bindings and subscriptions first, then reel cells and the character, then an
	/// initial background pass and the update request, so the first values from the view model
	/// reach a fully built panel.
	/// </summary>
	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		var set = this.CreateBindingSet<SlotMachinePanelView,SlotMachinePanelViewModel>();
		set.Bind(Wallet.CoinLabel).To(vm => vm.UserCoin).WithConversion(Converters.StringFormat,"{0:N0}");
		set.Bind(Wallet.GemLabel).To(vm => vm.UserGem).WithConversion(Converters.StringFormat,"{0:N0}");
		// Weak subscriptions are kept with AddDisposable so they are released with the view; each
		// handler runs only when its property raises a change.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserCoin , OnCoinChanged ));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserGem , OnGemChanged ));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.Updated , OnValueChanged ));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.TriggerSpinUpdate , OnSpinResultChanged ));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.FreeSpin , OnFreeSpinChanged ));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UpdatedBackground , OnBackgroundChanged ));
        // Subscribes before the binding is applied, so no request raised through the binding is
        // missed.
        AddDisposable(DisplayCollectCoinTrigger.WeakSubscribe(ShowCollectCoinEffect));
		set.Bind(DisplayCollectCoinTrigger).To(vm => vm.DisplayCollectCoinRequest);
		AddDisposable(DisplayCollectGemTrigger.WeakSubscribe(ShowCollectGemEffect));
		set.Bind(DisplayCollectGemTrigger).To(vm => vm.DisplayCollectGemRequest);
		set.Apply();

		UIEventListener.Get(CloseButton.gameObject).onClick += new UIEventListener.VoidDelegate(OnCloseButtonClick);
		EventDelegate.Add(SlotLeft.Button.onClick, OnLeftSpinClick );
		EventDelegate.Add(SlotCenter.Button.onClick, OnCenterSpinClick );
		EventDelegate.Add(SlotRight.Button.onClick, OnRightSpinClick );

        // Hides the overlay and character and parks the panel at y = -350, the start point for the
        // slide-in in ViewDidAppear.
        InitInterface();

		GenerateSlotElementQueueByConfig();

		// The character must be added before the animation message below, which targets it by
		// CharacterId.
		AddCharacter();

		CharacterPlayAnimationMessage cpaMessage = new CharacterPlayAnimationMessage(this);
		cpaMessage.CharacterId = ViewModel.Character.CharacterId;
		cpaMessage.FaceAnimationId = ViewModel.PanelAnimation.FaceAnimation;
		cpaMessage.BodyAnimationId = ViewModel.PanelAnimation.BodyAnimation;
		Publish(cpaMessage);
		CharacterRandomIdle();

		// Called directly because the subscription fires only on later changes, so reel locations
		// and backgrounds would otherwise stay empty until the first change.
		OnBackgroundChanged();

		ViewModel.RequestUpdate.Execute(null);
	}

	/// <summary>
	/// Each reel is initialised here, after its cells were created in ViewDidLoad; the overlay
	/// fades to alpha 0.5 while the panel slides from y = -350 to 0, and the character fades in
	/// once the slide ends.
	/// </summary>
	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);

		for (int i = 0; i < _type.Length; i++ )
			GetSlot(_type[i]).Init();

		// Restores saved boat positions and may switch free-spin mode back on.
		LoadBoatPosition();

		TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);

		HOTween.To(SlotMachinePanel.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0,0,0)).Ease(EaseType.EaseOutBack,0.6f)
		       .OnComplete( (data) => { TweenAlpha.Begin(CharacterImage.gameObject, 0.2f, 1f); }));
	}

	/// <summary>
	/// Undoes every handler added in ViewDidLoad with the same delegates; it is called when closing
	/// starts, so clicks during the fade-out do nothing.
	/// </summary>
	private void RemoveEventListener()
	{
		UIEventListener.Get(CloseButton.gameObject).onClick -= new UIEventListener.VoidDelegate(OnCloseButtonClick);
		EventDelegate.Remove(SlotLeft.Button.onClick, OnLeftSpinClick );
		EventDelegate.Remove(SlotCenter.Button.onClick, OnCenterSpinClick );
		EventDelegate.Remove(SlotRight.Button.onClick, OnRightSpinClick );
	}

	/// <summary>
	/// First sends the inspector settings to the view model, then creates RealSpinItemQueue cells
	/// on every reel; with the default of 10 that makes 30 cells named Item00 to Item09.
	/// </summary>
	public void GenerateSlotElementQueueByConfig()
	{
		ViewModel.SyncConfigCommand.Execute(new SlotMachineConfig()
		                                    {
			cellCount = SpinSlot.RealSpinItemQueue, 

			TotalStep = BoatsRaces.TotalStep, 
			RandomDistanceMin = BoatsRaces.RandomDistanceMin, 
			RandomDistanceMax = BoatsRaces.RandomDistanceMax, 
			SlotLeftMultipliter = BoatsRaces.SlotLeftMultipliter, 
			SlotCenterMultipliter = BoatsRaces.SlotCenterMultipliter, 
			SlotRightMultipliter = BoatsRaces.SlotRightMultipliter, 
			LoseRaceReward = BoatsRaces.LoseRaceReward
		});

		// Builds row by row across the three reels, so each reel gets the cells in index order.
		for (int i = 0; i < SpinSlot.RealSpinItemQueue; i++)
		{
			for (int j = 0; j < _type.Length; j++)
			{
				GameObject tempGO = Instantiate(SpinSlot.SlotElement, Vector3.zero, Quaternion.identity) as GameObject;
				// The two-digit name is what the final sort uses, so Items index i matches
				// RealSpinItems index i in UpdateSingleItem.
				tempGO.name = string.Format("Item{0:00}", i);
				tempGO.transform.parent = GetSlot(_type[j]).transform;
				tempGO.transform.localScale = Vector3.one;

				SlotItems item = tempGO.GetComponent<SlotItems>();
				// A prefab without SlotItems stops the whole build at this point, leaving the
				// cells made so far in place.
				if (item == null)
				{
					EvdaFenDebugTrace.TaggedError("slotMachine", "GenerateSlotElementQueue have error." );
					return;
				}

				GetSlot(_type[j]).Items.Add(item);
				GetSlot(_type[j]).Grid.AddChild(item.gameObject.transform);
			}
		}

		// Sorting by name keeps Items in creation order, because the zero-padded names compare the
		// same way as their numbers up to 99.
		for (int jj = 0; jj < _type.Length; jj++)
		{
			GetSlot(_type[jj]).Items.Sort( delegate(SlotItems x, SlotItems y) 
			                              { return x.gameObject.name.CompareTo(y.gameObject.name); });
		}
	}

	/// <summary>
	/// Sets the hidden start state that ViewDidAppear animates from and makes sure both free-spin
	/// animations are stopped and inactive.
	/// </summary>
	private void InitInterface()
	{
        BlackBase.alpha = 0f;
        CharacterImage.alpha = 0f;
        SlotMachinePanel.transform.localPosition = new Vector3(0, -350, 0);
        FreeSpin.WinAnime.Stop();
        FreeSpin.FailAnime.Stop();
        NGUITools.SetActive(FreeSpin.WinAnime.gameObject, false);
        NGUITools.SetActive(FreeSpin.FailAnime.gameObject, false);
	}

	/// <summary>
	/// Registration lets DevManager show OnDebugHandle while the panel is enabled; OnDisable
	/// removes it again.
	/// </summary>
	public void OnEnable()
	{
		if (DevSingleTon<DevManager>.Instance != null)
		{
			DevSingleTon<DevManager>.Instance.Register(this);
		}
	}

	public void OnDisable()
	{
		if (DevSingleTon<DevManager>.Instance != null)
		{
			DevSingleTon<DevManager>.Instance.UnRegister(this);
		}
	}

	/// <summary>
	/// Removes the published character only on explicit disposal, before the base class releases
	/// the disposables added in ViewDidLoad.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			RemoveCharacter();
		}

		base.Dispose(disposing);
	}

	#endregion

	#region Trigger Value Changing ( Wallet / Reward )
	
	/// <summary>
	/// Pulses the coin icon only while the spin lock is on, so balance changes during a spin payout
	/// animate and other updates do not.
	/// </summary>
	private void OnCoinChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		if (ViewModel.SpinLockValue && Wallet.CoinIcon != null && Wallet.CoinIcon.animation.GetClipCount() > 0)
		{
			Wallet.CoinIcon.animation.Stop();
			Wallet.CoinIcon.animation.Play();
		}
	}

	private void OnGemChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		if (ViewModel.SpinLockValue && Wallet.GemIcon != null && Wallet.GemIcon.animation.GetClipCount() > 0)
		{
			Wallet.GemIcon.animation.Stop();
			Wallet.GemIcon.animation.Play();
		}
	}

	/// <summary>
	/// Refreshes each reel's buy-in cost, maximum prize and special item prize from the view
	/// model's per-reel data.
	/// </summary>
	private void OnValueChanged(object sender, PropertyChangedEventArgs e)
	{
		for (int i = 0; i < _type.Length; i++)
		{
			GetSlot(_type[i]).SetCurrency( ViewModel.GetSlot(_type[i]).BuyinType.ToString(), ViewModel.GetSlot(_type[i]).BuyinAmount );
			GetSlot(_type[i]).SetMaxPrize( ViewModel.GetSlot(_type[i]).PayoutMaxType, ViewModel.GetSlot(_type[i]).PayoutMax );
			// The special prize sprite is found by looking up the item for PayoutItemMaxID.
			GetSlot(_type[i]).SetSpecialPrize( ViewModel.GetItem(ViewModel.GetSlot(_type[i]).PayoutItemMaxID).ItemSpriteName, ViewModel.GetSlot(_type[i]).PayoutItemMax );
		}
	}

	/// <summary>
	/// Defaults let it be called directly from ViewDidLoad as well as from the UpdatedBackground
	/// subscription.
	/// </summary>
	private void OnBackgroundChanged( object sender = null, PropertyChangedEventArgs e = null)
	{
		for (int i = 0; i < _type.Length; i++)
		{
			GetSlot(_type[i]).SetLocation(ViewModel.GetSlot(_type[i]).Multiplier.Name);
			GetSlot(_type[i]).SetBackground(ViewModel.GetSlot(_type[i]).Multiplier.ImagePath);
		}
	}

	/// <summary>
	/// The changed value names the reel whose result list was regenerated; only that reel's cells
	/// are rewritten.
	/// </summary>
	private void OnSpinResultChanged( object sender, PropertyChangedEventArgs e)
	{
		string strslot = ((SlotMachinePanelViewModel)sender).TriggerSpinUpdate;
		// Walks the result list length, which must not exceed the number of cells made on load, or
		// Items[index] throws.
		for (int i = ViewModel.GetSlot(strslot).RealSpinItems.Count, j = 0; j < i; j++)
			UpdateSingleItem(strslot, j);
	}

	/// <summary>
	/// Copies one result entry into the cell at the same index: picks atlas and sprite by payout
	/// type, then the label and the payout data the spin flow reads later.
	/// </summary>
	private void UpdateSingleItem(string slotStr, int index)
	{
		if (GetSlot(slotStr).Items[index] == null)
		{
			EvdaFenDebugTrace.TaggedError("slotMachine","Gril.Tranform[{0}] not exist.", index);
			return;
		}

		if (index >= ViewModel.GetSlot(slotStr).RealSpinItems.Count)
		{
			EvdaFenDebugTrace.TaggedError("slotMachine","ViewModel.GetResultList({0}) not exist.", index);
			return;
		}
		
		// Coin and gem use fixed sprites, item uses the entry's own Icon, and any other type falls
		// back to defaultItemSprite; the match is exact and case-sensitive.
		if ( ViewModel.GetSlot(slotStr).RealSpinItems[index].PayoutType == "coin" )
        {
			GetSlot(slotStr).Items[index].Icon.atlas = SpinSlot.coinAtlas;
			GetSlot(slotStr).Items[index].Icon.spriteName = SpinSlot.defaultCoinSprite;
        }
		else if ( ViewModel.GetSlot(slotStr).RealSpinItems[index].PayoutType == "gem" )
		{
			GetSlot(slotStr).Items[index].Icon.atlas = SpinSlot.gemAtlas;
			GetSlot(slotStr).Items[index].Icon.spriteName = SpinSlot.defaultGemSprite;
		}
		else if ( ViewModel.GetSlot(slotStr).RealSpinItems[index].PayoutType == "item" )
		{
			GetSlot(slotStr).Items[index].Icon.atlas = SpinSlot.itemAtlas;
			GetSlot(slotStr).Items[index].Icon.spriteName = ViewModel.GetSlot(slotStr).RealSpinItems[index].Icon;
		}
		else
		{
			GetSlot(slotStr).Items[index].Icon.atlas = SpinSlot.itemAtlas;
			GetSlot(slotStr).Items[index].Icon.spriteName = SpinSlot.defaultItemSprite;
		}

		GetSlot(slotStr).Items[index].NameLabel.text = ViewModel.GetSlot(slotStr).RealSpinItems[index].NameLabel;

		GetSlot(slotStr).Items[index].payoutType = ViewModel.GetSlot(slotStr).RealSpinItems[index].PayoutType;
		GetSlot(slotStr).Items[index].payoutAmount = ViewModel.GetSlot(slotStr).RealSpinItems[index].PayoutAmount;
		GetSlot(slotStr).Items[index].payoutItemID = ViewModel.GetSlot(slotStr).RealSpinItems[index].PayoutItemID;
		GetSlot(slotStr).Items[index].WinSize = ViewModel.GetSlot(slotStr).RealSpinItems[index].WinSize;
		GetSlot(slotStr).Items[index].FaceAnimation = ViewModel.GetSlot(slotStr).RealSpinItems[index].FaceAnimation;
		GetSlot(slotStr).Items[index].BodyAnimation = ViewModel.GetSlot(slotStr).RealSpinItems[index].BodyAnimation;
	}

	#endregion
	
	#region UIButton Trigger

	private void OnLeftSpinClick()
	{
		TriggerRoll( "left" );
	}

	private void OnCenterSpinClick()
	{
		TriggerRoll( "center" );
	}
	
	private void OnRightSpinClick()
	{
		TriggerRoll( "right" );
	}

	/// <summary>
	/// Ignored while a spin runs; otherwise it fades the overlay, drops the panel by 150 and fades
	/// it out, and only asks the view model to close after the 0.3 s alpha tween ends.
	/// </summary>
	private void OnCloseButtonClick(GameObject go)
	{
        if (ViewModel.SpinLockValue == false)
        {
            ViewModel.IMvxSound.Play("ClosePanel");
            // Also stops the idle character coroutine and any pending fail-animation reset.
            StopAllCoroutines();

            TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0f);
            HOTween.To(SlotMachinePanel.transform, 0.2f,  new TweenParms().Prop("localPosition", new Vector3(0, -150f, 0)));
            HOTween.To(SlotMachinePanel, 0.3f, new TweenParms().Prop("alpha", 0f).OnComplete( (data)=> { ViewModel.CloseCommand.Execute(null); })   );
            RemoveEventListener();
        }
	}

    /// <summary>
    /// Flies the earned-coin prefab from the reel that produced the last result to the coin icon,
    /// inside the object tagged UIEffectOverlay.
    /// </summary>
    private void ShowCollectCoinEffect(object sender, InteractionRequestedEventArgs e)
    {
        var context = (CollectEffect<int>)e.Context;
		string winSlot = ViewModel.LastGeneratedSlot;
        context.CreateAfterEffect(new CollectEffectSettings<int>()
		                          {
			Source = GetSlot(winSlot).gameObject,
			Target = Wallet.CoinIcon.gameObject,
			TargetContainer = GameObject.FindGameObjectWithTag("UIEffectOverlay"),
			AfterEffectPrefab = Wallet.EarnCoinPrefab,
        });
    }

	private void ShowCollectGemEffect(object sender, InteractionRequestedEventArgs e)
	{
		var context = (CollectEffect<int>)e.Context;
		string winSlot = ViewModel.LastGeneratedSlot;
		context.CreateAfterEffect(new CollectEffectSettings<int>()
		                          {
			Source = GetSlot(winSlot).gameObject,
			Target = Wallet.GemIcon.gameObject,
			TargetContainer = GameObject.FindGameObjectWithTag("UIEffectOverlay"),
			AfterEffectPrefab = Wallet.EarnGemPrefab,
		});
	}
	
	#endregion

	#region Spin Flow Control

	/// <summary>
	/// A tap while locked does nothing; without enough credit only the tap sound plays.
	/// </summary>
	public void TriggerRoll( string slotStr )
	{
		if (ViewModel.SpinLockValue == false)
		{
			ViewModel.IMvxSound.Play("SlotTapSpin");
			if ( ViewModel.EnoughCreditToSpin( slotStr ) )
			{
				ViewModel.GenerateRewardCommand.Execute(slotStr);
				// Stopping all coroutines also halts the idle character loop, which the spin flow
				// restarts at its end.
				StopAllCoroutines();
				StartCoroutine(SlotSpinFlowHandler( GetSlot(slotStr), slotStr ));
			}
		}
	}
	
	/// <summary>
	/// Runs one full spin: lock, spin for a random time, scroll to the chosen prize, play effects,
	/// pay out, record statistics, end free spin if one was used, then unlock.
	/// </summary>
	IEnumerator SlotSpinFlowHandler( SingleSlot slot, string slotStr )
	{
		float clock = 0;
        // Captured before the spin, so a free spin won by this spin's boat race is not cleared
        // when this spin ends; only the one already active is used up.
        bool clearFreeSpin = ViewModel.FreeSpin;
		
		// Step: Init Slot Items
		AllowSlotClick( false );
		ResetAllSlotSpin();
		
		GenerateResultOnTargetSlot( slotStr );
		
		// The prize is read after the result has been generated, and the reel scrolls to this same
		// entry.
		SlotMachinePanelViewModel.SlotItemData prize = ViewModel.GetSelectedWinPrize(slotStr);

		// Step: Start Spin
		slot.StartSpin();
		ViewModel.IMvxSound.Play("SlotFakeSpin");
		BoatsStartRaces( slot, slotStr );

		// Step: Wait
		clock = UnityEngine.Random.Range(SpinSlot.FakeWaitTimeMin, SpinSlot.FakeWaitTimeMax);
		// Fake spin phase lasts a random time between FakeWaitTimeMin and FakeWaitTimeMax.
		yield return new WaitForSeconds(clock);
		ViewModel.IMvxSound.Stop("SlotFakeSpin");
		
		// Step: Stopping
		clock = UnityEngine.Random.Range(SpinSlot.LastWaitTimeMin, SpinSlot.LastWaitTimeMax);
		// The second random time is passed to ScrollToWinPrize as the stopping duration.
		slot.StoppingSpin();
		slot.ScrollToWinPrize(clock);
		
		int count = 0;
		// Plays one tick sound per cell scrolled past, at most one per frame, until the reel
		// stops.
		while (slot.IsRolling)
		{
			if (count <= slot.GetScrollingCell())
			{
				ViewModel.IMvxSound.Play("SlotRealSpin");
				count++;
			}
			yield return 1;
		}
		ViewModel.IMvxSound.Stop("SlotRealSpin");
        slot.ShowWinEffect(true);
		
		// The reward sound and ribbon depend on WinSize; only a WinSize above 0 plays the ribbon.
		PlayRewardSfx( prize.PayoutType, prize.WinSize );
		RibbonEffect( prize.WinSize );
		yield return new WaitForSeconds(0.3f);

		CharacterEmotion( prize.FaceAnimation, prize.BodyAnimation);
		
		// Step: Sending Flowing Prize
        yield return new WaitForSeconds(1.5f);
        // Reels are reset after the effects and before payout, so the panel shows no spin state
        // while coins fly.
        ResetAllSlotSpin();
		// Send Prize
		if ( prize.PayoutType != "item" && prize.WinSize > 0)
        {
            float peiod = 0.01f;
            float peiodMin = 0.2f;
            int avgStep = 5;
            // Splits coin and gem payouts into avgStep batches; for 23 coins avg is 4, then the
            // first batch carries 23 - 4 * 4 = 7 and the four later ones carry 4 each.
            int avg = Mathf.FloorToInt(prize.PayoutAmount / avgStep);

            // Amounts below 5 become one batch per unit: for 3, avgStep turns to 3 and avg to 1,
            // giving 1 + 1 + 1.
            if (avg < 1 && prize.PayoutAmount > avgStep)
            {
                avg = 1;
            }
            else if (prize.PayoutAmount < avgStep)
            {
                avgStep = prize.PayoutAmount;
                avg = 1;
            }

            int avgPatch = prize.PayoutAmount - Mathf.FloorToInt(avg * (avgStep - 1));
			
			// Only the first batch carries the win size; the later ones pass 0.
			SentWinPrizeEffect(slotStr, prize.PayoutType, avgPatch, prize.WinSize);
            yield return new WaitForSeconds(peiodMin);

            // Gaps grow slowly: 0.2 s after the first batch, then 0.21, 0.22, 0.23 and 0.24 s
            // before the later ones.
            for (int i = 1; i < avgStep; i++)
            {
                yield return new WaitForSeconds(peiodMin + peiod * i);

				SentWinPrizeEffect(slotStr, prize.PayoutType, avg , 0);
            }
        }
        else
        {
			SentWinPrizeEffect(slotStr, prize.PayoutType, prize.PayoutAmount, prize.WinSize);
        }

        // Coin and gem payouts get one more second for the collect effects before the reel ends.
        if ( prize.PayoutType != "item" )
        {
            yield return new WaitForSeconds(1f);
        }


        slot.EndSpin();
        slot.ShowWinEffect(false);

        ViewModel.SingleBetStatistics.Execute(slotStr);

        if ( clearFreeSpin )
        {
            ViewModel.FreeSpinCommand.Execute(false);
        }

        // Clearing the sent prize and unlocking come last, so a new spin cannot start while this
        // prize is still paid out.
        ViewModel.ClearSentPrize.Execute(null);
		AllowSlotClick( true );
		CharacterRandomIdle();
	}

	/// <summary>
	/// Trims and lowercases the type; coin uses a big or small sound by WinSize, and unknown types
	/// play nothing.
	/// </summary>
	private void PlayRewardSfx( string type, int winSize )
	{
		type = type.Trim().ToLower();
		
		string awardSEindex = string.Empty;
		if ( type == "coin" )
		{
			if (winSize > 0)
			{
				awardSEindex = "SlotRewardCoinBig";
			}
			else
			{
				awardSEindex = "SlotRewardCoinSmall";
			}
		}
		else if ( type == "gem" )
		{
			awardSEindex = "SlotRewardGem";
		}
		else if ( type == "item" )
		{
			awardSEindex = "SlotRewardItem";
		}

		if (string.IsNullOrEmpty(awardSEindex) == false)
		{
			ViewModel.IMvxSound.Play(awardSEindex);
		}
	}

	/// <summary>
	/// Coin and gem send the given amount to the view model; any other type sends an item reward
	/// built from the selected prize, ignoring the amount passed in.
	/// </summary>
	private bool SentWinPrizeEffect( string slotStr, string type, int amount, int winSize )
	{
		if ( type == "coin" )
		{
			ViewModel.SendRewardCoinPrize.Execute(amount);
		}
		else if ( type == "gem" )
		{
			ViewModel.SendRewardGemPrize.Execute(amount);
		}
		else
		{
			// Special Flag: 解決道具獎勵沒辦法累加的問題
			SlotMachinePanelViewModel.SlotItemData prize = ViewModel.GetSelectedWinPrize(slotStr);
			int[] rewardItem = new int[] { prize.PayoutItemID, prize.PayoutAmount };

			ViewModel.SendRewardItemPrize.Execute(rewardItem);
			return false;
		}
		
		// True only for a coin or gem payout with a win size above 0.
		return winSize > 0;
	}

	private void RibbonEffect( int winSize )
	{
		if (winSize > 0)
		{
			FreeSpin.RewardEffect.Play(true);
		}
	}

	private void GenerateResultOnTargetSlot( string slotStr )
	{
		ViewModel.GenerateRewardCommand.Execute(slotStr);
	}

	/// <summary>
	/// Inverted so that allow = false turns the view model's spin lock on.
	/// </summary>
	public void AllowSlotClick( bool allow )
	{
		ViewModel.SetSpinLock.Execute(!allow);
	}
	
	public void ResetAllSlotSpin()
	{
		SlotLeft.ResetSpin();
		SlotCenter.ResetSpin();
		SlotRight.ResetSpin();
	}

    #endregion

	#region Boat Free Spin Control

	/// <summary>
	/// Every change of FreeSpin switches the panel visuals between free-spin mode and the normal
	/// race display.
	/// </summary>
	private void OnFreeSpinChanged( object sender, PropertyChangedEventArgs e)
	{
		bool val = ViewModel.FreeSpin;
		if (val)
		{
			TriggerFreeSpin();
		}
		else
		{
			EndFreeSpin();
		}
	}

	/// <summary>
	/// Sets enemy 0 and player 1, the same pair LoadBoatPosition treats as an active free spin, so
	/// reopening the panel restores the mode.
	/// </summary>
	private void TriggerFreeSpin()
	{
		FreeSpin.EnemyBoat.value = 0;
		NGUITools.SetActive(FreeSpin.EnemyBoat.gameObject, false);
		FreeSpin.PlayerBoat.value = 1;
		NGUITools.SetActive(FreeSpin.PlayerBoat.gameObject, false);
		FreeSpin.Ocean.spriteName = "ui_levelup_panel_bg";
		NGUITools.SetActive(FreeSpin.EndPoint.gameObject, false);
		FreeSpin.RewardEffect.Play(true);

        NGUITools.SetActive(FreeSpin.WinAnime.gameObject, true);
        FreeSpin.WinAnime.Play();
		
		for (int i = 0; i < _type.Length; i++ )
		{
			GetSlot(_type[i]).SetLocation("Free");
			GetSlot(_type[i]).ShowBuyinLabel(false);
		}

		ViewModel.IMvxSound.Play("SlotFreeSpin");
	}

	/// <summary>
	/// Resets both boats to the start, shows the race again, and brings back each reel's location
	/// name and buy-in cost.
	/// </summary>
	private void EndFreeSpin()
	{
		FreeSpin.EnemyBoat.value = 0;
		NGUITools.SetActive(FreeSpin.EnemyBoat.gameObject, true);
		FreeSpin.PlayerBoat.value = 0;
		NGUITools.SetActive(FreeSpin.PlayerBoat.gameObject, true);
		FreeSpin.Ocean.spriteName = "slots_free_spin_progress_bg";
		NGUITools.SetActive(FreeSpin.EndPoint.gameObject, true);
		FreeSpin.RewardEffect.Stop();

		NGUITools.SetActive(FreeSpin.WinAnime.gameObject, false);
		NGUITools.SetActive(FreeSpin.FailAnime.gameObject, false);
        FreeSpin.WinAnime.Stop();
        FreeSpin.FailAnime.Stop();
		
		for (int i = 0; i < _type.Length; i++ )
		{
			GetSlot(_type[i]).SetLocation(ViewModel.GetSlot(_type[i]).Multiplier.Name);
			GetSlot(_type[i]).ShowBuyinLabel(true);
		}
	}

	/// <summary>
	/// Hides the race, shows the fail animation, pays LoseRaceReward coins straight into the user
	/// model, and restores the race after 3 s.
	/// </summary>
	private void TriggerFailFreeSpin()
	{
		FreeSpin.EnemyBoat.value = 0;
		NGUITools.SetActive(FreeSpin.EnemyBoat.gameObject, false);
		FreeSpin.PlayerBoat.value = 0;
		NGUITools.SetActive(FreeSpin.PlayerBoat.gameObject, false);
		NGUITools.SetActive(FreeSpin.EndPoint.gameObject, false);

		NGUITools.SetActive(FreeSpin.FailAnime.gameObject, true);

        ViewModel.UserModel.EarnCoin(BoatsRaces.LoseRaceReward, "SlotMachine", string.Empty);
        // Started by name so the string form of StopCoroutine could also stop it;
        // StopAllCoroutines in TriggerRoll or closing cancels the reset.
        StartCoroutine("EndFailFreeSpin");
	}

	private IEnumerator EndFailFreeSpin()
	{
        yield return new WaitForSeconds(3f);
		NGUITools.SetActive(FreeSpin.EnemyBoat.gameObject, true);
		NGUITools.SetActive(FreeSpin.PlayerBoat.gameObject, true);
        NGUITools.SetActive(FreeSpin.EndPoint.gameObject, true);

		NGUITools.SetActive(FreeSpin.WinAnime.gameObject, false);
		NGUITools.SetActive(FreeSpin.FailAnime.gameObject, false);
        FreeSpin.WinAnime.Stop();
        FreeSpin.FailAnime.Stop();
	}

    /// <summary>
    /// Case and surrounding spaces are ignored, so " Left " finds SlotLeft; any other key logs an
    /// error and returns null, which callers here dereference directly.
    /// </summary>
    public SingleSlot GetSlot(string slotStr)
	{
		slotStr = slotStr.Trim().ToLower();

		if ( slotStr == "left" )
			return SlotLeft;
		else if ( slotStr == "center" )
			return SlotCenter;
		else if ( slotStr == "right" )
			return SlotRight;

		EvdaFenDebugTrace.TaggedError("slotMachine","GetSlot Fail" ); 
		return null;
	}

	#endregion

	#region Boat Races Control

	/// <summary>
	/// During a free spin no race runs and the view model's race state is cleared; otherwise the
	/// race animates.
	/// </summary>
	private void BoatsStartRaces( SingleSlot slot, string slotStr )
	{
		if ( ViewModel.FreeSpin )
			ViewModel.ClearBoatRaceCommand.Execute(null);
		else
			BoatRaceHandler( slot, slotStr );
	}

	/// <summary>
	/// Reads the boat distances before and after BoatRaceCommand: the first pair sets the start
	/// positions, the second becomes the tween targets.
	/// </summary>
	private void BoatRaceHandler( SingleSlot slot, string slotStr )
	{
		FreeSpin.EnemyBoat.value = (float)ViewModel.GetSlotEnemyBoatDistance;
		FreeSpin.PlayerBoat.value = (float)ViewModel.GetSlotPlayerBoatDistance;

		ViewModel.BoatRaceCommand.Execute(slotStr);

		float toEnemy = (float)ViewModel.GetSlotEnemyBoatDistance;
		float toPlayer = (float)ViewModel.GetSlotPlayerBoatDistance;

		// One random duration is shared by both boats, so they finish close together but start at
		// separate random offsets.
		float seconds =  UnityEngine.Random.Range(2.3f, 3.5f);
		Sequence mySequence = new Sequence();
		mySequence.AppendCallback((data)=> {
			BoatAnime(true);
		});

		mySequence.AppendInterval(1);
		// Insert uses an absolute time in the sequence: with seconds = 3 each boat starts between
		// 0.75 and 1.5 s, which may fall inside the one-second interval.
		mySequence.Insert(UnityEngine.Random.Range( seconds/4f, seconds/2f ) , HOTween.To(FreeSpin.EnemyBoat, seconds, new TweenParms().Ease(EaseType.EaseOutQuart)
			.Prop("value", toEnemy )));
		mySequence.Insert(UnityEngine.Random.Range( seconds/4f, seconds/2f ) , HOTween.To(FreeSpin.PlayerBoat, seconds, new TweenParms().Ease(EaseType.EaseOutQuart)
			.Prop("value", toPlayer)));
		mySequence.AppendInterval(0.5f);
		// Runs half a second after the sequence's last tween; winner 1 grants a free spin, winner
		// 2 pays the lose reward, and any other value only stops the boat animations.
		mySequence.AppendCallback((data)=> {
			if ( ViewModel.GetBoatRaceWinner() == 1 )
			{
				ViewModel.FreeSpinCommand.Execute(true);
				ViewModel.UpdateGameCommand.Execute(null);
			}
			else if ( ViewModel.GetBoatRaceWinner() == 2 )
			{
				TriggerFailFreeSpin();
				ViewModel.ClearBoatRaceCommand.Execute(null);
				ViewModel.UpdateGameCommand.Execute(null);
			}

			BoatAnime(false);
		});

		mySequence.Play();
	}

    /// <summary>
    /// Plays or stops every Animation under both boat thumbs, covering nested child animations.
    /// </summary>
    private void BoatAnime(bool playit)
    {
        Animation[] animeList1 = FreeSpin.EnemyBoat.thumb.gameObject.GetComponentsInChildren<Animation>();
        Animation[] animeList2 = FreeSpin.PlayerBoat.thumb.gameObject.GetComponentsInChildren<Animation>();
        for (int i = 0; i < animeList1.Length; i++)
        {
            if (playit)
            {
                animeList1[i].Play();
            }
            else
            {
                animeList1[i].Stop();
            }
        }
        for (int j = 0; j < animeList2.Length; j++)
        {
            if (playit)
            {
                animeList2[j].Play();
            }
            else
            {
                animeList2[j].Stop();
            }
        }
    }

	/// <summary>
	/// Restores the boats from the view model; enemy 0 with player 1 is the free-spin marker that
	/// TriggerFreeSpin sets.
	/// </summary>
	private void LoadBoatPosition()
	{
		FreeSpin.EnemyBoat.value = (float)ViewModel.GetSlotEnemyBoatDistance;
		FreeSpin.PlayerBoat.value = (float)ViewModel.GetSlotPlayerBoatDistance;

		if (FreeSpin.EnemyBoat.value == 0 && FreeSpin.PlayerBoat.value == 1)
		{
			ViewModel.FreeSpinCommand.Execute(true);
		}
	}
	
	#endregion

	#region Character Control

	/// <summary>
	/// Plays a one-off face and body animation on the added character, using the prize's animation
	/// ids.
	/// </summary>
	private void CharacterEmotion(int faceId, int bodyId)
	{
		CharacterPlayAnimationMessage cpaMessage = new CharacterPlayAnimationMessage(this);
		cpaMessage.CharacterId = _addedCharacterId;
		cpaMessage.FaceAnimationId = faceId;
		cpaMessage.BodyAnimationId = bodyId;
		cpaMessage.IsTriggerAnimation = true;
		Publish(cpaMessage);
	}

	/// <summary>
	/// Restarts the idle loop by name; the string form is needed because StopCoroutine with a name
	/// only stops coroutines started by that name.
	/// </summary>
	private void CharacterRandomIdle()
	{
		StopCoroutine("CharacterRandomAnime");
		StartCoroutine("CharacterRandomAnime");
	}

	/// <summary>
	/// Waits 5 to 15 s, plays one panel action animation chosen for the character, then reschedules
	/// itself, looping until stopped.
	/// </summary>
	private IEnumerator CharacterRandomAnime()
	{
		float waitTime = UnityEngine.Random.Range(5, 15f);
		yield return new WaitForSeconds(waitTime);

		PanelAnimation anime = ViewModel.UserModel.GetPanelActionAnimationByCharacter( _addedCharacterId );

		CharacterPlayAnimationMessage cpaMessage = new CharacterPlayAnimationMessage(this);
		cpaMessage.CharacterId = _addedCharacterId;
		cpaMessage.FaceAnimationId = anime.FaceAnimation;
		cpaMessage.BodyAnimationId = anime.BodyAnimation;
		cpaMessage.IsTriggerAnimation = true;
		Publish(cpaMessage);
		CharacterRandomIdle();
	}

	/// <summary>
	/// Adds the view model's character once; the stored id blocks a second add until
	/// RemoveCharacter resets it.
	/// </summary>
	private void AddCharacter()
	{
		if (_addedCharacterId > 0) 
			return;
		
		CharacterAddMessage cAddMessage = new CharacterAddMessage(this);
		cAddMessage.CharacterId = ViewModel.Character.CharacterId;
		cAddMessage.Gender = ViewModel.Character.CharacterGender;
		cAddMessage.Active = true;
		cAddMessage.Focus = true;		
		Publish(cAddMessage);
		
		_addedCharacterId = ViewModel.Character.CharacterId;
	}
		
	/// <summary>
	/// Publishes a remove for the stored id and clears it, so a second call does nothing.
	/// </summary>
	private void RemoveCharacter()
	{
		if (_addedCharacterId == 0) 
			return;

		CharacterRemoveMessage crMessage = new CharacterRemoveMessage(this);
		crMessage.CharacterId = _addedCharacterId;
		Publish(crMessage);
		
		_addedCharacterId = 0;
	}

	#endregion
}
