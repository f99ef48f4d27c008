/*
 * Modal panel listing a facility's events, with an upgrade button and a rating label bound to the
 * view model. On load it binds the event list into a collection view, hides the panel, saves the
 * current camera zoom in the user model and forces zoom 2.0. Once the list reports completion, or
 * straight away if it started empty, the panel fades in and may start the event tutorial. Only
 * after that is the close collider wired. When the view model's RestoreCamera turns true, the
 * overlay camera is re-enabled and the saved zoom is put back.
 */
using System;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Views;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using LanteFen.Models.DB;
using System.ComponentModel;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/FacilityEventPanelView")]
public class FacilityEventPanelView : BaseCollectionViewController, IMvxModalUnityView
{
    public UIPanel FacilityEventPanel;
    public UILabel TitleLabel;
    public UILabel RatingLabel;
	public UIButton UpgradeButton;
    public GameObject CloseCollider;
	public UICollectionView ActivityEventList;

	public new FacilityEventPanelViewModel ViewModel
	{
		get { return (FacilityEventPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

    protected override void ViewDidLoad()
	{
		base.ViewDidLoad ();

		var set = this.CreateBindingSet<FacilityEventPanelView, FacilityEventPanelViewModel>();
        // Disables the upgrade button once the structure is at max rating, by negating MaxRating
        // with the Not converter.
        set.Bind(UpgradeButton).For("isEnabled").To(vm => vm.MaxRating)
            .WithConversion(Converters.Not, null);
        set.Bind(UpgradeButton).To(vm => vm.UpgradeCommand);
        set.Bind(RatingLabel).To(vm => vm.UserStructure.Rating)
            .WithConversion(Converters.RatingText, RatingFormat.SHORT);

		bool needListLoadedCheck = false;
        var eventListSource = new MvxCollectionViewSource(ActivityEventList);
        ActivityEventList.Source = eventListSource;
        set.Bind(eventListSource).To(vm => vm.EventList);

		// The count is read before set.Apply. An empty list makes the handler run directly further
		// down instead of waiting on ProgressCompleted.
		if (ViewModel.EventList.Count == 0) {
			needListLoadedCheck = true;
			}
        ActivityEventList.ProgressCompleted +=	OnEventListCompleted;

		set.Apply();

        FacilityEventPanel.alpha = 0;

        // Stores the zoom in effect before the panel forces 2.0, so UpdateRestoreCamera can return
        // to it later.
        ViewModel.UserModel.SetCurrentCameraZoomAmount(GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount);
        if( GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount != 2.0f)
        {
            GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 2.0f;
        }

        if(needListLoadedCheck)
        {
            OnEventListCompleted(this, null);
        }

        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.RestoreCamera, UpdateRestoreCamera));
	}

	void UpdateRestoreCamera(object sender, PropertyChangedEventArgs e)
	{
		if (ViewModel.RestoreCamera)
		{
			GameObject.FindGameObjectWithTag("OverlayCamera").GetComponent<Camera>().enabled = true;
		    // The saved zoom is restored only when one was stored and the user model does not
		    // report the camera as zoomed.
		    if (ViewModel.UserModel.CanGetCurrentCameraZoomAmount() && ViewModel.UserModel.GetIsCameraZoomed() == false)
		    {
		            GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = ViewModel.UserModel.GetCurrentCameraZoomAmount();
			}
			
		}
	}

    void OnEventListCompleted(object sender, EventArgs e)
    {
        // Runs SubscribeCloseCommand first, then turns the grid back on if the list has one, and
        // fades the panel in after a 0.2 s pause.
        ViewModel.SubscribeCloseCommand.Execute(null);
        if(ActivityEventList.Grid != null)
        {
            ActivityEventList.Grid.enabled = true;
        }
        Holoville.HOTween.Sequence Sequence = new Holoville.HOTween.Sequence();
        Sequence.AppendInterval(.2f);
            Sequence.AppendCallback(delegate{
                    HOTween.To(FacilityEventPanel, .2f, new TweenParms().Prop("alpha", 1f)
                        .OnComplete(delegate(TweenEvent data){
                            // The start-event tutorial is checked only for the structure named
                            // Jacuzzi, and only if that tutorial has not already started.
                            if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial) == false && ViewModel.Structure.StructureName == "Jacuzzi")
                            {
                                ViewModel.UserModel.CheckUserTutorialUnlocked(TutorialId.StartEventTutorial);
                            }
                            // Unsubscribing stops a later completion from fading in again.
                            // Attaching the close click only here means the panel cannot be closed
                            // before its fade-in ends.
                            ActivityEventList.ProgressCompleted -= OnEventListCompleted;
                            UIEventListener.Get(CloseCollider).onClick += OnCloseButtonClick;
                        })
                    );
                });
            Sequence.Play();
    }

    private void OnCloseButtonClick(GameObject go)
    {
        // Clicks are ignored while the general tutorial is unfinished or the start-event tutorial
        // is running. Otherwise the panel fades out over 0.1 s and then runs CloseCommand.
        if (ViewModel.UserModel.IsTutorialEnded() == false)
        {
            return;
        }
        if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial) == true)
        {
            return;
        }
        HOTween.To(FacilityEventPanel, .1f, new TweenParms().Prop("alpha", 0f)
            .OnComplete(delegate(TweenEvent data){
                ViewModel.CloseCommand.Execute(null);
            })
        );
    }

    protected override void Dispose(bool disposing)
    {
        // Detaches the click handler added at the end of the fade-in; this is skipped when
        // CloseCollider is null.
        if (disposing && CloseCollider != null)
        {
            UIEventListener.Get(CloseCollider).onClick -= OnCloseButtonClick;
        }

        base.Dispose(disposing);
    }
}
