/*
 * Binds a view model's list of user structures to a collection view, publishes the list's loading
 * progress as messages and runs a view model command once loading completes. A collection source
 * picks a registered cell template for each item by its view model type, and also creates hidden
 * info and edit views under the collection view. A market slot cell binds its containers and
 * buttons to the slot's status and commands, and plays xp and coin collect effects when its view
 * model raises the matching requests.
 */
using EvdaFen.MvvmCross.Binding.Unity.Views;
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;
using LanteFen.Interactivity;
using Cirrious.CrossCore.Unity.Views;
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.Unity.Views;
using System.ComponentModel;
using LanteFen.Messages;

[MvxUnityView("Views/UserStructureListView")]
public class UserStructureListView : BaseCollectionViewController
{

	public UICollectionView List;
	
	public new UserStructureListViewModel ViewModel
	{
		get
		{
			return (UserStructureListViewModel)base.ViewModel;
		}
		set
		{
			base.ViewModel = value;
		}
	}
	
	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();
		
		// Create binding
		var bindingSet = this.CreateBindingSet<UserStructureListView, UserStructureListViewModel>();
		
		// The source must exist before the binding set can bind to it, and the collection view
		// draws its cells through it.
		var bindingSource = new UserStructureSource(List);

		List.Source = bindingSource;
		// These handlers are detached in OnListProgressCompleted and again in Dispose.
		List.ProgressChanged += OnListProgressChanged;
		List.ProgressCompleted += OnListProgressCompleted;

		// The source's items follow the view model's List, so cells are created from whatever that
		// list holds.
		bindingSet
			.Bind(bindingSource)
			.To(vm => vm.List);
		bindingSet.Apply();

		// Complete progress immediately if we have no data
		if (ViewModel.List.Count == 0)
		{
			// With an empty list the completion handler is called directly at 100 percent, so the
			// handlers are detached, progress 1 is published and OnListCompletedCommand still
			// runs.
			OnListProgressCompleted(this, new ProgressChangedEventArgs(100, null));
		}
	}

	void OnListProgressChanged(object sender, ProgressChangedEventArgs e)
	{
		// Percent is scaled to a fraction, for example 50 becomes 0.5.
		PublishProgress(e.ProgressPercentage / 100f);
	}

	void OnListProgressCompleted(object sender, ProgressChangedEventArgs e)
	{
		// Both handlers are detached before publishing, so later events from List no longer reach
		// this view.
		List.ProgressChanged -= OnListProgressChanged;
		List.ProgressCompleted -= OnListProgressCompleted;
		PublishProgress(1f);

		ViewModel.OnListCompletedCommand.Execute(null);
	}

	private void PublishProgress(float progress)
	{
		// This name tags each progress message published by this list.
		const string process = "UserStructureList";
		var progressMessage = new ProgressMessage(this)
		{
			Process = process,
			Progress = progress
		};
		Publish(progressMessage);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Detaching a handler that is no longer attached leaves a standard C# event unchanged,
			// so this is harmless after completion already removed them.
			List.ProgressChanged -= OnListProgressChanged;
			List.ProgressCompleted -= OnListProgressCompleted;
		}
		base.Dispose(disposing);
	}
}

public class UserStructureSource : MvxCollectionViewSource
{
	// other views
	public StructureInfoView InfoView;
	public StructureEditView EditView;
	
