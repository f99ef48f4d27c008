/*
 * Drives a modal factory crafting panel by binding three collection views, the craft item details
 * and the craft, rush, boost and close controls to a FactoryPanelViewModel, then sliding the top
 * and bottom containers into place. Weak subscriptions to the view model's CurrentItem and
 * IsCrafting and to the slot's Status re-run handlers that fade the craft panel, fly a
 * crafted-item effect to its target and toggle the slot's progress widgets. FixedUpdate refreshes
 * the rush gem cost and remaining-time labels while the slot's status is "started". During the
 * crafting tutorial, closing is refused until the user's factory holds an Ice item.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;

using LanteFen.ViewModels;
using LanteFen.Models.DB;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using LanteFen.Models;
using LanteFen.Messages;

[MvxUnityView("Views/UserInterfaces/FactoryPanelView")]
public class FactoryPanelView : BaseCollectionViewController, IMvxModalUnityView
{
    public UIButton CloseButton;
    public UICollectionView UserFactorySlotList;
    public UICollectionView ItemCraftRecipeList;
    public UICollectionView ItemCraftMaterialList;

    public GameObject TopContainer;
    public GameObject BottomContainer;

    public UIPanel FactorySlotPanel;
    public UISprite HeaderSprite;

    public UISprite FactorySlotItemSprite;
    public UILabel FactorySlotTimerLabel;
    public UIButton FactorySlotRushButton;
    public UILabel FactorySlotRushGemLabel;
    public List<GameObject> FactoryCraftDisplayList;
    public UIPanel CraftPanel;
    public GameObject AnimeContainer;
    public UISprite CraftItemSprite;
    public UILabel CraftItemNameLabel;
    public UILabel CraftPeriodLabel;
    public UILabel CraftQuantityLabel;
    public UIGrid ItemMaterialGrid;
    public UIButton CraftButton;
    public UILabel CraftLabel;
    public UISprite BackgroundIndicator;
    public UIButton BoostButton;
    public UILabel SelectLabel;
    public UIGrid RecipeGrid;

    public GameObject EffectPrefab;    
    public GameObject EffectContainer;

    /// <summary>
    /// Reset on each load and set once the close animation begins.
    /// </summary>
    private bool _isClosing = false;

    /// <summary>
    /// Flight time in seconds for the effect spawned by OnCrafting.
    /// </summary>
    private float AnimationTime = 0.75f;

    /// <summary>
    /// Typed view of the base view model; the cast throws if a view model of another type is
    /// assigned.
    /// </summary>
    public new FactoryPanelViewModel ViewModel
    {
        get { return (FactoryPanelViewModel) base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void ViewDidLoad()
    {
        _isClosing = false;

        base.ViewDidLoad();

        var set = this.CreateBindingSet<FactoryPanelView, FactoryPanelViewModel>();

        var slotSource = new MvxCollectionViewSource(UserFactorySlotList);
        UserFactorySlotList.Source = slotSource;
        set.Bind(slotSource).To(vm => vm.SlotList);

        var recipeSource = new MvxCollectionViewSource(ItemCraftRecipeList);
        ItemCraftRecipeList.Source = recipeSource;
        set.Bind(recipeSource).To(vm => vm.RecipeList);

        var materialSource = new MvxCollectionViewSource(ItemCraftMaterialList);
        ItemCraftMaterialList.Source = materialSource;
        set.Bind(materialSource).To(vm => vm.MaterialList);

        set.Bind(CraftItemSprite).To(vm => vm.CurrentItem.ItemSpriteName);
        set.Bind(CraftItemNameLabel).To(vm => vm.CurrentItem.ItemName);
        // The expression formats CurrentItemCraftTime through the TimerText converter and prefixes
        // "[timer] ".
        set.Bind(CraftPeriodLabel).To("Format('[timer] {0}',TimerText(CurrentItemCraftTime))");
        // A quantity of 3 shows as "x3"; the fallback leaves the label empty when the path cannot
        // be resolved.
        set.Bind(CraftQuantityLabel).To(vm => vm.CurrentItemCraftRecipe.Quantity).WithConversion(Converters.StringFormat, "x{0}").WithFallback(string.Empty);
        set.Bind(FactorySlotItemSprite).To(vm => vm.FactorySlotItem.ItemSpriteName);
        set.Bind(FactorySlotRushButton).To(vm => vm.FactorySlotRushCommand);
        set.Bind(CraftButton).To(vm => vm.CheckCraftCommand);
        set.Bind(CloseButton).To(vm => vm.CloseCommand);
        set.Bind(SelectLabel).To(vm => vm.RecipeText);
        set.Bind(CraftLabel).To(vm => vm.CraftingText);
        set.Bind(BoostButton).To(vm => vm.ShowUniversityPanelCommand);
        set.Bind(BoostButton.gameObject).To(vm => vm.ShowBoostButton);
        set.Apply();

        // Assigned after Apply, so this text replaces what the CraftingText binding just set,
        // until that property next changes.
        if (ViewModel.UserFactorySlot.Status == "started")
        {
            CraftLabel.text = (ViewModel.FactorySlotRecipe != null && ViewModel.FactorySlotRecipe.ItemCraftText !=  null) ? ViewModel.FactorySlotRecipe.ItemCraftText : string.Empty;
        }
        
        // If Structure is not a Factory, the as-cast yields null and reading RecipeText throws.
        SelectLabel.text = (ViewModel.Structure as Factory).RecipeText;

        HeaderSprite.spriteName = ViewModel.StructureRating.StructureSpriteName;

        // Starts hidden; the slide-in completion calls OnCurrentItemUpdated(false), which shows it
        // instantly if an item is already selected.
        CraftPanel.alpha = 0;
        CraftPanel.gameObject.SetActive(false);

        // From tweens start the containers 100 units above and below their laid-out positions and
        // move them back over 0.4 seconds.
        HOTween.From(TopContainer.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0, 100, 0)));
        // Work that must wait until the panel has settled runs in this completion callback.
        HOTween.From(BottomContainer.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0, -100, 0)).OnComplete(data =>
        {
            if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
            {
                // Invoke calls the method by name after a 0.01-second delay, so the dialog opens
                // on a later frame.
                Invoke("ShowTutorialDialog", 0.01f);
            }
            OnCurrentItemUpdated(false);            
            ViewModel.UpdateGameCommand.Execute(null);
        }));
        
        // Registered as disposables so the subscriptions end when the view is disposed.
        AddDisposable(ViewModel.WeakSubscribe(()=> ViewModel.CurrentItem, OnCurrentItemUpdated));
        AddDisposable(ViewModel.WeakSubscribe(()=> ViewModel.IsCrafting, OnCrafting));

        // Centres the recipe row by shifting it left by half the span between the first and last
        // cell, e.g. 3 recipes with cellWidth 100 move it 100 units left.
        RecipeGrid.transform.localPosition = new Vector3(RecipeGrid.transform.localPosition.x - (ViewModel.RecipeList.Count-1) * RecipeGrid.cellWidth / 2f, RecipeGrid.transform.localPosition.y, RecipeGrid.transform.localPosition.z);

        // Syncs the widgets once with the current status before subscribing to later changes.
        UpdateFactorySlot(false);
        AddDisposable(ViewModel.UserFactorySlot.WeakSubscribe(()=> ViewModel.UserFactorySlot.Status, UpdateFactorySlot));
    }

    void ShowTutorialDialog()
    {
        Publish(new TutorialDialogMessage(this)
        {
            TutorialDialogName = "FactoryCrafting2"
        });
    }
    
	/// <summary>
	/// In the tutorial, closing is only allowed once an Ice item exists, and then a dialog message
	/// flags the close; otherwise the click is ignored.
	/// </summary>
	void OnCloseButtonClick(GameObject go)
	{
        if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
        {
            // Assumes GetItem("Ice") returns an item; a null result would throw here.
            if (ViewModel.UserModel.GetUserFactoryItemByItemId(ViewModel.UserModel.GetItem("Ice").ItemId) != null)
            {
                Publish(new TutorialDialogMessage(this)
                {
                    ClosePanel = true
                });
            }
            else
            {
                return;
            }
        }

		_isClosing = true;
        ViewModel.IMvxSound.Play("ClosePanel");
        // Stops any running alpha fade so it cannot fight the fade-out below.
        HOTween.Kill(CraftPanel);
        // Animate each GameObject
        HOTween.To(CraftPanel, 0.3f, new TweenParms().Prop("alpha", 0f));
        HOTween.To(TopContainer.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0, 100, 0)));
        HOTween.To(BottomContainer.transform, 0.4f, new TweenParms().Prop("localPosition", new Vector3(0, -100, 0)));
	}

    /// <summary>
    /// Spawns an effect showing the current craft sprite and flies it from the effect container to
    /// the crafted item's destination.
    /// </summary>
    void OnCrafting(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        Debug.Log("OnCrafting");
        GameObject fxContainer = NGUITools.AddChild(EffectContainer, EffectPrefab);
        UISprite sprite = fxContainer.GetComponentInChildren<UISprite>();
        if(sprite != null)
        {
            sprite.spriteName = CraftItemSprite.spriteName;
        }

        // Targets the position the view model supplies, or the factory slot's sprite when the item
        // is crafted into the default slot.
        Vector3 position = ViewModel.CraftItemSpritePosition;
        if(ViewModel.UserFactorySlot != null && ViewModel.CraftToDefault)
        {
            Debug.Log("Flying to default slot");
            position = FactorySlotItemSprite.transform.position;
        }

        // Captured now so the completion updates the slot that was crafting when the flight began,
        // even if CurrentCrafting changes meanwhile.
        UserFactorySlotViewModel craftingSlot = ViewModel.CurrentCrafting;

        // X eases out while Y moves linearly, so the effect follows a curved path; the two extra
        // arguments reach the completion as data.parms.
        HOTween.To(fxContainer.transform, AnimationTime, new TweenParms()
                   .Prop("position", new PlugVector3X(position.x, EaseType.EaseOutQuad, false))
                   .Prop("position", new PlugVector3Y(position.y, EaseType.Linear, false)).OnComplete(
                        this.RemoveCollectItemButton, fxContainer.gameObject, craftingSlot));
    }

    /// <summary>
    /// Expects parms as [effect object, slot view model], in the order given to OnComplete.
    /// </summary>
    void RemoveCollectItemButton(TweenEvent data)
    {
        GameObject.Destroy(((object[])data.parms)[0] as GameObject);
        ViewModel.UpdateSlotVM(((object[])data.parms)[1] as UserFactorySlotViewModel);
    }

    void OnCurrentItemUpdated(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        OnCurrentItemUpdated(true);
    }

    /// <summary>
    /// Shows the craft panel when an item is selected and the select prompt otherwise, fading over
    /// 0.5 seconds only when withAnimation is true.
    /// </summary>
    void OnCurrentItemUpdated(bool withAnimation)
    {
        if (ViewModel.CurrentItem != null)
        {
            SelectLabel.gameObject.SetActive(false);
            CraftPanel.gameObject.SetActive(true);
            if (withAnimation)
            {
                AnimeContainer.transform.localScale = Vector3.one;
                CraftPanel.alpha = 0;
                // Kills any fade still running so this fade-in starts from zero.
                HOTween.Kill(CraftPanel);
                HOTween.To(CraftPanel, 0.5f, new TweenParms().Prop("alpha", 1f));
            }
            else
            {
                CraftPanel.alpha = 1;
                AnimeContainer.transform.localScale = Vector3.one;
            }

            ItemMaterialGrid.Reposition();
            // Same centring as the recipe row, applied after Reposition so the material count
            // matches the laid-out cells.
            ItemMaterialGrid.transform.localPosition = new Vector3(-(ViewModel.MaterialList.Count-1) * ItemMaterialGrid.cellWidth / 2f, ItemMaterialGrid.transform.localPosition.y, ItemMaterialGrid.transform.localPosition.z);

            // A green circle marks an item that can be crafted now; a white circle marks one that
            // cannot.
            if(ViewModel.CanCraftCurrentItem)
            {
                BackgroundIndicator.spriteName = "green_circle2";
            }
            else
            {
                BackgroundIndicator.spriteName = "white_circle";
            }
        }
        else
        {
            SelectLabel.gameObject.SetActive(true);
            
            if(withAnimation)
            {
                CraftPanel.alpha = 1;
                HOTween.Kill(CraftPanel);
                // Deactivation waits for the fade to finish so the fade-out stays visible.
                HOTween.To(CraftPanel, 0.5f, new TweenParms().Prop("alpha", 0f).OnComplete(data=>{   
                    CraftPanel.gameObject.SetActive(false);
                }));
            }
            else
            {
                CraftPanel.alpha = 0;
                CraftPanel.gameObject.SetActive(false);
            }

        }
    }

    void UpdateFactorySlot(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        UpdateFactorySlot(true);
    }

    /// <summary>
    /// Shows each craft-progress widget only while the slot's status is "started".
    /// </summary>
    void UpdateFactorySlot(bool withAnimation)
    {
        foreach(GameObject go in FactoryCraftDisplayList)
        {
            NGUITools.SetActive(go, ViewModel.UserFactorySlot.Status == "started");
        }
    }
    

    /// <summary>
    /// Runs only when the view model, slot, recipe and item are all present and the slot is
    /// started.
    /// </summary>
    void FixedUpdate()
    {   
        if(ViewModel != null && ViewModel.UserFactorySlot != null && ViewModel.FactorySlotRecipe != null && ViewModel.FactorySlotItem != null && ViewModel.UserFactorySlot.Status == "started")
        {
            float process = 1f;
            // Requiring a positive duration avoids division by zero; a zero-length slot counts as
            // complete.
            if (ViewModel.UserFactorySlot.EndGameTime - ViewModel.UserFactorySlot.StartGameTime > 0)
            {
                process = (float)Math.Min ((ViewModel.UserModel.CurrentGameTime - ViewModel.UserFactorySlot.StartGameTime) 
                          / (ViewModel.UserFactorySlot.EndGameTime - ViewModel.UserFactorySlot.StartGameTime), 1f);
            }
            // The rush cost scales with the work left, e.g. RushGem 10 at progress 0.35 gives
            // ceil(6.5) = 7 gems.
            FactorySlotRushGemLabel.text = "Rush [gem] "+((int)Math.Ceiling(ViewModel.FactorySlotRecipe.RushGem * (1f - ViewModel.UserFactorySlot.ProcessProgress))).ToString();
            // Remaining time is the end time minus the current game time, formatted by
            // TimerTextConverter with parameter 2.
            FactorySlotTimerLabel.text = "[timer] "+(string)new TimerTextConverter().Convert(ViewModel.UserFactorySlot.EndGameTime - ViewModel.UserModel.CurrentGameTime, typeof(string), 2, null);
        }
        
    }

}
