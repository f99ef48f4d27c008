/*
 * Shows one tile group as a cell of a collection view and keeps the scene in step with its view
 * model. Once a view model is bound, it builds the group's art and collider objects and then
 * branches on UserTileGroup. If it is null, the group's cells are marked in StructureGrid, its art
 * is made unwalkable, locked-land and fog tiles are painted, and view-model change handlers are
 * subscribed. Otherwise pathfinding over the group is opened and the object is hidden. Later
 * property changes drive selection tinting, fog clearing, the lock sign, camera focus and
 * unlocking.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using UnityEngine;


using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;

using EvdaFen.MvvmCross.Binding.Unity.Views;

using LanteFen.ViewModels;

using Rotorz.Tile;

public class TileGroupView 
	: BaseCollectionViewCell
{
	/// <summary>
	/// Hides the base property with a typed one. The setter stores into the base so binding still
	/// sees the value, and the getter's cast throws if the base holds a different view-model type.
	/// </summary>
	public new TileGroupViewModel ViewModel
	{
		get { return (TileGroupViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	#region Fields

	private Transform cachedTransform;
	private Transform uiOverlay;
	private Transform uiOverlayPivot;
	private GameObject cameraPivot;
	private CameraController cameraController;
	private UserTileSystemView tileGroupListView;

	private GameObject tileGroupGo;
	private Transform tileGroupArt;
	private Transform tileGroupSelection;
	private Transform tileGroupCollider;
	#endregion

	#region Unity Inspector...
	public GameObject TileGroupPrefab;

	public GameObject HintIcon;
	#endregion

	#region Locked Land
	private GameObject LockSign;
	private GameObject UnlockSign;
	/// <summary>
	/// Snapshot of every Transform under this object, taken after the art and collider prefabs are
	/// instantiated. Children added later are not in it, and fog and sign lookups read only this
	/// list.
	/// </summary>
	private List<Transform> _childs;
	#endregion

	#region Lifecycle

	/// <summary>
	/// Only the transform and camera controller are cached at once. Everything that needs ViewModel
	/// sits in the DelayBind callback, which runs once a data context is available, because
	/// ViewModel is still null at this point.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();
		cachedTransform = transform;
		uiOverlay = cachedTransform.FindChild ("UIOverlay");
		uiOverlay.position = new Vector3 (-10f, 0f, -10f);
		cameraPivot = GameObject.FindGameObjectWithTag ("CameraPivot");
		cameraController = cameraPivot.GetComponent<CameraController> ();

		DelayBind (() => {
			tileGroupListView = NGUITools.FindInParents<UserTileSystemView> (gameObject);

			var bindingset = this.CreateBindingSet<TileGroupView, TileGroupViewModel> ();
			bindingset.Bind(HintIcon).To(vm => vm.ShowHintButton);
			bindingset.Apply ();

			// Must run before the branches below, because it sets tileGroupArt, tileGroupCollider
			// and _childs, which PaintFog, ClearFog and the sign search all read.
			InitTileGroupArt ();

			if (ViewModel.UserTileGroup == null) {
				// not locked land
				OccupyTiles ();
				// The walkability change is queued through AstarPath.RegisterSafeUpdate, so it is
				// applied when the pathfinding graph may be edited rather than immediately.
				AstarPath.RegisterSafeUpdate (() => {
					if (tileGroupArt != null) {
						foreach (var pathFindingColliders in tileGroupArt.GetPathFindingColliders()) {
							pathFindingColliders.SetWalkability (false);
						}
					}
				}, true);

				if (tileGroupListView.LockedLandTileSystem != null) {
					PaintLockedLand ();
				}
				if (tileGroupListView.FogTileSystem != null) {
					if (ViewModel.IsAdjacent) {
						ClearFog ();
					} else {
						PaintFog ();
					}
				}

				// Subscriptions are added as disposables so they are released with this cell. They
				// exist only in this branch, so a view whose UserTileGroup is already set never
				// reacts to these properties.
				AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.Selected, OnSelectedChanged));
				AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.UserTileGroup, Unlock));
				AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsAdjacent, OnUpdateAdjacent));
				AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.FocusCamera, FocusCameraToTileGroup));
				AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.CanUnlock, CanUnlock));	
			} else {
				// locked land
				AstarPath.RegisterSafeUpdate (() => {
					if (tileGroupArt != null) {
						foreach (var pathFindingColliders in tileGroupArt.GetPathFindingColliders()) {
							pathFindingColliders.SetWalkability (true);
						}
					}
					if (tileGroupCollider != null) {
						foreach (var pathFindingColliders in tileGroupCollider.GetComponentsInChildren<Collider>()) {
							pathFindingColliders.SetWalkability (false);
						}
					}
				}, true);
				gameObject.SetActive (false);
			}

			// Transform[] childs with "Sign" name;
			var childs = _childs.Where (x => x.name == "Sign").ToList ();

			// Each child named "Sign" must contain both named children, or FindChild returns null
			// and .gameObject throws. If there are several, the pair from the last one is kept.
			foreach (Transform child in childs) {
				// Lock/Unlock sign;
				LockSign = child.FindChild ("Sign_L01").gameObject;
				UnlockSign = child.FindChild ("LandUnlockSign_L01").gameObject;
			}

			// Called once directly so the signs match CanUnlock before any change notification
			// arrives.
			CanUnlock (null, null);
		});
	}

	protected override void Dispose (bool disposing)
	{
		base.Dispose (disposing);
	}

	#endregion

	#region Event handlers

	/// <summary>
	/// Instantiates the collider prefab for this group id when one is registered, then the art
	/// prefab, and parents both under this view. The art sits at the view model's X/Z with Y 0.01,
	/// and its touch colliders forward gesture events to this game object.
	/// </summary>
	private void InitTileGroupArt()
	{
		if (tileGroupListView.TileGroupColliderPrefabs.ContainsKey(ViewModel.TileGroup.TileGroupId)) {
			var tileGroupColliderPrefab = tileGroupListView.TileGroupColliderPrefabs [ViewModel.TileGroup.TileGroupId];
			var tileGroupColliderGo = Instantiate (tileGroupColliderPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			tileGroupCollider = tileGroupColliderGo.transform;
			tileGroupCollider.parent = cachedTransform;
		}

		tileGroupGo = Instantiate(TileGroupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		tileGroupGo.transform.parent = cachedTransform;
		tileGroupArt = tileGroupGo.transform.FindChild ("Art");
		tileGroupArt.transform.localPosition = new Vector3 (ViewModel.PositionX, 0.01f, ViewModel.PositionZ);
		tileGroupArt.GetTouchColliders ().AddGestureForwardEvents (gameObject, true, false);

		tileGroupSelection = tileGroupGo.transform.FindChild ("Selection");
		if (tileGroupSelection != null) {
			tileGroupSelection.gameObject.SetActive (false);
		}

		// The overlay faces the camera around the art's Quad, and FocusCameraToTileGroup flies to
		// the same pivot.
		uiOverlayPivot = tileGroupArt.FindChild ("Quad");
		uiOverlay.GetComponent<CameraFacing> ().pivot = uiOverlayPivot;

		_childs = GetComponentsInChildren<Transform> ().ToList ();
	}

	/// <summary>
	/// Each user tile's row and column is marked with the "tile" kind, 2. UnoccupyTiles clears
	/// exactly the same cells with the same kind.
	/// </summary>
	private void OccupyTiles()
	{
		// tile grid
		foreach (var userTile in ViewModel.UserTileList) {
			var row = userTile.Row;
			var column = userTile.Column;

			StructureGrid.Instance.SetOccupied (row, column, true, GetOccupiedType("tile"));
		}
	}

	private void UnoccupyTiles()
	{
		// tile grid
		foreach (var userTile in ViewModel.UserTileList) {
			var row = userTile.Row;
			var column = userTile.Column;

			StructureGrid.Instance.SetOccupied (row, column, false, GetOccupiedType("tile"));
		}
	}

	/// <summary>
	/// Plays the click sound, then runs SelectCommand with a null parameter. The resulting Selected
	/// change comes back through OnSelectedChanged.
	/// </summary>
	private void OnFingerTap (TapGesture gesture)
	{
		ViewModel.IMvxSound.Play ( "ButtonClick" );
		ViewModel.SelectCommand.Execute (null);
	}

	private void OnUpdateAdjacent(object sender, PropertyChangedEventArgs e)
	{
		// The cast requires IsAdjacent to be raised with PropertyChangedExtendedEventArgs<bool>,
		// and any other args type throws. Fog is cleared only on a false-to-true change;
		// true-to-false or a repeated true leaves it as it is.
		var mcea = (PropertyChangedExtendedEventArgs<bool>)e;
		var isAdjacent = mcea.OldValue == false && mcea.NewValue == true; // 第一次变为可以建造
		if (isAdjacent) {
			if (tileGroupListView.FogTileSystem != null) {
				tileGroupListView.FogTileSystem.BeginBulkEdit ();
				ClearFog ();
				Mvx.TaggedTrace (GetType ().Name, "ClearFog");
				tileGroupListView.FogTileSystem.EndBulkEdit ();
				Mvx.TaggedTrace (GetType ().Name, "EndBulkEdit");
			}
		}
		// The tint is reapplied from the current Selected value after every adjacency change,
		// whatever the transition was.
		if (ViewModel.Selected) {
			SetMeshRendererColor();
			Mvx.TaggedTrace(GetType ().Name, "SetMeshRendererColor");
		} else {
			RevertMeshRendererColor();
			Mvx.TaggedTrace(GetType ().Name, "RevertMeshRendererColor");
		}

		Mvx.TaggedTrace(GetType ().Name, "OnUpdateAdjacent {0} Finished", ViewModel.TileGroup.TileGroupId);
	}

	/// <summary>
	/// PaintFog and ClearFog mirror each other: one shows the clouds and hides the signs, the other
	/// does the reverse.
	/// </summary>
	private void PaintFog ()
	{
		// fog and unlock cost
		var clouds = _childs.Where (x => x.tag == "Cloud").ToList ();
		foreach (var cloud in clouds) {
			cloud.gameObject.SetActive (true);
		}

		var signs = _childs.Where (x => x.name == "Sign").ToList ();
		foreach (var sign in signs) {
			sign.gameObject.SetActive (false);
		}
	}

	private void ClearFog ()
	{
		// fog and unlock cost
		var clouds = _childs.Where (x => x.tag == "Cloud").ToList ();
		foreach (var cloud in clouds) {
			cloud.gameObject.SetActive (false);
		}

		var signs = _childs.Where (x => x.name == "Sign").ToList ();
		foreach (var sign in signs) {
			sign.gameObject.SetActive (true);
		}
	}

	/// <remarks>TileGroup(9x9) vs LockedLand(11x11), row + 1, column + 1 </remarks>
	private TileIndex GetLockedLandTileIndex(int row, int column)
	{
		// Worked example: tile (0,0) maps to (1,1) and tile (8,8) to (9,9), so the group sits
		// inside the locked-land grid with a one-cell ring around it.
		return new TileIndex(row + 1, column + 1);
	}

	private void PaintLockedLand()
	{
		var tileSystem = tileGroupListView.LockedLandTileSystem;
		var brush = tileGroupListView.LockedLandBrush;

		// tile grid
		foreach (var userTile in ViewModel.UserTileList) {
			var tileIndex = GetLockedLandTileIndex(userTile.Row, userTile.Column);
			brush.Paint (tileSystem, tileIndex, 255);
		}
	}

	private void ClearLockedLand()
	{
		var tileSystem = tileGroupListView.LockedLandTileSystem;

		// tile grid
		foreach (var userTile in ViewModel.UserTileList) {
			var tileIndex = GetLockedLandTileIndex(userTile.Row, userTile.Column);
			tileSystem.EraseTile (tileIndex);
		}
	}

	private void OnSelectedChanged(object sender, PropertyChangedEventArgs e)
	{
		if (ViewModel.Selected) {
			SetMeshRendererColor ();
		} else {
			RevertMeshRendererColor ();
		}
	}

	/// <summary>
	/// Swaps each shared material for a tinted counterpart from TileGroupMaterialPool. Materials
	/// that are already tinted are skipped, so repeated calls do not tint twice. sharedMaterials
	/// returns a copy of the array, so the edited array has to be assigned back. Art uses the quad
	/// factory and locked-land tiles use the darkening one. GetTile is expected to return a tile
	/// for every index PaintLockedLand painted.
	/// </summary>
	private void SetMeshRendererColor()
	{
		if (tileGroupArt != null) {
			var renderers = tileGroupArt.GetComponentsInChildren<MeshRenderer> ();
			foreach (var meshRenderer in renderers) {
				var materials = meshRenderer.sharedMaterials;
				for (var j = 0; j < materials.Length; j++) {
					var material = materials [j];
					if (MonoSingleton<TileGroupMaterialPool>.Instance.IsSelectedMaterial (material)) { // material 已经是处理
						continue;
					}
					var selectedMaterial = MonoSingleton<TileGroupMaterialPool>.Instance.GetOrCreateSelectedMaterial (material, CreateMaterialForTileGroupQuad);
					materials [j] = selectedMaterial;
				}
				meshRenderer.sharedMaterials = materials;
			}
		}

		if (tileGroupListView.LockedLandTileSystem != null) {
			foreach (var userTile in ViewModel.UserTileList) {
				var tileIndex = GetLockedLandTileIndex(userTile.Row, userTile.Column);
				var tile = tileGroupListView.LockedLandTileSystem.GetTile (tileIndex);
				var renderers = tile.gameObject.GetComponentsInChildren<MeshRenderer> ();
				foreach (var meshRenderer in renderers) {
					var materials = meshRenderer.sharedMaterials;
					for (var j = 0; j < materials.Length; j++) {
						var material = materials [j];
						if (MonoSingleton<TileGroupMaterialPool>.Instance.IsSelectedMaterial (material)) {
							continue;
						}
						var selectedMaterial = MonoSingleton<TileGroupMaterialPool>.Instance.GetOrCreateSelectedMaterial (material, CreateMaterialForLockedLand);
						materials [j] = selectedMaterial;
					}
					meshRenderer.sharedMaterials = materials;
				}
			}
		}
	}

	/// <summary>
	/// Inverse of SetMeshRendererColor: any material that is not already a pool default is replaced
	/// with its default, and the array is assigned back.
	/// </summary>
	private void RevertMeshRendererColor()
	{
		if (tileGroupArt != null) {
			var renderers = tileGroupArt.GetComponentsInChildren<MeshRenderer> ();
			foreach (var meshRenderer in renderers) {
				var materials = meshRenderer.sharedMaterials;
				for (var j = 0; j < materials.Length; j++) {
					var material = materials [j];
					if (MonoSingleton<TileGroupMaterialPool>.Instance.IsDefaultMaterial (material)) {
						continue;
					}
					var defaultMaterial = MonoSingleton<TileGroupMaterialPool>.Instance.GetDefaultMaterial (material);
					materials [j] = defaultMaterial;
				}
				meshRenderer.sharedMaterials = materials;
			}
		}

		if (tileGroupListView.LockedLandTileSystem != null) {
			foreach (var userTile in ViewModel.UserTileList) {
				var tileIndex = GetLockedLandTileIndex(userTile.Row, userTile.Column);
				var tile = tileGroupListView.LockedLandTileSystem.GetTile (tileIndex);
				var renderers = tile.gameObject.GetComponentsInChildren<MeshRenderer> ();
				foreach (var meshRenderer in renderers) {
					var materials = meshRenderer.sharedMaterials;
					for (var j = 0; j < materials.Length; j++) {
						var material = materials [j];
						if (MonoSingleton<TileGroupMaterialPool>.Instance.IsDefaultMaterial (material)) {
							continue;
						}
						var defaultMaterial = MonoSingleton<TileGroupMaterialPool>.Instance.GetDefaultMaterial (material);
						materials [j] = defaultMaterial;
					}
					meshRenderer.sharedMaterials = materials;
				}
			}
		}
	}
	#endregion

	#region Helpers

	/// <summary>
	/// Returns a copy of the material whose color is replaced by half-transparent black, whatever
	/// its original color was.
	/// </summary>
	private Material CreateMaterialForTileGroupQuad(Material currentMaterial)
	{
		var material = (Material)GameObject.Instantiate(currentMaterial);
		material.color = new Color(0, 0f, 0f, 0.5f);
		return material;
	}

	/// <summary>
	/// Example: a material color of (0.8,0.6,0.4,1) lerped halfway from black (0,0,0,1) gives
	/// (0.4,0.3,0.2,1). RGB is halved, and an alpha of 1 stays 1.
	/// </summary>
	private Material CreateMaterialForLockedLand(Material currentMaterial)
	{
		var material = (Material)GameObject.Instantiate(currentMaterial);
		var color = material.color;
		material.color = Color.Lerp(Color.black, color, 0.5f);
		return material;
	}

	/// <summary>
	/// Keeps exactly one of the two signs active. Both fields must have been found in the Awake
	/// callback.
	/// </summary>
	private void CanUnlock(object sender, PropertyChangedEventArgs e)
	{
		if (ViewModel.CanUnlock) {
			LockSign.SetActive (false);
			UnlockSign.SetActive (true);
		} else {
			LockSign.SetActive (true);
			UnlockSign.SetActive (false);
		}
	}

	/// <summary>
	/// The queued pathfinding callback opens the art, blocks the collider prefab, flushes graph
	/// updates and only then deactivates the object. Grid and locked-land changes below run
	/// immediately, before that callback.
	/// </summary>
	private void Unlock(object sender, PropertyChangedEventArgs e)
	{
		AstarPath.RegisterSafeUpdate (() => {
			if (tileGroupArt != null) {
				foreach (var pathFindingColliders in tileGroupArt.GetPathFindingColliders()) {
					pathFindingColliders.SetWalkability (true);
				}
			}
			if (tileGroupCollider != null) {
				foreach (var pathFindingColliders in tileGroupCollider.GetComponentsInChildren<Collider>()) {
					pathFindingColliders.SetWalkability (false);
				}
			}
			AstarPath.active.FlushGraphUpdates ();
			gameObject.SetActive (false);
		}, true);

		Mvx.TaggedTrace (GetType ().Name, "Unlock {0}", ViewModel.TileGroup.TileGroupId);

		StructureGrid.Instance.StartEditOccupiedMatrix ();
		UnoccupyTiles ();
		Mvx.TaggedTrace (GetType ().Name, "UnoccupyTiles");
		// Structures are written back inside the same edit bracket after the tile cells are
		// cleared, so their footprints are marked occupied on the newly freed ground.
		OccupyUserStructures (); // 刷新一次 User Structure，扩大 Occupied 区域
		Mvx.TaggedTrace (GetType ().Name, "OccupyUserStructures");
		StructureGrid.Instance.EndEditOccupiedMatrix ();
		Mvx.TaggedTrace (GetType ().Name, "EndEditOccupiedMatrix");

		if (tileGroupListView.LockedLandTileSystem != null) {
			tileGroupListView.LockedLandTileSystem.BeginBulkEdit ();
			ClearLockedLand ();
			Mvx.TaggedTrace (GetType ().Name, "ClearLockedLand");
			tileGroupListView.LockedLandTileSystem.EndBulkEdit ();
			Mvx.TaggedTrace (GetType ().Name, "EndBulkEdit");
		}

		Mvx.TaggedTrace (GetType ().Name, "Unlock {0} Finished", ViewModel.TileGroup.TileGroupId);
	}

	/// <summary>
	/// For each structure, its footprint is marked in the grid from its position and its size in
	/// UserModel, using a kind taken from its type. Obstacle-layer colliders within 0.1 of its
	/// position are queued to become unwalkable.
	/// </summary>
	private void OccupyUserStructures()
	{
		foreach (var userStructure in ViewModel.UserStructureList) {
			var structure = ViewModel.UserModel.GetStructure (userStructure.StructureId);

			StructureGrid.Instance.SetOccupied (new Vector3 (userStructure.PositionX, 0, userStructure.PositionZ),
				new Vector3 (structure.StructureSizeX, 0, structure.StructureSizeZ), true, GetOccupiedType (structure.StructureType));

			AstarPath.RegisterSafeUpdate (() => {
				var hitColliders = Physics.OverlapSphere (new Vector3 (userStructure.PositionX, 0f, userStructure.PositionZ), 0.1f,
					1 << LayerMask.NameToLayer ("Obstacle"));
				foreach (var collider in hitColliders) {
					collider.SetWalkability (false);
				}
			}, true);
		}
	}
	#endregion

	#region Helpers
	/// <summary>
	/// "tile" gives 2; every other string, including each structure type, gives 1.
	/// </summary>
	private int GetOccupiedType(string structureType)
	{
		switch (structureType) {
		case "tile":
			return 2;

		default:
			return 1;
		}
	}

	/// <summary>
	/// Acts only when FocusCamera is true; a change to false is ignored.
	/// </summary>
	private void FocusCameraToTileGroup(object sender, PropertyChangedEventArgs e)
	{
		if (ViewModel.FocusCamera) {
			cameraController.FlyTo (uiOverlayPivot.position, 0f); // FlyTo TileGroup Quad
		}
	}
	#endregion
}
