/*
 * Shows one structure's boost progress as a list cell. It binds the structure sprite, the rating
 * and the three bonus labels to the view model, and fills the requirement icons, counts and ticks
 * by hand. Binding waits in DelayBind until a view model is present. When det runs, it applies the
 * bindings, hooks the Go button click and calls UpdateBoostRequirements once. Dispose removes the
 * click handler that det added.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;
using Cirrious.CrossCore.Unity.Views;
using System.ComponentModel;

public class UniversityElementView : BaseCollectionViewCell
{
	public new UniversityElementViewModel ViewModel
	{
		get { return (UniversityElementViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	public UIButton GoButton;
	public UITexture StructureThumbnail;
	public UISprite StructureSprite;
	public UISprite ArrowSprite;

	public UILabel QuestTitleLabel;
	public UILabel QuestExtra;

	public UILabel TaskCountLabel;

	public GameObject NewQuestIndicator;
	public GameObject ReadyQuestIndicator;

	public UICollectionView QuestTaskList;
	public List<QuestTaskIconElementView> TaskIcon;

	public UILabel[] RequirementsLabel;
	public GameObject[] RequirementsTick;

	public GameObject VariablesContainer;
	public UILabel UpgradeLabel;

	public UILabel BoostRating;

	public UILabel TimeBonusLabel;
	public UILabel CoinsBonusLabel;
	public UILabel XPBonusLabel;

	public UILabel Mastered;

	public GameObject RequirementsContainer;

	protected override void Awake()
	{

		base.Awake();

		this.DelayBind(det);

	}

	/// <summary>
	/// UpdateBoostRequirements turns GoButton.enabled off once every bonus is maxed, but the click
	/// listener sits on the GameObject and still fires, so this check is what keeps GoCommand from
	/// running.
	/// </summary>
	void OnGoButtonClick(GameObject go)
	{
		if (!GoButton.enabled)
			return;
		ViewModel.GoCommand.Execute(null);
	}

	void UpdateCanFinish(object sender = null, PropertyChangedEventArgs e = null)
	{

		ReadyQuestIndicator.SetActive(ViewModel.CanFinish);

	}

	/// <summary>
	/// Builds the label from the view model's counts, so 3 complete tasks out of 5 reads "3 of 5".
	/// </summary>
	void UpdateTaskCount(object sender = null, PropertyChangedEventArgs e = null)
	{

		TaskCountLabel.text = string.Format("{0} of {1}", ViewModel.CompleteTaskCount, ViewModel.TotalTaskCount);

	}

	protected override void Dispose(bool disposing)
	{

		if (disposing)
		{
			UIEventListener.Get(GoButton.gameObject).onClick -= OnGoButtonClick;
		}

		base.Dispose(disposing);

	}

	/// <summary>
	/// Redraws the rating panel, the requirement rows and the mastered state from the current view
	/// model. Requirements, StorageCount, TaskIcon, RequirementsLabel and RequirementsTick are
	/// matched by index, so the three arrays must hold at least Requirements.Count entries.
	/// </summary>
	public void UpdateBoostRequirements()
	{

		// A rating of 0 shows the upgrade prompt in place of the bonus variables.
		if (ViewModel.CurrentRating == 0)
		{
			UpgradeLabel.gameObject.SetActive(true);
			VariablesContainer.SetActive(false);
		}
		else
		{
			UpgradeLabel.gameObject.SetActive(false);
			VariablesContainer.SetActive(true);
		}

		QuestTitleLabel.text = ViewModel.Structure.StructureName;

		// Hides every icon slot first so that slots left over from a longer requirement list don't
		// stay visible.
		for (int i = 0; i < TaskIcon.Count; i++)
			TaskIcon[i].transform.parent.gameObject.SetActive(false);

		for (int i = 0; i < ViewModel.Requirements.Count; i++)
		{

			var item = ViewModel.UserModel.GetItem(ViewModel.Requirements[i].ItemId);

			TaskIcon[i].ItemSprite.spriteName = item.ItemSpriteName;
			TaskIcon[i].transform.parent.gameObject.SetActive(true);

			string requirementLabel;
			// A shortfall gets one colour tag and no tick. For example, 2 in storage against 5
			// needed gives "[FF0000]2[FF0000]/[FF0000]5".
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

		bool finish = true;
		// Reads the first three BoostMax flags. One flag that isn't maxed is enough to keep the
		// requirements and Go button in use.
		for (int i = 0; i < 3; i++)
		{
			if (!ViewModel.BoostMax[i])
			{
				finish = false;
				break;
			}
		}

		if (finish)
		{
			RequirementsContainer.SetActive(false);
			Mastered.gameObject.SetActive(true);
			GoButton.enabled = false;
			ArrowSprite.gameObject.SetActive(false);
		}
		else
		{
			RequirementsContainer.SetActive(true);
			Mastered.gameObject.SetActive(false);
			GoButton.enabled = true;
			ArrowSprite.gameObject.SetActive(true);
		}


	}

	void det()
	{

		var set = this.CreateBindingSet<UniversityElementView, UniversityElementViewModel>();

		set.Bind(StructureSprite)
			.To(vm => vm.StructureRating.StructureSpriteName);

		// The binding expression shows an empty string while CurrentRating is 0, and the number
		// once it is above 0.
		set.Bind(BoostRating)
			.To("If(CurrentRating > 0, CurrentRating,'')");

		// A TimeBonus of 10 is shown as "-10%". The coin and XP bonuses below use "+" instead.
		set.Bind(TimeBonusLabel)
			.To(vm => vm.TimeBonus)
			.WithConversion(Converters.StringFormat, "-{0}%");

		set.Bind(CoinsBonusLabel)
			.To(vm => vm.CoinsBonus)
			.WithConversion(Converters.StringFormat, "+{0}%");

		set.Bind(XPBonusLabel)
			.To(vm => vm.XPBonus)
			.WithConversion(Converters.StringFormat, "+{0}%");

		set.Apply();

		UIEventListener.Get(GoButton.gameObject).onClick += OnGoButtonClick;

		// The requirement rows aren't bound, so they are drawn here once after binding.
		UpdateBoostRequirements();
	}

}
