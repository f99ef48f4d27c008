/*
 * A collection cell that shows one level-up reward as a structure, an item or a character,
 * choosing by which references the view model holds. Binding waits until a view model exists; it
 * then hides the other two containers, binds the chosen one's labels and icons, and raises the
 * depth of nested panels by the depth of the nearest enclosing panel. Update spins the rotate
 * effect every frame.
 */
using LanteFen;
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using LanteFen.ViewModels;
using LanteFen.Models.DB;
using EvdaFen.MvvmCross.Binding.Unity.Views;




public class LevelUpElementView : BaseCollectionViewCell
{
	public GameObject StructureContainer;
	public GameObject ItemContainer;
	public GameObject CharacterContainer;

	public UITexture StructureIcon;
	public UILabel StructureName;
	public GameObject IncrementSprite;

	public UISprite ItemSprite;
	public UILabel ItemName;

	public UITexture CharacterIcon;
	public UILabel CharacterName;

	public GameObject RotateEffect;

	/// <summary>
	/// The cast throws InvalidCastException if the base holds a view model of another type.
	/// </summary>
	new public LevelUpElementViewModel ViewModel 
	{
		get { return (LevelUpElementViewModel)base.ViewModel; } 
		set { base.ViewModel = value; }
	}

	protected override void Awake() 
	{
		base.Awake();
		// Deferred because DelayedBind reads ViewModel fields to decide which container to show,
		// so they must be set first.
		this.DelayBind(new System.Action(this.DelayedBind));
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	private void Update()
	{
		// Turns 2 degrees per frame, so speed follows frame rate: at 60 frames per second that is
		// 120 degrees per second.
		this.RotateEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, this.RotateEffect.transform.localEulerAngles.z - 2.0f);
	}

	void DelayedBind()
	{
		var bindingSet = this.CreateBindingSet<LevelUpElementView, LevelUpElementViewModel>();

		// Structure wins whenever both Structure and StructureRating are set, even if Item or
		// Character is also set. If none of the three cases match, all containers stay active and
		// nothing is bound.
		if(ViewModel.Structure != null && ViewModel.StructureRating != null)
		{
			ItemContainer.SetActive(false);
			CharacterContainer.SetActive(false);


			bindingSet.Bind(StructureName)
				.To(vm => vm.Structure.DisplayName);

			bindingSet.Bind(StructureIcon)
				.To(vm => vm.StructureRating.IconPath);

			bindingSet.Bind(IncrementSprite)
				.To(vm => vm.StructureCountIncrement);
		}


		else if(ViewModel.Item != null)
		{
			StructureContainer.SetActive(false);
			CharacterContainer.SetActive(false);

			bindingSet.Bind(ItemName)
				.To(vm => vm.Item.ItemName);

			bindingSet.Bind(ItemSprite)
				.To(vm => vm.Item.ItemSpriteName);
		}
		else if (ViewModel.Character != null)
		{
			StructureContainer.SetActive(false);
			ItemContainer.SetActive(false);

			bindingSet.Bind(CharacterName)
				.To(vm => vm.Character.DisplayName);
			
			bindingSet.Bind(CharacterIcon)
				.To(vm => vm.Character.IconPath);
		}

		bindingSet.Apply();

		// Walks up from the direct parent and stops at the first ancestor carrying a UIPanel.
		UIPanel panel = null;
		Transform parent = this.transform.parent;
		while(parent != null)
		{
			panel = parent.GetComponent<UIPanel>();
			if(panel == null)
			{
				parent = parent.parent;
				continue;
			}
			break;
		}
		if(panel != null)
		{
			// Inactive children are included. Each nested panel is shifted by the ancestor's
			// depth, e.g. a child at depth 2 under a panel at depth 10 becomes 12, so it draws
			// above that panel.
			UIPanel[] componentsInChildren = base.GetComponentsInChildren<UIPanel>(true);
			for(int i = 0; i < componentsInChildren.Length; i++)
			{
				UIPanel uipanel = componentsInChildren[i];
				uipanel.depth += panel.depth;
			}
		}
	}
}
