/*
 * A Unity card view for one board order, bound through MvvmCross to an OrderBoardElementViewModel.
 * Awake defers all wiring through DelayBind. That wiring binds the labels and their visibility,
 * hooks the collect-effect triggers and view-model property changes, gives the card a random
 * mirror and tilt, starts a once-per-second countdown, and shifts child panel depths by the
 * nearest ancestor UIPanel's depth. While the order is selected, FixedUpdate rocks the card
 * between about -5 and +5 degrees. When ShowRewardAnimation turns true, a sound, particles and a
 * fade tween run, and the reward command executes once the fade ends.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Holoville.HOTween;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.Models.DB;
using System.ComponentModel;
using System.Collections;
using UnityEngine;
using LanteFen.ViewModels;
using LanteFen.Interactivity;
using System;
using Holoville.HOTween.Core;

public class OrderBoardElementView : BaseCollectionViewCell
{
    #region Unity properties
    public UIButton OrderButton;

    public UILabel CoinLabel;
    public UILabel XpLabel;
    public UILabel TimeLimitLabel;
    public GameObject RotateGameObject;
    public GameObject PostSprite;
    public GameObject TimerSprite;
    public GameObject TickIcon;
    public GameObject EarnCoinEffectPrefab;
    public GameObject EarnXpEffectPrefab;
    public GameObject EarnTextEffectPrefab;

    /// <summary>
    /// A interaction trigger to collecting xp
    /// </summary>
    public InteractionRequestTrigger DisplayCollectXpTrigger = new InteractionRequestTrigger();

    /// <summary>
    /// A interaction trigger to collecting coin
    /// </summary>
    public InteractionRequestTrigger DisplayCollectCoinTrigger = new InteractionRequestTrigger();

    /// <summary>
    /// Degrees added to the card's z rotation on each FixedUpdate; the sign gives the swing
    /// direction.
    /// </summary>
    private float _tweenSpeed = 0.1f;
    /// <summary>
    /// Set only after the bind block has started the countdown, so OnEnable never starts it before
    /// a view model exists or when there is no TimeLimitLabel.
    /// </summary>
    private bool _countDownStarted;

    #endregion


    public new OrderBoardElementViewModel ViewModel
    {
        // Throws InvalidCastException if the base view model is of another type.
        get { return (OrderBoardElementViewModel)(object)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    #region Main methods
    protected override void Awake()
    {
        base.Awake();
        this.DelayBind(() =>
        {
            var set = this.CreateBindingSet<OrderBoardElementView, OrderBoardElementViewModel>();
            set.Bind(OrderButton).To(vm => vm.SelectOrderCommand);
            set.Bind(CoinLabel).To(vm => vm.UserBoardOrder.EarnCoin).WithConversion(Converters.StringFormat, "[coin] {0}");
            set.Bind(XpLabel).To(vm => vm.UserBoardOrder.EarnXp).WithConversion(Converters.StringFormat, "[exp] {0}");
            set.Bind(TickIcon).To(vm => vm.CanSell);

            // These expression bindings make the two states exclusive: the reward labels show only
            // when no recharge time remains, and the timer sprite shows only while recharge time
            // is positive.
            set.Bind(XpLabel.gameObject).To("(UserBoardOrder.RemainRechargeGameTime == 0)");
            set.Bind(CoinLabel.gameObject).To("(UserBoardOrder.RemainRechargeGameTime == 0)");
            set.Bind(TimerSprite).To("(UserBoardOrder.RemainRechargeGameTime > 0)");

            // Bind the collect effect
            AddDisposable(DisplayCollectXpTrigger.WeakSubscribe(ShowCollectXpEffect));
            // Each WeakSubscribe returns a disposable; passing it to AddDisposable ties the
            // subscription's lifetime to this view.
            set.Bind(DisplayCollectXpTrigger).To(vm => vm.DisplayCollectXpRequest);
            AddDisposable(DisplayCollectCoinTrigger.WeakSubscribe(ShowCollectCoinEffect));
            set.Bind(DisplayCollectCoinTrigger).To(vm => vm.DisplayCollectCoinRequest);
            AddDisposable(ViewModel.WeakSubscribe(() => this.ViewModel.ShowRewardAnimation, UpdateShowRewardAnimation));
            // This subscribes to the UserBoardOrder instance that exists at bind time.
            AddDisposable(ViewModel.UserBoardOrder.WeakSubscribe(() => this.ViewModel.UserBoardOrder.NonRejectable, UpdatePostSprite));
            set.Apply();
            // Subscriptions fire only on later changes, so the sprite is set once here for the
            // current value.
            UpdatePostSprite();
            // Real random
            var devider = 10;
            // randomNumber is 0 to 9. An even value mirrors the post sprite's x, and the tilt is
            // randomNumber - 5, from -5 to 4 degrees. For example, 3 gives no mirror and -2
            // degrees, which Unity reads back as 358.
            var randomNumber = new System.Random().Next(0, devider);
            if (randomNumber % 2 == 0)
            {
                PostSprite.transform.localPosition = new Vector3(-PostSprite.transform.localPosition.x, PostSprite.transform.localPosition.y, PostSprite.transform.localPosition.z);
            }
            RotateGameObject.transform.localEulerAngles = new Vector3(0f, 0f, randomNumber - devider / 2);

            if (TimeLimitLabel != null)
            {
                StartCoroutine(CountDownTimer());
                _countDownStarted = true;
            }

            #region Adjust the depth defend on stack panel depth
            // Walks up from the parent to find the nearest ancestor that has a UIPanel.
            Transform temp = this.transform.parent;
            UIPanel panel = null;
            while (temp != null)
            {
                    panel = temp.GetComponent<UIPanel>();
                    if (panel != null)
                    {
                        break;
                    }
                    else
                    {
                        temp = temp.parent;
                    }
            }
            if (panel != null)
            {
                // Includes inactive children. Each child panel's depth is raised by the ancestor's
                // depth, so an ancestor at 10 and a child at 2 give 12.
                UIPanel[] panels = base.GetComponentsInChildren<UIPanel>(true);
                for (int i = 0; i < panels.Length; i++)
                {
                    panels[i].depth += panel.depth;
                }
            }
            #endregion
        });
    }

    /// <summary>
    /// Stops CountDownTimer along with any other coroutines; OnEnable restarts the countdown
    /// when the card is re-enabled.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
    }

    void OnEnable()
    {
        if (_countDownStarted)
        {
            StartCoroutine(CountDownTimer());
        }
    }

    /// <summary>
    /// A count down timer for Time Limit count down label
    /// </summary>
    /// <returns></returns>
    private IEnumerator CountDownTimer()
    {
        var timerText = new TimerTextConverter();
        while (true)
        {
            // The label shows only for a non-rejectable order that still has time-limit time left
            // and no recharge pending.
            NGUITools.SetActive(this.TimeLimitLabel.gameObject, ViewModel.UserBoardOrder.NonRejectable && ViewModel.UserBoardOrder.TimeLimitRemainGameTime > 0 && ViewModel.UserBoardOrder.RemainRechargeGameTime == 0);

            if (ViewModel.UserBoardOrder.StartCountdown)
            {
                TimeLimitLabel.fontSize = 18;
                // While counting down, the label shows the converted remaining time at font size
                // 18; otherwise it shows fixed text at size 12.
                TimeLimitLabel.text = timerText.Convert(ViewModel.UserBoardOrder.TimeLimitRemainGameTime, typeof(string), 1, null) as string;
            }
            else
            {
                TimeLimitLabel.fontSize = 12;
                TimeLimitLabel.text = "Time Limit";
            }

            // Refreshes once a second; the loop ends only when OnDisable stops all coroutines.
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Order sprite selection to the player.
    /// </summary>
    void FixedUpdate()
    {
        // Rocking runs only while the order is selected and no reward animation is playing.
        if (this.ViewModel.IsSelected && !ViewModel.ShowRewardAnimation)
        {
            // localEulerAngles.z reads back in the range 0 to 360. The swing reverses to negative
            // in the 5 to 6 band and to positive in the 354 to 355 band.
            if (this.RotateGameObject.transform.localEulerAngles.z >= 5 && this.RotateGameObject.transform.localEulerAngles.z <= 6)
            {
                this._tweenSpeed = -0.1f;
            }
            else if (this.RotateGameObject.transform.localEulerAngles.z >= 354 && this.RotateGameObject.transform.localEulerAngles.z <= 355)
            {
                this._tweenSpeed = 0.1f;
            }
            
            if (this._tweenSpeed > 0)
            {
                if (this.RotateGameObject.transform.localEulerAngles.z >= 0 && this.RotateGameObject.transform.localEulerAngles.z < 5)
                {
                    // Moving toward +5, the step shrinks as the card nears the edge: z=0 gives 0.6
                    // and z=4 gives max(0.1, 0.12)=0.12. On the 355 to 360 side it grows toward
                    // zero: z=359 gives 0.48. Either way the step is never below 0.1.
                    this._tweenSpeed = Mathf.Max(0.1f, (5 - this.RotateGameObject.transform.localEulerAngles.z) * 0.12f);
                }
                else if (this.RotateGameObject.transform.localEulerAngles.z > 355 && this.RotateGameObject.transform.localEulerAngles.z <= 360)
                {
                    this._tweenSpeed = Mathf.Max(0.1f, (this.RotateGameObject.transform.localEulerAngles.z - 355) * 0.12f);
                }
            }
            else
            {
                if (this.RotateGameObject.transform.localEulerAngles.z >= 0 && this.RotateGameObject.transform.localEulerAngles.z < 5)
                {
                    // This mirrors the positive case with negative steps, capped at -0.1 or lower,
                    // so the card slows near 355 and speeds up near 5.
                    this._tweenSpeed = Mathf.Min(-0.1f, (5 - this.RotateGameObject.transform.localEulerAngles.z) * -0.12f);
                }
                else if (this.RotateGameObject.transform.localEulerAngles.z > 355 && this.RotateGameObject.transform.localEulerAngles.z <= 360)
                {
                    this._tweenSpeed = Mathf.Min(-0.1f, (this.RotateGameObject.transform.localEulerAngles.z - 355) * -0.12f);
                }
            }
            // Writing the new z back through localEulerAngles wraps it into 0 to 360 on the next
            // read.
            this.RotateGameObject.transform.localEulerAngles = new Vector3(0f, 0f, this.RotateGameObject.transform.localEulerAngles.z + this._tweenSpeed);
        }
    }

    /// <summary>
    /// The default arguments let this serve both as a property-change handler and as a direct call
    /// from the bind block.
    /// </summary>
    private void UpdatePostSprite(object sender = null, PropertyChangedEventArgs e = null)
    {
        if(ViewModel.UserBoardOrder.NonRejectable)
        {
            UISprite sprite = PostSprite.gameObject.GetComponent<UISprite>();
            sprite.spriteName = "post_it_bonus";
        }
        else
        {
            UISprite sprite = PostSprite.gameObject.GetComponent<UISprite>();
            sprite.spriteName = "post_it";
        }
    }

    private void UpdateShowRewardAnimation(object sender, PropertyChangedEventArgs e)
    {
        if (ViewModel.ShowRewardAnimation)
        {
            ViewModel.IMvxSound.Play("SellBoardOrder");
            // Plays every ParticleSystem under this card, including those on nested children.
            var particle = GetComponentsInChildren<ParticleSystem>();
            foreach (var particleSystem in particle)
            {
                particleSystem.Play();
            }
            // The timeline waits 0.1s, then fades the OrderButton panel to alpha 0 over 1s and
            // runs RewardCommand at 1.1s. The Insert at absolute time 2.5s fades it back to 1 by
            // 3.0s, independently of the appends.
            var sequnce = new Sequence();
            sequnce.AppendInterval(0.1f);
            sequnce.Append(HOTween.To(this.OrderButton.GetComponent<UIPanel>(), 1f, new TweenParms().Prop("alpha", 0f).OnComplete(new TweenDelegate.TweenCallback(
                () =>
                {
                    ViewModel.RewardCommand.Execute(null);
                }))));
            sequnce.Insert(2.5f, HOTween.To(this.OrderButton.GetComponent<UIPanel>(), 0.5f, new TweenParms().Prop("alpha", 1f)));
            sequnce.Play();
        }
    }

    private void ShowCollectXpEffect(object sender, InteractionRequestedEventArgs e)
    {
        // The request context must be a CollectEffect<int>, or the cast throws. The source, target
        // and overlay come from this button and tag lookups.
        var context = (CollectEffect<int>)e.Context;
        context.CreateAfterEffect(new CollectEffectSettings<int>()
        {
            Source = this.OrderButton.gameObject,
            Target = GameObject.FindGameObjectWithTag("MainMenuXpIcon"),
            TargetContainer = GameObject.FindGameObjectWithTag("UIEffectOverlay"),
            AfterEffectPrefab = EarnXpEffectPrefab,
            TextAfterEffectPrefab = EarnTextEffectPrefab,
            TextPositionOffsetY = 14,
            OnTextAfterEffectCreated = (effectGameObject, effect) =>
            {
                // An effect value of 5 shows "Xp +5".
                effectGameObject.GetComponentInChildren<UILabel>().text = "Xp +" + effect.Value.ToString();
            }
        });
    }

    private void ShowCollectCoinEffect(object sender, InteractionRequestedEventArgs e)
    {
        // This mirrors the XP effect but targets the coin icon, uses the coin prefab, and offsets
        // the text by 30 instead of 14.
        var context = (CollectEffect<int>)e.Context;
        context.CreateAfterEffect(new CollectEffectSettings<int>()
        {
            Source = this.OrderButton.gameObject,
            Target = GameObject.FindGameObjectWithTag("MainMenuCoinIcon"),
            TargetContainer = GameObject.FindGameObjectWithTag("UIEffectOverlay"),
            AfterEffectPrefab = EarnCoinEffectPrefab,
            TextAfterEffectPrefab = EarnTextEffectPrefab,
            TextPositionOffsetY = 30,
            OnTextAfterEffectCreated = (effectGameObject, effect) =>
            {
                // An effect value of 120 shows "Coin +120".
                effectGameObject.GetComponentInChildren<UILabel>().text = "Coin +" + effect.Value.ToString();
            }
        });
    }
    #endregion
}
