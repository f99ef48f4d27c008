/*
 * Facility structure view whose particles and notice button follow the view model's process type
 * and collect state. After binding the notice button to the click command, it re-runs
 * OnEventChange whenever ProcessType or ShowCollect changes. It also runs OnEventChange once right
 * after Apply, so the starting state shows without waiting for a change.
 */
using UnityEngine;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Unity.Views;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.Unity.Views;
using LanteFen.Models;
using LanteFen.ViewModels;
using LanteFen.Models.DB;
using System.ComponentModel;

public class FacilityView : StructureView
{
	public UISprite EventIcon;
	public UILabel RushLabel;
	public UIButton RushButton;
	public ParticleSystem StarEffect;
    public UIButton EventNoticeButton;

    public new FacilityViewModel ViewModel
    {
        get { return (FacilityViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }

    protected override void Awake()
    {
        base.Awake();

        this.DelayBind(() =>
        {
            var set = this.CreateBindingSet<FacilityView, FacilityViewModel>();
            set.Bind(EventNoticeButton).To(vm => vm.StructureClickCommand);
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ProcessType, OnEventChange));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowCollect, OnEventChange));
            set.Apply();
            OnEventChange();
        });
    }

    /// <summary>
    /// The optional parameters let this method serve both as a PropertyChanged handler and as a
    /// plain call after binding.
    /// </summary>
    void OnEventChange(object sender=null, PropertyChangedEventArgs e=null)
    {
        if (ViewModel == null)
        {
            return;
        }

        // When the feature switch disables the effect, it is stopped and destroyed. Destroy takes
        // effect at frame end, so StarEffect can still pass the null check just below.
        if (FeatureSwitch.CurrentSettings.DisableFacilityUIParticleEffect && StarEffect != null)
        {
            StarEffect.Stop();
            Destroy(StarEffect);
        }

        if (StarEffect != null)
        {
            // Particles emit only while the process type is exactly "event".
            StarEffect.enableEmission = (ViewModel.ProcessType == "event");
        }

        if (EventNoticeButton != null)
        {
            // The notice button shows only when the facility is idle: process type "none", not
            // constructing and nothing to collect.
            EventNoticeButton.gameObject.SetActive(ViewModel.ProcessType == "none" && !ViewModel.IsConstructing && !ViewModel.ShowCollect);
        }
    }
}
