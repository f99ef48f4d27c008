/*
 * Runs a build-structure panel: it binds a structure collection view and five per-category notice
 * badges and labels to the view model, slides its two containers in once the list's first async
 * paging ends, and slides them back out before running the view model's close command. Category
 * toggle clicks send a category string to ShowStructureListCommand, and the toggle states are then
 * set from the view model's SelectedStructureType through a weak subscription. Tutorial progress
 * decides whether dragging is enabled and which tutorial dialog is published when the list
 * completes. Dispose detaches the click handlers, the list handlers and the camera-tap
 * subscription.
 */
using System;
using System.Linq;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.ViewModels;
using Holoville.HOTween;
using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using LanteFen.Views;
using Pathfinding;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/BuildStructurePanelView")]
public class BuildStructurePanelView : BaseCollectionViewController
{
	public UIToggle HouseToggle;
	public UIToggle FacilityToggle;
	public UIToggle FactoryToggle;
	public UIToggle ResourceToggle;
	public UIToggle DecorationToggle;
	public GameObject BuildStructurePanelContainer;
	public GameObject BottomContainer;
	public UIScrollView DragPanel;
	public Collider DragCollider;
	public UICollectionView StructureList;
	public GameObject NewHouseNotice;
	public GameObject NewFacilityNotice;
	public GameObject NewFactoryNotice;
	public GameObject NewResourceNotice;
	public GameObject NewDecorationNotice;
	public UILabel NewHouseNoticeLabel;
	public UILabel NewFacilityNoticeLabel;
	public UILabel NewFactoryNoticeLabel;
	public UILabel NewResourceNoticeLabel;
	public UILabel NewDecorationNoticeLabel;
	public UIPanel DragHintArrow;
	public UISprite DragHintFingerSprite;
	public GameObject Blocker;

	private Sequence _dragHintSequence;

	/// <summary>
	/// Stays null until OnStructureList_ProgressCompleted subscribes, which is why Dispose checks
	/// it before unsubscribing.
	/// </summary>
	private MvxSubscriptionToken _cameraTapToken;

	public BuildStructurePanelView ()
	{

	}

	public new BuildStructurePanelViewModel ViewModel
	{
		get
		{
			return (BuildStructurePanelViewModel)base.ViewModel;
		}
		set
		{
			base.ViewModel = value;
		}
	}

	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();

		var set = this.CreateBindingSet<BuildStructurePanelView, BuildStructurePanelViewModel> ();
		var structureViewSource = new MvxCollectionViewSource (StructureList);
		StructureList.Source = structureViewSource;
		set.Bind (structureViewSource).To (vm => vm.StructureList);

		// Each badge is bound to its category count compared with 0 through the GreaterThan
		// converter, e.g. a count of 0 gives false and 3 gives true.
		set.Bind (NewHouseNotice).To (vm => vm.NewHouseCount).WithConversion (Converters.GreaterThan, 0);
		set.Bind (NewFacilityNotice).To (vm => vm.NewFacilityCount).WithConversion (Converters.GreaterThan, 0);
		set.Bind (NewFactoryNotice).To (vm => vm.NewFactoryCount).WithConversion (Converters.GreaterThan, 0);
		set.Bind (NewResourceNotice).To (vm => vm.NewResourceCount).WithConversion (Converters.GreaterThan, 0);
		set.Bind (NewDecorationNotice).To (vm => vm.NewDecorationCount).WithConversion (Converters.GreaterThan, 0);
		
		set.Bind (NewHouseNoticeLabel).To (vm => vm.NewHouseCount).WithConversion (Converters.StringFormat, "{0}");
		set.Bind (NewFacilityNoticeLabel).To (vm => vm.NewFacilityCount).WithConversion (Converters.StringFormat, "{0}");
		set.Bind (NewFactoryNoticeLabel).To (vm => vm.NewFactoryCount).WithConversion (Converters.StringFormat, "{0}");
		set.Bind (NewResourceNoticeLabel).To (vm => vm.NewResourceCount).WithConversion (Converters.StringFormat, "{0}");
		set.Bind (NewDecorationNoticeLabel).To (vm => vm.NewDecorationCount).WithConversion (Converters.StringFormat, "{0}");

