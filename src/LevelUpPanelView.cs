/*
 * A modal level-up screen that lists rewards through a collection source bound to List and shows
 * the level, coin and gem values from LevelConfig. ViewDidLoad binds and leaves the panel hidden
 * at 0.8 scale over a transparent backdrop. ViewDidAppear waits 0.2 seconds, plays sounds, reveals
 * the panel, fades the backdrop to 0.5 and scales in two steps to 0.98 then 1. Only then is the
 * Done handler attached and UpdateGameCommand run. Done detaches itself, slides and fades the
 * panel out, and runs ConfirmCommand when the fade ends.
 */
using UnityEngine;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.Unity.Views;
using Holoville.HOTween;
using LanteFen.ViewModels;
using Holoville.HOTween.Core;

[MvxUnityView("Views/UserInterfaces/LevelUpPanelView")]
public class LevelUpPanelView : BaseCollectionViewController, IMvxModalUnityView
{
	public UIButton DoneButton;
	public UICollectionView LevelUpElementList;
	public UILabel LevelLabel;
	public UILabel RewardCoin;
	public UILabel RewardGem;
	public GameObject CoinParticleEffect;
	public GameObject GemParticleEffect;
	public UIPanel LevelUpPanel;
	public UIPanel BlackBase;

	new public LevelUpPanelViewModel ViewModel
	{
		get { return (LevelUpPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		var bindingSet = this.CreateBindingSet<LevelUpPanelView, LevelUpPanelViewModel>();

		var levelUpPanelViewController = new Cirrious.MvvmCross.Binding.Unity.Views.MvxCollectionViewSource(this.LevelUpElementList);
		LevelUpElementList.Source = levelUpPanelViewController;
		bindingSet.Bind(levelUpPanelViewController).To(vm => vm.List);

		// StringFormat with "Level {0}!" turns UserLevel 5 into "Level 5!"; the "{0}" formats just
		// render the numbers as text.
		bindingSet.Bind(LevelLabel).To(vm => vm.LevelConfig.UserLevel).WithConversion(Converters.StringFormat, "Level {0}!");
		bindingSet.Bind(RewardCoin).To(vm => vm.LevelConfig.RewardCoin).WithConversion(Converters.StringFormat, "{0}");
		bindingSet.Bind(RewardGem).To(vm => vm.LevelConfig.RewardGem).WithConversion(Converters.StringFormat, "{0}");

		// Starting state that ViewDidAppear animates from; the panel stays inactive until the
		// sequence callback.
		this.LevelUpPanel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		this.LevelUpPanel.gameObject.SetActive(false);
		this.BlackBase.alpha = 0f;

		bindingSet.Apply();
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);

		var seq = new Sequence();

		seq.AppendInterval(0.2f);

		seq.AppendCallback(delegate() {
			ViewModel.IMvxSound.Play("LevelUp");
			ViewModel.IVoiceOverService.Play("levelup");
			this.LevelUpPanel.gameObject.SetActive(true);
			TweenAlpha.Begin(BlackBase.gameObject, .3f, 0.5f);
			// EaseOutBack with overshoot 2.5 lets the scale pass 0.98 briefly, and the 0.05 second
			// tween then settles it at full size.
			HOTween.To(this.LevelUpPanel.transform, 0.25f, new TweenParms()
		           .Prop("localScale", new Vector3(0.98f, 0.98f, 0.98f))
		           .Ease(EaseType.EaseOutBack, 2.5f)
		           .OnComplete(delegate {
					HOTween.To(this.LevelUpPanel.transform, 0.05f, new TweenParms()
						.Prop("localScale", new Vector3(1f, 1f, 1f))
						.OnComplete(delegate {
						// Attached only after both scale tweens finish, so Done cannot start the
						// close animation while the opening runs.
						UIEventListener.Get(this.DoneButton.gameObject).onClick += OnDoneButtonClick;
						ViewModel.UpdateGameCommand.Execute(null);
					}));
				}));
		});

		seq.Play();
	}

	private void OnDoneButtonClick(GameObject go){
		// Removing the handler first makes clicks during the fade-out do nothing, so
		// ConfirmCommand runs once per attach.
		UIEventListener.Get(this.DoneButton.gameObject).onClick -= OnDoneButtonClick;
		this.CoinParticleEffect.SetActive(false);
		this.GemParticleEffect.SetActive(false);
		TweenAlpha.Begin(BlackBase.gameObject, .3f, 0f);
		// The 0.2 second slide down by 100 runs alongside the 0.3 second alpha fade; the confirm
		// waits for the longer fade.
		HOTween.To(LevelUpPanel.transform, 0.2f, new TweenParms()
		           .Prop("localPosition", new Vector3(0f, -100f, 0f)));
		HOTween.To(LevelUpPanel, 0.3f, new TweenParms()
		           .Prop("alpha", 0f)
		           .OnComplete(delegate {
					ViewModel.ConfirmCommand.Execute(null);
			}));
	}
}
