/*
 * Runs a modal panel that lists structures from FactoryElementList in QuestList. It can slide in
 * and fade out with animation. ViewDidLoad binds the list and the backdrop visibility. When the
 * list has items, the panel waits for the list's EndAsyncPaging and ProgressCompleted events
 * before running UpdateGameCommand. When the list is empty, it jumps straight to the final layout
 * and runs the command at once. Closing plays a sound, tweens the panel out and then runs
 * CloseCommand.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
using UnityEngine;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.Unity.Views;
using Holoville.HOTween;
using Holoville.HOTween.Core;

[MvxUnityView("Views/UserInterfaces/UniversityPanelView")]
public class UniversityPanelView : BaseCollectionViewController, IMvxModalUnityView
{

	public new UniversityPanelViewModel ViewModel
	{
		get { return (UniversityPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	public UIButton CloseButton;
	public UISprite BlackBase;

	public GameObject QuestContainer;
	public UICollectionView QuestList;

	protected override void ViewDidLoad()
	{

		base.ViewDidLoad();

		var set = this.CreateBindingSet<UniversityPanelView, UniversityPanelViewModel>();

		var collectionViewSource = new MvxCollectionViewSource(QuestList);
		QuestList.Source = collectionViewSource;

		set.Bind(collectionViewSource)
			.To(vm => vm.FactoryElementList);

		UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;

		set.Bind(BlackBase.gameObject)
			.To(vm => vm.ShowBlackBase);

		if (ViewModel.AnimatePanel)
		{
			// With animation on, the panel starts 370 units below its resting y of 0 with a clear
			// backdrop, so that OnQuestList_EndAsyncPaging can tween both into place.
			QuestContainer.transform.localPosition = new Vector3(0f, -370, 0f);
			BlackBase.alpha = 0f;
		}

		if (ViewModel.FactoryElementList != null && ViewModel.FactoryElementList.Count > 0)
		{
			QuestList.EndAsyncPaging += OnQuestList_EndAsyncPaging;
			QuestList.ProgressCompleted += OnQuestList_ProgressCompleted;
		}
		else
		{
			// An empty list raises no paging events, so the final layout is set here directly and
			// completion is run by hand.
			if (ViewModel.AnimatePanel)
			{
				QuestContainer.transform.localPosition = new Vector3(0f, -0, 0f);
				BlackBase.alpha = 0.5f;
			}
			OnQuestList_ProgressCompleted(this, null);
		}
		set.Apply();
	}

	/// <summary>
	/// Unsubscribes itself so it runs only once. With animation on, it pauses async paging for the
	/// 0.4 s slide-in and resumes paging when the tween completes. ProgressCompleted stays hooked
	/// and runs UpdateGameCommand later.
	/// </summary>
	void OnQuestList_EndAsyncPaging(object sender, EventArgs e)
	{
		QuestList.EndAsyncPaging -= OnQuestList_EndAsyncPaging;

		if (ViewModel.AnimatePanel)
		{
			QuestList.AsyncPause = true;

			TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);

			HOTween.To(QuestContainer.transform,
				0.4f,
				new TweenParms().Prop("localPosition", new Vector3(0f, -0, 0f))
					.Ease(EaseType.EaseOutBack, 0.6f).OnComplete((data) => {
						QuestList.AsyncPause = false;
					})
			);
		}
		else
		{
			BlackBase.alpha = 0.5f;
			// Without animation, this removes the ProgressCompleted handler before running
			// UpdateGameCommand directly, so the command runs only once.
			QuestList.ProgressCompleted -= OnQuestList_ProgressCompleted;
			ViewModel.UpdateGameCommand.Execute(null);
		}
	}

	void OnQuestList_ProgressCompleted(object sender, EventArgs e)
	{
		// Removes itself first, so that UpdateGameCommand runs at most once for each subscription.
		QuestList.ProgressCompleted -= OnQuestList_ProgressCompleted;
		ViewModel.UpdateGameCommand.Execute(null);
	}

	void OnCloseButtonClick(GameObject go)
	{
		ViewModel.IMvxSound.Play("ClosePanel");

		// Unhooks the button at once so that further clicks can't restart the tweens or run
		// CloseCommand a second time.
		UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;

		TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0f);
		HOTween.To(QuestContainer.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0f, -150f, 0f)));
		// CloseCommand waits for the 0.3 s panel fade to finish. That fade lasts longer than the
		// 0.2 s slide and matches the backdrop fade.
		HOTween.To(QuestContainer.GetComponent<UIPanel>(), 0.3f, new TweenParms().Prop("alpha", 0f)
			.OnComplete((data) =>
			{
				ViewModel.CloseCommand.Execute(null);
			})
		);
	}

	protected override void Dispose(bool disposing)
	{

		if (disposing)
		{
			QuestList.EndAsyncPaging -= OnQuestList_EndAsyncPaging;
			QuestList.ProgressCompleted -= OnQuestList_ProgressCompleted;
			UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;
		}

		base.Dispose(disposing);

	}

}