		// Off-screen start positions: 200 units below and 350 to the right.
		// OnStructureList_EndAsyncPaging tweens both containers to the origin, and
		// OnCloseButtonClick tweens them back to these same values.
		BottomContainer.transform.localPosition = new Vector3 (0, -200, 0);
		BuildStructurePanelContainer.transform.localPosition = new Vector3 (350, 0, 0);

		// With an empty list no paging or progress event will come, so both handlers are
		// called directly.
		if (ViewModel.StructureList.Count > 0)
		{
			StructureList.EndAsyncPaging += OnStructureList_EndAsyncPaging;
			StructureList.ProgressCompleted += OnStructureList_ProgressCompleted;
		}
		else
		{
			// Sender is this and args are null; the handlers use neither.
			OnStructureList_EndAsyncPaging (this, null);
			OnStructureList_ProgressCompleted (this, null);
		}

		set.Apply ();

		DragPanel.ResetPosition ();

		UIEventListener.Get (HouseToggle.gameObject).onClick += OnSelectButtonClick;
		UIEventListener.Get (FacilityToggle.gameObject).onClick += OnSelectButtonClick;
		UIEventListener.Get (FactoryToggle.gameObject).onClick += OnSelectButtonClick;
		UIEventListener.Get (ResourceToggle.gameObject).onClick += OnSelectButtonClick;
		UIEventListener.Get (DecorationToggle.gameObject).onClick += OnSelectButtonClick;

		// With BuildHouse started, tutorial step 601 is logged and dragging is disabled. With
		// BuildRecource started, dragging is also disabled. With BuildFactory started, dragging is
		// enabled only if the user owns at least one "Ice Cream Parlor"; a lookup that finds
		// nothing counts as 0.
		if (ViewModel.UserModel.IsUserTutorialStarted (TutorialId.BuildHouse))
		{
			ViewModel.IStatisticsService.LogTutorialComplete (601, TutorialAdditionalStat.OpenStructurePanel.ToString ());
			DragPanel.enabled = false;
		}
		else if (ViewModel.UserModel.IsUserTutorialStarted (TutorialId.BuildRecource))
		{
			DragPanel.enabled = false;
		}
		else if (ViewModel.UserModel.IsUserTutorialStarted (TutorialId.BuildFactory))
		{
			var structure = ViewModel.UserModel.GetUserStructureByName ("Ice Cream Parlor");
			var count = structure != null ? ViewModel.UserModel.GetUserStructureCount (structure.StructureId) : 0;
			DragPanel.enabled = count != 0;
		}

		DragHintArrow.gameObject.SetActive (false);

		// Run once by hand so the toggles match the current type, because the subscription below
		// reacts only to later changes.
		OnSelectedStructureTypeChanged ();

