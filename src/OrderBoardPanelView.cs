/*
 * Runs a modal order-board panel in a Unity NGUI scene. ViewDidLoad binds the order list, the
 * current order, its required items, the cooldown and the buttons to OrderBoardPanelViewModel. It
 * then watches two view-model properties, places a character through published messages and starts
 * the entry animation. The close handler is attached only when the entry tween completes, and
 * CloseCommand runs only after the exit fade finishes. _addedCharacterId is shared by the add and
 * remove steps and by the idle coroutine, which loops by restarting itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Cirrious.MvvmCross.Unity.Views;
using UnityEngine;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity;
using Cirrious.MvvmCross.Binding.Unity;
using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using Cirrious.CrossCore.Unity.Views;
using Holoville.HOTween;

[MvxUnityView("Views/UserInterfaces/OrderBoardPanelView")]
public class OrderBoardPanelView : BaseCollectionViewController, IMvxModalUnityView 
{

    public UIPanel OrderBoardPanel;
    public UIPanel BlackBase;

    public GameObject CloseCollider;

    public UICollectionView OrderList;
    
	public UIPanel ItemContainer;
    public GameObject NothingContainer;
    public UIButton ItemButton1;
    public UIButton ItemButton2;
    public UIButton ItemButton3;
    public UIButton ItemButton4;
    public UISprite ItemIcon1;
    public UISprite ItemIcon2;
    public UISprite ItemIcon3;
    public UISprite ItemIcon4;
    public UILabel ItemQuantityLabel1;
    public UILabel ItemQuantityLabel2;
    public UILabel ItemQuantityLabel3;
    public UILabel ItemQuantityLabel4;

    public UIButton RejectButton;
    public UIButton SellButton;

    public GameObject CooldownContainer;
    public UILabel CooldownLabel;
    public UIButton RushButton;
    public UILabel RushGemLabel;

    public UITexture CharacterImage;
    public GameObject TimeLimitContainer;
    public UITexture QuestCharacterImage;
    public UILabel QuestDisplayText;

    /// <summary>
    /// Zero means no character is placed. AddCharacter sets it, RemoveCharacter resets it, and
    /// CharacterRandomAnime reads it.
    /// </summary>
    int _addedCharacterId;

    public OrderBoardPanelView()
    {
    }

    /// <summary>
    /// Hides the base property with a typed view. The cast throws if the bound view model is of
    /// another type.
    /// </summary>
    public new OrderBoardPanelViewModel ViewModel
	{
		get { return (OrderBoardPanelViewModel) base.ViewModel; }
		set { base.ViewModel = value; }
	}

    protected override void ViewDidLoad()
	{
		base.ViewDidLoad ();

		//Bind
        var set = this.CreateBindingSet<OrderBoardPanelView, OrderBoardPanelViewModel>();

		// The source is assigned to OrderList before it is bound, so list changes reach a
		// collection view that already uses it.
		var testSource = new MvxCollectionViewSource(OrderList);
        OrderList.Source = testSource;
        set.Bind(testSource).To(vm => vm.List);

        // NothingContainer takes the IsNull conversion of CurrentUserBoardOrder, so it follows
        // whether there is no current order.
        set.Bind(NothingContainer).To(vm => vm.CurrentUserBoardOrder).WithConversion(Converters.IsNull, null);

        set.Bind(QuestCharacterImage).To(vm => vm.CurrentUserBoardOrderIconPath);
        // These two conditions never hold together. Recharge time 0 shows the items and a time
        // above 0 shows the cooldown. With no order, both containers are off.
        set.Bind(ItemContainer.gameObject).To("(CurrentUserBoardOrder != null) && (CurrentUserBoardOrder.RemainRechargeGameTime == 0)");
        set.Bind(CooldownContainer).To("(CurrentUserBoardOrder != null) && (CurrentUserBoardOrder.RemainRechargeGameTime > 0)");
        set.Bind(CooldownLabel).To("Format(\"This order will be refreshed in {0}!\", TimerText(CurrentUserBoardOrder.RemainRechargeGameTime))");

        // The parameter tells ItemButtonCommand which of the four item slots was pressed.
        set.Bind(ItemButton1).To(vm => vm.ItemButtonCommand).CommandParameter(1);
        set.Bind(ItemButton2).To(vm => vm.ItemButtonCommand).CommandParameter(2);
        set.Bind(ItemButton3).To(vm => vm.ItemButtonCommand).CommandParameter(3);
        set.Bind(ItemButton4).To(vm => vm.ItemButtonCommand).CommandParameter(4);

        // The NotNull conversion ties each slot to whether its item exists, so an order may fill
        // fewer than four slots.
        set.Bind(ItemButton1.gameObject).To(vm => vm.Item1).WithConversion(Converters.NotNull, null);
		set.Bind(ItemButton2.gameObject).To(vm => vm.Item2).WithConversion(Converters.NotNull, null);
		set.Bind(ItemButton3.gameObject).To(vm => vm.Item3).WithConversion(Converters.NotNull, null);
		set.Bind(ItemButton4.gameObject).To(vm => vm.Item4).WithConversion(Converters.NotNull, null);

        set.Bind(ItemIcon1).To(vm => vm.Item1.ItemSpriteName);
        set.Bind(ItemIcon2).To(vm => vm.Item2.ItemSpriteName);
        set.Bind(ItemIcon3).To(vm => vm.Item3.ItemSpriteName);
        set.Bind(ItemIcon4).To(vm => vm.Item4.ItemSpriteName);

        // The colour tag depends on whether the user holds enough. With Quantity 3 and
        // RequireQuantity1 5 the text is "[FF0000]3/5". With 5 and 5 it is "[43BF00]5/5".
        set.Bind(ItemQuantityLabel1).To("Format('{0}{1}/{2}', If(UserItem1.Quantity < RequireQuantity1, '[FF0000]', '[43BF00]'), UserItem1.Quantity, RequireQuantity1)");
        set.Bind(ItemQuantityLabel2).To("Format('{0}{1}/{2}', If(UserItem2.Quantity < RequireQuantity2, '[FF0000]', '[43BF00]'), UserItem2.Quantity, RequireQuantity2)");
        set.Bind(ItemQuantityLabel3).To("Format('{0}{1}/{2}', If(UserItem3.Quantity < RequireQuantity3, '[FF0000]', '[43BF00]'), UserItem3.Quantity, RequireQuantity3)");
        set.Bind(ItemQuantityLabel4).To("Format('{0}{1}/{2}', If(UserItem4.Quantity < RequireQuantity4, '[FF0000]', '[43BF00]'), UserItem4.Quantity, RequireQuantity4)");

        set.Bind(RejectButton).To(vm => vm.RejectCommand);
        set.Bind(SellButton).To(vm => vm.SellCommand);
        set.Bind(RushButton).To(vm => vm.RushCommand);
        // With RushGem 10 the label reads "rush [gem] 10".
        set.Bind(RushGemLabel).To(vm => vm.CurrentUserBoardOrder.RushGem)
            .WithConversion(Converters.StringFormat, "rush [gem] {0}");
        
        // Apply runs after every Bind call so that it covers all of them.
        set.Apply();

        // The subscriptions are handed to AddDisposable, so their lifetime follows the view's own
        // disposal.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsDuringRewardAnimation, UpdateItemContainer));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentUserBoardOrder, UpdateCurrentUserBoard));

        // The character is added before the animation message is published, so the message targets
        // a character that has just been placed.
        AddCharacter();
        CharacterPlayAnimationMessage m = new CharacterPlayAnimationMessage(this);
        m.CharacterId = ViewModel.Character.CharacterId;
        m.FaceAnimationId = ViewModel.PanelAnimation.FaceAnimation;
        m.BodyAnimationId = ViewModel.PanelAnimation.BodyAnimation;
        Publish(m);
        CharacterRandomIdle();

        // Both alphas start at 0 so the fades begin from invisible. BlackBase then rises to 0.5
        // over 0.4 s.
        CharacterImage.alpha = 0;
        BlackBase.alpha = 0;

        TweenAlpha.Begin(BlackBase.gameObject, 0.4f, 0.5f);

        // From makes the panel start at y = 450 and ease back to its laid-out position. The
        // completion callback fades the character in, runs SubscribeCloseCommand and only then
        // attaches the close click, so a click cannot start closing during the entry.
        HOTween.From(OrderBoardPanel.transform, 0.4f, new TweenParms()
            .Prop("localPosition", new Vector3(OrderBoardPanel.transform.localPosition.x, 450, 0))
            .Ease(EaseType.EaseOutBack, 0.8f)
            .OnComplete((data) =>
            {
                TweenAlpha.Begin(CharacterImage.gameObject, 0.2f, 1);

                ViewModel.SubscribeCloseCommand.Execute(null);

                UIEventListener.Get(CloseCollider).onClick += OnCloseButtonClick;
            }));

        // Hidden until UpdateCurrentUserBoard decides from the current order.
        NGUITools.SetActive(TimeLimitContainer, false);
	}

	/// <summary>
	/// Clicks are ignored while a reward animation runs. Otherwise the panel slides to y = 150 in
	/// 0.2 s while it and the backdrop fade. CloseCommand waits for the 0.3 s panel fade to
	/// complete.
	/// </summary>
	private void OnCloseButtonClick(GameObject go)
	{
		if (!ViewModel.IsDuringRewardAnimation)
		{
            TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0f);
            TweenAlpha.Begin(CharacterImage.gameObject, 0.2f, 0f);

            HOTween.To(OrderBoardPanel.transform, 0.2f, new TweenParms()
			    .Prop("localPosition", new Vector3(OrderBoardPanel.transform.localPosition.x, 150, 0)));
		    HOTween.To(OrderBoardPanel, 0.3f, new TweenParms()
			    .Prop("alpha", 0f)
			    .OnComplete((data) =>
			    {
				    ViewModel.CloseCommand.Execute(null);
			    }));
		}
	}

    /// <summary>
    /// When IsDuringRewardAnimation turns on, the items fade out over 1 s. When it turns off, a
    /// sequence waits 1.4 s and then fades them back in over 0.5 s.
    /// </summary>
    private void UpdateItemContainer(object sender, PropertyChangedEventArgs e)
    {
        if (ViewModel.IsDuringRewardAnimation)
        {
            HOTween.To(ItemContainer, 1, new TweenParms()
                .Prop("alpha", 0f));
        }
        else
        {
            Sequence s = new Sequence();

            s.Insert(1.4f, HOTween.To(ItemContainer.GetComponent<UIPanel>(), 0.5f, new TweenParms()
                .Prop("alpha", 1f)));

            s.Play();
        }

    }

    /// <summary>
    /// A null order returns early and leaves the previous text and visibility in place.
    /// </summary>
    private void UpdateCurrentUserBoard(object sender, PropertyChangedEventArgs e)
    {
        Debug.Log("update");

        if (ViewModel.CurrentUserBoardOrder == null)
        {
            return;
        }

        UserBoardOrder userBoardOrder = ViewModel.CurrentUserBoardOrder;

        QuestDisplayText.text = userBoardOrder.UserBoardOrderName;

        // Shown only when the order has a character id above 0, a non-empty name and no recharge
        // time left.
        NGUITools.SetActive(TimeLimitContainer, userBoardOrder.CharacterId > 0 && userBoardOrder.UserBoardOrderName.Length > 0 && (userBoardOrder.RemainRechargeGameTime == 0));
        // The reject button is hidden for orders marked NonRejectable.
        RejectButton.gameObject.SetActive(!userBoardOrder.NonRejectable);

    }
	
    /// <summary>
    /// On disposal the placed character is removed and the click handler is detached. The null
    /// check covers a collider that was already destroyed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            RemoveCharacter();
            if(CloseCollider != null){
                UIEventListener.Get(CloseCollider).onClick -= OnCloseButtonClick;
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The running chain is stopped by name before a new one starts, so only one chain is active.
    /// </summary>
    void CharacterRandomIdle()
    {
        StopCoroutine("CharacterRandomAnime");
        StartCoroutine("CharacterRandomAnime");
    }

    /// <summary>
    /// Each run waits a random 5–15 s and publishes a trigger animation for the placed character.
    /// It then calls CharacterRandomIdle, which keeps the loop going.
    /// </summary>
    IEnumerator CharacterRandomAnime()
    {
        float waitTime = UnityEngine.Random.Range(5f, 15f);
        yield return new WaitForSeconds(waitTime);

        PanelAnimation anime = ViewModel.UserModel.GetPanelActionAnimationByCharacter(_addedCharacterId);

        CharacterPlayAnimationMessage m = new CharacterPlayAnimationMessage(this);
        m.CharacterId = _addedCharacterId;
        m.FaceAnimationId = anime.FaceAnimation;
        m.BodyAnimationId = anime.BodyAnimation;
        m.IsTriggerAnimation = true;
        Publish(m);
        CharacterRandomIdle();
    }

    /// <summary>
    /// The guard stops a second add message while a character is placed. The id is stored after
    /// publishing, so RemoveCharacter can later target it.
    /// </summary>
    void AddCharacter()
    {
        if (_addedCharacterId > 0)
        {
            return;
        }

        CharacterAddMessage m = new CharacterAddMessage(this);
        m.CharacterId = ViewModel.Character.CharacterId;
        m.Gender = ViewModel.Character.CharacterGender;
        m.Active = true;
        m.Focus = true;
        Publish(m);

        _addedCharacterId = ViewModel.Character.CharacterId;
    }

    /// <summary>
    /// Does nothing when no character is placed, and resets the id after publishing the removal.
    /// </summary>
    void RemoveCharacter()
    {
        if (_addedCharacterId == 0)
        {
            return;
        }

        CharacterRemoveMessage m = new CharacterRemoveMessage(this);
        m.CharacterId = _addedCharacterId;
        Publish(m);

        _addedCharacterId = 0;
    }

    /// <summary>
    /// Repeats the entry tween's completion steps and takes a TweenEvent, as that callback does.
    /// </summary>
    private void dbg(TweenEvent data)
    {
        TweenAlpha.Begin(CharacterImage.gameObject, 0.2f, 1);

        ViewModel.SubscribeCloseCommand.Execute(null);

        UIEventListener.Get(CloseCollider).onClick += OnCloseButtonClick;
    }

}
