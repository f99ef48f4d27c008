/*
 * Shows one quest task as a cell in a collection view. When a view model is present, DelayBind
 * builds a binding set against QuestTaskElementViewModel that shows or hides containers depending
 * on which requirement is non-null, and binds icons, labels, quantity text and button commands.
 * Several choices are read once from the view model at bind time, so they do not follow later
 * changes: the Imo container, the quantity format, the command bindings and the animation branch.
 * A task just completed plays a HOTween sequence that shrinks a button and pops in a tick.
 * Otherwise child particle systems are stopped and button visibility is bound to expressions.
 */
using System.Linq;

using UnityEngine;
using Holoville.HOTween;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;

using LanteFen.ViewModels;
using LanteFen.Models.DB;

public class QuestTaskElementView : BaseCollectionViewCell
{
	public GameObject QuestContainer;
	public UIButton GoButton;
	public UIButton GiveButton;
	public UIButton ItemActionButton;
	public UILabel ItemActionLabel;
	
	public UISprite TickIcon;
	
	public GameObject StructureContainer;
	public UITexture StructureIcon;
	
	public GameObject ItemContainer;
	public UISprite ItemSprite;
	
	public GameObject RemoveContainer;
	public UITexture RemoveIcon;
	
	public GameObject EventContainer;
	public UITexture EventStructureIcon;
	public UISprite EventSprite;
	
	public GameObject CurrencyContainer;
	public UISprite CurrencySprite;
	
	public GameObject ReadContainer;
	public GameObject TileGroupContainer;
	public GameObject StorageContainer;


	public GameObject ImoContainer;
	public UITexture ImoCharacterIcon;
	public UITexture ImoStructureIcon;

	public UILabel TitleLabel;
	public UILabel QuantityLabel;
	public GameObject FactoryOrderContainer;
	public GameObject SatisfactionContainer;

	public GameObject SelbeTiaQuestContainer;
	public UILabel SelbeTiaQuestTaskTitleLabel;
	public UILabel SelbeTiaQuestTaskDescLabel;
	public UITexture SelbeTiaQuestCharacterIcon;
	public UIButton SelbeTiaQuestGoButton;