		// Weak subscriptions are handed to AddDisposable so that they are released together with
		// the view.
		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.SelectedStructureType, OnSelectedStructureTypeChanged));
		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.PlayClose, PlayCloseAnimation));
	}

	private void OnStructureList_EndAsyncPaging (object sender, EventArgs e)
	{
		// Detaching itself means the slide-in runs once per view. Paging is paused while the panel
		// moves, and it resumes when the 0.4 s EaseOutBack tween (overshoot 0.6) completes.
		StructureList.EndAsyncPaging -= OnStructureList_EndAsyncPaging;
		StructureList.AsyncPause = true;
		HOTween.To (BottomContainer.transform, 0.2f, new TweenParms ().Prop ("localPosition", new Vector3 (0, 0, 0)));
		HOTween.To (BuildStructurePanelContainer.transform, 0.4f,
		            new TweenParms ().Prop ("localPosition", new Vector3 (0, 0, 0)).Ease (EaseType.EaseOutBack,
		                                                                                   0.6f).OnComplete (data => StructureList.AsyncPause = false));
	}

	private void OnStructureList_ProgressCompleted (object sender, EventArgs e)
	{
		// Scrolling happens before any tutorial dialog is published, so the hinted row is already
		// positioned.
		ScrollToHintStructure ();

		StructureList.ProgressCompleted -= OnStructureList_ProgressCompleted;

		if (ViewModel.UserModel.IsUserTutorialStarted (TutorialId.BuildHouse))
		{
			Publish (new TutorialDialogMessage (this)
			{
				TutorialDialogName = "BuildHousePanel"
			});
		}
		else if (ViewModel.UserModel.IsUserTutorialStarted (TutorialId.BuildRecource))
		{
			var structure = ViewModel.UserModel.GetUserStructureByName ("Water Fountain");
			var count = structure != null ? ViewModel.UserModel.GetUserStructureCount (structure.StructureId) : 0;

			// The number of owned Water Fountains picks the dialog: 0 gives Panel3, 1 gives Panel6
			// and 2 gives Panel9, while three or more publishes nothing.
			switch (count)
			{
				case 0:
					Publish (new TutorialDialogMessage (this)
					{
						TutorialDialogName = "BuildRecourcePanel3"
					});
					break;
				case 1:
					Publish (new TutorialDialogMessage (this)
					{
						TutorialDialogName = "BuildRecourcePanel6"
					});
					break;
				case 2:
					Publish (new TutorialDialogMessage (this)
					{
						TutorialDialogName = "BuildRecourcePanel9"
					});
					break;
			}
		}
		else if (ViewModel.UserModel.IsUserTutorialStarted (TutorialId.BuildFactory))
		{
			var structure = ViewModel.UserModel.GetUserStructureByName ("Ice Cream Parlor");
			var count = structure != null ? ViewModel.UserModel.GetUserStructureCount (structure.StructureId) : 0;

			// The factory dialog is published only while the user has no Ice Cream Parlor yet.
			if (count == 0)
			{
				Publish (new TutorialDialogMessage (this)
				{
					TutorialDialogName = "BuildFactoryPanel"
				});
			}
		}

		// Camera taps reach OnCameraTap only from this point on, after the list has completed.
		_cameraTapToken = this.Subscribe<CameraTapMessage> (OnCameraTap);

		ViewModel.SubscribeCloseCommand.Execute (null);
		ViewModel.UpdateGameCommand.Execute (null);

		// The blocker is hidden last, after both view model commands have run.
		Blocker.SetActive (false);
	}

	protected override void Dispose (bool disposing)
	{
		if (disposing)
		{
			UIEventListener.Get (HouseToggle.gameObject).onClick -= OnSelectButtonClick;
			UIEventListener.Get (FacilityToggle.gameObject).onClick -= OnSelectButtonClick;
			UIEventListener.Get (FactoryToggle.gameObject).onClick -= OnSelectButtonClick;
			UIEventListener.Get (ResourceToggle.gameObject).onClick -= OnSelectButtonClick;
			UIEventListener.Get (DecorationToggle.gameObject).onClick -= OnSelectButtonClick;

			StructureList.ProgressCompleted -= OnStructureList_ProgressCompleted;
			StructureList.EndAsyncPaging -= OnStructureList_EndAsyncPaging;

			if (_cameraTapToken != null)
			{
				Unsubscribe (_cameraTapToken);
			}
		}
		base.Dispose (disposing);
	}

	#region Touch

	/// <summary>
	/// A null gesture closes at once without the slide-out. A TapGesture plays the slide-out and
	/// then closes. Other gesture types are ignored and the subscription stays. Unsubscribing first
	/// stops further taps from starting a second close.
	/// </summary>
	private void OnCameraTap (CameraTapMessage message)
	{
		if (message.Gesture == null)
		{
			Unsubscribe (_cameraTapToken);
			ViewModel.CloseCommand.Execute (null);
		}
		else if (message.Gesture is TapGesture)
		{
			Unsubscribe (_cameraTapToken);
			OnCloseButtonClick (null);
		}
	}

	#endregion

	/// <summary>
	/// Runs on every PlayClose change notification, whatever its new value.
	/// </summary>
	private void PlayCloseAnimation (object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		OnCloseButtonClick (null);

	}

	/// <summary>
	/// The go argument is unused, which lets the tap and PlayClose paths pass null. The close
	/// command runs only when the 0.4 s panel tween finishes.
	/// </summary>
	private void OnCloseButtonClick (GameObject go)
	{
		HOTween.To (BottomContainer.transform, 0.2f, new TweenParms ().Prop ("localPosition", new Vector3 (0, -200, 0)));
		HOTween.To (BuildStructurePanelContainer.transform, 0.4f,
		            new TweenParms ().Prop ("localPosition", new Vector3 (350, 0, 0)).OnComplete (data => ViewModel.CloseCommand.Execute (null)));
	}

	/// <summary>
	/// Names are checked in order: House, Facility, Factory, Resource. Any other name, including
	/// one that matches none of these, falls through to "decoration". For example, "FactoryToggle"
	/// fails "Facility" and matches "Factory".
	/// </summary>
	private void OnSelectButtonClick (GameObject go)
	{
		DragPanel.RestrictWithinBounds (true);
        
		if (go.name.Contains ("House"))
		{
			ViewModel.ShowStructureListCommand.Execute ("house");
		}
		else if (go.name.Contains ("Facility"))
		{
			ViewModel.ShowStructureListCommand.Execute ("facility");
		}
		else if (go.name.Contains ("Factory"))
		{
			ViewModel.ShowStructureListCommand.Execute ("factory");
		}
		else if (go.name.Contains ("Resource"))
		{
			ViewModel.ShowStructureListCommand.Execute ("resource");
		}
		else
		{
			ViewModel.ShowStructureListCommand.Execute ("decoration");
		}
	}

	private void OnSelectedStructureTypeChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		OnSelectedStructureTypeChanged ();
	}

	/// <summary>
	/// Resets the scroll, then turns on only the toggle whose string equals the selected type. A
	/// type that matches none of the five leaves all toggles off.
	/// </summary>
	private void OnSelectedStructureTypeChanged ()
	{
		DragPanel.ResetPosition ();

		HouseToggle.value = ViewModel.SelectedStructureType == "house";
		FacilityToggle.value = ViewModel.SelectedStructureType == "facility";
		FactoryToggle.value = ViewModel.SelectedStructureType == "factory";
		ResourceToggle.value = ViewModel.SelectedStructureType == "resource";
		DecorationToggle.value = ViewModel.SelectedStructureType == "decoration";
	}

	/// <summary>
	/// Scrolls only when a structure is hinted or the BuildRecource or BuildFactory tutorial has
	/// started, and does nothing if the scroll view has no child UIGrid.
	/// </summary>
	private void ScrollToHintStructure ()
	{
		if (ViewModel.HintedStructure != null || ViewModel.UserModel.IsUserTutorialStarted (TutorialId.BuildRecource) || ViewModel.UserModel.IsUserTutorialStarted (TutorialId.BuildFactory))
		{
			var grid = DragPanel.GetComponentInChildren <UIGrid> ();
			var viewHeight = DragPanel.panel.finalClipRegion.w;

			if (grid != null)
			{
				// The number of visible rows is the clip height divided by the cell height. For
				// example, a height of 400 and cells of 100 give 4 rows. With 10 items and a hint
				// index of 8, 10-8=2 is below 4, so the content moves by 100*10-400=600 to reach
				// the end of the list. With a hint index of 3, 7 is not below 4, so it moves by
				// 3*100=300 and the hinted row comes to the top.
				if (ViewModel.StructureList.Count - ViewModel.StructureHintElementIndex < (int)viewHeight/grid.cellHeight)
				{
					DragPanel.MoveRelative (new Vector3 (0, grid.cellHeight*ViewModel.StructureList.Count - viewHeight, 0));
				}
				else
				{
					DragPanel.MoveRelative (new Vector3 (0, ViewModel.StructureHintElementIndex*grid.cellHeight, 0));
				}
			}
		}
	}
}
