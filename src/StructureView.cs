/*
 * Shows one user structure on the map as a cell of a collection view. Setup waits for binding: it
 * builds a container GameObject with a StructureController, a finger collider and a move plane,
 * then loads structure art and, for some types, construction art through ArtLoader components.
 * Weak property subscriptions and interaction request triggers on the UserStructureViewModel
 * decide which art, progress bars, overlays and harness are visible. Tap, hold-press and drag
 * gestures lead into an edit mode that changes layers, camera masks, grid indicators and raycaster
 * ignore masks, and EndEdit or CancelEdit must undo those changes. The edit and info views come
 * from the collection source; each is parented under this cell's UI overlay while in use and
 * handed back on close or dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;
using UnityExtensions;
using Pathfinding;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using LanteFen.Messages;
using LanteFen.Interactivity;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using LanteFen.Views.Overlay;

public abstract class StructureView : BaseCollectionViewCell
{
	/// <summary>
	/// Passed with every SetLayer call in this class, so relayering into and out of edit mode uses
	/// the same three layer names each time.
	/// </summary>
	private static readonly string[] excludeLayers = new string[] { "Obstacle", "Trigger", "Sensor" };
	/// <summary>
	/// Each candidate position MoveChecker tried during the latest FindFreeSpace search, in the
	/// order tried. It is cleared when a new search starts and replayed by
	/// DebugCheckerPosCoroutine.
	/// </summary>
	private List<Vector3> _checkPosLog = new List<Vector3>();

	// token
	private Cirrious.MvvmCross.Plugins.Messenger.MvxSubscriptionToken _closeStructureInfoViewToken;
	/// <summary>
	/// Subscription to RemovePreBuildStructureMessage. It is taken when placement of a new
	/// structure starts and in BeginEdit, and released in OnBuildStructure, CancelEdit and EndEdit.
	/// The token above holds the CameraTapMessage subscription while the info view is open.
	/// </summary>
	private Cirrious.MvvmCross.Plugins.Messenger.MvxSubscriptionToken _buildStructureToken;

	// camera controller
	protected CameraController cameraController;

	// container and art
	protected StructureController structureController;
	/// <summary>
	/// Created at runtime by InitStructureContainer. It carries the Rigidbody, the
	/// StructureController, both ArtLoaders and the finger collider. Its transform,
	/// structureTransform, is the one moved, rotated and written back to the view model when
	/// editing ends.
	/// </summary>
	protected GameObject structureContainer;
	protected Transform structureTransform;
	/// <summary>
	/// Art instances delivered by the two ArtLoaders. Either one stays null until its load
	/// completes, which is why almost every use below checks for null first.
	/// </summary>
	protected Transform structureArt;
	protected Transform constructionArt;
	/// <summary>
	/// Child named UIOverlay. The edit and info views are parented here while shown, and its
	/// CameraFacing component uses the move plane as pivot.
	/// </summary>
	private Transform _uiOverlay;
	private Bounds _structureBounds;
	/// <summary>
	/// Footprint taken from StructureSizeX and StructureSizeZ, with y left at zero. It sizes the
	/// move plane prefab, the controller scale and the finger collider.
	/// </summary>
	private Vector3 _structureSize;
	private BoxCollider _fingerCollider;
	
	// edit panel listener
	private UIEventListener _editPanelEventListener;
	/// <summary>
	/// Listeners from the edit view's panel and buttons, fetched in OnStructureEditViewOpened. They
	/// are kept so the same handlers can be detached on close or dispose, because the edit view
	/// instance comes from the collection source rather than from this cell.
	/// </summary>
	private UIEventListener _okButtonEventListener;
	private UIEventListener _cancelButtonEventListener;
	private UIEventListener _rotateButtonEventListener;
	private UIEventListener _removeButtonEventListener;
	
	// info and edit view
	protected StructureEditView editView;
	protected StructureInfoView infoView;

	// raycaster
	private ScreenRaycaster _raycaster;

	// construction
	private GameObject _construction1;
	/// <summary>
	/// The Construction_L01 and Construction_L02 children of the construction art.
	/// UpdateConstruction shows the first until ProgressHalfPassed becomes true and the second
	/// after that.
	/// </summary>
	private GameObject _construction2;

	// overlays
	public ActionButtonOverlay ActionOverlay;
	public CollectCoinsOverlay CollectCoinsOverlay;

	// status overlays
	private bool _showProgress = false;
	/// <summary>
	/// Set by UpdateProcessType and read by UpdateProgressBar on every frame. When both this flag
	/// and the staff flag are true, the main bar is the one updated.
	/// </summary>
	public ProgressBarOverlay ProgressBarOverlay;
	private bool _showStaffProgress = false;
	public ProgressBarOverlay StaffProgressBarOverlay;

	// trigger effects
	public GameObject PressHoldBar;
	/// <summary>
	/// Fill amount is driven by the hold-press gesture in OnFingerHoldPress, after its 0.2 minimum
	/// press time.
	/// </summary>
	public UISprite PressHoldTimer;
	public UIPanel BubblePanel;
	public GameObject DeductContainer;
	public UILabel DeductLabel;
	public UISprite DeductIcon;

	// private fields
	protected Transform _cachedTransform;
	/// <summary>
	/// Found by tag in Awake. It holds the CameraController, TapRecognizer and HoldPressRecognizer
	/// whose settings edit mode changes and later restores.
	/// </summary>
	protected GameObject _cameraPivot;
	protected Camera _uiCamera;
	protected Camera _overlayCamera;
	/// <summary>
	/// True between entering edit (OnStructureEditViewOpened or BeginEdit) and EndEdit. It blocks
	/// hold-press and tap click commands, stops camera panning on drag start, and decides whether
	/// the UI overlay shows in global edit mode.
	/// </summary>
	protected bool IsInEditMode;

	// harness
	protected Harness structureHarness;

	// structure plane
	protected Transform structureBlob;

	// move plane
	protected Transform movePlane;
	/// <summary>
	/// Renderer of the move plane's Plane child. ChangeMovePlaneColor tints it red when placement
	/// intersects and green when it is free.
	/// </summary>
	protected Renderer movePlaneRenderer;

	// base plane
	protected Transform basePlane;

	// earn xp and coin
	public GameObject EarnXpButtonPrefab;
	public GameObject EarnXpEffectPrefab;
	public GameObject EarnCoinButtonPrefab;
	public GameObject EarnCoinEffectPrefab;
	public GameObject EarnTextEffectPrefab;

	// hint button
	public UIButton HintButton;

	// interaction request trigger
	private InteractionRequestTrigger _displayXpTrigger;
	/// <summary>
	/// Created lazily by the properties below and bound in Awake to the view model's request
	/// objects, so the view model can ask for effects or info-view changes.
	/// </summary>
	private InteractionRequestTrigger _displayCoinTrigger;
	private InteractionRequestTrigger _openInfoViewTrigger;
	private InteractionRequestTrigger _closeInfoViewTrigger;

	// bounce sequence
	private Sequence _bounceSequence;

	// material info
	protected Dictionary<int, Material[]> defaultMaterials;
	/// <summary>
	/// Filled in OnStructureArtChanged each time art loads. Entries are keyed by renderer instance
	/// ID and hold that renderer's shared materials.
	/// </summary>
	protected MeshRenderer[] meshRenderers;

	// loaders
	private ArtLoader structureArtLoader;
	/// <summary>
	/// Each loader is added to the container once and reused. UpdateRating reloads through the same
	/// structure loader when the rating changes.
	/// </summary>
	private ArtLoader constructionArtLoader;

	/// <summary>
	/// Created on first access, which the binding in Awake performs. The trigger is weakly
	/// subscribed to ShowXpEffect, and the subscription is registered with AddDisposable so it is
	/// released along with the view.
	/// </summary>
	public InteractionRequestTrigger DisplayXpTrigger
	{
		get
		{
			if (_displayXpTrigger == null)
			{
				_displayXpTrigger = new InteractionRequestTrigger();
				AddDisposable(_displayXpTrigger.WeakSubscribe((sender, e) => ShowXpEffect(sender, e)));
			}

			return _displayXpTrigger;
		}
	}

	/// <summary>
	/// Same lazy pattern as DisplayXpTrigger, routed to ShowCoinEffect.
	/// </summary>
	public InteractionRequestTrigger DisplayCoinTrigger
	{
		get
		{
			if (_displayCoinTrigger == null)
			{
				_displayCoinTrigger = new InteractionRequestTrigger();
				AddDisposable(_displayCoinTrigger.WeakSubscribe((sender, e) => ShowCoinEffect(sender, e)));
			}

			return _displayCoinTrigger;
		}
	}

	/// <summary>
	/// Same lazy pattern, routed to OnStructureInfoViewOpened, which attaches the info view to this
	/// cell and binds it.
	/// </summary>
	public InteractionRequestTrigger OpenInfoViewTrigger
	{
		get
		{
			if (_openInfoViewTrigger == null)
			{
				_openInfoViewTrigger = new InteractionRequestTrigger();
				AddDisposable(_openInfoViewTrigger.WeakSubscribe((sender, e) => OnStructureInfoViewOpened(sender, e)));
			}

			return _openInfoViewTrigger;
		}
	}

	/// <summary>
	/// Same lazy pattern, routed to OnStructureInfoViewClosed.
	/// </summary>
	public InteractionRequestTrigger CloseInfoViewTrigger
	{
		get
		{
			if (_closeInfoViewTrigger == null)
			{
				_closeInfoViewTrigger = new InteractionRequestTrigger();
				AddDisposable(_closeInfoViewTrigger.WeakSubscribe((sender, e) => OnStructureInfoViewClosed(sender, e)));
			}

			return _closeInfoViewTrigger;
		}
	}

	/// <summary>
	/// Hides the base property with a typed cast. A view model of any other type makes the getter
	/// throw InvalidCastException.
	/// </summary>
	public new UserStructureViewModel ViewModel
	{
		get
		{
			return (UserStructureViewModel)base.ViewModel;
		}
		set
		{
			base.ViewModel = value;
		}
	}

	/// <summary>
	/// Caches the transform, the UI overlay and the cameras and recognizers found by tag.
	/// Everything that reads the view model or the collection source is deferred to the DelayBind
	/// callback, which runs once binding is available.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		_cachedTransform = transform;
		_uiOverlay = _cachedTransform.FindChild("UIOverlay");

		_cameraPivot = GameObject.FindGameObjectWithTag("CameraPivot");
		cameraController = _cameraPivot.GetComponent<CameraController>();

		_uiOverlay.position = new Vector3(-10, 0, -10);
		_uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		_overlayCamera = GameObject.FindGameObjectWithTag("OverlayCamera").GetComponent<Camera>();
		// The tap recognizer's raycaster. Edit mode adds this structure's layer, Character and
		// Default to its IgnoreLayerMask, and leaving edit mode removes them again.
		_raycaster = _cameraPivot.GetComponent<TapRecognizer>().Raycaster;
		
		// set binding values
		this.DelayBind(() => {
			// Both casts use as, so a collection source of another type leaves the result null and
			// the property access throws.
			editView = (CollectionView.Source as UserStructureSource).EditView;
			infoView = (CollectionView.Source as UserStructureSource).InfoView;

			// binding
			var set = this.CreateBindingSet<StructureView, UserStructureViewModel>();

			// Clicking either progress bar, the action overlay or the collect overlay runs the
			// same StructureClickCommand that tapping the structure does.
			set.Bind<GameObject>(ProgressBarOverlay.gameObject)
				.For("onClick")
				.To(viewModel => viewModel.StructureClickCommand);

			if (ProgressBarOverlay.TypeLabel != null)
			{
				set.Bind<UILabel>(ProgressBarOverlay.TypeLabel)
					.To(viewModel => viewModel.WorkingText);
			}

			if (StaffProgressBarOverlay != null)
			{
				set.Bind<GameObject>(StaffProgressBarOverlay.gameObject)
					.For("onClick")
					.To(viewModel => viewModel.StructureClickCommand);

				if (StaffProgressBarOverlay.TypeLabel != null)
				{
					set.Bind<UILabel>(StaffProgressBarOverlay.TypeLabel)
						.To(viewModel => viewModel.WorkingText);
				}
			}

			set.Bind<UIButton>(ActionOverlay.Button)
				.To(viewModel => viewModel.StructureClickCommand);
			if (CollectCoinsOverlay != null)
			{
				set.Bind<UIButton>(CollectCoinsOverlay.Button)
					.To(viewModel => viewModel.StructureClickCommand);
			}

			set.Bind<UIButton>(HintButton)
				.For("onPress")
				.To(viewModel => viewModel.HintButtonClickCommand);
			set.Bind<GameObject>(HintButton.gameObject)
				.To(viewModel => viewModel.ShowHintButton);
			// The hint collider is enabled only while ProcessType is not "locked". For example, a
			// locked structure keeps a visible hint button that cannot be pressed.
			set.Bind<Collider>(HintButton.GetComponent<Collider>())
				.For("enabled")
				.To(viewModel => viewModel.ProcessType)
				.WithConversion(Converters.NotEqualTo, "locked");

			set.Bind<InteractionRequestTrigger>(DisplayCoinTrigger)
				.To(viewModel => viewModel.DisplayCoinRequest);

			set.Bind<InteractionRequestTrigger>(DisplayXpTrigger)
				.To(viewModel => viewModel.DisplayXpRequest);

			set.Bind<InteractionRequestTrigger>(OpenInfoViewTrigger)
				.To(viewModel => viewModel.OpenInfoViewRequest);

			set.Bind<InteractionRequestTrigger>(CloseInfoViewTrigger)
				.To(viewModel => viewModel.CloseInfoViewRequest);

			// Apply is called only after every binding has been declared. The view model is read
			// directly from here on.
			set.Apply();

			// scale
			_structureSize = new Vector3(
				ViewModel.Structure.StructureSizeX,
				0,
				ViewModel.Structure.StructureSizeZ
			);

			// create move plane
			movePlane = CreateMovePlane();
			movePlaneRenderer = movePlane.FindChild("Plane").renderer;
			_uiOverlay.GetComponent<CameraFacing>().pivot = movePlane;

			// The move plane is visible from the start only while the structure is being placed.
			// Placed structures show it again in BeginEdit.
			ShowMovePlane(ViewModel.IsConstructing);

			// These calls run in this order for a reason. The controller is added to the
			// container, the finger collider is added to the controller's GameObject, and the move
			// plane is parented to the container transform.
			InitStructureContainer();
			InitStructureController();
			CreateFingerCollider();
			AttachMovePlaneToStructure();

			// Only these types load construction art. Any other type, such as obstacle or pier,
			// only ever shows its structure art.
			if (ViewModel.Structure.StructureType == "resource" ||
				ViewModel.Structure.StructureType == "house" ||
				ViewModel.Structure.StructureType == "market" ||
				ViewModel.Structure.StructureType == "casino" ||
				ViewModel.Structure.StructureType == "order_board" ||
				ViewModel.Structure.StructureType == "facility" ||
				ViewModel.Structure.StructureType == "factory" ||
				ViewModel.Structure.StructureType == "decoration")
			{
				InitConstructionArt();
			}

			// A structure still being placed skips normal registration and starts directly in edit
			// state, centred on screen, with all edit-only cameras, masks and grid indicators on.
			if (ViewModel.IsConstructing) // when construction
			{
				// open structure edit view
				OnStructureEditViewOpened();

				// register to unregister a overlay camera
				_buildStructureToken = this.Subscribe<RemovePreBuildStructureMessage>(message => OnBuildStructure(message));

				structureController.allowDragging = true;

				// set layer
				gameObject.layer = LayerMask.NameToLayer("Editable");
				// Starts at the grid point under the screen centre, or at the origin when the ray
				// hits no grid.
				structureTransform.localPosition = FindSuitablePosition();
				structureTransform.SetLayer(LayerMask.NameToLayer("Editable"), excludeLayers);
				editView.transform.SetLayer(LayerMask.NameToLayer("EditableOverlay"), excludeLayers);

				// set camera culling mask
				_overlayCamera.cullingMask = 1 << LayerMask.NameToLayer("EditableOverlay");
				_overlayCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("EditableOverlay");

				// change receive message
				_cameraPivot.GetComponent<TapRecognizer>().UseSendMessage = false;
				_cameraPivot.GetComponent<HoldPressRecognizer>().UseSendMessage = false;

				// tell raycaster and finger gestures to ignore editable layers
				_raycaster.IgnoreLayerMask = _raycaster.IgnoreLayerMask.AddToMask(LayerName, "Character", "Default");

				// no remove with construct
				NGUITools.SetActive(editView.RemoveButton.gameObject, false);
				NGUITools.SetActive(editView.RotateButton.gameObject, true);

				// show some map color
				StructureGrid.Instance.ShowLine = true;
				StructureGrid.Instance.ShowEditModeLandIndicator = true;
				StructureGrid.Instance.ShowOccupied = true;

				// change position to less intersect
				structureController.Align();
				structureController.onIntersectChanged += OnIntersectChanged;
				structureController.CheckIntersect();

				Vector3 location;
				// Searches up to 10 rings around the centred position. On success the structure
				// jumps to the free spot, is re-aligned and re-checked, and the camera flies
				// there; on failure it stays where it is.
				bool FindResult = FindFreeSpace(structureTransform.localPosition, ViewModel.Structure.StructureSizeX, ViewModel.Structure.StructureSizeZ, 10, 0.2f, out location);
				if (FindResult)
				{
					structureTransform.localPosition = location;
					structureController.Align();
					structureController.CheckIntersect();

					cameraController.FlyTo(location, 0.5f);
				}

				// Called directly so the OK button and plane colour match the final position,
				// whether or not the controller raised its event after the last check.
				OnIntersectChanged(null, null);

				// can change position with one finger
				if (ViewModel.UserModel.IsTutorialEnded() && ViewModel.UserStructure.KeepFingerGesture)
				{
					FingerGestures.OnGestureEvent += OnFingerGesture;
				}

				// change plane color
				foreach (MeshRenderer renderer in movePlane.GetComponentsInChildren<MeshRenderer>())
				{
					renderer.gameObject.layer = LayerMask.NameToLayer("EditableOverlay");
				}
			}
			else // created
			{
				// set layer
				LayerMask structureLayer = LayerMask.NameToLayer(LayerName);
				gameObject.layer = structureLayer;
				structureTransform.SetLayer(structureLayer, excludeLayers);

				// register structure controller
				structureController.onIntersectChanged += OnIntersectChanged;
				structureController.Register();
			}

			// Art is requested only after the controller and layers exist, because
			// OnStructureLoaded forwards gestures to the controller's GameObject and reads
			// IsConstructing.
			InitStructureArt();

			// Initial sync of visibility and overlays, run before the property subscriptions below
			// take over.
			UpdateIsInvisible();
			UpdateShowUIOverlay();

			HidePressHoldBar();
			HideDeductContainer();

			// add bindings
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ProcessType, UpdateProcessType));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ProcessFinished, UpdateProcessFinished));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowCollect, UpdateOverlays));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowHintButton, UpdateOverlays));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ProgressHalfPassed, UpdateConstruction));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.StructureRating, UpdateRating));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.FocusCamera, FocusCameraToStructure));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsInvisible, UpdateIsInvisible));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowUIOverlay, UpdateShowUIOverlay));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.DeductValue, ShowDeductContainer));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.AutoConfirmBuild, DoAutoConfirmBuild));
			// Watches the global edit-mode flag on user data, not on this structure's view model.
			// UpdateOverlays hides this overlay in global edit mode unless this structure itself
			// is being edited.
			AddDisposable(ViewModel.UserModel.UserData.WeakSubscribe(() => ViewModel.UserModel.UserData.IsEditMode, UpdateOverlays));
		});
	}

	/// <summary>
	/// Prefixes the construction prefab name with "Construction.". For example, a 3 by 2 house
	/// gives "Construction.Construction3x2".
	/// </summary>
	private string ConstructionAssetBundleName
	{
		get
		{ // Construction1x1, Construction3x1...
			return string.Format("{0}.{1}", "Construction", ConstructionStructureName);
		}
	}

	private string ConstructionPrefabName
	{
		get
		{
			return string.Format("LanteFen/AssetBundles/Construction/{0}", ConstructionStructureName);
		}
	}

	/// <summary>
	/// Resources always use the 1x1 construction prefab. Other types use their own footprint, so a
	/// 3 by 1 market gives "Construction3x1".
	/// </summary>
	private string ConstructionStructureName
	{
		get
		{
			if (ViewModel.Structure.StructureType == "resource")
				return "Construction1x1";
			else
				return string.Format("Construction{0}x{1}", ViewModel.Structure.StructureSizeX, ViewModel.Structure.StructureSizeZ);
		}
	}

	/// <summary>
	/// When the reported system memory size exceeds 512, the art follows the current rating;
	/// otherwise it always uses the first rating's art. The bundle name is "Structure." plus the
	/// file name of the resource path, so "Art/House02.prefab" gives "Structure.House02".
	/// </summary>
	private string AssetBundleName
	{
		get
		{
			if (EvdaFen.SystemInfo.SystemMemorySize > 512)
				return string.Format("{0}.{1}", "Structure", System.IO.Path.GetFileNameWithoutExtension(ViewModel.StructureRating.ResourcePath));
			else
				return string.Format("{0}.{1}", "Structure", System.IO.Path.GetFileNameWithoutExtension(ViewModel.FirstStructureRating.ResourcePath));
		}
	}

	/// <summary>
	/// Uses the same memory split as AssetBundleName, so the bundle name and prefab name always
	/// come from the same rating.
	/// </summary>
	private string PrefabName
	{
		get
		{
			if (EvdaFen.SystemInfo.SystemMemorySize > 512)
				return ViewModel.StructureRating.ResourcePath;
			else
				return ViewModel.FirstStructureRating.ResourcePath;
		}
	}
	/// <summary>
	/// The layer for a placed structure, used for SetLayer and for the raycaster ignore mask while
	/// editing.
	/// </summary>
	private string LayerName
	{
		get
		{
			if (ViewModel.Structure.StructureType == "imo_structure")
				return "ImoStructure";
			else
				return "Structure";
		}
	}

	private int ConstructionRotation
	{
		get { return ViewModel.Rotation; }
	}

	/// <summary>
	/// The container's yaw is the model rotation plus 180, and the setter subtracts 180 again. For
	/// example, a model rotation of 90 gives a yaw of 270; EndEdit reads 270 back and stores 90. A
	/// yaw of 10 stores -170.
	/// </summary>
	private int StructureRotation
	{
		get { return ViewModel.Rotation + 180; }
		set { ViewModel.Rotation = value - 180; }
	}

	/// <summary>
	/// A 1 by 1 obstacle gets a finger collider half a unit larger on x and z (1.5 by 1.5). Every
	/// other structure uses its exact footprint, and the collider is always 0.2 high.
	/// </summary>
	private Vector3 FingerColliderSize
	{
		get
		{
			var hasObstacles = ViewModel.Structure.StructureType == "obstacle";
			var fingerColliderSize = (hasObstacles && _structureSize.x == 1 && _structureSize.z == 1) ? new Vector3(_structureSize.x + 0.5f, 0.2f, _structureSize.z + 0.5f) : new Vector3(_structureSize.x, 0.2f, _structureSize.z);
			return fingerColliderSize;
		}
	}

	/// <summary>
	/// Undoes what setup and edit mode attached to shared objects. It detaches listeners and hands
	/// back the edit and info views, unhooks loader callbacks, and, for placed structures, frees
	/// the footprint in the controller and in the pathfinding graph.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// kill bounce sequence
			if (_bounceSequence != null && !_bounceSequence.isComplete)
			{
				_bounceSequence.Kill();
				_bounceSequence = null;
			}

			// unassign editView
			if (IsInEditMode || ViewModel.IsConstructing)
			{
				if (_editPanelEventListener != null) _editPanelEventListener.onClick -= OnEditPanelClick;
				if (_okButtonEventListener != null) _okButtonEventListener.onClick -= OnOkButtonClick;
				if (_cancelButtonEventListener != null) _cancelButtonEventListener.onClick -= OnCancelButtonClick;
				if (_rotateButtonEventListener != null) _rotateButtonEventListener.onClick -= OnRotateButtonClick;
				if (_removeButtonEventListener != null) _removeButtonEventListener.onClick -= OnRemoveButtonClick;
				editView.gameObject.transform.parent = CollectionView.transform;
				editView.gameObject.SetActive(false);
			}

			// unassign infoView
			if (ViewModel.UserStructure != null && infoView.UserStructureId == ViewModel.UserStructure.UserStructureId)
			{
				infoView.UserStructureId = -1;
				infoView.gameObject.transform.parent = CollectionView.transform;
				infoView.gameObject.SetActive(false);
			}

			// unassign loader
			if (structureArtLoader != null)
			{
				structureArtLoader.OnLoaded -= OnStructureLoaded;
				structureArtLoader = null;
			}

			// unassign loader
			if (constructionArtLoader != null)
			{
				constructionArtLoader.OnLoaded -= OnConstructionLoaded;
				constructionArtLoader = null;
			}

			if (structureController != null)
			{
				structureController.onIntersectChanged -= OnIntersectChanged;
			}

			// Only placed structures with loaded art touch the graph. The cleared area is the
			// controller's last position with its last scale reduced by 0.1 on x and z; for
			// example, a scale of 3 by 2 gives bounds of 2.9 by 1.9 with zero height, all marked
			// walkable.
			if (!ViewModel.IsConstructing && structureArt != null && structureController != null)
			{
				structureController.Unregister();

				GraphUpdateObject ob = new GraphUpdateObject();
				ob.bounds = new Bounds(structureController.lastPosition, new Vector3(structureController.lastScale.x - 0.1f, 0, structureController.lastScale.z - 0.1f));
				ob.modifyWalkability = true;
				ob.setWalkability = true;
				ob.resetPenaltyOnPhysics = false;

				if (AstarPath.active != null)
					AstarPath.active.UpdateGraphs(ob);
			}
		}
		
		base.Dispose(disposing);
	}

	/// <summary>
	/// Nothing loads for structures marked NotAllowBuild or without a user structure. The loader
	/// component is added only once, and later calls reload through it.
	/// </summary>
	private void InitConstructionArt()
	{
		if (ViewModel.Structure.NotAllowBuild || ViewModel.UserStructure == null)
			return;

		if (constructionArtLoader == null)
		{
			constructionArtLoader = structureContainer.AddComponent<ArtLoader>();
			constructionArtLoader.OnLoaded += OnConstructionLoaded;
		}
		constructionArtLoader.AssetBundleName = ConstructionAssetBundleName;
		constructionArtLoader.PrefabName = ConstructionPrefabName;
		constructionArtLoader.Load();
			
	}

	private void OnConstructionLoaded()
	{
		constructionArt = constructionArtLoader.Art;
		
		if (constructionArt != null)
		{
			constructionArt.SetLayer(LayerMask.NameToLayer(LayerName), excludeLayers);
			// Touches on the construction collider are forwarded to the controller's GameObject,
			// the same target used for the structure art.
			constructionArt.GetComponent<BoxCollider>().AddGestureForwardEvents(structureController.gameObject, true, true);

			string construction1 = "Construction_L01";
			string construction2 = "Construction_L02";

			// The construction prefab must contain both children; a missing one makes FindChild
			// return null and this line throw.
			_construction1 = constructionArt.FindChild(construction1).gameObject;
			_construction2 = constructionArt.FindChild(construction2).gameObject;

			// Marks the construction footprint unwalkable, then lets UpdateProcessType decide
			// whether construction or structure art is visible.
			OnConstructureArtChanged();
			UpdateProcessType();
		}
	}

	private void OnConstructureArtChanged()
	{
		if (constructionArt != null)
		{
			// The callback runs later inside the pathfinding update, so it checks constructionArt
			// again before marking each collider unwalkable.
			AstarPath.RegisterSafeUpdate(() => {
				if (constructionArt != null)
				{
					foreach (var pathFindingCollider in constructionArt.GetPathFindingColliders())
					{
						pathFindingCollider.SetWalkability(false);
					}
				}
			}, true);
		}
	}

	/// <summary>
	/// Does nothing until the construction art has loaded both stage children.
	/// </summary>
	private void UpdateConstruction(object sender = null, PropertyChangedEventArgs e = null)
	{
		if (_construction1 != null && _construction2 != null)
		{
			_construction1.SetActive(!ViewModel.ProgressHalfPassed);
			_construction2.SetActive(ViewModel.ProgressHalfPassed);
		}
	}

	/// <summary>
	/// Gives the container a kinematic Rigidbody without gravity, so physics never moves it and
	/// only code sets its transform. It is placed at the view model's position and yaw.
	/// </summary>
	private void InitStructureContainer()
	{
		structureContainer = new GameObject(ViewModel.Structure.StructureName);
		var structureRigidbody = structureContainer.AddComponent<Rigidbody>();
		structureRigidbody.useGravity = false;
		structureRigidbody.isKinematic = true;

		structureTransform = structureContainer.transform;
		structureTransform.parent = _cachedTransform;
		structureTransform.localPosition = ViewModel.Position;
		structureTransform.localEulerAngles = new Vector3(0, StructureRotation, 0);
		structureTransform.localScale = Vector3.one;
	}

	private void InitStructureArt()
	{
		if (structureArtLoader == null)
		{
			structureArtLoader = structureContainer.AddComponent<ArtLoader>();
			structureArtLoader.OnLoaded += OnStructureLoaded;
		}
		structureArtLoader.AssetBundleName = AssetBundleName;
		structureArtLoader.PrefabName = PrefabName;
		structureArtLoader.Load();
	}

	/// <summary>
	/// The controller's scale swaps x and z when the rotation is an odd multiple of 90. For
	/// example, a 3 by 1 footprint at 90 gives (1,0,3); at 180 it gives (3,0,1); at -90, -1 % 2 is
	/// -1, which is not zero, so it is swapped as well.
	/// </summary>
	private void InitStructureController()
	{
		structureController = structureContainer.AddComponent<StructureController>();
		structureController.structureTag = ViewModel.Structure.StructureTag;
		structureController.structureType = ViewModel.Structure.StructureType;
		structureController.structureGrid = StructureGrid.Instance;
		if (ViewModel.Rotation / 90 % 2 == 0)
		{
			structureController.scale.Set(_structureSize.x, 0, _structureSize.z);
		}
		else
		{
			structureController.scale.Set(_structureSize.z, 0, _structureSize.x);
		}
	}

	/// <summary>
	/// Runs after every structure art load, including reloads from UpdateRating. Touch colliders
	/// forward gestures to the controller, with the last flag turned off for obstacles, as in
	/// CreateFingerCollider.
	/// </summary>
	protected virtual void OnStructureLoaded()
	{
		structureArt = structureArtLoader.Art;

		if (structureArt != null)
		{
			// attach structure touch event
			bool hasObstacles = ViewModel.Structure.StructureType == "obstacle";
			structureArt.GetTouchColliders().AddGestureForwardEvents(structureController.gameObject, true, !hasObstacles);
			OnStructureArtChanged();

			// set layer to static object for IsEditMode
			if (ViewModel.IsConstructing)
			{
				// While placing, every non-blob renderer is moved to EditableOverlay so the
				// overlay camera, which now only renders that layer, draws the structure.
				foreach (MeshRenderer meshRenderer in structureArt.GetNonBlobRenderers().ToArray()) {
					meshRenderer.gameObject.layer = LayerMask.NameToLayer("EditableOverlay");
				}
			}
		}
	}

	/// <summary>
	/// Captures the renderers, blob and harness of the newly loaded art. It then syncs the harness
	/// and process state, and either hides the harness and blob during placement or marks the
	/// footprint unwalkable.
	/// </summary>
	private void OnStructureArtChanged()
	{
		if (structureArt != null)
		{
			// accquire material info for returning
			meshRenderers = structureArt.GetNonBlobRenderers().ToArray();
			// Instance IDs are unique per object, so ToDictionary cannot meet a duplicate key
			// here.
			defaultMaterials = meshRenderers.ToDictionary(x => x.GetInstanceID(), x => x.sharedMaterials);

			// structure plane
			structureBlob = structureArt.FindChild("Blob");

			// harness
			Transform harnessTransform = structureArt.FindChild("Harness");
			// The harness is optional. Art without a Harness child leaves structureHarness null,
			// and every later use checks for that.
			structureHarness = harnessTransform != null ? harnessTransform.GetComponent<Harness>() : null;
			UpdateHarness();
			UpdateProcessType();
			
			// altering art
			if (ViewModel.IsConstructing)
			{
				if (structureHarness != null)
				{
					structureHarness.gameObject.SetActive(false);
				}

				if (structureBlob != null)
				{
					structureBlob.gameObject.SetActive(false);
				}
			}
			else
			{
				// The footprint is only blocked for placed structures. A structure being placed
				// must not block paths until BuildCommand runs in EndEdit.
				AstarPath.RegisterSafeUpdate(() => {
					if (structureArt != null)
					{
						foreach (var pathFindingCollider in structureArt.GetPathFindingColliders())
						{
							pathFindingCollider.SetWalkability(false);
						}
					}
				}, true);
			}
		}
	}

	/// <summary>
	/// Movable or IEditable structures get a plane sized to their footprint; for example, 3 by 2
	/// loads "UI/MovePlanes/MovePlane3x2", since whole-number floats format without decimals. All
	/// others get the 1x1 plane.
	/// </summary>
	private Transform CreateMovePlane()
	{
		GameObject assetMovePlane = null;
		if (ViewModel.StructureCanMove || ViewModel.Structure is IEditable)
		{
			assetMovePlane = Resources.Load(string.Format("UI/MovePlanes/MovePlane{0}x{1}", _structureSize.x, _structureSize.z)) as GameObject;
		}
		else
		{
			assetMovePlane = Resources.Load("UI/MovePlanes/MovePlane1x1") as GameObject;
		}

		if (assetMovePlane == null)
			EvdaFen.EvdaFenDebugTrace.TaggedWarning(GetType().Name, "Can find asset UI/MovePlanes/MovePlane{0}x{1}", _structureSize.x, _structureSize.z);
		
		// The added instance is renamed and its Arrow children are hidden. The returned transform
		// is the instance itself.
		GameObject go = NGUITools.AddChild(gameObject, assetMovePlane);
		go.name = "MovePlane";

		// hide arrow
		Transform childTransform = go.transform;
		foreach (Transform child in childTransform)
		{
			if (child.name == "Arrow")
			{
				child.gameObject.SetActive(false);
			}
		}
		
		return childTransform;
	}

	private void ShowMovePlane(bool show)
	{
		if (movePlane != null)
		{
			movePlane.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// The plane is zeroed under the container so it follows every move and rotation of the
	/// structure.
	/// </summary>
	private void AttachMovePlaneToStructure()
	{
		if (movePlane != null && structureTransform != null)
		{
			movePlane.parent = structureTransform;
			movePlane.localPosition = Vector3.zero;
			movePlane.localRotation = Quaternion.identity;
		}
	}

	private void DetachMovePlaneFromStructure()
	{
		if (movePlane != null)
		{
			movePlane.parent = _cachedTransform;
		}
	}

	/// <summary>
	/// Uses renderer.material, so the tint goes to this renderer's own material instance: red when
	/// intersecting, green when free.
	/// </summary>
	private void ChangeMovePlaneColor(bool isEnabled)
	{
		if (movePlaneRenderer != null)
			movePlaneRenderer.material.SetColor("_Color", !isEnabled ? new Color(1f, 0, 0, 1f) : new Color(0, 1, 0, 1));
	}

	/// <summary>
	/// Casts a ray from the middle of the main camera's viewport against the Grid layer, up to 1000
	/// units. A miss returns the origin, and the height is always flattened to 0.
	/// </summary>
	private Vector3 FindSuitablePosition()
	{
		// Middle screen raycast
		Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
		RaycastHit hit;
		Vector3 gridPoint = new Vector3();
		if (Physics.Raycast(ray, out hit, 1000f, 1 << LayerMask.NameToLayer("Grid")))
		{
			gridPoint = hit.point;
		}

		Vector3 hitPosition = new Vector3(gridPoint.x, 0, gridPoint.z);
		return hitPosition;
	}

	/// <summary>
	/// Walks a throwaway StructureController, configured like the real one, outward from the
	/// aligned start in a square spiral. It returns the first aligned position that does not
	/// intersect, or the input point when none is found. Ring r tests 2r candidates, so a range of
	/// 10 tries at most 110.
	/// </summary>
	public bool FindFreeSpace(Vector3 point, int sizeX, int sizeZ, int searchRange, float safeMargin, out Vector3 location)
	{
		GameObject checkerGameObject = new GameObject();
		StructureController checker = checkerGameObject.AddComponent<StructureController>();
		checker.structureTag = ViewModel.Structure.StructureTag;
		checker.structureType = ViewModel.Structure.StructureType;
		checker.structureGrid = StructureGrid.Instance;
		
		if (ViewModel.Rotation / 90 % 2 == 0)
		{
			checker.scale.Set(_structureSize.x, 0, _structureSize.z);
		}
		else
		{
			checker.scale.Set(_structureSize.z, 0, _structureSize.x);
		}

		// The checker is aligned first, so the spiral starts from the snapped position rather than
		// the raw point.
		checker.transform.localPosition = point;
		checker.Align();

		_checkPosLog.Clear();

		int maxSearchRange = searchRange;
		int searchHeadingDirection = 1;
		float margin = 0;

		float x = checker.transform.localPosition.x;
		float y = checker.transform.localPosition.y;
		float z = checker.transform.localPosition.z;

		bool isFind = false;
		for (int radius = 1; !isFind && radius <= maxSearchRange; radius++)
		{
			// down to up
			int firstSearch = 0;
			int secondSearch = 0;
			firstSearch = 0;
			// The direction alternates per ring and the margin moves the ring's corner. Relative
			// to the start, ring 1 tries (0,0) then (1,0). Ring 2, going negative from margin 1,
			// tries (1,1), (0,1), (-1,1), (-1,0). Ring 3 starts at margin -1.
			for (; !isFind && (searchHeadingDirection == 1 && firstSearch < radius) ||
				   (searchHeadingDirection == -1 && firstSearch > -radius);
				 firstSearch += searchHeadingDirection)
			{
				if ((isFind = MoveChecker(checker, new Vector3(x + margin + firstSearch, y, z + margin + secondSearch))) == true)
				{
					break;
				}
			}

			// left to right
			secondSearch = 0;
			// The second leg keeps the last firstSearch value, so this pass runs along z at the x
			// where the first leg stopped.
			for (; !isFind && (searchHeadingDirection == 1 && secondSearch < radius) ||
				   (searchHeadingDirection == -1 && secondSearch > -radius);
				 secondSearch += searchHeadingDirection)
			{
				if ((isFind = MoveChecker(checker, new Vector3(x + margin + firstSearch, y, z + margin + secondSearch))) == true)
				{
					break;
				}
			}

			// apply search
			margin += searchHeadingDirection * radius;
			searchHeadingDirection *= -1;
		}

		if (isFind)
		{
			// Returns the checker's aligned position, not the raw candidate that was tested.
			location = checker.transform.localPosition;
		}
		else
		{
			location = point;
		}
		
		// The checker is destroyed immediately so it never stays in the scene or the grid after
		// this call.
		DestroyImmediate(checkerGameObject);
		return isFind;
	}

	/// <summary>
	/// Moves the checker, snaps it and tests overlap. True means the candidate is free.
	/// </summary>
	private bool MoveChecker(StructureController checker, Vector3 there)
	{
		checker.transform.localPosition = there;
		checker.Align();
		checker.CheckIntersect();

		// FOR DEBUGING
		_checkPosLog.Add(there);

		return !checker.IsIntersect;
	}

	/// <summary>
	/// Waits one second, then moves a copy of the art through every logged candidate at 0.1 second
	/// intervals, and destroys the copy at the end.
	/// </summary>
	public System.Collections.IEnumerator DebugCheckerPosCoroutine()
	{
		yield return new WaitForSeconds(1);

		GameObject fakeArt = GameObject.Instantiate(structureArt.gameObject) as GameObject;
		for (int i = 0; i < _checkPosLog.Count; i++)
		{
			fakeArt.transform.position = _checkPosLog[i];
			yield return new WaitForSeconds(0.1f);
		}

		DestroyImmediate(fakeArt);

		yield break;
	}

	/// <summary>
	/// Runs on any FocusCamera change, but flies only while the flag is true, using the view
	/// model's OffsetY.
	/// </summary>
	private void FocusCameraToStructure(object sender = null, PropertyChangedEventArgs e = null)
	{
		if (ViewModel.FocusCamera)
		{
			cameraController.FlyTo(structureTransform.position, ViewModel.OffsetY);
		}
	}

	/// <summary>
	/// Syncs the edit controls with the controller's intersection state. The plane turns green or
	/// red, the OK label reads OK or a message that depends on placement versus moving, and the OK
	/// button and its colour children are enabled to match.
	/// </summary>
	private void OnIntersectChanged(object sender = null, EventArgs e = null)
	{
		bool isEnabled = !structureController.IsIntersect;
		ChangeMovePlaneColor(isEnabled);
		if (isEnabled)
        {
			editView.OkLabel.text = "OK";
        }
		else
		{
			editView.OkLabel.text = ViewModel.IsConstructing ? "Cannot Build Here" : "Cannot Move Here";
		}
		editView.OkButton.isEnabled = isEnabled;
		foreach (UIButtonColor button in editView.OkButton.GetComponentsInChildren<UIButtonColor>())
        {
			button.SetState(editView.OkButton.state, isEnabled);
        }
	}

	/// <summary>
	/// Every edit button first removes the one-shot finger handler, so a later tap cannot teleport
	/// the structure.
	/// </summary>
	private void OnCancelButtonClick(GameObject go)
	{
		FingerGestures.OnGestureEvent -= OnFingerGesture;
		ViewModel.IMvxSound.Play("ButtonClick");
		CancelEdit();
	}

	/// <summary>
	/// Fires on any AutoConfirmBuild change and acts as if OK had been pressed.
	/// </summary>
	private void DoAutoConfirmBuild(object sender = null, PropertyChangedEventArgs e = null)
	{
		OnOkButtonClick(null);
	}

	private void OnEditPanelClick(GameObject go)
	{
		FingerGestures.OnGestureEvent -= OnFingerGesture;
	}

	/// <summary>
	/// CanBuild is refreshed first. If the structure is being placed and cannot be built, edit mode
	/// stays open and CannotBuildCommand runs. Otherwise the edit ends. In both cases the build
	/// panel is re-enabled.
	/// </summary>
	private void OnOkButtonClick(GameObject go)
	{
		FingerGestures.OnGestureEvent -= OnFingerGesture;
		ViewModel.UpdateCanBuildCommand.Execute(null);
		ViewModel.IMvxSound.Play("ButtonClick");

		if (ViewModel.IsConstructing && !ViewModel.CanBuild)
		{
			ViewModel.CannotBuildCommand.Execute(null);
		}
		else
		{
			ViewModel.EndEditCommand.Execute(null);
			EndEdit();
		}

		var message = new EnableDisableBuildPanelMessage(this);
		message.EnableBuild = true;
		Publish(message);
	}

	/// <summary>
	/// Turns the structure 90 degrees around the move plane's centre and swaps the x and z of the
	/// controller scale to match. The transform is saved only when the new placement is free;
	/// EndEdit calls RestoreFromLastTransform when the final position intersects.
	/// </summary>
	private void OnRotateButtonClick(GameObject go)
	{
		FingerGestures.OnGestureEvent -= OnFingerGesture;
		ViewModel.IMvxSound.Play("ButtonClick");
		structureController.transform.RotateAround(movePlane.transform.position, Vector3.up, 90);
		structureController.scale.Set(structureController.scale.z, 0, structureController.scale.x);
		structureController.Align();
		if (structureController.CheckIntersect() == false)
		{
			structureController.SaveLastTransform();
		}

		// face object to camera
		_uiOverlay.GetComponent<CameraFacing>().enabled = true;
		_uiOverlay.GetComponent<CameraFacing>().FaceCamera();
	}

	/// <summary>
	/// Edit mode ends, and the structure is registered and moved, before RemoveStructureCommand
	/// runs.
	/// </summary>
	private void OnRemoveButtonClick(GameObject go)
	{
		FingerGestures.OnGestureEvent -= OnFingerGesture;
		ViewModel.IMvxSound.Play("ButtonClick");
		ViewModel.EndEditCommand.Execute(null);
		EndEdit();
		ViewModel.RemoveStructureCommand.Execute(null);
	}

	/// <summary>
	/// The collider sits on the controller's GameObject and forwards gestures to this cell's
	/// GameObject. For obstacles the last flag is off, as in OnStructureLoaded.
	/// </summary>
	private void CreateFingerCollider()
	{
		_fingerCollider = structureController.gameObject.CreateFingerCollider(FingerColliderSize);

		var hasObstacles = ViewModel.Structure.StructureType == "obstacle";
		_fingerCollider.AddGestureForwardEvents(gameObject, true, !hasObstacles);
	}

	/// <summary>
	/// When the gesture starts, the structure jumps to the ray hit point at height 0, then is
	/// aligned and checked. The handler removes itself on any event, so it acts at most once.
	/// </summary>
	private void OnFingerGesture(Gesture gesture)
	{
		if (gesture.State == GestureRecognitionState.Started &&
			structureTransform != null)
		{
			structureTransform.localPosition = new Vector3(gesture.Hit.point.x, 0, gesture.Hit.point.z);
			structureController.Align();
			structureController.CheckIntersect();
		}

		FingerGestures.OnGestureEvent -= OnFingerGesture;
	}

	/// <summary>
	/// Selects this cell in the collection first. A structure being placed does nothing more. A
	/// placed one bounces, and outside edit mode it plays a type-specific sound, with factory and
	/// facility silent, and then runs StructureClickCommand.
	/// </summary>
	private void OnFingerTap(TapGesture gesture)
	{
		Cirrious.CrossCore.Unity.Views.UICollectionViewCell selfView = this.GetComponent<Cirrious.CrossCore.Unity.Views.UICollectionViewCell>();
		Cirrious.CrossCore.Unity.Views.IndexPath selfViewIndexPath = CollectionView.IndexPathForCell(selfView);
		CollectionView.ItemSelected(selfViewIndexPath);
		if (!ViewModel.IsConstructing)
		{
			ShowBounceEffect();

			if (!IsInEditMode)
			{
				switch (ViewModel.Structure.StructureType)
				{
				case "factory":
					break;
				case "facility":
					break;
				case "order_board":
					ViewModel.IMvxSound.Play("Flip");
					break;
				case "market":
					ViewModel.IMvxSound.Play("ClickLobby");
					break;
				case "pier":
					ViewModel.IMvxSound.Play("ClickPier");
					break;
				default:
					ViewModel.IMvxSound.Play("TutorialPopup");
					break;
				}

				ViewModel.StructureClickCommand.Execute(null);
			}
		}
	}

	private void OnFingerHoldPress(HoldPressGesture gesture)
	{
		// The checks run in this order. Before the tutorial ends, only a resource reacts, running
		// its click on release. After that, the gesture is ignored when HasFinishedUserQuest is
		// true, for a resource waiting for search, or for a locked structure.
		if (!ViewModel.UserModel.IsTutorialEnded())
		{
			// temporary resource bypass
			if (ViewModel.Structure.StructureType == "resource" && gesture.State == GestureRecognitionState.Ended)
			{
				ViewModel.StructureClickCommand.Execute(null);
			}

			return;
		}
		else if (ViewModel.UserModel.HasFinishedUserQuest())
		{
			return;
		}
		else if (ViewModel.Structure.StructureType == "resource" && (ViewModel as ResourceViewModel).IsWaitingForSearch)
		{
			return;
		}
		else if (ViewModel.ProcessType == "locked")
		{
			return;
		}

		// press hold, minimum required press time before activating the action
		if (gesture.ElapsedTime <= 0.2f)
			return;

		// Only structures that can move and whose Structure is IEditable can be picked up, and
		// only when they are not already being edited.
		if (!ViewModel.StructureCanMove || !(ViewModel.Structure is IEditable))
		{
			return;
		}

		if (IsInEditMode)
		{
			return;
		}

		Cirrious.CrossCore.Unity.Views.IndexPath indexPath = CollectionView.IndexPathForCell(this);

		if (gesture.State == GestureRecognitionState.InProgress)
		{
			NGUITools.SetActive(PressHoldBar.gameObject, true);
			// The fill maps the time after the 0.2 threshold onto the rest of the recognizer's
			// duration. For example, a duration of 1.2 and an elapsed time of 0.7 give 0.5/1.0 =
			// 0.5; InverseLerp clamps the result to 0..1.
			PressHoldTimer.fillAmount = Mathf.InverseLerp(0, 1, (gesture.ElapsedTime - 0.2f) / (((HoldPressRecognizer)(gesture.Recognizer)).Duration - 0.2f));

			if (structureHarness != null)
			{
				structureHarness.gameObject.SetActive(false);
			}

			// face object to camera
			if (!_uiOverlay.GetComponent<CameraFacing>().enabled)
			{
				_uiOverlay.GetComponent<CameraFacing>().enabled = true;
				_uiOverlay.GetComponent<CameraFacing>().FaceCamera();
			}

			// Any occupied harness spots are freed while the structure is being picked up.
			if (structureHarness != null && structureHarness.HasOccupiedSpot())
			{
				ViewModel.FreeAllSpotCommand.Execute(null);
			}
		}
		else if (gesture.State == GestureRecognitionState.Ended)
		{
			// trigger a message to end push blob temporarily
			Publish(new CameraTapMessage(this));

			// set selected item when finger release to avoid OnFingerTap jam
			CollectionView.ItemSelected(indexPath);

			NGUITools.SetActive(PressHoldBar.gameObject, false);
			ViewModel.BeginEditCommand.Execute(null);
			BeginEdit();
		}
		else if (gesture.State == GestureRecognitionState.Failed)
		{
			NGUITools.SetActive(PressHoldBar.gameObject, false);

			if (structureHarness != null)
			{
				// Restores the harness with the same rule as EndEdit and UpdateProcessType:
				// visible for none, search, event or remove, and never while the structure is
				// being placed.
				structureHarness.gameObject.SetActive(
					(ViewModel.ProcessType == "none" || ViewModel.ProcessType == "search" || ViewModel.ProcessType == "event" || ViewModel.ProcessType == "remove") && 
					!(ViewModel.IsConstructing));
			}
		}
	}

	private void OnFingerDrag(DragGesture gesture)
	{
		// Prevents the afterbug where the camera continues to move the cameraController.allowPaning = true
		// and therefore moves the camera over time by explicitly saying when paning may start and end
		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			// Panning is only blocked at drag start while editing. Every drag end re-enables it.
			if (IsInEditMode)
			{
				cameraController.allowPaning = false;
			}
		}
		else if (gesture.Phase == ContinuousGesturePhase.Ended)
		{
			// Placement drops play a sound, and the camera recentres only during the
			// house-building tutorial before any house exists, or after the tutorial ends.
			if (ViewModel.IsConstructing)
			{
				ViewModel.IMvxSound.Play("StructurePlaced");
				
				if ((ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildHouse) && ViewModel.UserModel.GetUserStructureCountByType("house") == 0)
					|| ViewModel.UserModel.IsTutorialEnded())
				{
					cameraController.allowPaning = true;
					cameraController.FlyTo(structureTransform.position, 0f);
				}
				else
				{
					cameraController.allowPaning = true;
				}
			}
			else
			{
				cameraController.allowPaning = true;

				if ((ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildHouse) && ViewModel.UserModel.GetUserStructureCountByType("house") == 0) ||
					(ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildRecource) || ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildFactory) || ViewModel.UserModel.IsTutorialEnded()))
				{
					// Placed structures recentre and play the placed sound only when EditMode is
					// on and one of the tutorial conditions above holds.
					if (ViewModel.EditMode)
					{
						ViewModel.IMvxSound.Play("StructurePlaced");
						cameraController.FlyTo(structureTransform.position, 0f);
					}
				}
			}
		}
	}

	/// <summary>
	/// While placing, this cancels the pre-build and reverts every placement-only setting. For a
	/// placed structure, the message ends edit mode just like OK.
	/// </summary>
	private void OnBuildStructure(RemovePreBuildStructureMessage message)
	{
		if (ViewModel.IsConstructing)
		{
			if (_buildStructureToken != null)
			{
				Unsubscribe(_buildStructureToken);
			}

			ViewModel.RemovePreBuildCommand.Execute(null);

			// revert overlayCamera's culling mask
			_overlayCamera.cullingMask = 1 << LayerMask.NameToLayer("Overlay");
			_overlayCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Overlay");

			// revert receive message
			_cameraPivot.GetComponent<TapRecognizer>().UseSendMessage = true;
			_cameraPivot.GetComponent<HoldPressRecognizer>().UseSendMessage = true;

			// hide some map color
			StructureGrid.Instance.ShowLine = false;
			StructureGrid.Instance.ShowEditModeLandIndicator = false;
			StructureGrid.Instance.ShowOccupied = false;

			// revert
			_raycaster.IgnoreLayerMask = _raycaster.IgnoreLayerMask.RemoveFromMask(LayerName, "Character", "Default");

			OnStructureEditViewClosed();
		}
		else
		{
			ViewModel.EndEditCommand.Execute(null);
			EndEdit();
		}
	}

	/// <summary>
	/// During the event tutorial, camera taps do not close the info view until the structure's
	/// process completes.
	/// </summary>
	private void OnStructureInfoViewCameraTap(CameraTapMessage message)
	{
		if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial) == true &&
			ViewModel.UserStructure != null && ViewModel.UserStructure.ProcessProgress < 1f)
			return;
		
		OnStructureInfoViewClosed();
	}

	/// <summary>
	/// OnStructureEditViewOpened is called before IsInEditMode is set, because it only attaches the
	/// edit view while that flag is still false.
	/// </summary>
	private void BeginEdit()
	{
		// somehow the structure container is null here when cancelling construction mode
		if (structureContainer == null)
			return;

		OnStructureEditViewOpened();

		IsInEditMode = true;

		// set camera culling mask
		_overlayCamera.cullingMask = 1 << LayerMask.NameToLayer("EditableOverlay");
		_overlayCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("EditableOverlay");

		// show some map color
		StructureGrid.Instance.ShowLine = true;
		StructureGrid.Instance.ShowEditModeLandIndicator = true;
		StructureGrid.Instance.ShowOccupied = true;

		// remove from astar grid
		structureController.Unregister();
		
		ShowMovePlane(true);

		if (structureBlob != null)
		{
			structureBlob.gameObject.SetActive(false);
		}

		structureController.allowDragging = true;

		// hide harness
		if (structureHarness != null)
		{
			structureHarness.gameObject.SetActive(false);
		}

		_buildStructureToken = this.Subscribe<RemovePreBuildStructureMessage>(message => OnBuildStructure(message));

		// set layer
		gameObject.layer = LayerMask.NameToLayer("Editable");
		structureTransform.SetLayer(LayerMask.NameToLayer("Editable"), excludeLayers);

		// change overlay
		foreach (MeshRenderer renderer in structureArt.GetNonBlobRenderers().ToArray())
		{
			renderer.gameObject.layer = LayerMask.NameToLayer("EditableOverlay");
		}

		// change plane color
		foreach (MeshRenderer renderer in movePlane.GetComponentsInChildren<MeshRenderer>())
		{
			renderer.gameObject.layer = LayerMask.NameToLayer("EditableOverlay");
		}

		// tell raycaster and finger gestures to ignore editable layers
		_raycaster.IgnoreLayerMask = _raycaster.IgnoreLayerMask.AddToMask(LayerName, "Character", "Default");

		// remove button is visible when in editmode and constructing only
		NGUITools.SetActive(editView.RemoveButton.gameObject, !ViewModel.IsConstructing && ViewModel.StructureCanRemove);

		// face object to camera
		_uiOverlay.GetComponent<CameraFacing>().enabled = true;

		// change view after
		editView.transform.SetLayer(LayerMask.NameToLayer("EditableOverlay"), excludeLayers);

		// tell controller to update
		structureController.CheckIntersect();
		OnIntersectChanged();

		// For land-tagged structures the art colliders become walkable while editing, and the
		// graph is flushed at once.
		if (structureController.structureTag == "land")
		{
			AstarPath.RegisterSafeUpdate(() => {
				if (structureArt != null)
				{
					foreach (var pathFindingCollider in structureArt.GetPathFindingColliders())
					{
						pathFindingCollider.SetWalkability(true);
					}

					AstarPath.active.FlushGraphUpdates();
				}
			}, true);
		}
	}

	/// <summary>
	/// Only placement does real cleanup here: the pre-build is removed and the overlay camera,
	/// recognizers and grid go back to normal. A placed structure only gets its raycaster mask
	/// restored.
	/// </summary>
	private void CancelEdit()
	{
		if (ViewModel.IsConstructing)
		{
			Unsubscribe(_buildStructureToken);
			ViewModel.RemovePreBuildCommand.Execute(null);

			// revert overlayCamera's culling mask
			_overlayCamera.cullingMask = 1 << LayerMask.NameToLayer("Overlay");
			_overlayCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Overlay");

			// revert receive message
			_cameraPivot.GetComponent<TapRecognizer>().UseSendMessage = true;
			_cameraPivot.GetComponent<HoldPressRecognizer>().UseSendMessage = true;

			// hide some map color
			StructureGrid.Instance.ShowLine = false;
			StructureGrid.Instance.ShowEditModeLandIndicator = false;
			StructureGrid.Instance.ShowOccupied = false;
			
			OnStructureEditViewClosed();
		}

		// revert
		_raycaster.IgnoreLayerMask = _raycaster.IgnoreLayerMask.RemoveFromMask(LayerName, "Character", "Default");
	}

	/// <summary>
	/// Confirms an edit. An intersecting final spot is rolled back, the structure is registered and
	/// fixed in place, layers and camera masks are restored, and the final position and rotation
	/// are written to the view model. Then either BuildCommand or MoveCommand runs and the
	/// footprint is blocked again.
	/// </summary>
	private void EndEdit()
	{
		// somehow the structure container is null here when cancelling construction mode
		if (structureContainer == null)
			return;

		if (structureController.IsIntersect)
		{
			structureController.RestoreFromLastTransform();
		}

		IsInEditMode = false;
		structureController.Register();
		structureController.allowDragging = false;

		if (structureHarness != null)
		{
			structureHarness.gameObject.SetActive(
				(ViewModel.ProcessType == "none" || ViewModel.ProcessType == "search" || ViewModel.ProcessType == "event" || ViewModel.ProcessType == "remove") &&
				!(ViewModel.IsConstructing));
		}

		ShowMovePlane(false);

		if (structureBlob != null)
		{
			structureBlob.gameObject.SetActive(true);
		}

		// restore layer and overlay
		LayerMask structureLayer = LayerMask.NameToLayer(LayerName);
		gameObject.layer = structureLayer;
		structureTransform.SetLayer(structureLayer, excludeLayers);

		// set camera culling mask
		_overlayCamera.cullingMask = 1 << LayerMask.NameToLayer("Overlay");
		_overlayCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Overlay");

		// revert
		ViewModel.Position = structureTransform.localPosition;
		StructureRotation = (int)structureTransform.localEulerAngles.y;

		if (ViewModel.IsConstructing)
		{
			// unsubscribe toke
			if (_buildStructureToken != null)
			{
				Unsubscribe(_buildStructureToken);
			}

			// Only placement moved the UI overlay off its normal layer, so only that path puts it
			// back on Overlay.
			_uiOverlay.SetLayer(LayerMask.NameToLayer("Overlay"), excludeLayers);

			// revert receive message
			_cameraPivot.GetComponent<TapRecognizer>().UseSendMessage = true;
			_cameraPivot.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
			
			// send request construct
			ViewModel.BuildCommand.Execute(null);
			UpdateHarness();
		}
		else
		{
			// unsubscribe toke
			if (_buildStructureToken != null)
			{
				Unsubscribe(_buildStructureToken);
			}

			ViewModel.MoveCommand.Execute(null);
		}

		// revert
		_raycaster.IgnoreLayerMask = _raycaster.IgnoreLayerMask.RemoveFromMask(LayerName, "Character", "Default");

		// hide some map color
		StructureGrid.Instance.ShowLine = false;
		StructureGrid.Instance.ShowEditModeLandIndicator = false;
		StructureGrid.Instance.ShowOccupied = false;

		// add to astar grid
		AstarPath.RegisterSafeUpdate(() => {
			if (structureArt != null && structureArt.gameObject.activeSelf)
			{
				foreach (var pathFindingCollider in structureArt.GetPathFindingColliders())
				{
					pathFindingCollider.SetWalkability(false);
				}
			}

			if (constructionArt != null && constructionArt.gameObject.activeSelf)
			{
				foreach (var pathFindingCollider in constructionArt.GetPathFindingColliders())
				{
					pathFindingCollider.SetWalkability(false);
				}
			}

			AstarPath.active.FlushGraphUpdates();
		}, true);

		if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildHouse))
		{
			ViewModel.StructureClickCommand.Execute(null);
		}

		OnStructureEditViewClosed();
	}

	/// <summary>
	/// Before the tutorial ends, neither this method nor UpdateIsInvisible changes visibility, so
	/// the overlay keeps whatever state other code gives it.
	/// </summary>
	private void UpdateShowUIOverlay(object sender = null, PropertyChangedEventArgs e = null)
	{
		if (ViewModel.UserModel.IsTutorialEnded())
		{
			_uiOverlay.gameObject.SetActive(!ViewModel.IsInvisible && ViewModel.ShowUIOverlay);
		}
	}

	private void UpdateIsInvisible(object sender = null, PropertyChangedEventArgs e = null)
	{
		if (ViewModel.UserModel.IsTutorialEnded())
		{
			structureContainer.SetActive(!ViewModel.IsInvisible);
			_uiOverlay.gameObject.SetActive(!ViewModel.IsInvisible && ViewModel.ShowUIOverlay);
		}
	}

	/// <summary>
	/// Recomputes which action overlay shows. In global edit mode the UI overlay shows only on the
	/// structure being edited. Collectable coins prefer the collect overlay over the action
	/// overlay. A completed build or upgrade shows an OK icon and returns early, skipping the final
	/// hiding and face-camera update.
	/// </summary>
	private void UpdateOverlays(object sender = null, PropertyChangedEventArgs e = null)
	{
		bool primaryOverlayIsShowing = false;
		bool secondOverlayIsShowing = false;
		if (ViewModel.UserModel.UserData.IsEditMode)
		{
			NGUITools.SetActive(_uiOverlay.gameObject, IsInEditMode);

		}
		else
		{
			NGUITools.SetActive(_uiOverlay.gameObject, true);
		}

		switch (ViewModel.ProcessType)
		{
		case "none":
			if (ViewModel.ShowCollect)
			{
				if (CollectCoinsOverlay != null)
				{
					secondOverlayIsShowing = true;
					ShowIconOverlay(secondOverlayIsShowing, CollectCoinsOverlay.gameObject, CollectCoinsOverlay.Icon, "icon_coin");
				}
				else
				{
					primaryOverlayIsShowing = true;
					ShowIconOverlay(primaryOverlayIsShowing, ActionOverlay.gameObject, ActionOverlay.Icon, "icon_coin");
				}
			}
			else if (ViewModel.Structure.StructureType == "resource" || ViewModel.Structure.StructureType == "obstacle")
			{
				// A resource or obstacle with nothing to collect bounces each time overlays
				// refresh.
				ShowBounceEffect();
			}
			break;
		case "build":
		case "upgrade":
			if (ViewModel.ProcessProgress == 1)
			{
				if (!ActionOverlay.gameObject.activeSelf)
				{
					Transform trans_actionOverlay = ActionOverlay.transform;
					// The slide-in from y = -10 plays only when the overlay was hidden, so it
					// happens once per appearance.
					HOTween.From(trans_actionOverlay, 0.3f, new TweenParms().Prop("localPosition", new Vector3(ActionOverlay.transform.localPosition.x, -10, 0)));
					
					if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildHouse))
					{
						var message = new TutorialDialogMessage(this);
						message.TutorialDialogName = "BuildHouse4";
						Publish(message);
					}
				}

				primaryOverlayIsShowing = true;
				ShowIconOverlay(primaryOverlayIsShowing, ActionOverlay.gameObject, ActionOverlay.Icon, "icon_ok");
				return;
			}
			break;
		case "event":
			if (ViewModel.ProcessProgress == 1)
			{
				if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial))
				{
					var message = new TutorialDialogMessage(this);
					message.TutorialDialogName = "FacilityEvent5";
					Publish(message);
				}
			}
			break;
		}

		// Every overlay not switched on above is hidden here. For example, a house that can
		// collect with a collect overlay shows only that overlay, and the action overlay is turned
		// off.
		ShowIconOverlay(primaryOverlayIsShowing, ActionOverlay.gameObject);
		if (CollectCoinsOverlay != null)
		{
			ShowIconOverlay(secondOverlayIsShowing, CollectCoinsOverlay.gameObject);
		}
		UpdateFaceCamera();
	}

	/// <summary>
	/// The sprite changes only when an icon is passed. The container's active state is set whenever
	/// the container exists.
	/// </summary>
	private void ShowIconOverlay(bool show, GameObject container, UISprite icon = null, string spriteName = "")
	{
		if (icon != null && spriteName != null)
		{
			icon.spriteName = spriteName;
		}

		if (container != null)
		{
			NGUITools.SetActive(container, show);
		}
	}

	/// <summary>
	/// The overlay faces the camera by default. It stops when a locked structure exists, or, for an
	/// idle structure that is not in edit mode, has no hint and has no info view, when there is
	/// nothing to show: an obstacle not waiting for a worker, a searchable not waiting for search,
	/// or a collectable below its coin cap.
	/// </summary>
	private void UpdateFaceCamera()
	{
		var structureIsFacingCamera = true;

		// if has hint button visible
		// if has info open
		if (ViewModel.LockedUserStructure != null)
		{
			structureIsFacingCamera = false;
		}
		else if (ViewModel.ProcessType == "none" &&
				 !ViewModel.EditMode &&
				 !ViewModel.ShowHintButton &&
				 _uiOverlay.GetComponentInChildren<StructureInfoView>() == null)
		{
			// if it's an obstacle - can't get an overlay
			if (ViewModel.Structure.StructureType == "obstacle" && !(ViewModel as ObstacleViewModel).IsWaitingForWorker)
			{
				structureIsFacingCamera = false;
			}
			// if it's a resource - can't get an overlay
			if (ViewModel.Structure is ISearchable && !(ViewModel as ResourceViewModel).IsWaitingForSearch)
			{
				structureIsFacingCamera = false;
			}
			// if it's a residence - noone lives there
			if (ViewModel.Structure is ICollectable && ViewModel.IUserStructure.CurrentCollectCoin < ViewModel.CollectCoinCap)
			{
				structureIsFacingCamera = false;
			}
		}
		// CameraFacing is only written when its state actually changes.
		if (_uiOverlay.GetComponent<CameraFacing>().enabled != structureIsFacingCamera)
		{
			_uiOverlay.GetComponent<CameraFacing>().enabled = structureIsFacingCamera;
		}
	}

	/// <summary>
	/// UpdateProcessType sets enabled only when there is a user structure and a process, so Unity
	/// calls this only then. Example: a start of 100, an end of 160 and a current time of 130 give
	/// progress 0.5 and 30 remaining. A zero-length process shows 1 and 0.
	/// </summary>
	private void Update()
	{
		if (ViewModel.UserStructure != null)
		{
			// update the time displayed on the overlay
			if (ViewModel.ProcessType != "none")
			{
				float processProgress = 1;
				float diff = 0;

				if (ViewModel.UserStructure.ProcessEndGameTime - ViewModel.UserStructure.ProcessStartGameTime > 0)
				{
					processProgress = (float)Math.Min(((ViewModel.UserModel.CurrentGameTime -
												ViewModel.UserStructure.ProcessStartGameTime)) /
											((ViewModel.UserStructure.ProcessEndGameTime -
											ViewModel.UserStructure.ProcessStartGameTime)), 1);
					diff = ViewModel.UserStructure.ProcessEndGameTime - ViewModel.UserModel.CurrentGameTime;
					if (diff < 0)
					{
						diff = 0;
					}
				}

				UpdateProgressBar(processProgress, diff);
			}
		}
	}

	/// <summary>
	/// Fills whichever bar is flagged, preferring the main one. The time label updates only while
	/// time remains, so once time runs out it keeps its last text.
	/// </summary>
	private void UpdateProgressBar(float processProgress, float diff)
	{
		string timeLabel = (Converters.TimerText.Convert(diff, typeof(string), 1, null)).ToString();
		ProgressBarOverlay container = null;
		if (_showProgress && ProgressBarOverlay != null)
		{
			container = ProgressBarOverlay;
		}
		else if (_showStaffProgress && StaffProgressBarOverlay != null)
		{
			container = StaffProgressBarOverlay;
		}

		if (container != null)
		{
			if (diff > 0 && container.TimeLabel != null)
			{
				container.TimeLabel.text = timeLabel;
			}
			if (container.Slider != null)
			{
				container.Slider.value = processProgress;
			}
		}
	}

	/// <summary>
	/// Shows the deducted value and icon, faces the camera, and restarts the slide tween from its
	/// beginning. EventDelegate.Set replaces earlier finish callbacks, so repeated deductions leave
	/// one HideDeductContainer callback.
	/// </summary>
	protected void ShowDeductContainer(object sender = null, PropertyChangedEventArgs e = null)
	{
		if (DeductContainer != null)
		{
			NGUITools.SetActive(DeductContainer.gameObject, true);
			_uiOverlay.GetComponent<CameraFacing>().enabled = true;
			_uiOverlay.GetComponent<CameraFacing>().FaceCamera();

			DeductLabel.text = ViewModel.DeductValue.ToString();
			DeductIcon.spriteName = "icon_" + ViewModel.DeductIconName;

			TweenPosition tween = DeductContainer.GetComponent<TweenPosition>();
			tween.ResetToBeginning();
			(tween as UITweener).enabled = true;

			// delegate on tween complete
			EventDelegate.Set(tween.onFinished, new EventDelegate.Callback(HideDeductContainer));
		}
	}

	protected void HideDeductContainer()
	{
		if (DeductContainer != null)
		{
			NGUITools.SetActive(DeductContainer.gameObject, false);
		}
	}

	protected void HidePressHoldBar()
	{
		NGUITools.SetActive(PressHoldBar.gameObject, false);
	}

	/// <summary>
	/// Attaches the shared edit view under this cell's overlay with identity local transform and
	/// wires its buttons. The IsInEditMode guard keeps handlers from being added twice. During the
	/// house, resource or factory build tutorials Cancel is disabled and the build panel is turned
	/// off.
	/// </summary>
	protected virtual void OnStructureEditViewOpened()
	{
		if (editView != null && !IsInEditMode)
		{
			IsInEditMode = true;

			UpdateOverlays();

			// assign to info
			editView.gameObject.transform.parent = _uiOverlay;
			editView.gameObject.transform.localPosition = new Vector3(0, 0, 0);
			editView.gameObject.transform.localScale = new Vector3(1, 1, 1);
			editView.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
			editView.gameObject.SetActive(true);

			editView.OkButton.gameObject.SetActive(true);
			editView.CancelButton.gameObject.SetActive(true);
			editView.RotateButton.gameObject.SetActive(true);
			editView.RemoveButton.gameObject.SetActive(true);

			bool canCancel = true;
			if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildHouse))
			{
				ViewModel.IStatisticsService.LogTutorialComplete(602, TutorialAdditionalStat.DragStructureOut.ToString());
				canCancel = false;
			}

			if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildRecource) ||
				ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildFactory))
			{
				canCancel = false;
			}

			if (!canCancel)
			{
				var message = new EnableDisableBuildPanelMessage(this);
				message.EnableBuild = false;
				Publish(message);
			}

			editView.CancelButton.isEnabled = canCancel;
			// Each colour child of the Cancel button is forced to the matching state, so it does
			// not look pressable while disabled.
			foreach (UIButtonColor button in editView.CancelButton.GetComponentsInChildren<UIButtonColor>())
			{
				button.SetState(editView.CancelButton.state, canCancel);
			}

			// set event
			_editPanelEventListener = UIEventListener.Get(editView.StructureEditPanel.gameObject);
			_okButtonEventListener = UIEventListener.Get(editView.OkButton.gameObject);
			_cancelButtonEventListener = UIEventListener.Get(editView.CancelButton.gameObject);
			_rotateButtonEventListener = UIEventListener.Get(editView.RotateButton.gameObject);
			_removeButtonEventListener = UIEventListener.Get(editView.RemoveButton.gameObject);

			_editPanelEventListener.onClick += OnEditPanelClick;
			_okButtonEventListener.onClick += OnOkButtonClick;
			_cancelButtonEventListener.onClick += OnCancelButtonClick;
			_rotateButtonEventListener.onClick += OnRotateButtonClick;
			_removeButtonEventListener.onClick += OnRemoveButtonClick;
		}
	}

	/// <summary>
	/// Puts the art renderers back on Default, detaches every button handler and returns the edit
	/// view to the collection view, hidden.
	/// </summary>
	protected virtual void OnStructureEditViewClosed()
	{
		if (editView != null)
		{
			foreach (MeshRenderer renderer in structureArt.GetNonBlobRenderers().ToArray())
			{
				renderer.gameObject.layer = LayerMask.NameToLayer("Default");
			}

			// unset event
			if (_editPanelEventListener != null)
			{
				_editPanelEventListener.onClick -= OnEditPanelClick;
			}
			if (_okButtonEventListener != null)
			{
				_okButtonEventListener.onClick -= OnOkButtonClick;
			}
			if (_cancelButtonEventListener != null)
			{
				_cancelButtonEventListener.onClick -= OnCancelButtonClick;
			}
			if (_rotateButtonEventListener != null)
			{
				_rotateButtonEventListener.onClick -= OnRotateButtonClick;
			}
			if (_removeButtonEventListener != null)
			{
				_removeButtonEventListener.onClick -= OnRemoveButtonClick;
			}

			// remove from info
			editView.gameObject.transform.parent = CollectionView.transform;
			editView.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Takes over the shared info view for this structure, positions it under the overlay and binds
	/// it. Every binding carries the InfoView key, so OnStructureInfoViewClosed can clear exactly
	/// these. Taps on the camera then close it.
	/// </summary>
	protected virtual void OnStructureInfoViewOpened(object sender = null, InteractionRequestedEventArgs e = null)
	{
		if (ViewModel.UserStructure == null)
			return;
		
		if (infoView.UserStructureId != ViewModel.UserStructure.UserStructureId && ViewModel.UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial))
		{
			var message = new TutorialDialogMessage(this);
			message.TutorialDialogName = "FacilityEvent4";
			Publish(message);
		}
		infoView.UserStructureId = ViewModel.UserStructure.UserStructureId;

		// assign to info
		infoView.gameObject.transform.parent = _uiOverlay;
		infoView.gameObject.transform.localPosition = new Vector3(0, 0, 0);
		infoView.gameObject.transform.localScale = new Vector3(1, 1, 1);
		infoView.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
		infoView.gameObject.SetActive(true);

		if (ViewModel.Structure.StructureType != "obstacle" && ViewModel.Structure.StructureType != "resource")
		{
			// For types other than obstacle and resource, the current zoom is stored and reset to
			// 0. OnStructureInfoViewClosed restores the stored zoom when the user model allows it.
			ViewModel.UserModel.SetCurrentCameraZoomAmount(GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount);
			if (GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount != 0f)
			{
				GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 0f;
			}
		}

		// face object to camera
		_uiOverlay.GetComponent<CameraFacing>().enabled = true;
		_uiOverlay.GetComponent<CameraFacing>().FaceCamera();

		// Structures that cannot be upgraded, and factories, hide the rating label and place the
		// icon at y = 65 instead of 75.
		if (!(ViewModel.Structure is IUpgradable) || ViewModel.Structure.StructureType == "factory")
		{
			infoView.StructureRatingLabel.gameObject.SetActive(false);
			infoView.StructureIcon.transform.localPosition = new Vector3(infoView.StructureIcon.transform.localPosition.x, 65, infoView.StructureIcon.transform.localPosition.z);
		}
		else
		{
			infoView.StructureRatingLabel.gameObject.SetActive(true);
			infoView.StructureIcon.transform.localPosition = new Vector3(infoView.StructureIcon.transform.localPosition.x, 75, infoView.StructureIcon.transform.localPosition.z);
		}

		// set container config
		if (ViewModel.UserStructure.ProcessType == "build" || ViewModel.UserStructure.ProcessType == "upgrade")
		{
			NGUITools.SetActive(infoView.ResourceInfoContainer, false);
			NGUITools.SetActive(infoView.CollectInfoContainer, false);
			NGUITools.SetActive(infoView.StructureContainer, true);
			NGUITools.SetActive(infoView.FacilityEventContainer, false);
			NGUITools.SetActive(infoView.ObstacleInfoContainer, false);
			NGUITools.SetActive(infoView.ProgressContainer, true);
			NGUITools.SetActive(infoView.FacilityProgressContainer, false);
			NGUITools.SetActive(infoView.PierInfoContainer, false);
		}
		else if (ViewModel.Structure.StructureType == "obstacle" && ViewModel.UserStructure.ProcessType == "none")
		{
			NGUITools.SetActive(infoView.ResourceInfoContainer, false);
			NGUITools.SetActive(infoView.CollectInfoContainer, false);
			NGUITools.SetActive(infoView.StructureContainer, true);
			NGUITools.SetActive(infoView.FacilityEventContainer, false);
			NGUITools.SetActive(infoView.ObstacleInfoContainer, true);
			NGUITools.SetActive(infoView.ProgressContainer, false);
			NGUITools.SetActive(infoView.FacilityProgressContainer, false);
			NGUITools.SetActive(infoView.PierInfoContainer, false);
		}
		else if (ViewModel.Structure.StructureType == "facility" && ViewModel.UserStructure.ProcessType == "event")
		{
			NGUITools.SetActive(infoView.ResourceInfoContainer, false);
			NGUITools.SetActive(infoView.CollectInfoContainer, false);
			NGUITools.SetActive(infoView.StructureContainer, false);
			NGUITools.SetActive(infoView.FacilityEventContainer, true);
			NGUITools.SetActive(infoView.ObstacleInfoContainer, false);
			NGUITools.SetActive(infoView.ProgressContainer, false);
			NGUITools.SetActive(infoView.FacilityProgressContainer, true);
			NGUITools.SetActive(infoView.PierInfoContainer, false);
		}
		else if (ViewModel.Structure is ICollectable)
		{
			NGUITools.SetActive(infoView.CollectInfoContainer, true);
			NGUITools.SetActive(infoView.StructureContainer, true);
			NGUITools.SetActive(infoView.FacilityEventContainer, false);
			NGUITools.SetActive(infoView.ResourceInfoContainer, false);
			NGUITools.SetActive(infoView.ObstacleInfoContainer, false);
			NGUITools.SetActive(infoView.ProgressContainer, false);
			NGUITools.SetActive(infoView.FacilityProgressContainer, false);
			NGUITools.SetActive(infoView.PierInfoContainer, false);
		}
		else if (ViewModel.Structure is ISearchable)
		{
			NGUITools.SetActive(infoView.ResourceInfoContainer, true);
			NGUITools.SetActive(infoView.CollectInfoContainer, false);
			NGUITools.SetActive(infoView.StructureContainer, true);
			NGUITools.SetActive(infoView.FacilityEventContainer, false);
			NGUITools.SetActive(infoView.ObstacleInfoContainer, false);
			NGUITools.SetActive(infoView.ProgressContainer, false);
			NGUITools.SetActive(infoView.FacilityProgressContainer, false);
			NGUITools.SetActive(infoView.PierInfoContainer, false);

			// Searchables show the search section when CanSearch is true and the cooldown section
			// otherwise.
			NGUITools.SetActive(infoView.SearchableContainer, ViewModel.UserStructure.CanSearch);
			NGUITools.SetActive(infoView.CooldownContainer, !ViewModel.UserStructure.CanSearch);
		}
		else if (ViewModel.Structure.StructureType == "pier")
		{
			NGUITools.SetActive(infoView.ResourceInfoContainer, false);
			NGUITools.SetActive(infoView.CollectInfoContainer, false);
			NGUITools.SetActive(infoView.StructureContainer, false);
			NGUITools.SetActive(infoView.FacilityEventContainer, false);
			NGUITools.SetActive(infoView.ObstacleInfoContainer, false);
			NGUITools.SetActive(infoView.ProgressContainer, false);
			NGUITools.SetActive(infoView.FacilityProgressContainer, false);
			NGUITools.SetActive(infoView.PierInfoContainer, true);
		}

		// binding
		var set = this.CreateBindingSet<StructureView, UserStructureViewModel>();

		// Uses the same memory split as AssetBundleName, so the icon matches the loaded art's
		// rating.
		if (EvdaFen.SystemInfo.SystemMemorySize > 512)
			set.Bind<UITexture>(infoView.StructureIcon)
				.To(viewModel => viewModel.StructureRating.IconPath)
				.WithClearBindingKey("InfoView");
		else
			set.Bind<UITexture>(infoView.StructureIcon)
				.To(viewModel => viewModel.FirstStructureRating.IconPath)
				.WithClearBindingKey("InfoView");

		set.Bind<UILabel>(infoView.StructureNameLabel)
			.To(viewModel => viewModel.Structure.DisplayName)
			.WithClearBindingKey("InfoView");

		set.Bind<UILabel>(infoView.FacilityNameLabel)
			.To(viewModel => viewModel.Structure.DisplayName)
			.WithClearBindingKey("InfoView");

		if (ViewModel.Structure is Facility)
		{
			set.Bind<UILabel>(infoView.StructureRatingLabel)
				.To(viewModel => viewModel.StructureRating.Rating)
				.WithConversion(Converters.RatingText, 3)
				.WithClearBindingKey("InfoView");
		}
		else
		{
			set.Bind<UILabel>(infoView.StructureRatingLabel)
				.To(viewModel => viewModel.StructureRating.Rating)
				.WithConversion(Converters.RatingText, null)
				.WithClearBindingKey("InfoView");
		}

		// Piers and facilities get extra binding sets typed to their own view models, tagged with
		// the same InfoView key.
		if (ViewModel.Structure.StructureType == "pier")
		{
			var pierSet = this.CreateBindingSet<StructureView, PierViewModel>();
			pierSet.Bind<UITexture>(infoView.BoatIcon)
				.To(viewModel => viewModel.Vehicle.IconPath)
				.WithClearBindingKey("InfoView");
			pierSet.Apply();
		}

		// These use textual binding expressions. For example, with 0 occupied spots the sprite is
		// icon_capacity02 and the status reads Available whenever occupied is below the rating's
		// spot count.
		set.Bind<UISprite>(infoView.SpotSprite)
			.To("If(OccupiedSpotCount == 0, \"" + "icon_capacity02" + "\", \"" + "icon_capacity01" + "\")")
			.WithClearBindingKey("InfoView");
		set.Bind<UILabel>(infoView.SpotStatusLabel)
			.To("If(OccupiedSpotCount < StructureRating.StructureSpotCount, \"" + "Available" + "\",\"" + "Occupied" + "\")")
			.WithClearBindingKey("InfoView");
		set.Bind<UILabel>(infoView.CollectInfoLabel)
			.To("Format('[coin] {0} every {1}', StructureRating.CollectCoinMax, TimerText(StructureRating.CollectCoinMaxPeriod))")
			.WithClearBindingKey("InfoView");
		set.Bind<UILabel>(infoView.CollectCoinLabel)
			.To("Format('Collect [coin] {0:0}', UserStructure.CurrentCollectCoin)")
			.WithClearBindingKey("InfoView");
		set.Bind<GameObject>(infoView.CollectButton.gameObject)
			.To("UserStructure.CurrentCollectCoin >= 1")
			.WithClearBindingKey("InfoView");
		set.Bind<UIButton>(infoView.CollectButton)
			.To(viewModel => viewModel.CollectCommand)
			.WithClearBindingKey("InfoView");
		set.Bind<UIButton>(infoView.UpgradeButton)
			.To(viewModel => viewModel.UpgradeCommand)
			.WithClearBindingKey("InfoView");
		set.Bind<UIButton>(infoView.UpgradeButton)
			.For("isEnabled")
			.To(viewModel => viewModel.MaxRating)
			.WithConversion(Converters.Not, null)
			.WithClearBindingKey("InfoView");
		set.Bind<UILabel>(infoView.VehicleRatingLabel)
			.To(viewModel => viewModel.StructureRating.Rating)
			.WithConversion(Converters.RatingText, null)
			.WithClearBindingKey("InfoView");
		set.Bind<UIButton>(infoView.SearchButton)
			.To(viewModel => viewModel.SearchCommand)
			.WithClearBindingKey("InfoView");
		set.Bind<UIButton>(infoView.SearchRushButton)
			.To(viewModel => viewModel.SearchRushCommand)
			.WithClearBindingKey("InfoView");
		set.Bind<UILabel>(infoView.SearchRemainTimeLabel)
			.To(viewModel => viewModel.UserStructure.RemainTimeToSearch)
			.WithConversion(Converters.TimerText, 2)
			.WithClearBindingKey("InfoView");

		// hide overlay progress bar when in new construction
		if (ProgressBarOverlay != null)
		{
			NGUITools.SetActive(ProgressBarOverlay.gameObject, false);
		}

		// hide overlay progress bar when in new construction
		if (StaffProgressBarOverlay != null)
		{
			NGUITools.SetActive(StaffProgressBarOverlay.gameObject, false);
		}

		// facility stat
		if (ViewModel.Structure.StructureType == "facility")
		{
			var facilitySet = this.CreateBindingSet<StructureView, FacilityViewModel>();
			facilitySet.Bind<UISprite>(infoView.FacilityEventIcon)
				.To(viewModel => viewModel.FacilityEventIcon)
				.WithClearBindingKey("InfoView");
			facilitySet.Bind<UIButton>(infoView.FacilityRushButton)
					   .To(viewModel => viewModel.RushCommand)
					   .WithClearBindingKey("InfoView");
			facilitySet.Bind<UILabel>(infoView.FacilityProgressRemainTimeLabel)
					   .To(viewModel => viewModel.RemainTime)
					   .WithConversion(Converters.TimerText, 2)
					   .WithClearBindingKey("InfoView");
			facilitySet.Bind<UILabel>(infoView.FacilityRushGemLabel)
					   .To(viewModel => viewModel.RushGem)
					   .WithConversion(Converters.StringFormat, "Rush [gem] {0}")
					   .WithClearBindingKey("InfoView");
			facilitySet.Bind<UILabel>(infoView.FacilityEventNameLabel)
					   .To(viewModel => viewModel.FacilityEventName)
					   .WithClearBindingKey("InfoView");
			facilitySet.Bind<UIButton>(infoView.FacilityUpgradeButton)
				.To(viewModel => viewModel.UpgradeCommand)
				.WithClearBindingKey("InfoView");
			facilitySet.Bind<UIButton>(infoView.FacilityUpgradeButton)
				.For("isEnabled")
				.To(viewModel => viewModel.MaxRating)
				.WithConversion(Converters.Not, null)
				.WithClearBindingKey("InfoView");
			facilitySet.Apply();
		}

		// structure/progress stat
		set.Bind<UIButton>(infoView.RushButton)
			.To(viewModel => viewModel.RushCommand)
			.WithClearBindingKey("InfoView");
		set.Bind<UILabel>(infoView.ProgressRemainTimeLabel)
			.To(viewModel => viewModel.RemainTime)
			.WithConversion(Converters.TimerText, 2)
			.WithClearBindingKey("InfoView");
		set.Bind<UILabel>(infoView.RushGemLabel)
			.To(viewModel => viewModel.RushGem)
			.WithConversion(Converters.StringFormat, "Rush [gem] {0}")
			.WithClearBindingKey("InfoView");
		set.Apply();

		// close listener
		_closeStructureInfoViewToken = this.Subscribe<CameraTapMessage>(message => OnStructureInfoViewCameraTap(message));
	}

	/// <summary>
	/// Closes only if this cell owns the info view. During the house tutorial it stays open until
	/// progress reaches 1. Closing releases the tap subscription, returns the view, clears the
	/// InfoView bindings, refreshes overlays and bars, and restores the saved zoom when that is
	/// allowed and the camera is not zoomed.
	/// </summary>
	protected virtual void OnStructureInfoViewClosed(object sender = null, InteractionRequestedEventArgs e = null)
	{
		if (ViewModel.UserStructure != null && 
			ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildHouse) && 
			ViewModel.UserStructure.ProcessProgress < 1f)
			return;
		
		// close listener when ViewModel is null
		if (ViewModel.UserStructure == null)
			return;

		// if view model isn't same
		if (infoView.UserStructureId != ViewModel.UserStructure.UserStructureId)
			return;

		if (_closeStructureInfoViewToken != null)
		{
			Unsubscribe(_closeStructureInfoViewToken);
		}

		// unassign to info
		infoView.UserStructureId = -1;
		infoView.gameObject.transform.parent = CollectionView.transform;
		infoView.gameObject.SetActive(false);

		this.ClearBindings("InfoView");

		UpdateOverlays();
		UpdateProcessType();

		if (ViewModel.UserModel.CanGetCurrentCameraZoomAmount() && !ViewModel.UserModel.GetIsCameraZoomed())
			GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = ViewModel.UserModel.GetCurrentCameraZoomAmount();
	}

	/// <summary>
	/// Resources and obstacles always offer 2 harness spots; other types use the rating's spot
	/// count.
	/// </summary>
	private void UpdateHarness(object sender = null, PropertyChangedEventArgs e = null)
	{
		if (structureHarness != null && ViewModel.UserStructure != null)
		{
			structureHarness.UserStructureId = ViewModel.UserStructure.UserStructureId;
			structureHarness.StructureId = ViewModel.Structure.StructureId;
			structureHarness.Rating = ViewModel.StructureRating.Rating;
			structureHarness.MaxSpots = ViewModel.Structure.StructureType == "resource" || ViewModel.Structure.StructureType == "obstacle" ? 2 : ViewModel.StructureRating.StructureSpotCount;
		}
	}

	/// <summary>
	/// Turns the per-frame Update on only while a process runs. It then picks the bar icon, chooses
	/// the main or staff bar, toggles the harness, and swaps between construction and structure
	/// art. Example: a house upgrading at progress 0.4 gets icon_clock, the main bar and the
	/// construction art.
	/// </summary>
	private void UpdateProcessType(object sender = null, PropertyChangedEventArgs e = null)
	{
		enabled = ViewModel.UserStructure != null && ViewModel.ProcessType != "none" ? true : false;

		var processTypeIsWorking = ViewModel.ProcessType != "none" &&
			ViewModel.ProcessType != "locked" &&
			ViewModel.ProcessProgress < 1;

		string action = string.Empty;
		switch (ViewModel.ProcessType)
		{
		case "build":
		case "upgrade":
			action = "icon_clock";
			break;
		case "event":
			// The event icon comes from the facility event's IconPath when that path is not empty;
			// otherwise icon_guest_happy is used.
			var userFacilityEvent = ViewModel.UserModel.GetUserFacilityEvent(ViewModel.UserStructure.UserStructureId);
			var facilityEvent = userFacilityEvent != null ? ViewModel.UserModel.GetFacilityEvent(userFacilityEvent.FacilityEventId) : null;
			if (userFacilityEvent != null && facilityEvent != null && facilityEvent.IconPath.Length > 0)
			{
				action = facilityEvent.IconPath;
			}
			else
			{
			action = "icon_guest_happy";
			}
			break;
		case "search":
			if (ViewModel.Structure.StructureType == "resource")
			{
				action = "hand_icon";
			}
			else if (ViewModel.Structure.StructureType == "obstacle")
			{
				action = "hand_icon";
			}
			else
			{
				action = "icon_search";
			}
			break;
		case "remove":
			action = "icon_remove";
			break;
		}

		// A process counts as working when it is neither none nor locked and its progress is below
		// 1. Obstacles always use the staff bar; search and event use it too; build, upgrade and
		// remove use the main bar.
		if (processTypeIsWorking)
		{
			if (ViewModel.Structure.StructureType == "obstacle")
			{
				_showStaffProgress = true;
			}
			else
			{
				switch (ViewModel.ProcessType)
				{
				case "none":
				case "build":
				case "upgrade":
				case "remove":
				case "locked":
					_showProgress = true;
					break;
				case "search":
				case "event":
					_showStaffProgress = true;
					break;
				}
			}
		}
		else
		{
			_showProgress = false;
			_showStaffProgress = false;
		}

		if (ProgressBarOverlay != null)
		{
			// change icon
			if (!action.Equals(string.Empty) && ProgressBarOverlay.Icon != null)
			{
				ProgressBarOverlay.Icon.spriteName = action;
			}
			
			ShowIconOverlay(_showProgress, ProgressBarOverlay.gameObject);
		}

		if (StaffProgressBarOverlay != null)
		{
			// change icon
			if (!action.Equals(string.Empty) && StaffProgressBarOverlay.Icon != null)
			{
				StaffProgressBarOverlay.Icon.spriteName = action;
			}
			
			ShowIconOverlay(_showStaffProgress, StaffProgressBarOverlay.gameObject, StaffProgressBarOverlay.Icon, action);
		}

		// hide harness
		if (structureHarness != null)
		{
			structureHarness.gameObject.SetActive(
				(ViewModel.ProcessType == "none" || ViewModel.ProcessType == "search" || ViewModel.ProcessType == "event" || ViewModel.ProcessType == "remove") 
				&& !ViewModel.IsConstructing);
		}

		// if process is  build or upgrade, change art to construction art
		if (ViewModel.ProcessType == "build" || ViewModel.ProcessType == "upgrade")
		{
			if (constructionArt != null && structureArt != null)
			{
				structureArt.gameObject.SetActive(false);
				constructionArt.gameObject.SetActive(true);
				UpdateConstruction();
			}
		}
		else if (ViewModel.ProcessType == "none" || ViewModel.ProcessType != "locked" || ViewModel.ProcessType == "event")
		{
			// For every type except build, upgrade and locked, structure art is shown and
			// construction art hidden. A placed structure's art blocks the graph, flushed at once.
			if (structureArt != null)
			{
				structureArt.gameObject.SetActive(true);

				if (!ViewModel.IsConstructing && AstarPath.active != null)
				{
					AstarPath.RegisterSafeUpdate(() => {
						if (structureArt != null)
						{
							foreach (var pathFindingCollider in structureArt.GetPathFindingColliders())
							{
								pathFindingCollider.SetWalkability(false);
							}

							AstarPath.active.FlushGraphUpdates();
						}
					}, true);
				}
			}

			if (constructionArt != null)
			{
				constructionArt.gameObject.SetActive(false);
			}
		}

		UpdateHarness();
		UpdateOverlays();
}

	/// <summary>
	/// Runs on any ProcessFinished change, but only hides both bars and refreshes overlays when the
	/// flag is true.
	/// </summary>
	private void UpdateProcessFinished(object sender = null, PropertyChangedEventArgs e = null)
	{
		if (ViewModel.ProcessFinished)
		{
			if (ProgressBarOverlay != null)
			{
				_showProgress = false;
				ShowIconOverlay(_showProgress, ProgressBarOverlay.gameObject);
			}
			
			if (StaffProgressBarOverlay != null)
			{
				_showStaffProgress = false;
				ShowIconOverlay(_showStaffProgress, StaffProgressBarOverlay.gameObject);
			}

			UpdateOverlays();
		}
	}

	/// <summary>
	/// Stops any running bounce, then reloads art through the existing loader. OnStructureLoaded
	/// runs again and rebuilds the renderers, harness and footprint for the new rating.
	/// </summary>
	private void UpdateRating(object sender = null, PropertyChangedEventArgs e = null)
	{
		// kill bounce sequence
		if (_bounceSequence != null && !_bounceSequence.isComplete)
		{
			_bounceSequence.Kill();
			_bounceSequence = null;
		}

		// reload structure
		structureArtLoader.AssetBundleName = AssetBundleName;
		structureArtLoader.PrefabName = PrefabName;
		structureArtLoader.Load();
	}

	/// <summary>
	/// Grows the art by 0.2 on each axis over 0.1 and back again (two yoyo loops); for example, a
	/// scale of 1 goes to 1.2 and returns to 1. A running tween on the art skips the call.
	/// </summary>
	private void AnimateScale()
	{
		if (HOTween.IsTweening(structureArt))
		{
			return;
		}

		Vector3 endVal;
		var localScale = structureArt.localScale;
		endVal = new Vector3((localScale.x + 0.2f),
											  (structureArt.localScale.y + 0.2f),
											  (structureArt.localScale.z + 0.2f));
		HOTween.To(structureArt, 0.1f,
						   new TweenParms().Prop("localScale", endVal).Loops(2, LoopType.Yoyo));
	}

	/// <summary>
	/// The request context must be a CollectEffect&lt;int&gt;. The drop flies from the container to
	/// the main-menu coin icon inside that icon's grandparent, and the text effect shows "Coin +"
	/// followed by the value.
	/// </summary>
	private void ShowCoinEffect(object sender = null, InteractionRequestedEventArgs e = null)
	{
		var effect = (CollectEffect<int>)e.Context;
		effect.CreateDropButton(new CollectEffectSettings<int>
		{
			Source = structureContainer,
			Target = GameObject.FindGameObjectWithTag("MainMenuCoinIcon"),
			TargetContainer = GameObject.FindGameObjectWithTag("MainMenuCoinIcon").transform.parent.parent.gameObject,
			EffectButtonPrefab = EarnCoinButtonPrefab,
			AfterEffectPrefab = EarnCoinEffectPrefab,
			TextAfterEffectPrefab = EarnTextEffectPrefab,
			OnTextAfterEffectCreated = (effectGameObject, effectValue) =>
			{
				effectGameObject.GetComponentInChildren<UILabel>().text = "Coin +" + effectValue.Value.ToString();
			}
		});
	}

	/// <summary>
	/// Same as ShowCoinEffect, aimed at the XP icon and labelled "Xp +".
	/// </summary>
	private void ShowXpEffect(object sender = null, InteractionRequestedEventArgs e = null)
	{
		var effect = (CollectEffect<int>)e.Context;
		effect.CreateDropButton(new CollectEffectSettings<int>
		{
			Source = structureContainer,
			Target = GameObject.FindGameObjectWithTag("MainMenuXpIcon"),
			TargetContainer = GameObject.FindGameObjectWithTag("MainMenuXpIcon").transform.parent.parent.gameObject,
			EffectButtonPrefab = EarnXpButtonPrefab,
			AfterEffectPrefab = EarnXpEffectPrefab,
			TextAfterEffectPrefab = EarnTextEffectPrefab,
			OnTextAfterEffectCreated = (effectGameObject, effectValue) =>
			{
				effectGameObject.GetComponentInChildren<UILabel>().text = "Xp +" + effectValue.Value.ToString();
			}
		});
	}

	/// <summary>
	/// Pier, decoration, landmark and imo_structure never bounce. Neither do factories that are
	/// crafting or whose crafting tutorial has not begun. Otherwise any running bounce is killed,
	/// the height scale is reset to 1, and the art scales its height to 1.1 and back to 1 over 0.2
	/// each.
	/// </summary>
	private void ShowBounceEffect(object sender = null, InteractionRequestedEventArgs e = null)
	{
		if (structureArt == null)
		{
			return;
		}
		
		if(ViewModel.Structure.StructureType == "imo_structure" ||
			ViewModel.Structure.StructureType == "pier" ||
			ViewModel.Structure.StructureType == "decoration" ||
			ViewModel.Structure.StructureType == "landmark")
		{
			return;
		}

		// no operation to start factory tutorial
		if (ViewModel.Structure.StructureType == "factory" &&
			!ViewModel.UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting) &&
			!ViewModel.UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting) &&
			!ViewModel.UserModel.IsUserTutorialStarted(TutorialId.StartCraftTutorial))
		{
			return;
		}

		// no operation when process
		if (ViewModel.Structure.StructureType == "factory" && (ViewModel as FactoryViewModel).IsCrafting)
		{
			return;
		}

		// revert
		if (_bounceSequence != null && !_bounceSequence.isComplete)
		{
			_bounceSequence.Kill();
			_bounceSequence = null;
		}

		// apply
		structureArt.localScale = new Vector3(structureArt.localScale.x, 1, structureArt.localScale.z);
		_bounceSequence = new Sequence();
		_bounceSequence.Append(HOTween.To(structureArt, 0.2f, new TweenParms().Prop("localScale", new PlugVector3Y(1.1f))));
		_bounceSequence.Append(HOTween.To(structureArt, 0.2f, new TweenParms().Prop("localScale", new PlugVector3Y(1f))));
		_bounceSequence.Play();
	}
}
