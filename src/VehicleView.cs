/*
 * Drives one vehicle through a scene route as a collection cell. After the view model binds, it
 * creates a child container, builds a HOTween sequence that sails in, waits and sails out, and
 * loads the vehicle's art into the container. Route points come from the children of scene objects
 * named Route_ plus the vehicle name. The vehicle leaves by publishing a RemoveVehicleMessage,
 * either when the sequence's out tween ends or when the view model's VehicleLeave turns true.
 * While the view model asks for camera focus, Update keeps the camera on the vehicle.
 */
using System.ComponentModel;
using System.IO;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.Messages;
using LanteFen.ViewModels;
using UnityEngine;

public class VehicleView : BaseCollectionViewCell
{
	protected CameraController cameraController;
	protected GameObject _vehicleContainer;
	protected Transform _vehicleTransform;
	private Transform _vehicleArt;
	protected Transform cachedTransform;
	protected GameObject cameraPivot;
	private Sequence _boatSequence;
	private ArtLoader artLoader;

	public new VehicleViewModel ViewModel {
		get { return (VehicleViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();

		cachedTransform = transform;

		cameraPivot = GameObject.FindGameObjectWithTag ("CameraPivot");
		cameraController = cameraPivot.GetComponent<CameraController> ();

		// Everything here needs ViewModel.Vehicle, so it waits for binding. The container must
		// exist before SetupTween moves its transform and before InitVehicleArt attaches the
		// loader. The subscription is added as a disposable so that it is released with this cell.
		this.DelayBind (() =>
		{
			_vehicleContainer = CreateVehicleContainer ();
			_vehicleTransform = _vehicleContainer.transform;

			SetupTween ();
			InitVehicleArt (_vehicleContainer);

			AddDisposable (
					ViewModel.WeakSubscribe (
							() => ViewModel.VehicleLeave,
							OnVehicleLeave
					)
			);
		});
	}

	protected override void Dispose (bool disposing)
	{
		if (disposing) {
			if (artLoader != null) {
				// Detaching the callback keeps a load that finishes after disposal from calling
				// OnVehicleLoaded on this view.
				artLoader.OnLoaded -= OnVehicleLoaded;
				artLoader = null;
			}
		}
		base.Dispose (disposing);
	}

	protected string AssetBundleName {
		// For BundleName boats and ResourcePath Vehicles/Ferry.prefab this gives boats.Ferry,
		// because the directory and the extension are dropped.
		get { return string.Format ("{0}.{1}", ViewModel.Vehicle.BundleName, Path.GetFileNameWithoutExtension (ViewModel.Vehicle.ResourcePath)); }	
	}

	protected string PrefabName {
		get { return ViewModel.Vehicle.ResourcePath; }
	}

	private GameObject CreateVehicleContainer ()
	{
		var go = new GameObject (ViewModel.Vehicle.VehicleName);
		var tr = go.transform;
		tr.parent = cachedTransform;
		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;
		tr.localScale = Vector3.one;
		return go;
	}

	protected virtual void OnVehicleLoaded ()
	{
		_vehicleArt = artLoader.Art;
	}

	private void SetupTween ()
	{
		// In
		Transform routeIn = GameObject.Find ("Route_" + ViewModel.Vehicle.VehicleName + "/RouteIn").transform;
		// Points are taken in child order and the vehicle is snapped to the first one, so RouteIn
		// needs at least one child. If the route object is missing, GameObject.Find returns null
		// and the transform access throws.
		var inPath = new Vector3[routeIn.childCount];
		for (int i = 0; i < routeIn.childCount; ++i) {
			inPath [i] = routeIn.GetChild (i).position;
		}
		_vehicleTransform.position = inPath [0];

		var boatInTween = HOTween.To (_vehicleTransform, 
													ViewModel.Vehicle.TweenInPeriod, 
													new TweenParms ().Prop ("position", new PlugVector3Path (inPath, EaseType.Linear, false, PathType.Curved).OrientToPath (180f)));
		
		_boatSequence = new Sequence (new SequenceParms ());
		_boatSequence.Append (boatInTween);

		// Fix a bug on In app cut scene does not being play if the player does not have enough cash to move a item on map.
		if (ViewModel.UserModel.IsUserTutorialStarted (LanteFen.Models.DB.TutorialId.StoryIntroCheer) || !ViewModel.UserModel.IsUserTutorialFinished (LanteFen.Models.DB.TutorialId.StoryIntroCheer)) {
			_boatSequence.AppendCallback (() => ViewModel.UserModel.StartMapCutsceneByDialogGroupId (100001));
		}

		_boatSequence.AppendCallback (() => {
			ViewModel.RemoveCameraFocusCommand.Execute (null);

			// The nested sequence plays on its own, so GuestArrival finishes ten seconds after
			// this callback, regardless of the main sequence's stay and out steps.
			if (ViewModel.UserModel.IsUserTutorialStarted (LanteFen.Models.DB.TutorialId.GuestHouseDesire)) {
				var seq = new Sequence ();
				seq.AppendInterval (10.0f);
				seq.AppendCallback (() => {
					ViewModel.UserModel.FinishUserTutorial (LanteFen.Models.DB.TutorialId.GuestArrival);
				});
				seq.Play ();
			}
		});
		_boatSequence.AppendInterval (ViewModel.Vehicle.StayPeriod);

		// Out
		Transform routeOut = GameObject.Find ("Route_" + ViewModel.Vehicle.VehicleName + "/RouteOut").transform;
		var outPath = new Vector3[routeOut.childCount];
		for (int i = 0; i < routeOut.childCount; ++i) {
			outPath [i] = routeOut.GetChild (i).position;
		}
		// OrderBoat gets no out tween, so its sequence ends after the stay interval and it leaves
		// only through OnVehicleLeave.
		if (ViewModel.Vehicle.VehicleName != "OrderBoat") {
			var boatOutTween = HOTween.To (
				_vehicleTransform,
				ViewModel.Vehicle.TweenOutPeriod, 
				new TweenParms ().Prop ("position", new PlugVector3Path (outPath, EaseType.Linear, false, PathType.Curved).OrientToPath ()).OnComplete (RemoveVehicle));
			_boatSequence.Append (boatOutTween);
		}

		// Picks where playback starts: six seconds in while GuestArrival is started, otherwise at
		// BeginPlayTime, with zero replaced by 0.01.
		if (ViewModel.UserModel.IsUserTutorialStarted (LanteFen.Models.DB.TutorialId.GuestArrival)) {
			_boatSequence.GoToAndPlay (6.0f);
		} else {
			if (ViewModel.BeginPlayTime == 0.0f) {
				_boatSequence.GoToAndPlay (0.01f);
			} else {
				_boatSequence.GoToAndPlay (ViewModel.BeginPlayTime);
			}
		}
	}

	public void SetupFastTween ()
	{
		Debug.LogError ("Setup fast tween!!!!!!");
		// The running sequence is killed before it is replaced, so only the new sequence drives
		// the transform. The in leg becomes a one-second move to the last RouteIn point, the out
		// leg takes one second, and the GuestHouseDesire timer is not scheduled.
		_boatSequence.Kill ();
		// In
		Transform routeIn = GameObject.Find ("Route_" + ViewModel.Vehicle.VehicleName + "/RouteIn").transform;

		// Fast in
		Vector3[] inPath = new Vector3[1];
		inPath [0] = routeIn.GetChild (routeIn.childCount - 1).position;

		var boatInTween = HOTween.To (_vehicleTransform, 
			                  1.0f, 
			                  new TweenParms ().Prop ("position", new PlugVector3Path (inPath, EaseType.Linear, false, PathType.Curved).OrientToPath (180f)));
		
		_boatSequence = new Sequence (new SequenceParms ());
		_boatSequence.Append (boatInTween);

		// Fix a bug on In app cut scene does not being play if the player does not have enough cash to move a item on map.
		if (ViewModel.UserModel.IsUserTutorialStarted (LanteFen.Models.DB.TutorialId.StoryIntroCheer) || !ViewModel.UserModel.IsUserTutorialFinished (LanteFen.Models.DB.TutorialId.StoryIntroCheer)) {
			_boatSequence.AppendCallback (() => ViewModel.UserModel.StartMapCutsceneByDialogGroupId (100001));
		}

		_boatSequence.AppendCallback (() => {
			ViewModel.RemoveCameraFocusCommand.Execute (null);
		});
		_boatSequence.AppendInterval (ViewModel.Vehicle.StayPeriod);

		// Fast out
		Transform routeOut = GameObject.Find ("Route_" + ViewModel.Vehicle.VehicleName + "/RouteOut").transform;
		var outPath = new Vector3[routeOut.childCount];
		for (int i = 0; i < routeOut.childCount; ++i) {
			outPath [i] = routeOut.GetChild (i).position;
		}
		if (ViewModel.Vehicle.VehicleName != "OrderBoat") {
			var boatOutTween = HOTween.To (
				_vehicleTransform,
				1.0f,
				new TweenParms ().Prop ("position", new PlugVector3Path (outPath, EaseType.Linear, false, PathType.Curved).OrientToPath ()).OnComplete (RemoveVehicle));
			_boatSequence.Append (boatOutTween);
		}
			
		if (ViewModel.UserModel.IsUserTutorialStarted (LanteFen.Models.DB.TutorialId.GuestArrival)) {
			_boatSequence.GoToAndPlay (6.0f);
		} else {
			if (ViewModel.BeginPlayTime == 0.0f) {
				_boatSequence.GoToAndPlay (0.01f);
			} else {
				_boatSequence.GoToAndPlay (ViewModel.BeginPlayTime);
			}
		}
	}

	private void InitVehicleArt (GameObject gameObject)
	{
		// The loader is added once per cell; later calls reuse it and only set the names and load
		// again.
		if (artLoader == null) {
			artLoader = gameObject.AddComponent<ArtLoader> ();
			artLoader.OnLoaded += OnVehicleLoaded;
		}
		artLoader.AssetBundleName = AssetBundleName;
		artLoader.PrefabName = PrefabName;
		artLoader.Load ();
	}

	private void OnVehicleLeave (object sender, PropertyChangedEventArgs e)
	{
		// The weak subscription fires on any change of VehicleLeave, so a change to false does
		// nothing. This tween is separate from _boatSequence and ends in the same RemoveVehicle
		// call.
		if (ViewModel.VehicleLeave) {
			Transform routeOut = GameObject.Find ("Route_" + ViewModel.Vehicle.VehicleName + "/RouteOut").transform;
			var outPath = new Vector3[routeOut.childCount];
			for (int i = 0; i < routeOut.childCount; ++i) {
				outPath [i] = routeOut.GetChild (i).position;
			}
			HOTween.To (
				_vehicleTransform,
				ViewModel.Vehicle.TweenOutPeriod,
				new TweenParms ().Prop ("position", new PlugVector3Path (outPath, EaseType.Linear, false, PathType.Curved).OrientToPath ()).OnComplete (RemoveVehicle));
		}
	}

	private void RemoveVehicle (TweenEvent callbackData)
	{
		var msg = new RemoveVehicleMessage (this) {
			VehicleName = ViewModel.Vehicle.VehicleName
		};
		Publish (msg);
	}

	public void Update ()
	{
		// _vehicleContainer stays null until the delayed binding runs, so Update does not touch
		// the transform before then. FlyTo gets the current position, with 0.0f as its second
		// argument, on every frame.
		if (ViewModel.FocusCamera && _vehicleContainer != null) {
			cameraController.FlyTo (new Vector3 (_vehicleTransform.position.x, _vehicleTransform.position.y, _vehicleTransform.position.z), 0.0f);
		}
	}
}