	public UserStructureSource(UICollectionView collectionView) : base(collectionView)
	{
		// Each template is registered under its cell type's Name, and GetOrCreateCellFor must
		// dequeue with exactly that string.
		collectionView.RegisterTemplateForCell("Views/Structures/ResourceView", typeof(ResourceView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/FacilityView", typeof(FacilityView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/FactoryView", typeof(FactoryView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/DecorationView", typeof(DecorationView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/HouseView", typeof(HouseView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/ImoStructureView", typeof(ImoStructureView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/LandmarkView", typeof(LandmarkView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/ObstacleView", typeof(ObstacleView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/PierView", typeof(PierView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/MarketView", typeof(MarketView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/CasinoView", typeof(CasinoView).Name);
		collectionView.RegisterTemplateForCell("Views/Structures/OrderBoardView", typeof(OrderBoardView).Name);

		// add other views
		var structureInfoViewPrefab = Resources.Load("Views/StructureInfoView", typeof(GameObject)) as GameObject;
		// The prefab is instantiated as a child of the collection view's game object.
		var structureInfoViewObject = NGUITools.AddChild(collectionView.gameObject, structureInfoViewPrefab);
		InfoView = structureInfoViewObject.GetComponent<StructureInfoView>();
		// Both extra views start inactive.
		structureInfoViewObject.SetActive(false);

		var structureEditViewPrefab = Resources.Load("Views/StructureEditView", typeof(GameObject)) as GameObject;
		var structureEditViewObject = NGUITools.AddChild(collectionView.gameObject, structureEditViewPrefab);
		EditView = structureEditViewObject.GetComponent<StructureEditView>();
		structureEditViewObject.SetActive(false);
	}
	
	protected override UICollectionViewCell GetOrCreateCellFor(UICollectionView collectionView, IndexPath indexPath, object item)
	{
		// The checks run in order and the first match wins, so a view model type deriving from one
		// listed earlier would get that earlier template; a ResourceViewModel item, for example,
		// gives "ResourceView" and dequeues the cell registered in the constructor.
		var template = string.Empty;
		
		// Switch based on the ViewModel type.
		if (item is ResourceViewModel)
		{
			template = "ResourceView";
		}
		else if (item is FacilityViewModel)
		{
			template = "FacilityView";
		}
		else if (item is FactoryViewModel)
		{
			template = "FactoryView";
		}
		else if (item is DecorationViewModel)
		{
			template = "DecorationView";
		}
		else if (item is HouseViewModel)
		{
			template = "HouseView";
		}
		else if (item is LandmarkViewModel)
		{
			template = "LandmarkView";
		}
		else if (item is ObstacleViewModel)
		{
			template = "ObstacleView";
		}
		else if (item is PierViewModel)
		{
			template = "PierView";
		}
		else if(item is ImoStructureViewModel)
		{
			template = "ImoStructureView";
		}
		else if(item is MarketViewModel)
		{
			template = "MarketView";
		}
		else if(item is CasinoViewModel)
		{
			template = "CasinoView";
		}
		else if(item is OrderBoardViewModel)
		{
			template = "OrderBoardView";
		}
		else
		{
			// A null item fails every check and reaches this line, where GetType throws a
			// NullReferenceException rather than this ArgumentException.
			throw new System.ArgumentException("Unknown UserStructure of Type " + item.GetType().Name);
		}
		
		return collectionView.DequeueReusableCell(template, indexPath);
	}
}

public class UserMarketSlotView : BaseCollectionViewCell
{
	public GameObject MarketSlotContainer;
	public GameObject ItemContainer;
	public UISprite ItemSprite;
	public UIButton CollectButton;
	public UISprite CollectItemSprite;
	public UILabel ItemQuantityLabel;
	public UIButton SellItemButton;
	public UIButton BuySlotButton;
	public UILabel BuySlotLabel;
	
	public GameObject EarnXpEffectPrefab;
	public GameObject EarnCoinEffectPrefab;
	public GameObject EarnTextEffectPrefab;

	/// <summary>
	/// Casts the base view model, so a view model of another type throws on read.
	/// </summary>
	public new UserMarketSlotViewModel ViewModel
	{
		get
		{ 
			return (UserMarketSlotViewModel)base.ViewModel; 
		}
		set{ base.ViewModel = value; }
	}

	/// <summary>
	/// Bound to the view model's request properties; raising a request calls the matching Show
	/// method.
	/// </summary>
	public InteractionRequestTrigger DisplayCollectXpTrigger = new InteractionRequestTrigger();
	public InteractionRequestTrigger DisplayCollectCoinTrigger = new InteractionRequestTrigger();

	protected override void Awake() 
	{
		base.Awake();
		
		
		// Create binding
		this.DelayBind(() => 
			{
				// This runs from the deferred bind action rather than directly in Awake.
				var bindingSet = this.CreateBindingSet<UserMarketSlotView, UserMarketSlotViewModel>();
				bindingSet.Bind(MarketSlotContainer).To(vm => vm.ShowMarketSlot);
				// Status decides which part is shown: "occupied" shows the item, "collectable" the
				// collect button, "empty" the sell button and "locked" the buy button.
				bindingSet.Bind(ItemContainer).To(vm => vm.UserMarketSlot.Status).WithConversion("EqualTo", "occupied");
				bindingSet.Bind(CollectButton).To(vm => vm.CollectCommand);
				bindingSet.Bind(CollectButton.gameObject).To(vm => vm.UserMarketSlot.Status).WithConversion("EqualTo", "collectable");
				bindingSet.Bind(ItemSprite).To(vm => vm.Item.ItemSpriteName);
				bindingSet.Bind(ItemSprite.gameObject).To(vm => vm.Item).WithConversion("NotNull");
				bindingSet.Bind(CollectItemSprite).To(vm => vm.Item.ItemSpriteName);
				// A quantity of 3 is shown as "x3".
				bindingSet.Bind(ItemQuantityLabel).To(vm => vm.UserMarketSlot.Quantity).WithConversion(Converters.StringFormat, "x{0}");
				bindingSet.Bind(SellItemButton.gameObject).To(vm => vm.UserMarketSlot.Status).WithConversion("EqualTo", "empty");
				bindingSet.Bind(SellItemButton).To(vm => vm.SellItemCommand);
				// This uses a text binding expression; a BuyGem of 50 shows "[gem] 50".
				bindingSet.Bind(BuySlotLabel).To("Format('[gem] {0}', MarketSlot.BuyGem)");
				bindingSet.Bind(BuySlotButton.gameObject).To(vm => vm.UserMarketSlot.Status).WithConversion("EqualTo", "locked");
				bindingSet.Bind(BuySlotButton).To(vm => vm.BuySlotCommand);
				
				// The weak subscriptions are handed to the cell for disposal so they end when the
				// cell does.
				AddDisposable(DisplayCollectXpTrigger.WeakSubscribe(ShowCollectXpEffect));
				bindingSet.Bind(DisplayCollectXpTrigger).To(vm => vm.DisplayCollectXpRequest);
				AddDisposable(DisplayCollectCoinTrigger.WeakSubscribe(ShowCollectCoinEffect));
				bindingSet.Bind(DisplayCollectCoinTrigger).To(vm => vm.DisplayCollectCoinRequest);
				
				bindingSet.Apply();
			});
	}

	void ShowCollectXpEffect(object sender, InteractionRequestedEventArgs e)
	{
		// The request context must be a CollectEffect<int>; any other type throws
		// InvalidCastException.
		var collectInfo = (CollectEffect<int>)e.Context;
		
		// The effect starts at the collect button and heads for the tagged xp icon inside the
		// tagged overlay; the text is offset 8 units down, while coin uses 8 up.
		collectInfo.CreateAfterEffect(new CollectEffectSettings<int>
		{
			Source = CollectButton.gameObject,
			Target = GameObject.FindGameObjectWithTag("MainMenuXpIcon"),
			TargetContainer = GameObject.FindGameObjectWithTag("UIEffectOverlay"),
			AfterEffectPrefab = EarnXpEffectPrefab,
			TextAfterEffectPrefab = EarnTextEffectPrefab,
			TextPositionOffsetY = -8,
			OnTextAfterEffectCreated = (effectGameObject, effect) => 
			{
				// A value of 25 shows "Xp +25" on the first label found in the text effect.
				effectGameObject.GetComponentInChildren<UILabel>().text = "Xp +" + effect.Value;
			}
		});
	}
	
	void ShowCollectCoinEffect(object sender, InteractionRequestedEventArgs e)
	{
		var collectInfo = (CollectEffect<int>)e.Context;
		
		collectInfo.CreateAfterEffect(new CollectEffectSettings<int>
		{
			Source = CollectButton.gameObject,
			Target = GameObject.FindGameObjectWithTag("MainMenuCoinIcon"),
			TargetContainer = GameObject.FindGameObjectWithTag("UIEffectOverlay"),
			AfterEffectPrefab = EarnCoinEffectPrefab,
			TextAfterEffectPrefab = EarnTextEffectPrefab,
			TextPositionOffsetY = 8,
			OnTextAfterEffectCreated = (effectGameObject, effect) => 
			{
				// A value of 40 shows "Coin +40".
				effectGameObject.GetComponentInChildren<UILabel>().text = "Coin +" + effect.Value;
			}
		});
	}
}
