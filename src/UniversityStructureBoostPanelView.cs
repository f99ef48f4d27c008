/*
 * Runs a modal panel for boosting one structure. It binds three upgrade buttons to their commands,
 * along with the rating, the bonus percentages, the structure sprite and the title.
 * UpdateRequirementsList draws the required items, their storage counts and ticks, and which bonus
 * buttons to show. It runs once on load and again each time the view model reports a change to its
 * UpdateUI property. Closing plays a sound, unhooks the button and runs CloseCommand straight
 * away, with no animation.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using HOTween = Holoville.HOTween.HOTween;
using Holoville.HOTween.Core;
using LanteFen.ViewModels;
using UnityEngine;
using System.ComponentModel;

[MvxUnityView("Views/UserInterfaces/UniversityStructureBoostPanelView")]
public class UniversityStructureBoostPanelView : BaseCollectionViewController, IMvxModalUnityView
{

	public new UniversityStructureBoostPanelViewModel ViewModel
	{
		get { return (UniversityStructureBoostPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	public UIButton CloseButton;
	public UISprite BlackBase;

	public GameObject QuestContainer;
	public UICollectionView QuestList;

	public UIButton UpgradeTimeButton;
	public UIButton UpgradeCoinsButton;
	public UIButton UpgradeXPButton;

	public UILabel BoostRating;
	public UISprite StructureSprite;

	public GameObject[] ItemsRequirementList;
	public QuestTaskIconElementView[] ItemsElementView;
	public UILabel[] RequirementsLabel;
	public GameObject[] RequirementsTick;

	public UILabel TimeBonusLabel;
	public UILabel CoinsBonusLabel;
	public UILabel XPBonusLabel;

	public GameObject[] BonusButtons;
	public UILabel Title;

	protected override void ViewDidLoad()
	{

		base.ViewDidLoad();

		var set = this.CreateBindingSet<UniversityStructureBoostPanelView, UniversityStructureBoostPanelViewModel>();

		UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;

		set.Bind(UpgradeTimeButton).To(vm => vm.UpgradeTimeCommand);
		set.Bind(UpgradeCoinsButton).To(vm => vm.UpgradeCoinsCommand);
		set.Bind(UpgradeXPButton).To(vm => vm.UpgradeXPCommand);

		// CurrentRating is shown only when it is above 0; otherwise the label is an empty string.
		set.Bind(BoostRating)
			.To("If(CurrentRating > 0, CurrentRating,'')");

		// A TimeBonus of 10 is shown as "-10%", while a coin or XP bonus of 5 is shown as "+5%".
		set.Bind(TimeBonusLabel)
			.To(vm => vm.TimeBonus)
			.WithConversion(Converters.StringFormat, "-{0}%");

		set.Bind(CoinsBonusLabel)
			.To(vm => vm.CoinsBonus)
			.WithConversion(Converters.StringFormat, "+{0}%");

		set.Bind(XPBonusLabel)
			.To(vm => vm.XPBonus)
			.WithConversion(Converters.StringFormat, "+{0}%");

		set.Bind(StructureSprite)
			.To(vm => vm.StructureRating.StructureSpriteName);

		set.Bind(Title)
			.To(vm => vm.Structure.DisplayName);

		set.Apply();

		// WeakSubscribe watches the UpdateUI property, and its subscription is handed to
		// AddDisposable. Each change notification redraws the requirement list through UpdateUI.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UpdateUI, UpdateUI));

		// Requirements aren't bound, so they are drawn once here after the bindings are applied.
		UpdateRequirementsList();

	}

	void UpdateUI(object sender = null, PropertyChangedEventArgs e = null)
	{

		UpdateRequirementsList();

	}

	//Updates the display of the items required to boost
	void UpdateRequirementsList()
	{

		// Hides the bonus button at each index whose BoostMax flag is set, since that bonus can't
		// be raised any further.
		for (int i = 0; i < 3; i++)
		{
			if (ViewModel.BoostMax[i])
				BonusButtons[i].SetActive(false);
			else
				BonusButtons[i].SetActive(true);
		}

		// Clears all three item slots first, so a shorter requirement list leaves none of the
		// older entries on screen.
		for (int i = 0; i < 3; i++)
			ItemsRequirementList[i].SetActive(false);

		// Requirements, StorageCount, ItemsElementView, RequirementsLabel and RequirementsTick are
		// matched by index. The arrays must therefore hold at least Requirements.Count entries.
		for (int i = 0; i < ViewModel.Requirements.Count; i++)
		{
			var item = ViewModel.UserModel.GetItem(ViewModel.Requirements[i].ItemId);

			ItemsElementView[i].ItemSprite.spriteName = item.ItemSpriteName;
			ItemsElementView[i].transform.parent.gameObject.SetActive(true);

			string requirementLabel;
			// When storage is below the needed quantity, the counts get one colour tag and the
			// tick is hidden. For example, 1 of 3 shows "[FF0000]1[FF0000]/[FF0000]3", while 3 of
			// 3 uses the other tag and shows the tick.
			if (ViewModel.StorageCount[i] < ViewModel.Requirements[i].ItemQuantity)
			{
				requirementLabel = string.Format("{0}{1}[FF0000]/[FF0000]{2}", "[FF0000]", ViewModel.StorageCount[i], ViewModel.Requirements[i].ItemQuantity);
				RequirementsTick[i].SetActive(false);
			}
			else
			{
				requirementLabel = string.Format("{0}{1}[43BF00]/[43BF00]{2}", "[43BF00]", ViewModel.StorageCount[i], ViewModel.Requirements[i].ItemQuantity);
				RequirementsTick[i].SetActive(true);
			}

			RequirementsLabel[i].text = requirementLabel;
		}


	}

	void OnCloseButtonClick(GameObject go)
	{

		ViewModel.IMvxSound.Play("ClosePanel");

		// Unhooks the button before closing so that a second click can't run CloseCommand again.
		UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;

		ViewModel.CloseCommand.Execute(null);
	}

	protected override void Dispose(bool disposing)
	{

		if (disposing)
		{
			UIEventListener.Get(CloseButton.gameObject).onClick -= OnCloseButtonClick;
		}

		base.Dispose(disposing);

	}

}