	/// <summary>
	/// The cast throws InvalidCastException if the base view model is set to a non-null object of
	/// another type.
	/// </summary>
	public new QuestTaskElementViewModel ViewModel {
		get { return (QuestTaskElementViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();

		// The body reads ViewModel directly in its if tests, so it depends on a view model being
		// set when DelayBind invokes it.
		DelayBind(() =>
		{
			var bindings = this.CreateBindingSet<QuestTaskElementView, QuestTaskElementViewModel>();
			
			// quest type bindings
			bindings.Bind(QuestContainer).To( vm => vm.InitialSelbeTiaQuest).WithConversion(Converters.IsNull);
			bindings.Bind(StructureContainer).To(vm => vm.StructureRating).WithConversion(Converters.NotNull);
			bindings.Bind(ItemContainer).To( vm => vm.Item ).WithConversion(Converters.NotNull);
			bindings.Bind(RemoveContainer).To( vm => vm.RemoveStructureRating ).WithConversion(Converters.NotNull);
			bindings.Bind(EventContainer).To( vm => vm.QuestEventRequirement ).WithConversion(Converters.NotNull);
			bindings.Bind(ReadContainer).To( vm => vm.QuestReadRequirement ).WithConversion(Converters.NotNull);
			bindings.Bind(CurrencyContainer).To( vm => vm.QuestCurrencyRequirement ).WithConversion(Converters.NotNull);
			bindings.Bind(StorageContainer).To( vm => vm.QuestStorageRequirement ).WithConversion(Converters.NotNull);
			bindings.Bind(TileGroupContainer).To( vm => vm.QuestTileGroupRequirement ).WithConversion(Converters.NotNull);
			
			// satisfaction bindings
			bindings.Bind(FactoryOrderContainer).To(vm => vm.DynamicQuestType).WithConversion(Converters.EqualTo, "serve");
			bindings.Bind(SatisfactionContainer).To(vm => vm.DynamicQuestType).WithConversion(Converters.EqualTo, "satisfy");
			bindings.Bind(TileGroupContainer).To( vm => vm.QuestTileGroupRequirement ).WithConversion(Converters.NotNull);
			
			
			// This is set once from the current values rather than bound, so a later change to
			// either property leaves it as it was.
			ImoContainer.SetActive(ViewModel.ImoStructureRating != null || ViewModel.ImoCharacter != null);
			
			// title bindings
			bindings.Bind(TitleLabel).To(vm => vm.TitleLabelText);
			
			// important: ios memory fix
			// must use delayed-binded icon for ios
			
			if (EvdaFen.SystemInfo.SystemMemorySize > 512)
			{
				bindings.Bind(StructureIcon).To(vm => vm.StructureRating.IconPath);
			}
			else
			{
				bindings.Bind(StructureIcon).To(vm => vm.FirstStructureRating.IconPath);
			}
			
			bindings.Bind(ItemSprite).To(vm => vm.Item.ItemSpriteName);
			bindings.Bind(RemoveIcon).To(vm => vm.RemoveStructureRating.IconPath);
			bindings.Bind(EventStructureIcon).To(vm => vm.EventStructureRating.IconPath);
			bindings.Bind(EventStructureIcon.gameObject).To(vm => vm.EventStructureRating).WithConversion(Converters.NotNull);
			bindings.Bind(EventSprite).To(vm => vm.FacilityEvent.IconPath);
			bindings.Bind(EventSprite.gameObject).To(vm => vm.FacilityEvent).WithConversion(Converters.NotNull);
			bindings.Bind(ImoStructureIcon).To(vm => vm.ImoStructureRating.IconPath);
			bindings.Bind(ImoStructureIcon.gameObject).To(vm => vm.ImoStructureRating).WithConversion(Converters.NotNull);
			// The coin icon is used only when RequireCoin is above zero. A RequireCoin of zero or
			// less falls to the gem icon.
			bindings.Bind(CurrencySprite).To("If(QuestCurrencyRequirement.RequireCoin > 0, 'icon_coin','icon_gem')");
			// The empty-string fallback is used when the path cannot be resolved, for example
			// while ImoCharacter is null.
			bindings.Bind(ImoCharacterIcon).To(vm => vm.ImoCharacter.IconPath).WithFallback(string.Empty);
			bindings.Bind(ImoCharacterIcon.gameObject).To(vm => vm.ImoCharacter).WithConversion(Converters.NotNull);
			
			// quantity bindings
			if (ViewModel.UserQuestItemRequirement != null || ViewModel.DynamicQuestType == "give")
			{
				// The count is red while below the target and green otherwise; Current 3 of
				// Require 5 gives "[FF0000]3/5". Here the raw count is shown, so 7 of 5 reads 7/5,
				// and the label hides once TaskDone is true.
				bindings.Bind(QuantityLabel).To("Format('{0}{1}/{2}', If(CurrentQuantity < RequireQuantity, '[FF0000]', '[43BF00]'), CurrentQuantity, RequireQuantity)");
				bindings.Bind(QuantityLabel.gameObject).To(vm => vm.TaskDone).WithConversion(Converters.Not);
			}
			else if (ViewModel.QuestCurrencyRequirement != null || ViewModel.QuestReadRequirement != null)
			{
				// Currency and read tasks show no count at all.
				QuantityLabel.gameObject.SetActive(false);
			}
			else
			{
				// Unlike the give case, the shown count is capped at the target: Current 7 of
				// Require 5 gives "[43BF00]5/5".
				bindings.Bind(QuantityLabel).To("Format('{0}{1}/{2}', If(CurrentQuantity < RequireQuantity, '[FF0000]', '[43BF00]'), Min(RequireQuantity, CurrentQuantity), RequireQuantity)");
			}
			
			// buttons bindings
			if (ViewModel.TaskDone == false)
			{
				// Commands are bound only for a task not done at bind time. ItemActionButton runs
				// GoCommand, not GiveCommand, yet it is gated by HideGiveButton.
				if (ViewModel.HideGoButton == false)
					bindings.Bind(GoButton).To(vm => vm.GoCommand);
				
				if (ViewModel.HideGiveButton == false)
				{
					bindings.Bind(ItemActionButton).To(vm => vm.GoCommand);
					bindings.Bind(GiveButton).To(vm => vm.GiveCommand);
				}
			}
			
			// tick animation
			if (ViewModel.IsQuestProgressed && ViewModel.TaskDone)
			{
				// The tick starts at zero scale so the last step of the sequence can grow it to
				// full size.
				TickIcon.transform.localScale = new Vector3(0,0,0);
				
				// Timing: 0.5 s wait, 0.4 s button shrink, 0.1 s wait, 0.4 s tick grow, which is
				// 1.4 s in all. If both buttons are hidden, no shrink is appended and the total is
				// 1.0 s.
				Sequence buttonRemoveSeq = new Sequence();
				buttonRemoveSeq.AppendInterval(0.5f);
				
				if (ViewModel.HideGoButton == false)
				{
					buttonRemoveSeq.Append(
						HOTween.To(this.GoButton.transform, 0.4f,
						           new TweenParms().
						           Prop("localScale", new Vector3(0, 0, 0))
						           .Ease(EaseType.EaseOutBounce, 1)
					            ));
					
					// When Go is the button that animates, Give is hidden at once. The else branch
					// does the reverse.
					this.GiveButton.gameObject.SetActive(false);
				}
				else if (ViewModel.HideGiveButton == false)
				{
					buttonRemoveSeq.Append(
						HOTween.To(this.GiveButton.transform, 0.4f,
						           new TweenParms().
						           Prop("localScale", new Vector3(0, 0, 0))
						           .Ease(EaseType.EaseOutBounce, 1)
					            ));
					
					this.GoButton.gameObject.SetActive(false);
				}
				
				buttonRemoveSeq.AppendInterval(0.1f);
				
				buttonRemoveSeq.Append(
							HOTween.To(this.TickIcon.transform, 0.4f,
							           new TweenParms().
							           Prop("localScale", new Vector3(1, 1, 1))
							           .Ease(EaseType.EaseOutBack, 2.5f)
						            ));
				
				buttonRemoveSeq.Play();
				
				// The item action button is hidden at once, without animating.
				ItemActionButton.gameObject.SetActive(false);
			}
			else
			{
				// memory release
				var allParticleSystem = this.GetComponentsInChildren<ParticleSystem>();
				// This branch also covers tasks that were already done before this view appeared.
				// Passing true clears and stops the child particle systems as well.
				foreach (var ps in allParticleSystem)
				{
					ps.Clear(true);
					ps.Stop(true);
				}
				
					
				bindings.Bind(GoButton).For("isEnabled").To(vm => vm.ShowQuestReadGo);
				// These visibility bindings are expressions, so unlike the command bindings above
				// they follow later changes to TaskDone and the hide flags.
				bindings.Bind(GoButton.gameObject).To("(TaskDone == false) && (HideGoButton == false)");
				bindings.Bind(GiveButton.gameObject).To("(TaskDone == false) && (HideGiveButton == false)");
				bindings.Bind(ItemActionButton.gameObject).To("(TaskDone == false) && (HideGiveButton == false) && (ShowItemActionButton == true)");
				
				// With no item action button, Give moves to a y of 0 and keeps its x and z.
				if (ViewModel.ShowItemActionButton == false)
					GiveButton.transform.localPosition = new Vector3(GiveButton.transform.localPosition.x, 0 , GiveButton.transform.localPosition.z);
				
				if (ViewModel.Structure != null)
				{
					// NeedBuild takes precedence over the structure type. If no case matches, the
					// label keeps the text it already had.
					if (ViewModel.NeedBuild)
					{
						ItemActionLabel.text = "Build";
					}
					else if (ViewModel.Structure is Resource)
					{
						ItemActionLabel.text = "Search";
					}
					else if (ViewModel.Structure is Factory)
					{
						ItemActionLabel.text = "Craft";
					}
				}
				
				// Here the tick follows TaskDone. In the animated branch it is shown by scaling
				// instead.
				bindings.Bind(TickIcon.gameObject).To(vm => vm.TaskDone);
			}

			bindings.Bind(SelbeTiaQuestContainer).To(vm => vm.InitialSelbeTiaQuest).WithConversion(Converters.NotNull);
			bindings.Bind(SelbeTiaQuestCharacterIcon).To(vm => vm.Character.IconPath);
			bindings.Bind(SelbeTiaQuestTaskTitleLabel).To(vm => vm.InitialSelbeTiaQuest.TaskTitle);
			bindings.Bind(SelbeTiaQuestTaskDescLabel).To(vm => vm.InitialSelbeTiaQuest.TaskDesc);
			bindings.Bind(SelbeTiaQuestGoButton).To(vm => vm.GoCommand);

			// Apply must come after every Bind call. Bindings declared after this point would not
			// take effect.
			bindings.Apply();
		});
	}

	/// <summary>
	/// Adds no cleanup of its own and passes the call on to the base class.
	/// </summary>
	protected override void Dispose (bool disposing)
	{
		if (disposing)
		{

		}

		base.Dispose (disposing);
	}
}
