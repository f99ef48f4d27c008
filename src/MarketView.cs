/*
 * Shows the market structure, toggling a collect button from IsMarketSlotCollectable and pulsing
 * the structure art vertically while MarketHasItem is true. Bindings and the MarketHasItem
 * subscription are set up through DelayBind. The animation is refreshed when the structure loads
 * and again on each MarketHasItem change.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using LanteFen.Models;
using LanteFen.ViewModels;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

using System.Linq.Expressions;
using System.ComponentModel;

public class MarketView : StructureView {
    public UIButton MarketSlotCollectableButton;
    /// <summary>
    /// Null until the first pulse starts; it is checked before any new sequence is built so that
    /// only one pulse runs at a time.
    /// </summary>
    private Sequence _tweenSequence;

    public new MarketViewModel ViewModel {
        get {
            return (MarketViewModel) base.ViewModel;
        }
        set {
            base.ViewModel = value;
        }
    }

    protected override void Awake() {
        base.Awake();

        _tweenSequence = null;
        this.DelayBind(() => {
            var set = this.CreateBindingSet<MarketView, MarketViewModel>();
            set.Bind(MarketSlotCollectableButton.gameObject).To(vm => vm.IsMarketSlotCollectable);
            UIEventListener.Get(MarketSlotCollectableButton.gameObject).onClick += OnMarketSlotCollectableButtonClick;
            set.Apply();

            // Re-evaluates the pulse whenever MarketHasItem changes.
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.MarketHasItem, UpdateMarketAnimation));
        });
    }
    
    protected override void OnStructureLoaded() {
        base.OnStructureLoaded();
        // Applies the current MarketHasItem state once the art exists, without waiting for a
        // property change.
        UpdateMarketAnimation();
    }

    public void UpdateMarketAnimation(object sender, PropertyChangedEventArgs e) {
        UpdateMarketAnimation();
    }

    public void UpdateMarketAnimation() {
        if (ViewModel.MarketHasItem) {
            // A new sequence is built only when none is running, so repeated true notifications do
            // not stack tweens on the same transform.
            if (_tweenSequence == null || _tweenSequence.isComplete) {
                // Resets Y scale to 1.0 so each pulse starts from rest.
                structureArt.transform.localScale = new Vector3(structureArt.transform.localScale.x, 1.0f, structureArt.transform.localScale.z);
                _tweenSequence = new Sequence();
                _tweenSequence.Append(HOTween.To(structureArt.transform, 0.5f, new TweenParms()
                    .Prop("localScale", new PlugVector3Y(1.05f, EaseType.Linear, false))));
                _tweenSequence.AppendInterval(0.2f);
                _tweenSequence.Append(HOTween.To(structureArt.transform, 0.5f, new TweenParms()
                    .Prop("localScale", new PlugVector3Y(1.0f, EaseType.Linear, false))));
                _tweenSequence.AppendInterval(0.2f);
                // One cycle lasts 1.4 s: 0.5 s up to 1.05, a 0.2 s pause, 0.5 s back to 1.0, and
                // another 0.2 s pause, and -1 repeats it endlessly.
                _tweenSequence.loops = -1;
                _tweenSequence.Play();
            }
        } else {
            if (_tweenSequence != null) {
                // Limits the running sequence to a single loop instead of killing it, so the art
                // is left to finish its cycle and is not stopped mid-stretch.
                _tweenSequence.loops = 1;
            }
        }
    }

    private void OnMarketSlotCollectableButtonClick(GameObject go) {
        ViewModel.StructureClickCommand.Execute();
        ViewModel.IMvxSound.Play("Box");
    }

    protected override void Dispose(bool disposing) {
        // The null check covers disposal when the button reference was never assigned.
        if (disposing && MarketSlotCollectableButton != null) {
            UIEventListener.Get(MarketSlotCollectableButton.gameObject).onClick -= OnMarketSlotCollectableButtonClick;
        }
        base.Dispose(disposing);
    }
}
