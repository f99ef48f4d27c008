/*
 * Drives the main in-game HUD of a Unity/NGUI scene from an MvvmCross view model. ViewDidLoad
 * binds widgets to view-model properties and commands, pushes the current state into each widget
 * once, and then subscribes change handlers that run the same Update methods again whenever a
 * watched property changes. Several handlers come in pairs: a PropertyChanged overload that
 * forwards to a parameterless method, so setup and later changes use the same code. Animations use
 * NGUI tweens and HOTween sequences. Messages from other views (item pickups, quest rewards)
 * arrive through Subscribe, and outgoing character add/remove/animate messages are sent with
 * Publish. The story intro postcard, tutorial mask and dialog, and cheat tools are also run from
 * here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.Services;
using LanteFen.ViewModels;
using LanteFen.Interactivity;
using UnityEngine;
using Component = UnityEngine.Component;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

/// <summary>
/// Tells the MvvmCross Unity view system which prefab path to load for this view; the public fields
/// below are assigned on that prefab.
/// </summary>
[MvxUnityView("Views/UserInterfaces/UserMainMenuView")]
public class UserMainMenuView : BaseCollectionViewController
{
	public UIPanel UserMainMenuContainer;

	public UIPanel StorageButtonContainer;

	public UIPanel OrderBoatButtonContainer;

	public UIPanel ZoomButtonContainer;

	public GameObject UIBlockCollider;

	public GameObject CutsceneBottomBorder;

	public GameObject CutsceneTopBorder;

	public GameObject CutsceneBorderContainer;

	public GameObject CutsceneBlocker;

	public UILabel XpLabel;

	public UILabel LevelLabel;

	public UILabel TotalCoinLabel;

	public UILabel TotalGemLabel;

	public UIToggle ToggleCheatButton;

	public UIButton SpawnGuestButton;

	public UIButtonMessage ClearCurrencyButton;

	public UIButtonMessage AddAllItemButton;

	public UIButtonMessage LevelMaxButton;

	public UISlider TimeScaleSlider;

	public UILabel TimeScaleLabel;

	public UIButton SkipTutorialButton;

	public UIButton SettingButton;

	public GameObject SettingMenu;

	public UIButton ShareScreenButton;

	public UIButton ForumButton;

	public UIButton AdsButton;

	public UIButtonMessage ZoomButton;

	public UISprite ZoomButtonIcon;

	public UIButton UninstallButton;

	public UIButton ResetGameButton;

	public UIButton OrderBoatButton;

	public UILabel OrderBoatButtonLabel;

	public GameObject OrderBoatHintIcon;

	public UISprite OrderBoatTickIcon;

	public UIButton OrderBoardButton;

	public UISprite OrderBoardTickIcon;

	public GameObject OrderBoardHintIcon;

	public UIButton StorageButton;

	public UILabel StorageCountLabel;

	public UISlider StorageCountHint;

	public UIButton BulidButton;

	public GameObject NewStructureNotice;

	public UILabel NewStructureNoticeLabel;

	public UITweener BuildSpriteTweener;

	public UIButton XpButton;

	public UIButton CoinButton;

	public UIButton GemButton;

	public GameObject XpIcon;

	public GameObject CoinIcon;

	public GameObject GemIcon;

	public UISlider XpSlider;

	public UIButton BonusGemButton;

	public UISprite BonusGemIcon;

	public GameObject XpContainer;

	public GameObject MaxLevelContainer;

	public UIButton ResortCapacityButton;

	public UILabel ResortCapacityLabel;

	public UIButton ResortInfoButton;

	public UILabel ResortInfoLabel;

	public UIButton StorageFullButton;

	public UIPanel RareItemNotice;

	public UISprite RareItemSprite;

	public UILabel RareItemNoticeLabel;

	public GameObject QuestContainer;

	public UIButton CheatQuestButton;

	public UIButton TestCrossPromoQuestButton;

	public UIButton ResetCrossPromoQuestButton;

	public UIButton SkipAllQuestTutorialButton;

	public UIButton QuestButton;

	public UITexture QuestCharacterIcon;

	public UIButton NewQuestButton;

	public UIButton CompleteQuestButton;

	public UIButton ProgressQuestButton;

	public GameObject EarnXpEffectPrefab;

	public GameObject EarnCoinEffectPrefab;

	public GameObject EarnGemEffectPrefab;

	public GameObject SearchHintContainer;

	public UIPanel SearchHintPanel;

	public UILabel SearchHintLabel;

	public UILabel SearchHintTextLabel;

	public UITexture SearchHintStructureIcon;

	public UIButton SearchHintGoButton;

	public UIButton SearchHintBuildButton;

	public GameObject SearchHintBackground;

	public GameObject SearchHintBubbleLeftBackground;

	public UISprite SearchHintUnknownIcon;

	public UIButton SearchHintBuyButton;

	public UILabel SearchHintBuyLabel;

	public UIButtonMessage SearchHintOverlayButton;

	public UIPanel TutorialDialogContainer;

	public UILabel TutorialDialogLabel;

	public UIButton TutorialContinueButton;

	public UILabel TutorialDialogCharacterNameLabel;

	public UITexture TutorialDialogCharacterImage;

	public GameObject TutorialCollider;

	/// <summary>
	/// Id of the tutorial character this view last announced with a CharacterAddMessage; 0 means
	/// none is currently added, and it is reset to 0 only by RemoveCharacter.
	/// </summary>
	private int _addedCharacterId;

	public UIPanel TutorialMaskContainer;

	public GameObject TutorialMask;

	public GameObject TutorialHintContainer;

	public GameObject TutorialDragHintContainer;

	public GameObject TutorialDragHintFingerSprite;

	/// <summary>
	/// Looping drag-hint finger animation; it is created at most once, the first time a "drag" hint
	/// is shown, and then kept running.
	/// </summary>
	private Sequence _dragHintSequence;

	/// <summary>
	/// Interaction triggers that the view model fires through its Display*Request properties; each
	/// is weakly subscribed to one Show*Effect handler in ViewDidLoad.
	/// </summary>
	public InteractionRequestTrigger DisplayQuestXpTrigger = new InteractionRequestTrigger();

	public InteractionRequestTrigger DisplayQuestCoinTrigger = new InteractionRequestTrigger();

	public InteractionRequestTrigger DisplayQuestGemTrigger = new InteractionRequestTrigger();

	public InteractionRequestTrigger DisplayBonusGemTrigger = new InteractionRequestTrigger();

	private CameraController CameraController;

	/// <summary>
	/// Object tagged "CameraPivot", looked up in ViewDidLoad; the time-scale slider and
	/// UpdateInteractWithCamera read its gesture recognizer components, so those must run after the
	/// lookup.
	/// </summary>
	private GameObject cameraPivot;

	public UIPanel StoryIntroContainer;

	public UITexture PostCardBack;

	public UITexture PostCardFront;

	public UITexture PhotoJon;

	public UISprite PostCardText1;

	public UISprite PostCardText2;

	public UISprite PostCardText3;

	public UISprite PostCardText4;

	public UISprite PostCardText5;

	public UISprite PostCardText6;

	/// <summary>
	/// Obstacle id passed to DoTestRemoval by the TestRemoval context-menu action.
	/// </summary>
	public int TestObstacle;

	/// <summary>
	/// Set after the first CutSceneClick so that the fast-tween request and its statistics log
	/// happen once per view instance.
	/// </summary>
	private bool CutSceneSkip;

	/// <summary>
	/// Typed access to the base view model; the cast assumes the bound view model is a
	/// UserMainMenuViewModel and throws otherwise.
	/// </summary>
	public new UserMainMenuViewModel ViewModel
	{
		get
		{
			return (UserMainMenuViewModel)base.ViewModel;
		}
		set
		{
			base.ViewModel = value;
		}
	}

	private bool DelegateSet;

	/// <summary>
	/// Current story intro HOTween sequence, kept so that a later CheckShowStoryIntro can kill it
	/// before starting again or when the intro is hidden.
	/// </summary>
	private Sequence story;

	/// <summary>
	/// Bindings are declared on one set and only take effect at set.Apply(); the explicit Update
	/// calls afterwards seed widgets whose state comes from handlers rather than bindings, because
	/// WeakSubscribe only reports later changes.
	/// </summary>
	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();
		// Binding a GameObject to a bool toggles its active state; "{0:N0}" formats with group
		// separators, so a coin total of 12345 shows as "12,345" under an English culture.
		MvxFluentBindingDescriptionSet<UserMainMenuView, UserMainMenuViewModel> set = this.CreateBindingSet<UserMainMenuView, UserMainMenuViewModel>();
		set.Bind(UIBlockCollider).To((UserMainMenuViewModel vm) => (object)vm.ShowMapCutsceneCollider);
		set.Bind(LevelLabel).To((UserMainMenuViewModel vm) => (object)vm.UserLevel).WithConversion(Converters.StringFormat, "{0:N0}");
		set.Bind(TotalCoinLabel).To((UserMainMenuViewModel vm) => (object)vm.UserCoin).WithConversion(Converters.StringFormat, "{0:N0}");
		set.Bind(TotalGemLabel).To((UserMainMenuViewModel vm) => (object)vm.UserGem).WithConversion(Converters.StringFormat, "{0:N0}");
		set.Bind(StorageButton).To((UserMainMenuViewModel vm) => vm.OpenStorageCommand);
		set.Bind(OrderBoardButton).To((UserMainMenuViewModel vm) => vm.OpenOrderBoardCommand);
		set.Bind(((Component)OrderBoardButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowOrderBoardButton);
		set.Bind(((Component)OrderBoardTickIcon).gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowOrderBoardTickIcon);
		set.Bind(OrderBoardHintIcon).To((UserMainMenuViewModel vm) => (object)vm.ShowOrderBoardButtonHint);
		set.Bind(BulidButton).To((UserMainMenuViewModel vm) => vm.OpenBuildCommand);
		set.Bind(((Component)OrderBoatButtonContainer).gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowOrderBoatButton);
		set.Bind(OrderBoatButton).To((UserMainMenuViewModel vm) => vm.OpenOrderBoatPanelCommand);
		set.Bind(OrderBoatHintIcon.gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowOrderBoatButtonHint);
		set.Bind(((Component)OrderBoatTickIcon).gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowOrderBoatTickIcon);
		set.Bind(XpButton).To((UserMainMenuViewModel vm) => vm.AddXpCommand);
		set.Bind(CoinButton).To((UserMainMenuViewModel vm) => vm.AddCoinCommand);
		set.Bind(GemButton).To((UserMainMenuViewModel vm) => vm.AddGemCommand);
		set.Bind(BonusGemButton).To((UserMainMenuViewModel vm) => vm.BonusGemCommand);
		// The currency buttons stay in the bindings but are only enabled while cheats are on, so
		// tapping them does nothing otherwise.
		set.Bind(XpButton).For((UIButton v) => v.enabled).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		set.Bind(CoinButton).For((UIButton v) => v.enabled).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		set.Bind(GemButton).For((UIButton v) => v.enabled).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		set.Bind(((Component)SettingButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.StartTutorialCompleted);
		set.Bind(SettingButton).To((UserMainMenuViewModel vm) => vm.ShowSettingPanelCommand);
		set.Bind(((Component)ShareScreenButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowScreenshotButton);
		set.Bind(ShareScreenButton).To((UserMainMenuViewModel vm) => vm.ShowScreenShotPanelCommand);
		set.Bind(((Component)ForumButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.StartTutorialCompleted);
		set.Bind(ForumButton).To((UserMainMenuViewModel vm) => vm.ForumButtonCommand);
		set.Bind(((Component)ZoomButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowZoomButton);
		set.Bind(ZoomButton).To((UserMainMenuViewModel vm) => vm.ZoomButtonCommand);
		set.Bind(((Component)AdsButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowAdsButton);
		set.Bind(AdsButton).To((UserMainMenuViewModel vm) => vm.AdsButtonCommand);
		// Text binding expression that picks the sprite name: "zoom_in" while the camera is
		// zoomed, "zoom_out" otherwise.
		set.Bind(ZoomButtonIcon).To("If(IsCameraZoomed, \"zoom_in\", \"zoom_out\")");
		set.Bind(CheatQuestButton).To((UserMainMenuViewModel vm) => vm.CheatQuestCommand);
		set.Bind(TestCrossPromoQuestButton).To((UserMainMenuViewModel vm) => vm.TestCrossPromoQuestCommand);
		set.Bind(ResetCrossPromoQuestButton).To((UserMainMenuViewModel vm) => vm.ResetCrossPromoCommand);
		set.Bind(SkipAllQuestTutorialButton).To((UserMainMenuViewModel vm) => vm.SkipAllQuestTutorialCommand);
		set.Bind(QuestCharacterIcon).To((UserMainMenuViewModel vm) => vm.QuestCharacterIconPath);
		set.Bind(QuestButton).To((UserMainMenuViewModel vm) => vm.QuestCommand);
		set.Bind(NewQuestButton).To((UserMainMenuViewModel vm) => vm.QuestCommand);
		set.Bind(CompleteQuestButton).To((UserMainMenuViewModel vm) => vm.QuestCommand);
		set.Bind(ProgressQuestButton).To((UserMainMenuViewModel vm) => vm.QuestCommand);
		set.Bind(ResortCapacityButton).To((UserMainMenuViewModel vm) => vm.ResortCapacityCommand);
		set.Bind(ResortCapacityLabel).To((UserMainMenuViewModel vm) => vm.ResortCapacityText);
		set.Bind(ResortInfoButton).To((UserMainMenuViewModel vm) => vm.HideResortInfoButtonCommand);
		set.Bind(ResortInfoLabel).To((UserMainMenuViewModel vm) => vm.ResortInfoPanelText);
		set.Bind(ToggleCheatButton).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		set.Bind(((Component)SpawnGuestButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		set.Bind(((Component)ClearCurrencyButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		set.Bind(((Component)AddAllItemButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		set.Bind(((Component)LevelMaxButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		set.Bind(((Component)TimeScaleSlider).gameObject).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		set.Bind(((Component)TimeScaleLabel).gameObject).To((UserMainMenuViewModel vm) => (object)vm.IsCheatEnabled);
		// Must come before the slider setup below and before UpdateInteractWithCamera, both of
		// which read components from this pivot.
		cameraPivot = GameObject.FindGameObjectWithTag("CameraPivot");
		// Slider position is log2(timeScale)/3, so 1x maps to 0 and 8x maps to 1; the change
		// handler applies the inverse.
		TimeScaleSlider.value = Mathf.Log(Time.timeScale, 2f) / 3f;
		TimeScaleLabel.text = $"{Time.timeScale:0.#}x";
		// Inverse mapping: timeScale = 2^(3 × slider). For a slider of 0.5 this gives about 2.83
		// and the label reads "2.8x"; tap and hold limits are scaled by the same factor, so at 2x
		// the tap window is 0.4 and the hold time is 1.0.
		EventDelegate.Add(TimeScaleSlider.onChange, delegate
		{
			Time.timeScale = Mathf.Pow(2, TimeScaleSlider.value * 3f);
			TimeScaleLabel.text = $"{Time.timeScale:0.#}x";
			cameraPivot.GetComponent<TapRecognizer>().MaxDuration = (float)(0.2 * (double)Time.timeScale);
			cameraPivot.GetComponent<HoldPressRecognizer>().Duration = (float)(0.5 * (double)Time.timeScale);
		});
		set.Bind(SpawnGuestButton).To((UserMainMenuViewModel vm) => vm.CheatSpawnGuestCommand);
		set.Bind(ClearCurrencyButton).To((UserMainMenuViewModel vm) => vm.ClearCurrencyCommand);
		set.Bind(AddAllItemButton).To((UserMainMenuViewModel vm) => vm.AddAllItemCommand);
		set.Bind(LevelMaxButton).To((UserMainMenuViewModel vm) => vm.LevelMaxCommand);
		set.Bind(SkipTutorialButton).To((UserMainMenuViewModel vm) => vm.SkipTutorialCommand);
		// Feature switches override the bindings here: the cheat toggle exists only when cheats
		// are allowed, and the skip-tutorial button additionally needs HideSkipTutorialButton to
		// be off.
		NGUITools.SetActive(((Component)ToggleCheatButton).gameObject, FeatureSwitch.CurrentSettings.CheatEnabled);
		NGUITools.SetActive(((Component)SkipTutorialButton).gameObject, !FeatureSwitch.CurrentSettings.HideSkipTutorialButton && FeatureSwitch.CurrentSettings.CheatEnabled);
		set.Bind(UninstallButton).To((UserMainMenuViewModel vm) => vm.UninstallCommand);
		set.Bind(ResetGameButton).To((UserMainMenuViewModel vm) => vm.ResetGameCommand);
		set.Bind(StorageFullButton).To((UserMainMenuViewModel vm) => vm.StorageFullButtonCommand);
		set.Bind(SearchHintStructureIcon).To((UserMainMenuViewModel vm) => vm.CurrentSearchHintStructureRating.IconPath);
		set.Bind(SearchHintGoButton).To((UserMainMenuViewModel vm) => vm.StructureHintGoCommand);
		// Each search-hint action button is shown only when SearchHintState equals its keyword
		// ("go", "build" or "buy"), so at most one of the three is visible.
		set.Bind(((Component)SearchHintGoButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.SearchHintState).WithConversion(Converters.EqualTo, "go");
		set.Bind(SearchHintBuildButton).To((UserMainMenuViewModel vm) => vm.StructureHintBuildCommand);
		set.Bind(((Component)SearchHintBuildButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.SearchHintState).WithConversion(Converters.EqualTo, "build");
		set.Bind(((Component)SearchHintBuyButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.SearchHintState).WithConversion(Converters.EqualTo, "buy");
		set.Bind(SearchHintBuyLabel).To((UserMainMenuViewModel vm) => vm.CurrentSearchHintItem.StructureHintBuyGem).WithConversion(Converters.StringFormat, "{0}");
		set.Bind(SearchHintOverlayButton).To((UserMainMenuViewModel vm) => vm.CloseSearchHintPanelCommand);
		set.Bind(TutorialContinueButton).To((UserMainMenuViewModel vm) => vm.TutorialContinueCommand);
		set.Bind(((Component)TutorialContinueButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowTutorialContinueButton);
		set.Bind(((Component)BulidButton).gameObject).To((UserMainMenuViewModel vm) => (object)vm.ShowBuildButton);
		// The notice badge is active only while NewStructureCount is above 0; the label shows the
		// raw count.
		set.Bind(NewStructureNotice).To((UserMainMenuViewModel vm) => (object)vm.NewStructureCount).WithConversion(Converters.GreaterThan, 0);
		set.Bind(NewStructureNoticeLabel).To((UserMainMenuViewModel vm) => (object)vm.NewStructureCount).WithConversion(Converters.StringFormat, "{0}");
		// Each handler is subscribed before its trigger is bound to the view-model request, and
		// the subscription is added as a disposable so it ends with the view.
		AddDisposable(DisplayQuestXpTrigger.WeakSubscribe(ShowQuestXpEffect));
		set.Bind(DisplayQuestXpTrigger).To((UserMainMenuViewModel vm) => vm.DisplayQuestXpRequest);
		AddDisposable(DisplayQuestCoinTrigger.WeakSubscribe(ShowQuestCoinEffect));
		set.Bind(DisplayQuestCoinTrigger).To((UserMainMenuViewModel vm) => vm.DisplayQuestCoinRequest);
		AddDisposable(DisplayQuestGemTrigger.WeakSubscribe(ShowQuestGemEffect));
		set.Bind(DisplayQuestGemTrigger).To((UserMainMenuViewModel vm) => vm.DisplayQuestGemRequest);
		AddDisposable(DisplayBonusGemTrigger.WeakSubscribe(ShowBonusGemEffect));
		set.Bind(DisplayBonusGemTrigger).To((UserMainMenuViewModel vm) => vm.DisplayBonusGemRequest);
		// Nothing above is live until Apply; bindings declared after this line would not be
		// applied.
		set.Apply();
		// The character image is shown only on devices that support render textures.
		TutorialDialogCharacterImage.gameObject.SetActive(SystemInfo.supportsRenderTextures);
		TutorialCollider.SetActive(value: false);
		UpdateShowUserMainMenu();
		UpdateShowStorageButton();
		// animate is false so that the first fill of the XP bar neither pulses the icon nor plays
		// a sound.
		UpdateXpBar(animate: false);
		UpdateBonusGemButton();
		UpdateShowBonusGemButton();
		// These hint panels start hidden; their handlers fade them in only when the matching
		// view-model flag changes later.
		NGUITools.SetActive(((Component)ResortInfoButton).gameObject, state: false);
		NGUITools.SetActive(((Component)StorageFullButton).gameObject, state: false);
		NGUITools.SetActive(((Component)RareItemNotice).gameObject, state: false);
		NGUITools.SetActive(((Component)StorageCountHint).gameObject, state: false);
		UpdateQuestButtons();
		UpdateTutorialDialog();
		UpdateTutorialMask();
		UpdateInteractWithCamera();
		UpdateCutsceneBorder();
		UpdateStorageCount();
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserCoin, OnUserCoinChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserGem, OnUserGemChanged));
		// Both the current XP and the next-level threshold feed the same bar, so either change
		// redraws it with animation.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserXp, UpdateXpBar));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.NextLevelXp, UpdateXpBar));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.HasBonusGem, UpdateBonusGemButton));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowBonusGem, UpdateShowBonusGemButton));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowUserMainMenu, UpdateShowUserMainMenu));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowStorageButton, UpdateShowStorageButton));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentSearchHintUserItem, UpdateSearchHintIcons));
		// Structure rating and plain hint text both go through UpdateSearchHintPanel, which
		// chooses the panel layout from whichever is set.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentSearchHintStructureRating, UpdateSearchHintPanel));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentSearchHintText, UpdateSearchHintPanel));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ResortInfoPanelText, UpdateResortInfoPanel));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.StorageFullHint, UpdateStorageFullHintPanel));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.RareItemHint, UpdateRareItemHintPanel));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentStorageCount, UpdateStorageCount));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowStorageCountHint, UpdateStorageCountHint));
		// Four different properties affect quest-button visibility, so all of them re-run the one
		// UpdateQuestButtons.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsCheatEnabled, UpdateQuestButtons));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.HasUserQuest, UpdateQuestButtons));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.StartTutorialCompleted, UpdateQuestButtons));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.NoticeQuestState, UpdateQuestButtons));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsCameraZoomed, UpdateIsCameraZoomed));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.TutorialDialog, UpdateTutorialDialog));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowTutorialMask, UpdateTutorialMask));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.AllowInteractWithCamera, UpdateInteractWithCamera));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowCutSceneBorder, UpdateCutsceneBorder));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.NewStructureCount, UpdateBuildTweener));
		// Message-hub subscriptions for events published elsewhere: item pickups pulse the storage
		// button and quest rewards are forwarded to view-model commands.
		Subscribe<PickUpItemMessage>(OnItemPickedUp);
		Subscribe<QuestRewardMessage>(OnQuestReward);
		Subscribe<InitialSelbeTiaQuestRewardMessage>(OnInitialSelbeTiaQuestReward);
		// On load the intro either plays, or its assets are freed at once unless a greeting quest
		// still targets that quest line; when such a quest exists the intro objects are left in
		// place.
		if (ViewModel.ShowStoryIntro)
		{
			CheckShowStoryIntro();
		}
		else if (null == ViewModel.GreetingTargetSelbeTiaQuest)
		{
			ClearStoryIntroGameObject();
		}
		// Subscribed last, so later toggles of ShowStoryIntro (including SkipIntro setting it to
		// false) start or stop the intro.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowStoryIntro, CheckShowStoryIntro));
	}

	/// <summary>
	/// Registers with the developer manager while enabled so the DevGUICallBack window below can be
	/// drawn, and unregisters on disable if the manager still exists.
	/// </summary>
	private void OnEnable()
	{
		DevSingleTon<DevManager>.Instance.Register(this);
	}

	private void OnDisable()
	{
		if (DevSingleTon<DevManager>.Instance != null)
		{
			DevSingleTon<DevManager>.Instance.UnRegister(this);
		}
	}

	/// <summary>
	/// Hidden developer window with two buttons that run the view model's obstacle commands with a
	/// null parameter.
	/// </summary>
	[DevGUICallBack("", visible: false, Label = "UserMainMenuView", width = 250f, height = 200f, top = 500f, left = 1000f, visible = false)]
	public void DebugWindow()
	{
		if (GUILayout.Button("Create obstacle", new GUILayoutOption[0]))
		{
			ViewModel.AutoGenerateObstacle.Execute(null);
		}
		GUILayout.Space(10f);
		if (GUILayout.Button("Clear All Obstacle", new GUILayoutOption[0]))
		{
			ViewModel.ClearAllObstacle.Execute(null);
		}
	}

	/// <summary>
	/// Logs the skip to the statistics service when one can be resolved, then clears
	/// ShowStoryIntro; the subscription from ViewDidLoad turns that change into
	/// CheckShowStoryIntro's stop branch, which kills the sequence and finishes the intro tutorial.
	/// </summary>
	public void SkipIntro()
	{
		Debug.Log("Told to skip intro");
		if (ViewModel.ShowStoryIntro)
		{
			if (Mvx.TryResolve<IStatisticsService>(out var result))
			{
				result.LogTutorialComplete(-11, "IntroSkip");
			}
			ViewModel.ShowStoryIntro = false;
		}
	}

	/// <summary>
	/// Speeds up the running cutscene once: it finds the spawned vehicle list by object name and
	/// sends SetupFastTween to the first VehicleView in its children. DontRequireReceiver keeps the
	/// send quiet if nothing handles that method.
	/// </summary>
	public void CutSceneClick(GameObject go)
	{
		if (!CutSceneSkip)
		{
			if (Mvx.TryResolve<IStatisticsService>(out var result))
			{
				result.LogTutorialComplete(-12, "CSSkip");
			}
			Debug.LogError("Told to skip cutscene");
			GameObject gameObject = GameObject.Find("UserVehicleListView(Clone)");
			if (gameObject != null)
			{
				Debug.LogError("Sending the message");
				VehicleView componentInChildren = gameObject.GetComponentInChildren<VehicleView>();
				if (componentInChildren != null)
				{
					componentInChildren.SendMessage("SetupFastTween", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				Debug.LogError("Can';t find it");
			}
			// The flag is set even when the vehicle list was not found, so later clicks are
			// ignored either way.
			CutSceneSkip = true;
		}
	}

	/// <summary>
	/// Adds the current tutorial character to the scene only when none is tracked, so consecutive
	/// dialogs by the same character reuse one instance; it reads TutorialCharacter, so that must
	/// be set whenever a dialog is shown.
	/// </summary>
	private void AddCharacter()
	{
		if (_addedCharacterId <= 0)
		{
			CharacterAddMessage characterAddMessage = new CharacterAddMessage(this);
			characterAddMessage.CharacterId = ViewModel.TutorialCharacter.CharacterId;
			characterAddMessage.Gender = ViewModel.TutorialCharacter.CharacterGender;
			characterAddMessage.Active = true;
			characterAddMessage.Focus = true;
			Publish(characterAddMessage);
			_addedCharacterId = ViewModel.TutorialCharacter.CharacterId;
		}
	}

	/// <summary>
	/// Removes the tracked character only when the view model no longer has a tutorial character or
	/// has switched to a different id; if the same character is still current it stays in the
	/// scene.
	/// </summary>
	private void RemoveCharacter()
	{
		if (_addedCharacterId != 0 && (ViewModel.TutorialCharacter == null || _addedCharacterId != ViewModel.TutorialCharacter.CharacterId))
		{
			CharacterRemoveMessage characterRemoveMessage = new CharacterRemoveMessage(this);
			characterRemoveMessage.CharacterId = _addedCharacterId;
			Publish(characterRemoveMessage);
			_addedCharacterId = 0;
		}
	}

	private void UpdateInteractWithCamera(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateInteractWithCamera();
	}

	/// <summary>
	/// The pinch, twist and drag recognizers and the CameraController panning flag all follow
	/// AllowInteractWithCamera, so camera gestures are blocked or allowed together.
	/// </summary>
	private void UpdateInteractWithCamera()
	{
		cameraPivot.GetComponent<PinchRecognizer>().enabled = ViewModel.AllowInteractWithCamera;
		cameraPivot.GetComponent<TwistRecognizer>().enabled = ViewModel.AllowInteractWithCamera;
		cameraPivot.GetComponent<DragRecognizer>().enabled = ViewModel.AllowInteractWithCamera;
		GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().allowPaning = ViewModel.AllowInteractWithCamera;
	}

	/// <summary>
	/// While new structures exist the build sprite tween runs; once the count drops to 0 the tween
	/// is rewound, the sprite scale is set back to (-1, 1, 1), and the tweener is switched off.
	/// </summary>
	private void UpdateBuildTweener(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (ViewModel.NewStructureCount > 0)
		{
			BuildSpriteTweener.enabled = true;
			return;
		}
		BuildSpriteTweener.ResetToBeginning();
		BuildSpriteTweener.transform.localScale = new Vector3(-1f, 1f, 1f);
		BuildSpriteTweener.enabled = false;
	}

	private void UpdateCutsceneBorder(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateCutsceneBorder();
	}

	/// <summary>
	/// Borders slide over one second: to y = 0 when shown, and back to y = -50 (bottom) and +50
	/// (top) when hidden. The input blocker is switched only when CutsceneBorderContainer is
	/// assigned.
	/// </summary>
	private void UpdateCutsceneBorder()
	{
		if (ViewModel.ShowCutSceneBorder)
		{
			if (CutsceneBorderContainer != null)
			{
				CutsceneBlocker.SetActive(value: true);
			}
			Debug.LogError("Show cutscene border");
			HOTween.To(CutsceneBottomBorder.transform, 1f, new TweenParms().Prop("localPosition", new PlugVector3Y(0f, EaseType.Linear)));
			HOTween.To(CutsceneTopBorder.transform, 1f, new TweenParms().Prop("localPosition", new PlugVector3Y(0f, EaseType.Linear)));
		}
		else
		{
			if (CutsceneBorderContainer != null)
			{
				CutsceneBlocker.SetActive(value: false);
			}
			HOTween.To(CutsceneBottomBorder.transform, 1f, new TweenParms().Prop("localPosition", new PlugVector3Y(-50f, EaseType.Linear)));
			HOTween.To(CutsceneTopBorder.transform, 1f, new TweenParms().Prop("localPosition", new PlugVector3Y(50f, EaseType.Linear)));
		}
	}

	/// <summary>
	/// The event args are cast to the extended type carrying old and new values; for 100 to 150 the
	/// gain is 50 and the coin icon pulses to 1.15 scale and back over 0.1 seconds each way. A gain
	/// of 0 also pulses, while a drop does nothing.
	/// </summary>
	private void OnUserCoinChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		PropertyChangedExtendedEventArgs<int> change = (PropertyChangedExtendedEventArgs<int>)e;
		int oldValue = change.OldValue;
		int gain = change.NewValue - oldValue;
		if (gain >= 0)
		{
			TweenScale tweenScale = TweenScale.Begin(CoinIcon.gameObject, 0.1f, new Vector3(1.15f, 1.15f, 1f));
			EventDelegate.Set(tweenScale.onFinished, delegate
			{
				TweenScale.Begin(CoinIcon.gameObject, 0.1f, new Vector3(1f, 1f, 1f));
			});
			// The collect sound plays only while the main menu is visible.
			if (ViewModel.ShowUserMainMenu)
			{
				ViewModel.IMvxSound.Play("CollectCoin");
			}
		}
	}

	/// <summary>
	/// Same pulse rule as coins, with no sound.
	/// </summary>
	private void OnUserGemChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		PropertyChangedExtendedEventArgs<int> change = (PropertyChangedExtendedEventArgs<int>)e;
		int oldValue = change.OldValue;
		int gain = change.NewValue - oldValue;
		if (gain >= 0)
		{
			TweenScale tweenScale = TweenScale.Begin(GemIcon.gameObject, 0.1f, new Vector3(1.15f, 1.15f, 1f));
			EventDelegate.Set(tweenScale.onFinished, delegate
			{
				TweenScale.Begin(GemIcon.gameObject, 0.1f, new Vector3(1f, 1f, 1f));
			});
		}
	}

	private void UpdateXpBar(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateXpBar(animate: true);
	}

	/// <summary>
	/// Sets the max-level container, slider, "xp/next" label and, when animate is true, the icon
	/// pulse and collect sound.
	/// </summary>
	private void UpdateXpBar(bool animate)
	{
		MaxLevelContainer.SetActive(ViewModel.IsMaxLevel);
		// At max level the bonus-gem icon alpha stays at 0.4 below 60% of NextLevelXp and then
		// rises linearly to 1. With NextLevelXp 1000: XP 600 gives 1 - 0.6 × 400 / 400 = 0.4, XP
		// 800 gives 0.7, and XP 1000 gives 1.
		if (ViewModel.IsMaxLevel)
		{
			UpdateBonusGemButton();
			BonusGemIcon.alpha = (((float)ViewModel.UserXp / (float)ViewModel.NextLevelXp < 0.6f) ? 0.4f : (1f - 0.6f * (float)(ViewModel.NextLevelXp - ViewModel.UserXp) / (float)((float)ViewModel.NextLevelXp * 0.4f)));
		}
		// Slider fill is the plain ratio, so 250 of 1000 XP fills a quarter and the label reads
		// "250/1000".
		XpSlider.value = (float)ViewModel.UserXp / (float)ViewModel.NextLevelXp;
		XpLabel.text = string.Format("{0}/{1}", ViewModel.UserXp, ViewModel.NextLevelXp);
		if (animate)
		{
			TweenScale tweenScale = TweenScale.Begin(XpIcon.gameObject, 0.1f, new Vector3(1.15f, 1.15f, 1f));
			EventDelegate.Set(tweenScale.onFinished, delegate
			{
				TweenScale.Begin(XpIcon.gameObject, 0.1f, new Vector3(1f, 1f, 1f));
			});
			if (ViewModel.ShowUserMainMenu)
			{
				ViewModel.IMvxSound.Play("CollectXp");
			}
		}
	}

	/// <summary>
	/// Hiding uses zero alpha plus z = -40 and a disabled button rather than deactivating the
	/// object; showing resets z to 0 and alpha to 1. The optional parameters let the same method
	/// serve as the initial call and as the change handler.
	/// </summary>
	private void UpdateShowStorageButton(object sender = null, global::System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		if (ViewModel.ShowStorageButton)
		{
			StorageButtonContainer.alpha = 1f;
			((Component)StorageButtonContainer).transform.localPosition = new Vector3(((Component)StorageButtonContainer).transform.localPosition.x, ((Component)StorageButtonContainer).transform.localPosition.y, 0f);
			StorageButton.isEnabled = true;
		}
		else
		{
			StorageButtonContainer.alpha = 0f;
			((Component)StorageButtonContainer).transform.localPosition = new Vector3(((Component)StorageButtonContainer).transform.localPosition.x, ((Component)StorageButtonContainer).transform.localPosition.y, -40f);
			StorageButton.isEnabled = false;
		}
	}

	/// <summary>
	/// The bonus-gem state depends on ShowUserMainMenu, so it is refreshed here as well.
	/// </summary>
	private void UpdateShowUserMainMenu(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateShowUserMainMenu();
		UpdateBonusGemButton();
	}

	/// <summary>
	/// Showing or hiding the HUD also switches the overlay camera, except during a screenshot, and
	/// adds or removes the "Character" layer from the main camera's mask unless the camera is
	/// zoomed or a screenshot is active.
	/// </summary>
	private void UpdateShowUserMainMenu()
	{
		if (ViewModel.ShowUserMainMenu)
		{
			UserMainMenuContainer.alpha = 1f;
			if (!ViewModel.IsScreenshot)
			{
				((Behaviour)GameObject.FindGameObjectWithTag("OverlayCamera").GetComponent<Camera>()).enabled = true;
			}
			if (!ViewModel.IsCameraZoomed && !ViewModel.IsScreenshot)
			{
				// The layer index is masked with 0x1F to keep the shift within the 32 bits of the
				// culling mask.
				Camera.main.cullingMask |= 1 << (LayerMask.NameToLayer("Character") & 0x1F);
			}
		}
		else
		{
			UserMainMenuContainer.alpha = 0f;
			if (!ViewModel.IsScreenshot)
			{
				((Behaviour)GameObject.FindGameObjectWithTag("OverlayCamera").GetComponent<Camera>().camera).enabled = false;
			}
			if (!ViewModel.IsCameraZoomed && !ViewModel.IsScreenshot)
			{
				Camera.main.cullingMask &= ~(1 << (LayerMask.NameToLayer("Character") & 0x1F));
			}
		}
	}

	/// <summary>
	/// Each picked-up item pulses the storage button to 1.15 scale and back and plays the inventory
	/// sound.
	/// </summary>
	private void OnItemPickedUp(PickUpItemMessage message)
	{
		TweenScale tweenScale = TweenScale.Begin(((Component)StorageButton).gameObject, 0.1f, new Vector3(1.15f, 1.15f, 1f));
		EventDelegate.Set(tweenScale.onFinished, delegate
		{
			TweenScale.Begin(((Component)StorageButton).gameObject, 0.1f, new Vector3(1f, 1f, 1f));
		});
		ViewModel.IMvxSound.Play("InventoryOpen");
	}

	/// <summary>
	/// Waits one second with a HOTween sequence and then hands the message to QuestRewardCommand.
	/// </summary>
	private void OnQuestReward(QuestRewardMessage message)
	{
		Sequence sequence = new Sequence();
		sequence.AppendInterval(1f);
		sequence.AppendCallback(delegate
		{
			ViewModel.QuestRewardCommand.Execute(message);
		});
		sequence.Play();
	}

	/// <summary>
	/// Same one-second delay as OnQuestReward, but goes to the initial-quest reward command.
	/// </summary>
	private void OnInitialSelbeTiaQuestReward(InitialSelbeTiaQuestRewardMessage message)
	{
		Sequence sequence = new Sequence();
		sequence.AppendInterval(1f);
		sequence.AppendCallback(delegate
		{
			ViewModel.InitialSelbeTiaQuestRewardCommand.Execute(message);
		});
		sequence.Play();
	}

	private void UpdateSearchHintIcons(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateSearchHintIcons();
	}

	/// <summary>
	/// Only acts when a structure rating is set: the structure icon is shown and the unknown icon
	/// hidden; with no rating it leaves both icons as they are.
	/// </summary>
	private void UpdateSearchHintIcons()
	{
		if (ViewModel.CurrentSearchHintStructureRating != null)
		{
			NGUITools.SetActive(((Component)SearchHintStructureIcon).gameObject, state: true);
			NGUITools.SetActive(((Component)SearchHintUnknownIcon).gameObject, state: false);
		}
	}

	/// <summary>
	/// Three cases: a structure rating shows the "find/craft from" layout with icons, otherwise
	/// non-empty hint text shows the text-only layout with both icons hidden, and otherwise the
	/// panel is closed and its texture cleared.
	/// </summary>
	private void UpdateSearchHintPanel(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		// The overlay collider is made twice the screen size so a tap anywhere outside the bubble
		// reaches CloseSearchHintPanelCommand.
		if (ViewModel.CurrentSearchHintStructureRating != null)
		{
			((Component)SearchHintOverlayButton).GetComponent<BoxCollider>().size = new Vector3((float)(Screen.width * 2), (float)(Screen.height * 2), 0f);
			((Component)SearchHintPanel).transform.position = ViewModel.CurrentSearchHintPosition;
			// After moving to the world anchor, the bubble is offset 70 units to the left (with
			// the left-pointing background) or 70 to the right, plus 25 up, at z = -1.
			if (ViewModel.CurrentSearchHintLeft)
			{
				((Component)SearchHintPanel).transform.localPosition = new Vector3(((Component)SearchHintPanel).transform.localPosition.x - 70f, ((Component)SearchHintPanel).transform.localPosition.y + 25f, -1f);
				SearchHintBubbleLeftBackground.SetActive(value: true);
				SearchHintBackground.SetActive(value: false);
			}
			else
			{
				((Component)SearchHintPanel).transform.localPosition = new Vector3(((Component)SearchHintPanel).transform.localPosition.x + 70f, ((Component)SearchHintPanel).transform.localPosition.y + 25f, -1f);
				SearchHintBubbleLeftBackground.SetActive(value: false);
				SearchHintBackground.SetActive(value: true);
			}
			// A "raw" item type reads "Find from"; every other type reads "Craft from".
			if (ViewModel.CurrentSearchHintItem.ItemType == "raw")
			{
				SearchHintLabel.text = "Find from";
			}
			else
			{
				SearchHintLabel.text = "Craft from";
			}
			SearchHintTextLabel.text = string.Empty;
			UpdateSearchHintIcons();
			SearchHintContainer.SetActive(value: true);
		}
		else if (!string.IsNullOrEmpty(ViewModel.CurrentSearchHintText))
		{
			((Component)SearchHintOverlayButton).GetComponent<BoxCollider>().size = new Vector3((float)(Screen.width * 2), (float)(Screen.height * 2), 0f);
			((Component)SearchHintPanel).transform.position = ViewModel.CurrentSearchHintPosition;
			if (ViewModel.CurrentSearchHintLeft)
			{
				((Component)SearchHintPanel).transform.localPosition = new Vector3(((Component)SearchHintPanel).transform.localPosition.x - 70f, ((Component)SearchHintPanel).transform.localPosition.y + 25f, -1f);
				SearchHintBubbleLeftBackground.SetActive(value: true);
				SearchHintBackground.SetActive(value: false);
			}
			else
			{
				((Component)SearchHintPanel).transform.localPosition = new Vector3(((Component)SearchHintPanel).transform.localPosition.x + 70f, ((Component)SearchHintPanel).transform.localPosition.y + 25f, -1f);
				SearchHintBubbleLeftBackground.SetActive(value: false);
				SearchHintBackground.SetActive(value: true);
			}
			SearchHintLabel.text = string.Empty;
			SearchHintTextLabel.text = ViewModel.CurrentSearchHintText;
			NGUITools.SetActive(((Component)SearchHintStructureIcon).gameObject, state: false);
			NGUITools.SetActive(((Component)SearchHintUnknownIcon).gameObject, state: false);
			SearchHintContainer.SetActive(value: true);
		}
		else
		{
			SearchHintStructureIcon.mainTexture = null;
			SearchHintContainer.SetActive(value: false);
		}
	}

	/// <summary>
	/// A non-empty text fades the panel in from alpha 0 over 0.3 seconds; an empty text fades it
	/// out and deactivates it at the end. The finished tween component is destroyed in both cases.
	/// </summary>
	private void UpdateResortInfoPanel(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (ViewModel.ResortInfoPanelText != string.Empty)
		{
			NGUITools.SetActive(((Component)ResortInfoButton).gameObject, state: true);
			((Component)ResortInfoButton).gameObject.GetComponent<UIPanel>().alpha = 0f;
			TweenAlpha tweenAlpha = TweenAlpha.Begin(((Component)ResortInfoButton).gameObject, 0.3f, 1f);
			EventDelegate.Set(tweenAlpha.onFinished, delegate
			{
				UnityEngine.Object.Destroy(tweenAlpha);
			});
		}
		else
		{
			((Component)ResortInfoButton).gameObject.GetComponent<UIPanel>().alpha = 1f;
			TweenAlpha tweenAlpha2 = TweenAlpha.Begin(((Component)ResortInfoButton).gameObject, 0.3f, 0f);
			EventDelegate.Set(tweenAlpha2.onFinished, delegate
			{
				NGUITools.SetActive(((Component)ResortInfoButton).gameObject, state: false);
				UnityEngine.Object.Destroy(tweenAlpha2);
			});
		}
	}

	/// <summary>
	/// Same fade-in and fade-out pattern as the resort info panel, driven by the StorageFullHint
	/// flag.
	/// </summary>
	private void UpdateStorageFullHintPanel(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (ViewModel.StorageFullHint)
		{
			NGUITools.SetActive(((Component)StorageFullButton).gameObject, state: true);
			((Component)StorageFullButton).gameObject.GetComponent<UIPanel>().alpha = 0f;
			TweenAlpha tweenAlpha = TweenAlpha.Begin(((Component)StorageFullButton).gameObject, 0.3f, 1f);
			EventDelegate.Set(tweenAlpha.onFinished, delegate
			{
				UnityEngine.Object.Destroy(tweenAlpha);
			});
		}
		else
		{
			((Component)StorageFullButton).gameObject.GetComponent<UIPanel>().alpha = 1f;
			TweenAlpha tweenAlpha2 = TweenAlpha.Begin(((Component)StorageFullButton).gameObject, 0.3f, 0f);
			EventDelegate.Set(tweenAlpha2.onFinished, delegate
			{
				NGUITools.SetActive(((Component)StorageFullButton).gameObject, state: false);
				UnityEngine.Object.Destroy(tweenAlpha2);
			});
		}
	}

	/// <summary>
	/// Fills the sprite and label from the view model before fading in over 0.3 seconds; hiding
	/// fades the panel alpha to 0 and deactivates the object only when that tween completes.
	/// </summary>
	private void UpdateRareItemHintPanel(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (ViewModel.RareItemHint)
		{
			RareItemSprite.spriteName = ViewModel.RareItem.ItemSpriteName;
			RareItemNoticeLabel.text = ViewModel.RareItemNoticeText;
			NGUITools.SetActive(((Component)RareItemNotice).gameObject, state: true);
			((Component)RareItemNotice).gameObject.GetComponent<UIPanel>().alpha = 0f;
			HOTween.To(((Component)RareItemNotice).GetComponent<UIPanel>(), 0.3f, new TweenParms().Prop("alpha", 1f));
		}
		else
		{
			HOTween.To(((Component)RareItemNotice).GetComponent<UIPanel>(), 0.3f, new TweenParms().Prop("alpha", 0f).OnComplete(delegate
			{
				NGUITools.SetActive(((Component)RareItemNotice).gameObject, state: false);
			}));
		}
	}

	/// <summary>
	/// Label reads "items/capacity" and the slider holds the same ratio, so 12 items in 40 slots
	/// shows "12/40" and 0.3.
	/// </summary>
	private void UpdateStorageCount(object sender = null, global::System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		StorageCountLabel.text = ViewModel.CurrentItemCount + "/" + ViewModel.CurrentStorageCount;
		StorageCountHint.value = (float)ViewModel.CurrentItemCount / (float)ViewModel.CurrentStorageCount;
	}

	/// <summary>
	/// If the hint is already showing, the fade-in is skipped and only the sequence runs: the label
	/// is refreshed about half a second in, and after the appended interval the slider tweens to
	/// the new ratio over 0.2 seconds.
	/// </summary>
	private void UpdateStorageCountHint(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (ViewModel.ShowStorageCountHint)
		{
			if (!((Component)StorageCountHint).gameObject.activeSelf)
			{
				NGUITools.SetActive(((Component)StorageCountHint).gameObject, state: true);
				((Component)StorageCountHint).gameObject.GetComponent<UIPanel>().alpha = 0f;
				HOTween.To(((Component)StorageCountHint).GetComponent<UIPanel>(), 0.3f, new TweenParms().Prop("alpha", 1f));
			}
			Sequence sequence = new Sequence();
			sequence.InsertCallback(0.5f, delegate
			{
				StorageCountLabel.text = ViewModel.CurrentItemCount + "/" + ViewModel.CurrentStorageCount;
			});
			sequence.AppendInterval(0.5f);
			sequence.AppendCallback(delegate
			{
				HOTween.To(StorageCountHint, 0.2f, new TweenParms().Prop("sliderValue", (float)ViewModel.CurrentItemCount / (float)ViewModel.CurrentStorageCount));
			});
			sequence.Play();
		}
		else
		{
			// On hide, UpdateStorageCount runs after the fade so the label and slider match the
			// current counts once the hint is gone.
			HOTween.To(((Component)StorageCountHint).GetComponent<UIPanel>(), 0.3f, new TweenParms().Prop("alpha", 0f).OnComplete(delegate
			{
				NGUITools.SetActive(((Component)StorageCountHint).gameObject, state: false);
				UpdateStorageCount();
			}));
		}
	}

	private void UpdateQuestButtons(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateQuestButtons();
	}

	/// <summary>
	/// The quest container needs the start tutorial finished; the cheat buttons need
	/// IsCheatEnabled, with the cross-promo ones also needing the feature switch.
	/// CompleteQuestButton is always hidden here, and the new and progress buttons follow the "new"
	/// and "progress" states of NoticeQuestState.
	/// </summary>
	private void UpdateQuestButtons()
	{
		NGUITools.SetActive(QuestContainer, ViewModel.StartTutorialCompleted);
		NGUITools.SetActive(((Component)TestCrossPromoQuestButton).gameObject, ViewModel.IsCheatEnabled && FeatureSwitch.CurrentSettings.EnableCrossPromo);
		NGUITools.SetActive(((Component)ResetCrossPromoQuestButton).gameObject, ViewModel.IsCheatEnabled && FeatureSwitch.CurrentSettings.EnableCrossPromo);
		NGUITools.SetActive(((Component)CheatQuestButton).gameObject, ViewModel.IsCheatEnabled && ViewModel.HasUserQuest);
		NGUITools.SetActive(((Component)SkipAllQuestTutorialButton).gameObject, ViewModel.IsCheatEnabled);
		NGUITools.SetActive(((Component)QuestButton).gameObject, ViewModel.HasUserQuest);
		NGUITools.SetActive(((Component)NewQuestButton).gameObject, ViewModel.NoticeQuestState == "new");
		NGUITools.SetActive(((Component)CompleteQuestButton).gameObject, state: false);
		NGUITools.SetActive(((Component)ProgressQuestButton).gameObject, ViewModel.NoticeQuestState == "progress");
	}

	/// <summary>
	/// Zooming hides the HUD by alpha only; UpdateShowUserMainMenu writes the same alpha, so
	/// whichever runs last decides what is visible.
	/// </summary>
	private void UpdateIsCameraZoomed(object sender = null, global::System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		if (ViewModel.IsCameraZoomed)
		{
			UserMainMenuContainer.alpha = 0f;
		}
		else
		{
			UserMainMenuContainer.alpha = 1f;
		}
	}

	/// <summary>
	/// Casts the request context to CollectEffect&lt;int&gt; and asks it to spawn the XP effect
	/// flying from the quest button to the object tagged "MainMenuXpIcon".
	/// </summary>
	private void ShowQuestXpEffect(object sender, InteractionRequestedEventArgs e)
	{
		CollectEffect<int> obj = (CollectEffect<int>)e.Context;
		obj.CreateAfterEffect(new CollectEffectSettings<int>
		{
			Source = ((Component)QuestButton).gameObject,
			Target = GameObject.FindGameObjectWithTag("MainMenuXpIcon"),
			AfterEffectPrefab = EarnXpEffectPrefab
		});
	}

	/// <summary>
	/// Same as the XP effect, with the coin prefab and the "MainMenuCoinIcon" target.
	/// </summary>
	private void ShowQuestCoinEffect(object sender, InteractionRequestedEventArgs e)
	{
		CollectEffect<int> obj = (CollectEffect<int>)e.Context;
		obj.CreateAfterEffect(new CollectEffectSettings<int>
		{
			Source = ((Component)QuestButton).gameObject,
			Target = GameObject.FindGameObjectWithTag("MainMenuCoinIcon"),
			AfterEffectPrefab = EarnCoinEffectPrefab
		});
	}

	/// <summary>
	/// Same as the XP effect, with the gem prefab and the "MainMenuGemIcon" target.
	/// </summary>
	private void ShowQuestGemEffect(object sender, InteractionRequestedEventArgs e)
	{
		CollectEffect<int> obj = (CollectEffect<int>)e.Context;
		obj.CreateAfterEffect(new CollectEffectSettings<int>
		{
			Source = ((Component)QuestButton).gameObject,
			Target = GameObject.FindGameObjectWithTag("MainMenuGemIcon"),
			AfterEffectPrefab = EarnGemEffectPrefab
		});
	}

	private void UpdateShowBonusGemButton(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateShowBonusGemButton();
	}

	/// <summary>
	/// Toggles the button object from ShowBonusGem, then reapplies the scale and particle state for
	/// the new visibility.
	/// </summary>
	private void UpdateShowBonusGemButton()
	{
		if (ViewModel.ShowBonusGem)
		{
			((Component)BonusGemButton).gameObject.SetActive(value: true);
		}
		else
		{
			((Component)BonusGemButton).gameObject.SetActive(value: false);
		}
		UpdateBonusGemButton();
	}

	private void UpdateBonusGemButton(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateBonusGemButton();
	}

	/// <summary>
	/// With the menu visible and a bonus gem available, the button grows to 1.4 scale over 0.5
	/// seconds and its child particle system plays; otherwise the scale snaps back to 1 and the
	/// particles are cleared and stopped.
	/// </summary>
	private void UpdateBonusGemButton()
	{
		if (ViewModel.ShowUserMainMenu && ViewModel.HasBonusGem)
		{
			TweenScale.Begin(((Component)BonusGemButton).gameObject, 0.5f, new Vector3(1.4f, 1.4f, 1f));
			ParticleSystem componentInChildren = ((Component)BonusGemButton).gameObject.GetComponentInChildren<ParticleSystem>();
			if (componentInChildren != null)
			{
				componentInChildren.Play(true);
			}
		}
		else
		{
			((Component)BonusGemButton).gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			ParticleSystem componentInChildren2 = ((Component)BonusGemButton).gameObject.GetComponentInChildren<ParticleSystem>();
			if (componentInChildren2 != null)
			{
				componentInChildren2.Clear(true);
				componentInChildren2.Stop(true);
			}
		}
	}

	/// <summary>
	/// Bonus gems fly from the bonus button to the gem icon with the same prefab as quest gems.
	/// </summary>
	private void ShowBonusGemEffect(object sender, InteractionRequestedEventArgs e)
	{
		CollectEffect<int> obj = (CollectEffect<int>)e.Context;
		obj.CreateAfterEffect(new CollectEffectSettings<int>
		{
			Source = ((Component)BonusGemButton).gameObject,
			Target = GameObject.FindGameObjectWithTag("MainMenuGemIcon"),
			AfterEffectPrefab = EarnGemEffectPrefab
		});
	}

	private void UpdateTutorialMask(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateTutorialMask();
	}

	/// <summary>
	/// The hint icons are refreshed first so that a mask being hidden or moved clears any stale
	/// hint before the scale tween starts.
	/// </summary>
	private void UpdateTutorialMask()
	{
		ShowTutorialHintIcon();
		if (ViewModel.ShowTutorialMask)
		{
			((Component)TutorialMaskContainer).gameObject.SetActive(value: true);
			TutorialMask.SetActive(value: true);
			// A non-zero world position wins and z is then zeroed locally; a zero vector means the
			// local X and Y values from the view model are used instead.
			if (ViewModel.TutorialMaskPosition != Vector3.zero)
			{
				((Component)TutorialMaskContainer).transform.position = ViewModel.TutorialMaskPosition;
				((Component)TutorialMaskContainer).transform.localPosition = new Vector3(((Component)TutorialMaskContainer).transform.localPosition.x, ((Component)TutorialMaskContainer).transform.localPosition.y, 0f);
			}
			else
			{
				((Component)TutorialMaskContainer).transform.position = Vector3.zero;
				((Component)TutorialMaskContainer).transform.localPosition = new Vector3(ViewModel.TutorialMaskPositionX, ViewModel.TutorialMaskPositionY, 0f);
			}
			// An X at or below -500 skips the scale-in and keeps both hint containers hidden;
			// otherwise the mask starts at 1.5 scale, tweens to TutorialMaskScale over 0.4
			// seconds, and shows the hint icon when done.
			if (ViewModel.TutorialMaskPositionX > -500f)
			{
				TutorialMask.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
				HOTween.To(TutorialMask.transform, 0.4f, new TweenParms().Prop("localScale", new Vector3(ViewModel.TutorialMaskScale, ViewModel.TutorialMaskScale, 1f)).OnComplete(ShowTutorialHintIcon));
			}
			else
			{
				TutorialHintContainer.SetActive(value: false);
				TutorialDragHintContainer.SetActive(value: false);
			}
		}
		else
		{
			TutorialMask.SetActive(value: false);
			TutorialHintContainer.SetActive(value: false);
			TutorialDragHintContainer.SetActive(value: false);
		}
	}

	/// <summary>
	/// If a dialog is already on screen it fades out over 0.2 seconds before the next one is
	/// applied, so dialogs never swap while fully visible.
	/// </summary>
	private void UpdateTutorialDialog(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (((Component)TutorialDialogContainer).gameObject.activeSelf)
		{
			HOTween.To(TutorialDialogContainer, 0.2f, new TweenParms().Prop("alpha", 0f).OnComplete(delegate
			{
				UpdateTutorialDialog();
			}));
		}
		else
		{
			UpdateTutorialDialog();
		}
	}

	/// <summary>
	/// Before showing a dialog, a previous character is removed only if it differs from the current
	/// one. The panel then starts at alpha 0 and fades in over 0.2 seconds after the texts, image
	/// size, character add, animation message and popup sound are set.
	/// </summary>
	private void UpdateTutorialDialog()
	{
		if (_addedCharacterId > 0)
		{
			RemoveCharacter();
		}
		if (ViewModel.TutorialDialog != null)
		{
			TutorialDialogContainer.alpha = 0f;
			((Component)TutorialDialogContainer).gameObject.SetActive(value: true);
			TutorialDialogCharacterNameLabel.text = ViewModel.TutorialCharacter.DisplayName;
			// The dialog text is prefixed with an NGUI color tag so that the label renders it in
			// that color.
			TutorialDialogLabel.text = "[603A17]" + ViewModel.TutorialDialog.DialogText;
			// The character image is drawn at 440×220 once the tutorial has ended and at 640×320
			// before that.
			if (ViewModel.UserModel.IsTutorialEnded())
			{
				TutorialDialogCharacterImage.SetDimensions(440, 220);
			}
			else
			{
				TutorialDialogCharacterImage.SetDimensions(640, 320);
			}
			AddCharacter();
			CharacterPlayAnimationMessage characterPlayAnimationMessage = new CharacterPlayAnimationMessage(this);
			characterPlayAnimationMessage.CharacterId = ViewModel.TutorialDialog.CharacterId;
			characterPlayAnimationMessage.FaceAnimationId = ViewModel.TutorialDialog.FaceAnimation;
			characterPlayAnimationMessage.BodyAnimationId = ViewModel.TutorialDialog.BodyAnimation;
			Publish(characterPlayAnimationMessage);
			ViewModel.IMvxSound.Play("TutorialPopup");
			HOTween.To(TutorialDialogContainer, 0.2f, new TweenParms().Prop("alpha", 1f));
		}
		else
		{
			TutorialCollider.SetActive(value: false);
			((Component)TutorialDialogContainer).gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// The optional TweenEvent parameter lets this run both directly and as a HOTween OnComplete
	/// callback. "top" and "drag" each show their own container, and only while the mask is shown.
	/// </summary>
	private void ShowTutorialHintIcon(TweenEvent data = null)
	{
		TutorialHintContainer.SetActive(ViewModel.ShowTutorialMask && ViewModel.TutorialHintType == "top");
		TutorialDragHintContainer.SetActive(ViewModel.ShowTutorialMask && ViewModel.TutorialHintType == "drag");
		// The loop is built once: the finger moves over 0.5 seconds, waits 1.5 seconds, then snaps
		// back with a zero-length tween, repeating forever (loops = -1).
		if (ViewModel.TutorialHintType == "drag" && _dragHintSequence == null)
		{
			_dragHintSequence = new Sequence();
			_dragHintSequence.Append(HOTween.To(TutorialDragHintFingerSprite.transform, 0.5f, new TweenParms().Prop("localPosition", new PlugVector3X(-20f, EaseType.EaseOutQuad)).Prop("localPosition", new PlugVector3Y(-20f, EaseType.Linear))));
			_dragHintSequence.AppendInterval(1.5f);
			_dragHintSequence.Append(HOTween.To(TutorialDragHintFingerSprite.transform, 0f, new TweenParms().Prop("localPosition", new PlugVector3X(30f, EaseType.EaseOutQuad)).Prop("localPosition", new PlugVector3Y(2f, EaseType.Linear))));
			_dragHintSequence.loops = -1;
			_dragHintSequence.Play();
		}
	}

	/// <summary>
	/// Escape is ignored until the tutorial has ended and while either crafting tutorial has
	/// started; after that it closes an open panel, or exits the game when no panel is open.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (!ViewModel.UserModel.IsTutorialEnded())
			{
				return;
			}
			if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial) || ViewModel.UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
			{
				return;
			}
			if (ViewModel.UserModel.UserData.IsUIPanelOpened)
			{
				Publish(new ClosePanelMessage(this));
			}
			else
			{
				ViewModel.ExitGameCommand.Execute(null);
			}
		}
		// The order-boat label is rewritten every frame while a boat exists: a countdown while
		// "sent", fixed texts for "back", "reward" and "idle", and unchanged for any other state.
		if (ViewModel.UserOrderBoat == null)
		{
			return;
		}
		switch (ViewModel.UserOrderBoat.State)
		{
		case "sent":
			OrderBoatButtonLabel.text = Converters.TimerText.Convert(ViewModel.UserOrderBoat.RemainActionTime, typeof(string), 0, null).ToString();
			break;
		case "back":
			OrderBoatButtonLabel.text = "Returned!";
			break;
		case "reward":
		case "idle":
			OrderBoatButtonLabel.text = "Cruise Liner";
			break;
		}
	}

	private void CheckShowStoryIntro(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
	{
		CheckShowStoryIntro();
	}

	/// <summary>
	/// Every call first resets the container and back alpha and the text fills, so a replay starts
	/// from a blank card. durationScale halves the container fades, so each lasts 0.75 seconds.
	/// </summary>
	private void CheckShowStoryIntro()
	{
		float durationScale = 0.5f;
		StoryIntroContainer.alpha = 0f;
		PostCardBack.alpha = 0f;
		PostCardText1.fillAmount = 0f;
		PostCardText2.fillAmount = 0f;
		PostCardText3.fillAmount = 0f;
		PostCardText4.fillAmount = 0f;
		PostCardText5.fillAmount = 0f;
		if (ViewModel.ShowStoryIntro)
		{
			// A running intro is killed before a new sequence replaces it, so two timelines never
			// drive the same widgets.
			if (story != null)
			{
				story.Kill();
			}
			ViewModel.IStatisticsService.LogTutorialComplete(-1, "StoryIntroStart");
			ViewModel.UserModel.CheckUserTutorialUnlocked(TutorialId.StoryIntro);
			StoryIntroContainer.gameObject.SetActive(value: true);
			story = new Sequence();
			story.Append(HOTween.To(StoryIntroContainer, 1.5f * durationScale, new TweenParms().Prop("alpha", 1f)));
			story.AppendInterval(0.5f);
			story.Append(HOTween.To(PostCardFront, 0.5f, new TweenParms().Prop("alpha", 0f)));
			story.AppendInterval(0.1f);
			// These three tweens are inserted at an absolute 1 second, during the interval after
			// the 0.75-second fade-in, so the photo moves, tilts and grows over 0.4 seconds while
			// the card front is about to fade.
			story.Insert(1f, HOTween.To(((Component)PhotoJon).transform, 0.4f, new TweenParms().Prop("localPosition", new PlugVector3X(140f, EaseType.Linear))));
			story.Insert(1f, HOTween.To(((Component)PhotoJon).transform, 0.4f, new TweenParms().Prop("localRotation", new Vector3(0f, 0f, -20f))));
			story.Insert(1f, HOTween.To(((Component)PhotoJon).transform, 0.4f, new TweenParms().Prop("localScale", new Vector3(1.1f, 1.1f, 1f))));
			story.Append(HOTween.To(PostCardBack, 0.2f, new TweenParms().Prop("alpha", 1f)));
			story.AppendInterval(0.2f);
			// Appended tweens run one after another: the texts fill in order, and the last one
			// waits an extra 0.5 seconds before filling.
			story.Append(HOTween.To(PostCardText1, 0.1f, new TweenParms().Prop("fillAmount", 1)));
			story.Append(HOTween.To(PostCardText2, 0.5f, new TweenParms().Prop("fillAmount", 1)));
			story.Append(HOTween.To(PostCardText3, 0.5f, new TweenParms().Prop("fillAmount", 1)));
			story.Append(HOTween.To(PostCardText5, 0.5f, new TweenParms().Prop("fillAmount", 1).Delay(0.5f)));
			story.AppendInterval(1.5f * durationScale);
			story.Append(HOTween.To(StoryIntroContainer, 1.5f * durationScale, new TweenParms().Prop("alpha", 0f)));
			// When the sequence ends, the intro assets are freed and the StoryIntro tutorial is
			// marked finished, the same outcome as the stop branch below.
			story.AppendCallback(delegate
			{
				ClearStoryIntroGameObject();
				Debug.Log("Stopping the story intro");
				ViewModel.UserModel.FinishUserTutorial(TutorialId.StoryIntro);
			});
			story.Play();
		}
		else
		{
			Debug.Log("Stopping the Story Intro");
			if (story != null)
			{
				story.Kill();
				story = null;
			}
			ClearStoryIntroGameObject();
			ViewModel.UserModel.FinishUserTutorial(TutorialId.StoryIntro);
		}
	}

	/// <summary>
	/// Unloads the card, photo and text-atlas textures, destroys every child of the intro container
	/// and deactivates it; after this the intro cannot be shown again by this view.
	/// </summary>
	private void ClearStoryIntroGameObject()
	{
		Resources.UnloadAsset(PostCardFront.mainTexture);
		Resources.UnloadAsset(PostCardBack.mainTexture);
		Resources.UnloadAsset(PhotoJon.mainTexture);
		Resources.UnloadAsset(PostCardText1.atlas.spriteMaterial.mainTexture);
		foreach (Transform item in ((Component)StoryIntroContainer).transform)
		{
			UnityEngine.Object.Destroy(((Component)item).gameObject);
		}
		((Component)StoryIntroContainer).gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Lets the view model dispose its timers when the application quits.
	/// </summary>
	private void OnApplicationQuit()
	{
		ViewModel.DisposeAllTimer();
	}

	/// <summary>
	/// Editor context-menu actions that call view-model test and obstacle helpers directly.
	/// </summary>
	[ContextMenu("Test Levelup situation")]
	public void TestLevelUp()
	{
		ViewModel.DoOverlapTest();
	}

	[ContextMenu("TestRemoval")]
	public void TestRemoval()
	{
		ViewModel.DoTestRemoval(TestObstacle);
	}

	/// <summary>
	/// Editor check that finds the structure list by its spawned object name and logs any two
	/// ObstacleView components that share a non-zero UserStructureID; an id of 0 is skipped.
	/// </summary>
	[ContextMenu("Check structures")]
	public void CheckingStructures()
	{
		GameObject val = GameObject.Find("UserStructureListView(Clone)");
		if (val != null)
		{
			Debug.Log("Found it!!!");
			UICollectionView componentInChildren = val.GetComponentInChildren<UICollectionView>();
			if (componentInChildren != null)
			{
				GameObject val2 = ((Component)componentInChildren).gameObject;
				Debug.Log("The collection:" + val2, val2);
				ObstacleView[] componentsInChildren = val2.GetComponentsInChildren<ObstacleView>();
				Debug.Log("Found:" + componentsInChildren.Length + " obstacles");
				Dictionary<int, ObstacleView> dictionary = new Dictionary<int, ObstacleView>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					if (componentsInChildren[i].UserStructureID == 0)
					{
						continue;
					}
					// The first view seen for an id stays in the dictionary, and each later one
					// with that id is logged next to it.
					if (dictionary.ContainsKey(componentsInChildren[i].UserStructureID))
					{
						Debug.Log("Fucked:: duplicate id:" + componentsInChildren[i].UserStructureID);
						Debug.Log("A:", dictionary[componentsInChildren[i].UserStructureID]);
						Debug.Log("B:", componentsInChildren[i]);
					}
					else
					{
						dictionary.Add(componentsInChildren[i].UserStructureID, componentsInChildren[i]);
					}
				}
			}
		}
	}

	[ContextMenu("Spawn Obstacles")]
	public void SpawnObstacles()
	{
		ViewModel.GenerateObstacles();
	}

	[ContextMenu("Remove all obstacles")]
	public void RemoveAllObstacles()
	{
		ViewModel.DoClearAllObstacle();
	}
}
