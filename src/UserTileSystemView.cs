/*
 * Shows the player's tile groups as a bound collection and keeps the fog and locked-land tile
 * systems in step while the list pages in. ViewDidLoad places both tile system prefabs under this
 * view, binds the list to the view model and hooks the list's paging and progress events. Each
 * paging batch is wrapped in bulk edits on the structure grid and on both tile systems. Progress
 * goes out as ProgressMessage values, and completion runs the view model's command and detaches
 * the list handlers. A camera tap on one tile group unselects the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.Messages;
using LanteFen.ViewModels;
using Rotorz.Tile;
using UnityEngine;

[MvxUnityView("Views/UserTileSystemView")]
public class UserTileSystemView : BaseViewController
{
	public UICollectionView List;
	public Brush FogBrush;
	public GameObject FogPrefab;
	public Brush LockedLandBrush;
	public GameObject LockedLandPrefab;
	/// <summary>
	/// Filled in ViewDidLoad with keys 1, 3 and 5 only; a resource that is missing or is not a
	/// GameObject is stored as null.
	/// </summary>
	public Dictionary<int, GameObject> TileGroupColliderPrefabs = new Dictionary<int, GameObject>();

	/// <summary>
	/// Null when FogPrefab is unset or its instance has no TileSystem child, which is why every use
	/// checks for null.
	/// </summary>
	public TileSystem FogTileSystem { get; private set; }
	public TileSystem LockedLandTileSystem { get; private set; }

	public new UserTileSystemViewModel ViewModel
	{
		get { return (UserTileSystemViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();

		TileGroupColliderPrefabs [1] = Resources.Load ("Views/TileGroup/TileGroup_01") as GameObject;
		TileGroupColliderPrefabs [3] = Resources.Load ("Views/TileGroup/TileGroup_03") as GameObject;
		TileGroupColliderPrefabs [5] = Resources.Load ("Views/TileGroup/TileGroup_05") as GameObject;

		Mvx.TaggedTrace (GetType ().Name, "Set tile system");
		if (FogPrefab != null) {
			var go = (GameObject)Instantiate (FogPrefab);
			var tr = go.transform;
			tr.parent = transform;
			FogTileSystem = go.GetComponentInChildren<TileSystem> ();
		}

		if (LockedLandPrefab != null) {
			var go = (GameObject)Instantiate (LockedLandPrefab);
			var tr = go.transform;
			tr.parent = transform;
			LockedLandTileSystem = go.GetComponentInChildren<TileSystem> ();
		}
		Mvx.TaggedTrace (GetType ().Name, "Set tile system completed");

		Mvx.TaggedTrace (GetType ().Name, "Bind tile group list");
		var source = new MvxCollectionViewSource (List);
		List.Source = source;
		// These four handlers stay attached only until ProgressCompleted fires; Dispose detaches
		// them as well, in case loading never completes.
		List.BeginAsyncPaging += OnListBeginAsyncPaging;
		List.EndAsyncPaging += OnListEndAsyncPaging;
		List.ProgressChanged += OnListProgressChanged;
		List.ProgressCompleted += OnListProgressCompleted;
		this.CreateBinding (source)
			.To<UserTileSystemViewModel> (vm => vm.List)
			.Apply ();
		Mvx.TaggedTrace (GetType ().Name, "Bind tile group list completed");

		// This handler stops multiple tile group selection simultaneously.
		Subscribe<CameraTapMessage> (OnCameraTap);
	}

	private void OnListBeginAsyncPaging (object sender, EventArgs e)
	{
		// Opens edits on the occupied matrix and on both tile systems for the page about to load;
		// OnListEndAsyncPaging closes them in the same order.
		StructureGrid.Instance.StartEditOccupiedMatrix ();
		if (FogTileSystem != null) {
			FogTileSystem.BeginBulkEdit ();
		}
		if (LockedLandTileSystem != null) {
			LockedLandTileSystem.BeginBulkEdit ();
		}
	}

	private void OnListEndAsyncPaging (object sender, EventArgs e)
	{
		StructureGrid.Instance.EndEditOccupiedMatrix ();
		if (FogTileSystem != null) {
			FogTileSystem.EndBulkEdit ();			
		}
		if (LockedLandTileSystem != null) {
			LockedLandTileSystem.EndBulkEdit ();			
		}
	}

	private void OnListProgressChanged (object sender, System.ComponentModel.ProgressChangedEventArgs e)
	{
		// Maps the 0 to 100 percentage to the 0 to 1 range, so 45 becomes 0.45.
		PublishProgress (e.ProgressPercentage / 100f);
	}

	private void OnListProgressCompleted (object sender, EventArgs e)
	{
		PublishProgress (1.0f);
		// Removing the handlers right after the command stops any further progress messages and
		// bulk edits coming from this list.
		ViewModel.OnListCompletedCommand.Execute (null);
		List.BeginAsyncPaging -= OnListBeginAsyncPaging;
		List.EndAsyncPaging -= OnListEndAsyncPaging;
		List.ProgressChanged -= OnListProgressChanged;
		List.ProgressCompleted -= OnListProgressCompleted;
	}

	private void PublishProgress (float progress)
	{
		var msg = new ProgressMessage (this) {
			Process = "UserTileSystemView",
			Progress = progress
		};
		Publish (msg);
	}

	private void OnCameraTap (CameraTapMessage message)
	{
		TileGroupView tileGroupView = null;

		if (message.Gesture != null && message.Gesture.Selection != null) {
			tileGroupView = NGUITools.FindInParents<TileGroupView> (message.Gesture.Selection);
		}

		// Only a tap that lands inside a TileGroupView changes selection, and other groups that
		// are still unlocking keep their selection.
		if (tileGroupView != null) {
			// Selects another tile group, unselect all tile group's selection
			var otherTileGroupViews =
				List.ChildList
				.Select (x => x.GetComponent<TileGroupView> ())
				.Where (x => x != null && x != tileGroupView)
				.Where (x => x.ViewModel.Selected && !x.ViewModel.Unlocking)
				;
			foreach (var otherTileGroupView in otherTileGroupViews) {
				if (otherTileGroupView != null) {
					otherTileGroupView.ViewModel.UnselectCommand.Execute (null);
				}
			}
		}
	}

	protected override void Dispose (bool disposing)
	{
		if (disposing) {
			List.BeginAsyncPaging -= OnListBeginAsyncPaging;
			List.EndAsyncPaging -= OnListEndAsyncPaging;
			List.ProgressChanged -= OnListProgressChanged;
			List.ProgressCompleted -= OnListProgressCompleted;
		}
		base.Dispose (disposing);
	}
}
