/*
 * Shows the start screen's loading progress and errors from StartViewModel and closes itself when
 * loading is done. Bindings drive the labels, progress bar and error panel. Weak subscriptions on
 * Progress and ShowErrorPanel decide when to start automatically, when to offer the start button
 * and when to confirm an error. Starting fades the background out and then runs CloseCommand.
 */
using Cirrious.MvvmCross.Unity.Views;using Cirrious.MvvmCross.Views;using Cirrious.MvvmCross.ViewModels;
using UnityEngine;
using System.Linq;
using LanteFen.Models.DB;
using Cirrious.MvvmCross.Binding.BindingContext;

using Cirrious.MvvmCross.ExtensionMethods.WeakSubscription;

using System; //For binding only
using System.Linq.Expressions; //For binding only

[MvxUnityView("Views/UserInterfaces/StartView")]
public class StartView : BaseViewController, IMvxModalUnityView
{
	public UIWidget Background;
	public UISlider ProgressBar;
	public UILabel ProgressLabel;
	public UILabel BuildVersionLabel;

	public UIPanel ErrorPanel;
	public UIButton ErrorConfirmButton;
	public UILabel ErrorConfirmButtonLabel;
	public UILabel ErrorLabel;
	public UILabel LoadLabel;
	public UIButton StartButton;

	private float _lastUpdateGameTime;
	
	public StartView() : base () {}
	
	public new LanteFen.ViewModels.StartViewModel ViewModel
	{
		get {
			return base.ViewModel as LanteFen.ViewModels.StartViewModel;
		}
		set {
			base.ViewModel = value;
		}
	}
	
	protected override void ViewDidLoad()
	{
		GameObject former = GameObject.FindGameObjectWithTag("IntermediateSplashScreen");
		former.SetActive(false);
		// The start button stays hidden until OnProgress decides the player must press it.
		StartButton.gameObject.SetActive(false);
		base.ViewDidLoad();
		
		var set = this.CreateBindingSet<StartView , LanteFen.ViewModels.StartViewModel>();
		set.Bind(ProgressBar.gameObject).To("ShowInfo && (ProgressReport.Progress < 1)");
		set.Bind(ProgressBar).To("ProgressReport.Progress");
		// For example, Progress 0.42 and Process "Loading" give "[FFFFFF]Loading 42%".
		set.Bind(ProgressLabel).To("Format('[FFFFFF]{1} {0:0%}', ProgressReport.Progress, ProgressReport.Process)");
		set.Bind(BuildVersionLabel.gameObject).To("ShowInfo && (ProgressReport.Progress < 1)");
		set.Bind(BuildVersionLabel).To("VersionText");


		// Pads the completed-task count to three digits, so 5 shows as 005.
		set.Bind(LoadLabel).To("Format('{0:000}', ProgressReport.TaskCompletedBits)");
		set.Bind(ErrorPanel.gameObject).To (vm => vm.ShowErrorPanel);
		set.Bind(ErrorLabel).To (vm => vm.ErrorText);
		set.Bind(ErrorConfirmButton).To (vm => vm.ErrorConfirmButtonCommand);
		set.Bind(ErrorConfirmButtonLabel).To (vm => vm.ErrorConfirmButtonText);
		
		set.Apply();
		
		AddDisposable(ViewModel.ProgressReport.WeakSubscribe( () => ViewModel.ProgressReport.Progress , OnProgress));
		AddDisposable(ViewModel.WeakSubscribe( () => ViewModel.ShowErrorPanel , OnShowError));
		

		UIEventListener.Get(StartButton.gameObject).onClick += StartButtonClick;
	}

	void OnProgress(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
		// With AutoStart set, any progress change starts the game. Otherwise only full progress
		// does: the button is shown while the tutorial has not ended, and the game starts directly
		// once it has.
		if( ViewModel.AutoStart ) {
			StartButtonClick(null);
		} else if( ViewModel.ProgressReport.Progress >= 1.0f ) {
			if( ViewModel.UserModel.UserTutorialList.Where (x => x.TutorialId == TutorialId.BuildRecource.ToString()).FirstOrDefault () == null ) {
				Debug.Log ("Does not exist yet!!!!");
			}
			if( !ViewModel.UserModel.IsTutorialEnded() ) {
				StartButton.gameObject.SetActive (true);
			} else {
				StartButtonClick(null);
			}
		}
	}
	
	void OnShowError(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
		if( ViewModel.ShowErrorPanel ) {
			_lastUpdateGameTime = EvdaFen.GameTime.CurrentGameTime;
		}
	}
	
	void StartButtonClick(GameObject go){  
		StartButton.gameObject.SetActive(false);
		// Removing the handler keeps a second click from starting the fade again.
		UIEventListener.Get(StartButton.gameObject).onClick -= StartButtonClick;
		
		// Fades Background to alpha 0 over 0.5 seconds; the view closes only when that tween
		// finishes.
		TweenAlpha t = TweenAlpha.Begin(Background.gameObject , 0.5f , 0);
		EventDelegate.Set(t.onFinished , OnStartButtonFinished);
	}

	void OnStartButtonFinished() {
		ViewModel.CloseCommand.Execute(null);
	}

	protected override void OnDestroy ()
	{
		// Frees the background texture before the base teardown.
		Resources.UnloadAsset(Background.mainTexture);
		base.OnDestroy ();
	}
	
	void FixedUpdate(){
		if( ViewModel.ShowErrorPanel ) {
			// While the error panel stays open, the confirm command runs each time more than 2
			// units of CurrentGameTime have passed. The timer restarts both when the panel opens
			// (in OnShowError) and at each confirm here.
			if( (EvdaFen.GameTime.CurrentGameTime - _lastUpdateGameTime) > 2f ) {
				_lastUpdateGameTime = EvdaFen.GameTime.CurrentGameTime;
				ViewModel.ErrorConfirmButtonCommand.Execute(null);
			}
		}
	}
}
