/*
 * Drives the on-screen presentation of one guest character. It binds bubbles, buttons and effect
 * triggers to a GuestViewModel, and it reacts to property changes on the view model and its
 * UserCharacter by toggling UI, starting tweens and writing items into the AI working memory.
 * Awake defers the bindings through DelayBind. OnCharacterArtLoaded then picks the AI profile,
 * refreshes each UI section once and subscribes the Update handlers, so those handlers only start
 * firing after InitCharacterAI has run. The character's ActionType string selects which elements
 * are visible, and FixedUpdate keeps the progress bar, timer and rush cost current during
 * "interact". Reward and give-item effects arrive as interaction requests whose Context carries a
 * CollectEffect, which this view fills in with prefabs and scene targets found by tag.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ExtensionMethods;

using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;


using LanteFen.Messages;
using LanteFen.ViewModels;
using LanteFen.Models.DB;
using LanteFen.Interactivity;

public class GuestView : CharacterView
{
    #region UI
    public UIPanel BubblePanel;
    public TweenScale ItemOrderButtonTween;
    public UISprite ItemOrderButtonTweenSprite;
    public UIButton ItemOrderButton;
    public UISprite ItemIcon;

    //Pick-up button prefab
    public GameObject EarnXpButtonPrefab;
    public GameObject EarnXpEffectPrefab;
    public GameObject EarnCoinButtonPrefab;
    public GameObject EarnCoinEffectPrefab;
    public GameObject EarnGemButtonPrefab;
    public GameObject EarnGemEffectPrefab;
    public GameObject EarnTextEffectPrefab;
    public GameObject PickUpItemButtonPrefab;
    public GameObject PickUpItemEffectPrefab;

    public GameObject GiveItemEffectPrefab;

    public UIButton SatisfactionButton;
    public UISprite SatisfactionIcon;

    public UIButton StructureDesireHintButton;
    public UITexture StructureDesireHintIcon;

    public UIButton ForceAIStructureButton;
    public UITexture ForceAIStructureIcon;
    public GameObject ForceAIThoughtBubble;
    public UILabel ForceAIThoughtLabel;

    //Service interaction
    public UIButton InteractButton;
    public UISprite InteractIcon;
    public UILabel InteractTimerLabel;

    //Progress bar container
    public GameObject WaitingContainer;

    public GameObject ProgressBarContainer;
    public UILabel ProgressTypeLabel;
    public UILabel ProgressTimerLabel;
    public UISlider ProgressBar;
    public UIButton ShowRushPanel;
    public GameObject RushContainer;
    public UIButton RushButton;
    public UILabel RushContainerTimerLabel;
    public UILabel RushGemLabel;

    //Collect
    public UIButton CollectButton;
    #endregion



    /// <summary>
    /// Only used to pick a random line for the force-AI thought bubble.
    /// </summary>
    private System.Random _random = new System.Random();
    #region Interactions
    /// <summary>
    /// Narrows the base view model to GuestViewModel with a hard cast, so assigning any other view
    /// model type through the base property makes every getter call here throw
    /// InvalidCastException.
    /// </summary>
    public new GuestViewModel ViewModel
    {
        get { return (GuestViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    /// <summary>
    /// Each trigger below is subscribed to its Show or Play handler and bound to the matching view
    /// model request inside Awake; when the view model raises a request, the handler receives its
    /// Context.
    /// </summary>
    public InteractionRequestTrigger DisplayXpTrigger = new InteractionRequestTrigger();
    public InteractionRequestTrigger DisplayCoinTrigger = new InteractionRequestTrigger();
    public InteractionRequestTrigger DisplayGemTrigger = new InteractionRequestTrigger();
    public InteractionRequestTrigger DisplayItemTrigger = new InteractionRequestTrigger();
    public InteractionRequestTrigger DisplayGiveItemTrigger = new InteractionRequestTrigger();

    public InteractionRequestTrigger PlayCharacterAnimationTrigger = new InteractionRequestTrigger();
    #endregion

    /// <summary>
    /// All bindings and click handlers are set up inside DelayBind rather than directly, so they
    /// attach once the binding context is available instead of at the moment the component wakes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        this.DelayBind(() =>
        {
            var set = this.CreateBindingSet<GuestView, GuestViewModel>();
            // Added with +=, so this handler and the ForceAI one are removed again in Dispose;
            // without that they would keep firing on the shared NGUI listener.
            UIEventListener.Get(ItemOrderButton.gameObject).onClick += OnGuestItemOrderButtonClick;
            // Binds the tween object's visibility to a combined expression: the bubble shows
            // whenever the order can be completed or a craft material is held.
            set.Bind(ItemOrderButtonTween.gameObject).To("CanCompleteItemOrder || HasCraftMaterial");
            // Picks the bubble sprite from the same flag, so a completable order uses a different
            // bubble than one that only has material.
            set.Bind(ItemOrderButtonTweenSprite).To("If(CanCompleteItemOrder, 'ui_bubble03', 'ui_bubble01')");

            set.Bind(StructureDesireHintIcon).To(vm => vm.HintedDesireStructureRating.IconPath);
            set.Bind(StructureDesireHintButton).To(vm => vm.DesireStructureHintCommand);
            set.Bind(SatisfactionButton).To(vm => vm.SatisfactionButtonClickCommand);

            //Xp effect
            AddDisposable(DisplayXpTrigger.WeakSubscribe(ShowXpEffect));
            set.Bind(DisplayXpTrigger).To(vm => vm.DisplayXpRequest);

            //Coin effect
            AddDisposable(DisplayCoinTrigger.WeakSubscribe(ShowCoinEffect));
            set.Bind(DisplayCoinTrigger).To(vm => vm.DisplayCoinRequest);

            //Gem effect
            AddDisposable(DisplayGemTrigger.WeakSubscribe(ShowGemEffect));
            set.Bind(DisplayGemTrigger).To(vm => vm.DisplayGemRequest);

            //Item effect
            AddDisposable(DisplayItemTrigger.WeakSubscribe(ShowItemEffect));
            set.Bind(DisplayItemTrigger).To(vm => vm.DisplayItemRequest);

            AddDisposable(DisplayGiveItemTrigger.WeakSubscribe(ShowGiveItemEffect));
            set.Bind(DisplayGiveItemTrigger).To(vm => vm.DisplayGiveItemRequest);

            //Animation
            AddDisposable(PlayCharacterAnimationTrigger.WeakSubscribe(PlayCharacterAnimation));
            set.Bind(PlayCharacterAnimationTrigger).To(vm => vm.PlayCharacterAnimationRequest);

            set.Bind(ForceAIStructureButton.gameObject).To(vm => vm.ShowForceAIStructureButton);
            set.Bind(ForceAIStructureIcon).To(vm => vm.ForceAIStructureRating.IconPath);
            UIEventListener.Get(ForceAIStructureButton.gameObject).onClick += OnForceAIStructureButtonClick;

            set.Bind(InteractButton).To(vm => vm.GuestInteractCommand);
            set.Bind(InteractIcon).To(vm => vm.GuestInteraction.IconName);
            set.Bind(ProgressTypeLabel).To(vm => vm.GuestInteraction.InteractText);
            set.Bind(CollectButton).To(vm => vm.CollectCommand);

            set.Bind(ShowRushPanel).To(vm => vm.ShowRushPanelClickCommand);
            // Nothing bound in the set takes effect until Apply is called, so any new binding has
            // to be added above this line.
            set.Apply();

        });

    }

    /// <summary>
    /// Only the two NGUI click handlers are detached here; the weak subscriptions were handed to
    /// AddDisposable and are left to the base Dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            UIEventListener.Get(ForceAIStructureButton.gameObject).onClick -= OnForceAIStructureButtonClick;
            UIEventListener.Get(ItemOrderButton.gameObject).onClick -= OnGuestItemOrderButtonClick;
        }

        base.Dispose(disposing);

    }

    /// <summary>
    /// Chooses the AI behaviour by tutorial progress. In the GuestHouseDesire tutorial, a guest
    /// with a desired house gets the house profile and any other guest the item-order profile;
    /// during any other unfinished tutorial the item-order profile is used; otherwise the plain
    /// "Guest" profile.
    /// </summary>
    protected override void OnCharacterArtLoaded()
    {
        base.OnCharacterArtLoaded();
        if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.GuestHouseDesire))
        {
            if (ViewModel.UserCharacter.DesireHouseStructureId > 0)
            {
                InitCharacterAI("TutorialHouseGuest");
            }
            else
            {
                InitCharacterAI("TutorialItemOrderGuest");
            }
        }
        else if (!ViewModel.UserModel.IsTutorialEnded())
        {
            InitCharacterAI("TutorialItemOrderGuest");
        }
        else
        {
            InitCharacterAI("Guest");
        }

        // The UI is refreshed once by hand before subscribing, because the subscriptions below
        // only react to later changes.
        ShowHideUserCharacter();
        UpdateItemOrderUI();
        UpdateGuestInfoUI();
        UpdateInteractionUI();
        AddDisposable(ViewModel.UserCharacter.WeakSubscribe(() => ViewModel.UserCharacter.ActionType, UpdateCharacterAction));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.HintedDesireStructureRating, UpdateGuestInfoUI));
        // A change of UpdateInteractionUI on the view model goes through UpdateCharacterAction,
        // which re-runs the item-order, guest-info and interaction refreshes together.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UpdateInteractionUI, UpdateCharacterAction));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowDesirePanel, UpdateGuestInfoUI));

        //Item order section
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowItemOrderPanel, UpdateItemOrderUI));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.FocusCamera, UpdateItemOrderUI));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserItemOrderViewModel, UpdateItemOrderUI));
        // Visibility follows HiddenByImo; ShowHideUserCharacter also clears the AI's harness
        // target when the guest is hidden.
        AddDisposable(ViewModel.UserCharacter.WeakSubscribe(() => ViewModel.UserCharacter.HiddenByImo, ShowHideUserCharacter));
        AddDisposable(ViewModel.UserCharacter.WeakSubscribe(() => ViewModel.UserCharacter.ForceAIState, UpdateForceAIState));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowForceAIThoughtBubble, UpdateForceAIThoughtBubble));

        // GuestInteractionId and StaffUserCharacterId changes reach the AI and the staff message
        // bus through their own handlers rather than through the general action refresh.
        AddDisposable(ViewModel.UserCharacter.WeakSubscribe(() => ViewModel.UserCharacter.GuestInteractionId, UpdateGuestInteraction));
        AddDisposable(ViewModel.UserCharacter.WeakSubscribe(() => ViewModel.UserCharacter.StaffUserCharacterId, UpdateStaffUserCharacterId));
    }

    /// <summary>
    /// Central refresh for ActionType changes. While interacting, it turns the body toward the
    /// assigned staff member's ground position at y 0; if that character isn't found, the body
    /// keeps its current facing.
    /// </summary>
    private void UpdateCharacterAction(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        UpdateItemOrderUI();
        UpdateGuestInfoUI();
        if (ViewModel.UserCharacter.ActionType == "interact")
        {
            var staffUserCharacter = ViewModel.UserModel.GetUserCharacter(ViewModel.UserCharacter.StaffUserCharacterId);
            if (staffUserCharacter != null)
            {
                aiRig.AI.Body.transform.LookAt(new Vector3(staffUserCharacter.PositionX, 0, staffUserCharacter.PositionZ));
            }
        }
        UpdateInteractionUI();
    }

    #region Item order

    /// <summary>
    /// Shows either the small order button or the full item-order panel in GuestInfoView, depending
    /// on ShowItemOrderPanel; the two are never both turned on by the "order" branch.
    /// </summary>
    private void UpdateItemOrderUI(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        GuestInfoView guestInfoView = _uiOverlay.GetComponentInChildren<GuestInfoView>();
        // Before the SecondGuestZoom tutorial has started or finished, the order UI is forced off
        // and camera facing disabled; the early return skips all later logic.
        if (!ViewModel.UserModel.IsUserTutorialStarted(TutorialId.SecondGuestZoom) && !ViewModel.UserModel.IsUserTutorialFinished(TutorialId.SecondGuestZoom))
        {
            _uiOverlay.GetComponent<CameraFacing>().enabled = false;
            NGUITools.SetActive(ItemOrderButton.gameObject, false);
            if (guestInfoView != null)
            {
                NGUITools.SetActive(guestInfoView.ItemOrderPanel.gameObject, false);
            }
            return;
        }

        bool buttonVisibility = false;
        if (ViewModel.UserItemOrderViewModel != null && ViewModel.UserModel.GetUserStructureCount(ViewModel.UserItemOrderViewModel.Item.ItemOrderStructureId) == 0)
        {
            buttonVisibility = true;
        }

        // temporarily disable item order.
        buttonVisibility = false;

        // While the guest is in the "order" action, the overlay is turned to face the camera and
        // the item sprite is copied from the order before either the button or the panel is shown.
        if (ViewModel.UserItemOrderViewModel != null && ViewModel.UserCharacter.ActionType == "order")
        {
            _uiOverlay.GetComponent<CameraFacing>().enabled = true;
            _uiOverlay.GetComponent<CameraFacing>().FaceCamera();
            ItemIcon.spriteName = ViewModel.UserItemOrderViewModel.Item.ItemSpriteName;
            NGUITools.SetActive(ItemOrderButton.gameObject, !ViewModel.ShowItemOrderPanel);

            if (guestInfoView != null)
            {
                NGUITools.SetActive(guestInfoView.ItemOrderPanel.gameObject, ViewModel.ShowItemOrderPanel);
            }

            // An open order panel hides the desire panel so the two info panels don't overlap.
            if (ViewModel.ShowItemOrderPanel && guestInfoView != null)
            {
                NGUITools.SetActive(guestInfoView.DesirePanel.gameObject, false);
            }
        }
        else if (ViewModel.UserItemOrderViewModel != null && buttonVisibility == true)
        {
            _uiOverlay.GetComponent<CameraFacing>().enabled = true;
            _uiOverlay.GetComponent<CameraFacing>().FaceCamera();
            ItemIcon.spriteName = ViewModel.UserItemOrderViewModel.Item.ItemSpriteName;
            NGUITools.SetActive(ItemOrderButton.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(ItemOrderButton.gameObject, false);
            if (guestInfoView != null)
            {
                NGUITools.SetActive(guestInfoView.ItemOrderPanel.gameObject, false);
            }
        }
    }
    #endregion

    #region Guest info

    /// <summary>
    /// Sets desire-panel, satisfaction-bubble and desire-hint visibility from ActionType and
    /// ShowDesirePanel, enables camera facing if anything above the guest is visible, and starts
    /// the timed sequences for leaving and idle hints.
    /// </summary>
    private void UpdateGuestInfoUI(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        GuestInfoView guestInfoView = _uiOverlay.GetComponentInChildren<GuestInfoView>();

        if (guestInfoView != null)
        {
            NGUITools.SetActive(guestInfoView.DesirePanel.gameObject, ViewModel.ShowDesirePanel);
        }

        // The satisfaction bubble only appears while leaving, and the desire hint only while idle
        // with a hinted rating; both stay hidden while the desire panel is open.
        NGUITools.SetActive(SatisfactionButton.gameObject, (ViewModel.UserCharacter.ActionType == "leaving") && !ViewModel.ShowDesirePanel);
        NGUITools.SetActive(StructureDesireHintButton.gameObject, ViewModel.UserCharacter.ActionType == "idle" && ViewModel.HintedDesireStructureRating != null && !ViewModel.ShowDesirePanel);
        // The activeSelf checks read the states just set above, so this decision must stay after
        // the SetActive calls.
        if ((guestInfoView != null && guestInfoView.DesirePanel.gameObject.activeSelf)
            || SatisfactionButton.gameObject.activeSelf || StructureDesireHintButton.gameObject.activeSelf
            || (ViewModel.UserCharacter.ActionType == "order")
            || (ViewModel.UserCharacter.ActionType == "request_interact")
            || (ViewModel.UserCharacter.ActionType == "interact"))
        {
            _uiOverlay.GetComponent<CameraFacing>().enabled = true;
            _uiOverlay.GetComponent<CameraFacing>().FaceCamera();
        }
        else
        {
            _uiOverlay.GetComponent<CameraFacing>().enabled = false;
        }

        // A leaving guest stops any forced AI and hides its thought bubble before the satisfaction
        // icon is chosen.
        if (ViewModel.UserCharacter.ActionType == "leaving")
        {
            ViewModel.StopForceAICommand.Execute(null);
            ForceAIThoughtBubble.SetActive(false);
            //Stop force AI
            int totalSatisfactionConditions = 0;
            totalSatisfactionConditions += ViewModel.UserCharacter.DesireHouseStructureId > 0 ? 1 : 0;
            totalSatisfactionConditions += ViewModel.UserCharacter.DesireFacilityStructureId > 0 ? 1 : 0;
            totalSatisfactionConditions += ViewModel.UserCharacter.DesireItemOrderId > 0 ? 1 : 0;
            int noOfMetConditions = totalSatisfactionConditions;

            if (ViewModel.UserCharacter.DesireHouseStructureId > 0 && ViewModel.UserCharacter.DesireHouseState == "present")
            {
                noOfMetConditions--;
            }
            if (ViewModel.UserCharacter.DesireFacilityStructureId > 0 && ViewModel.UserCharacter.DesireFacilityState == "present")
            {
                noOfMetConditions--;
            }
            if (ViewModel.UserCharacter.DesireItemOrderId > 0 && ViewModel.UserCharacter.DesireItemOrderState != "served")
            {
                noOfMetConditions--;
            }


            // With fewer than three conditions, full means happy, zero means angry and anything
            // else ok; in the example above 1 of 2 gives "icon_guest_ok". With no desires at all,
            // 0 equals the total of 0, so the first test makes the guest happy.
            if (totalSatisfactionConditions < 3)
            {
                if (noOfMetConditions == totalSatisfactionConditions)
                {
                    SatisfactionIcon.spriteName = "icon_guest_happy";
                }
                else if (noOfMetConditions == 0)
                {
                    SatisfactionIcon.spriteName = "icon_guest_angry";
                }
                else
                {
                    SatisfactionIcon.spriteName = "icon_guest_ok";
                }
            }
            else
            {
                // With all three conditions, 3 met is happy, 1 or 2 is ok and 0 is angry.
                switch (noOfMetConditions)
                {
                    case 3:
                        SatisfactionIcon.spriteName = "icon_guest_happy";
                        break;
                    case 1:
                    case 2:
                        SatisfactionIcon.spriteName = "icon_guest_ok";
                        break;
                    case 0:
                        SatisfactionIcon.spriteName = "icon_guest_angry";
                        break;
                }
            }

            // The happy icon is reset to y 2, jumps to 3.5 and back to 2, then to 3.5 and settles
            // at 2.5 by 2 seconds. After a 3 second pause, at 5 seconds in, the tips command runs.
            if (SatisfactionIcon.spriteName == "icon_guest_happy")
            {
                SatisfactionIcon.transform.localPosition = new Vector3(SatisfactionIcon.transform.localPosition.x, 2f, SatisfactionIcon.transform.localPosition.z);
                var sequence = new Sequence();

                var y = SatisfactionIcon.transform.localPosition.y;
                sequence.Insert(0,
                  HOTween.To(SatisfactionIcon.transform, 0.5f, new TweenParms().Prop("localPosition", new PlugVector3Y(y + 1.5f, EaseType.EaseOutCirc))));
                sequence.Insert(0.5f,
                  HOTween.To(SatisfactionIcon.transform, 0.5f, new TweenParms().Prop("localPosition", new PlugVector3Y(y, EaseType.EaseInCirc))));
                sequence.Insert(1,
                  HOTween.To(SatisfactionIcon.transform, 0.5f, new TweenParms().Prop("localPosition", new PlugVector3Y(y + 1.5f, EaseType.EaseOutCirc))));
                sequence.Insert(1.5f,
                    HOTween.To(SatisfactionIcon.transform, 0.5f, new TweenParms().Prop("localPosition", new PlugVector3Y(y + 0.5f, EaseType.EaseInCirc))));
                sequence.AppendInterval(3f);
                sequence.AppendCallback(() => ViewModel.GiveTipsCommand.Execute(null));
                sequence.Play();
            }
            else
            {
                // A non-happy bubble gets no bounce and is hidden by the view model after 6
                // seconds.
                var sequence = new Sequence();
                sequence.AppendInterval(6f);
                sequence.AppendCallback(() => ViewModel.HideSatisfactionBubbleCommand.Execute(null));
                sequence.Play();
            }
        }
        else if (ViewModel.UserCharacter.ActionType == "idle" && ViewModel.HintedDesireStructureRating != null)
        {
            // An idle desire hint is hidden by the view model after 20 seconds; the forced-AI
            // bubble is hidden at once.
            var hintSequence = new Sequence();
            hintSequence.AppendInterval(20f);
            hintSequence.AppendCallback(() => ViewModel.HideDesireStructureHintCommand.Execute(null));
            hintSequence.Play();
            ForceAIThoughtBubble.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes the interaction UI and publishes a StaffInteractMessage with the staff id, the
    /// guest's ground position at y 0 and the guest id. This is sent on every change, including
    /// when the staff id returns to 0.
    /// </summary>
    private void UpdateStaffUserCharacterId(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        UpdateInteractionUI();
        var interactMessage = new StaffInteractMessage(this);
        interactMessage.UserCharacterId = ViewModel.UserCharacter.StaffUserCharacterId;
        interactMessage.GuestPosition = new Vector3(ViewModel.UserCharacter.PositionX, 0, ViewModel.UserCharacter.PositionZ);
        interactMessage.GuestUserCharacterId = ViewModel.UserCharacter.UserCharacterId;
        Publish(interactMessage);

        // When a staff member is assigned, the camera zoom is forced to 2 and the camera flies to
        // the guest's art; the zoom check only skips a redundant write.
        if (ViewModel.UserCharacter.StaffUserCharacterId > 0)
        {
            if (GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount != 2f)
            {
                GameObject.FindGameObjectWithTag("CameraPivot").GetComponent<CameraController>().ZoomAmount = 2;
            }
            cameraController.FlyTo(characterArt.position, 0);
        }
    }
    #endregion

    #region Interaction

    /// <summary>
    /// Switches the interaction widgets by ActionType: the interact button or waiting marker, the
    /// progress bar, and the collect button, plus the guest's looping animation.
    /// </summary>
    private void UpdateInteractionUI()
    {
        if (ViewModel.UserCharacter.ActionType == "request_interact")
        {
            _uiOverlay.GetComponent<CameraFacing>().enabled = true;
            _uiOverlay.GetComponent<CameraFacing>().FaceCamera();
            ProgressBarContainer.SetActive(false);
            // A guest already assigned to staff shows the waiting marker; otherwise the interact
            // button is shown with the interaction period formatted as a timer.
            if (ViewModel.UserCharacter.StaffUserCharacterId > 0)
            {
                WaitingContainer.gameObject.SetActive(true);
                InteractButton.gameObject.SetActive(false);
            }
            else
            {
                WaitingContainer.gameObject.SetActive(false);
                InteractButton.gameObject.SetActive(true);
                InteractTimerLabel.text = (string)new TimerTextConverter().Convert(ViewModel.GuestInteraction.InteractPeriod, typeof(string), 2, null);
            }
            LoopAnimation("Wait");
        }
        else if (ViewModel.UserCharacter.ActionType == "interact")
        {
            // Tells the AI the guest is busy with an interaction; aiRig is null-checked here
            // because this path can run from the early refresh.
            if (aiRig != null)
                aiRig.AI.WorkingMemory.SetItem("action_structure_type", "interact");
            _uiOverlay.GetComponent<CameraFacing>().enabled = true;
            _uiOverlay.GetComponent<CameraFacing>().FaceCamera();
            float remainingTime = 0f;
            remainingTime = ViewModel.UserCharacter.InteractEndGameTime - ViewModel.UserModel.CurrentGameTime;
            string remainingTimeString = Converters.TimerText.Convert(remainingTime, typeof(string), 1, null).ToString();

            // The progress bar only shows while progress is below 1; at 1 or more, the widgets are
            // left as they were.
            if (ViewModel.UserCharacter.ProcessProgress < 1f)
            {
                InteractButton.gameObject.SetActive(false);
                WaitingContainer.SetActive(false);
                ProgressBarContainer.SetActive(true);
                CollectButton.gameObject.SetActive(false);
                LoopAnimation(ViewModel.GuestInteraction.InteractionName);
            }
        }
        else if (ViewModel.UserCharacter.ActionType == "pending_collect")
        {
            _uiOverlay.GetComponent<CameraFacing>().enabled = true;
            _uiOverlay.GetComponent<CameraFacing>().FaceCamera();
            InteractButton.gameObject.SetActive(false);
            WaitingContainer.SetActive(false);
            ProgressBarContainer.SetActive(false);
            CollectButton.gameObject.SetActive(true);
            // HOTween.From makes the collect button drop in from y 4 to its current position over
            // 0.3 seconds.
            HOTween.From(CollectButton.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(CollectButton.transform.localPosition.x, 4f, CollectButton.transform.localPosition.z)));
            // A guest served by staff cheers in a loop; a self-served guest plays "Happy" once.
            if (ViewModel.UserCharacter.StaffUserCharacterId > 0)
            {
                LoopAnimation("Cheer");
            }
            else
            {
                PlayAnimation("Happy");
            }

            // Publishes a CloseGuestInfoMessage for this guest when it reaches pending collect.
            var closeInfoMessage = new CloseGuestInfoMessage(this);
            closeInfoMessage.UserCharacterId = ViewModel.UserCharacter.UserCharacterId;
            Publish(closeInfoMessage);
        }
        else
        {
            InteractButton.gameObject.SetActive(false);
            WaitingContainer.SetActive(false);
            ProgressBarContainer.SetActive(false);
            CollectButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs every physics step, but only does work during "interact". Progress is elapsed over
    /// total game time, capped at 1 and left at 1 when the duration is not positive. For example,
    /// start 100, end 160 and now 130 give 0.5.
    /// </summary>
    public void FixedUpdate()
    {
        if (ViewModel.UserCharacter.ActionType == "request_interact")
        {
        }
        else if (ViewModel.UserCharacter.ActionType == "interact")
        {
            float progress = 1f;
            if ((ViewModel.UserCharacter.InteractEndGameTime - ViewModel.UserCharacter.InteractStartGameTime) > 0)
            {
                progress = (float)Math.Min((ViewModel.UserModel.CurrentGameTime - ViewModel.UserCharacter.InteractStartGameTime) / (ViewModel.UserCharacter.InteractEndGameTime - ViewModel.UserCharacter.InteractStartGameTime), 1f);
            }
            ProgressBar.value = progress;
            ProgressTimerLabel.enabled = true;
                    
            // The remaining time is written to both the label and the view model, which reads it
            // for the rush cost below.
            ProgressTimerLabel.text = (string)new TimerTextConverter().Convert(ViewModel.UserCharacter.InteractEndGameTime - ViewModel.UserModel.CurrentGameTime, typeof(string), 2, null);
            ViewModel.RemainingTime = ViewModel.UserCharacter.InteractEndGameTime - ViewModel.UserModel.CurrentGameTime;
            GuestInteraction gtInteraction = ViewModel.UserModel.GetGuestInteraction(ViewModel.UserCharacter.GuestInteractionId);
            //Recalculate rush price
            float minutePass = ViewModel.RemainingTime / gtInteraction.InteractPeriod;
            int NewRush = (int)Math.Round(gtInteraction.InteractRush * minutePass);
            if(NewRush < 2){
            	NewRush = 2;
            }
            ViewModel.RushCost = NewRush;

        }

    }

    /// <summary>
    /// Hiding releases any harness spot the AI holds and resets its target and action items, then
    /// disables every renderer and the finger collider and marks the action as "imo".
    /// </summary>
    private void ShowHideUserCharacter(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if (ViewModel.UserCharacter.HiddenByImo)
        {
            var harness = aiRig.AI.WorkingMemory.GetItem<Harness>("target_harness");
            if (harness != null)
            {
                harness.VacateSpot(aiRig.AI.Body);
                aiRig.AI.WorkingMemory.SetItem("entrance_position", Vector3.zero);
                aiRig.AI.WorkingMemory.RemoveItem("target_harness");
                aiRig.AI.WorkingMemory.RemoveItem("target_harness_spot");
                aiRig.AI.WorkingMemory.SetItem<int>("action_user_structure_id", 0);
                aiRig.AI.WorkingMemory.SetItem<string>("action_structure_type", "none");
            }
            
            foreach(Renderer renderer in characterContainer.GetComponentsInChildren<Renderer>())
            {
                renderer.enabled = false;
            }

            SetFingerCollider(false);

            aiRig.AI.WorkingMemory.SetItem("action_structure_type", "imo");
        }
        else
        {
            // Showing again only happens while idle or pending; in other actions, clearing
            // HiddenByImo leaves the guest hidden until a later call.
            if (ViewModel.UserCharacter.ActionType == "idle" || ViewModel.UserCharacter.ActionType == "pending")
            {
                aiRig.AI.WorkingMemory.SetItem("action_structure_type", "none");
                foreach (Renderer renderer in characterContainer.GetComponentsInChildren<Renderer>())
                {
                    renderer.enabled = true;
                }

                SetFingerCollider(true);
            }
        }
    }

    /// <summary>
    /// The request's Context must be the animation name as a string; the cast throws for any other
    /// type.
    /// </summary>
    private void PlayCharacterAnimation(object sender, InteractionRequestedEventArgs e)
    {
        var animationName = (string)e.Context;
        PlayAnimation(animationName);
    }

    /// <summary>
    /// Runs the tutorial-finish command on each animator event; the event's contents are not used.
    /// </summary>
    private void OnAnimatorEventFinish(AnimEvent animEvent)
    {
        ViewModel.FinishUserTutorialCommand.Execute(null);
    }

    /// <summary>
    /// Copies the forced AI state into working memory so the AI acts on it. Only "house" and
    /// "facility" also make the overlay face the camera, and both do exactly the same.
    /// </summary>
    private void UpdateForceAIState(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        aiRig.AI.WorkingMemory.SetItem("force_ai", ViewModel.UserCharacter.ForceAIState);
        if (ViewModel.UserCharacter.ForceAIState == "house")
        {
            _uiOverlay.GetComponent<CameraFacing>().enabled = true;
            _uiOverlay.GetComponent<CameraFacing>().FaceCamera();
        }
        else if (ViewModel.UserCharacter.ForceAIState == "facility")
        {
            _uiOverlay.GetComponent<CameraFacing>().enabled = true;
            _uiOverlay.GetComponent<CameraFacing>().FaceCamera();
        }
    }

    /// <summary>
    /// Shows one of two fixed lines chosen by sorting on random keys and hides the bubble again 5
    /// seconds later; when the flag turns off, the bubble is hidden at once.
    /// </summary>
    private void UpdateForceAIThoughtBubble(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (ViewModel.ShowForceAIThoughtBubble)
        {
            ForceAIThoughtBubble.SetActive(true);

            var thoughts = new List<string>();
            thoughts.Add("Oh, it's full.");
            thoughts.Add("It's Occupied.");
            this.ForceAIThoughtLabel.text = thoughts.OrderBy(x => _random.Next()).First();

            var thoughSequence = new Sequence();
            thoughSequence.AppendInterval(5f);
            thoughSequence.AppendCallback(() => ForceAIThoughtBubble.SetActive(false));
            thoughSequence.Play();
        }
        else
        {
            ForceAIThoughtBubble.SetActive(false);
        }
    }

    /// <summary>
    /// Stops the current animation and passes the new interaction id to the AI; id 0 also clears
    /// the action type to "none".
    /// </summary>
    private void UpdateGuestInteraction(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        StopAnimation();
        aiRig.AI.WorkingMemory.SetItem("guest_interaction_id", ViewModel.UserCharacter.GuestInteractionId);
        if (ViewModel.UserCharacter.GuestInteractionId == 0)
        {
            aiRig.AI.WorkingMemory.SetItem("action_structure_type", "none");
        }
    }

    #endregion

    #region Button events
    /// <summary>
    /// Finishes the BuildRecource tutorial if it is running, before the order command runs.
    /// </summary>
    private void OnGuestItemOrderButtonClick(GameObject go)
    {
        if (ViewModel.UserModel.IsUserTutorialStarted(TutorialId.BuildRecource))
        {
            ViewModel.UserModel.FinishUserTutorial(TutorialId.BuildRecource);
        }

        ViewModel.ItemOrderButtonCommand.Execute(null);
    }

    /// <summary>
    /// Publishes a FocusStructureMessage for the structure the AI is heading to; if no harness is
    /// targeted, the click does nothing.
    /// </summary>
    private void OnForceAIStructureButtonClick(GameObject go)
    {
        var harness = aiRig.AI.WorkingMemory.GetItem<Harness>("target_harness");
        if (harness != null)
        {
            var focusMessage = new FocusStructureMessage(this);
            focusMessage.UserStructureId = harness.UserStructureId;
            focusMessage.FocusCamera = true;
            Publish(focusMessage);
        }
    }
    #endregion

    #region Collect effect
    /// <summary>
    /// The Context must be a CollectEffect of int. The drop flies from the guest's animator object
    /// to the main-menu XP icon, parented under that icon's grandparent.
    /// </summary>
    private void ShowXpEffect(object sender, InteractionRequestedEventArgs e)
    {
        var collectEffect = (CollectEffect<int>)e.Context;
        collectEffect.CreateDropButton(new CollectEffectSettings<int>
        {
            Source = animatorController.gameObject,
            Target = GameObject.FindGameObjectWithTag("MainMenuXpIcon"),
            TargetContainer = GameObject.FindGameObjectWithTag("MainMenuXpIcon").transform.parent.parent.gameObject,
            EffectButtonPrefab = EarnXpButtonPrefab,
            AfterEffectPrefab = EarnXpEffectPrefab,
            TextAfterEffectPrefab = EarnTextEffectPrefab,
            OnTextAfterEffectCreated = (effectGameObject, effect) =>
            {
                effectGameObject.GetComponentInChildren<UILabel>().text = "Xp +" + effect.Value.ToString();
                // Creating the XP text also resets the forced AI state to "none".
                aiRig.AI.WorkingMemory.SetItem("force_ai", "none");
            }
        });
    }

    /// <summary>
    /// The same as the XP effect, with the coin prefabs and the coin icon as the target.
    /// </summary>
    private void ShowCoinEffect(object sender, InteractionRequestedEventArgs e)
    {
        var collectEffect = (CollectEffect<int>)e.Context;
        collectEffect.CreateDropButton(new CollectEffectSettings<int>
        {
            Source = animatorController.gameObject,
            Target = GameObject.FindGameObjectWithTag("MainMenuCoinIcon"),
            TargetContainer = GameObject.FindGameObjectWithTag("MainMenuCoinIcon").transform.parent.parent.gameObject,
            EffectButtonPrefab = EarnCoinButtonPrefab,
            AfterEffectPrefab = EarnCoinEffectPrefab,
            TextAfterEffectPrefab = EarnTextEffectPrefab,
            OnTextAfterEffectCreated = (effectGameObject, effect) => { effectGameObject.GetComponentInChildren<UILabel>().text = "Coin +" + effect.Value.ToString(); }
        });
    }

    /// <summary>
    /// The same as the XP effect, with the gem prefabs and the gem icon as the target.
    /// </summary>
    private void ShowGemEffect(object sender, InteractionRequestedEventArgs e)
    {
        var collectEffect = (CollectEffect<int>)e.Context;
        collectEffect.CreateDropButton(new CollectEffectSettings<int>
        {
            Source = animatorController.gameObject,
            Target = GameObject.FindGameObjectWithTag("MainMenuGemIcon"),
            TargetContainer = GameObject.FindGameObjectWithTag("MainMenuGemIcon").transform.parent.parent.gameObject,
            EffectButtonPrefab = EarnGemButtonPrefab,
            AfterEffectPrefab = EarnGemEffectPrefab,
            TextAfterEffectPrefab = EarnTextEffectPrefab,
            OnTextAfterEffectCreated = (effectGameObject, effect) => { effectGameObject.GetComponentInChildren<UILabel>().text = "Gem +" + effect.Value.ToString(); }
        });
    }

    /// <summary>
    /// The item drop flies to the storage button. The button's sprite shows the item, and its
    /// particle system plays only for a rare drop; otherwise it is cleared and stopped.
    /// </summary>
    private void ShowItemEffect(object sender, InteractionRequestedEventArgs e)
    {
        var collectEffect = (CollectEffect<Item>)e.Context;
        collectEffect.CreateDropButton(new CollectEffectSettings<Item>
        {
            Source = animatorController.gameObject,
            Target = GameObject.FindGameObjectWithTag("StorageButton"),
            TargetContainer = GameObject.FindGameObjectWithTag("StorageButton").transform.parent.parent.gameObject,
            EffectButtonPrefab = PickUpItemButtonPrefab,
            OnEffectButtonCreated = (buttonGameObject, effect) =>
            {
                var itemSprite = buttonGameObject.GetComponentInChildren<UISprite>();
                if (itemSprite != null)
                {
                    itemSprite.spriteName = effect.Value.ItemSpriteName;
                }
                // GetComponentInChildren can return null, and unlike the sprite, the particle
                // system is used without a check.
                var particles = buttonGameObject.GetComponentInChildren<ParticleSystem>();
                if (effect.ShowRareEffect)
                {
                    particles.Play(true);
                }
                else
                {
                    particles.Clear(true);
                    particles.Stop(true);
                }
                
            },
            AfterEffectPrefab = PickUpItemEffectPrefab,
            OnAfterEffectCreated = (effectGameObject, effect) => 
            {
                var itemSprite = effectGameObject.GetComponentInChildren<UISprite>();
                if (itemSprite != null)
                {
                    itemSprite.spriteName = effect.Value.ItemSpriteName;
                }
            },
            TextAfterEffectPrefab = EarnTextEffectPrefab,
            OnTextAfterEffectCreated = (effectGameObject, effect) => { effectGameObject.GetComponentInChildren<UILabel>().text = effect.Value.ItemName + " +1"; }
        });
    }

    /// <summary>
    /// Runs the reverse path: the item goes from the storage button into this guest's bubble. The
    /// forced AI state is set to "item" before the effect starts.
    /// </summary>
    private void ShowGiveItemEffect(object sender, InteractionRequestedEventArgs e)
    {
        var guestSource = GameObject.FindGameObjectWithTag("StorageButton");
        aiRig.AI.WorkingMemory.SetItem("force_ai", "item");
        var collectEffect = (CollectEffect<Item>)e.Context;
        collectEffect.CreateGiveEffect(new CollectEffectSettings<Item>
        {
            Source = guestSource,
            Target = BubblePanel.gameObject,
            AfterEffectPrefab = GiveItemEffectPrefab,
            OnAfterEffectCreated = (effectGameObject, effect) =>
            {
                var itemSprite = effectGameObject.GetComponentInChildren<UISprite>();
                if (itemSprite != null)
                {
                    itemSprite.spriteName = effect.Value.ItemSpriteName;
                }
            }
        });
    }
    #endregion
}
