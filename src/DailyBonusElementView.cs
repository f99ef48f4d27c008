/*
 * Displays one day of the daily bonus. Once a view model is attached, it binds the sprite, amount,
 * tick visibility and day label, and it watches TriggerEffect to play a tick-and-stars reveal.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
using UnityEngine;
using Cirrious.CrossCore.WeakSubscription;
using System.ComponentModel;
using Holoville.HOTween;

public class DailyBonusElementView : BaseCollectionViewCell 
{
	public UISprite ItemSprite;
	public UILabel ItemAmount;
	public UISprite TickIcon;
	public ParticleSystem StarEffect;
	public UILabel DayNumberLabel;

	public new DailyBonusElementViewModel ViewModel 
	{ 
		get 
		{ 
			return base.ViewModel as DailyBonusElementViewModel; 
		}
		set 
		{ 
			base.ViewModel = value; 
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// The particles stay stopped until the reveal plays them.
		StarEffect.Stop ();
		this.DelayBind(()=>{
			var bindingSet=this.CreateBindingSet<DailyBonusElementView, DailyBonusElementViewModel>();
			
			bindingSet.Bind(ItemSprite)
				.To(vm=>vm.Image);
			
			bindingSet.Bind(ItemAmount)
				.To(vm=>vm.Amount);
			
			bindingSet.Bind(TickIcon.gameObject)
				.To(vm=>vm.IsTaken);

			bindingSet.Bind(DayNumberLabel)
				.To(vm=>vm.DayNumber)
				.WithConversion("StringFormat","Day {0:N0}");

			// AddDisposable ties this subscription to the cell's lifetime. The check below handles
			// a TriggerEffect that was already true before subscribing.
			this.AddDisposable(ViewModel
				.WeakSubscribe(()=>ViewModel.TriggerEffect,UpdateTriggerEffect));

			if(ViewModel.TriggerEffect)
			{
				UpdateTriggerEffect();
			}

			bindingSet.Apply();
		});
	}

	/// <summary>
	/// Returns at once when TriggerEffect is false. Otherwise it scales the tick to zero, waits
	/// 0.8s, then grows the tick to full size over 0.8s with an overshoot while the stars play.
	/// </summary>
	void UpdateTriggerEffect (object sender=null,PropertyChangedEventArgs e=null)
	{
		if(!ViewModel.TriggerEffect)
		{
			return;
		}

		var seq=new Sequence ();
		TickIcon.transform.localScale=Vector3.zero;
		seq.AppendInterval (0.8f);
		seq.AppendCallback (delegate(TweenEvent data) {
			HOTween.To (TickIcon.transform, 0.8f, 
			           new TweenParms ().Prop ("localScale", Vector3.one).Ease (EaseType.EaseOutBack));
			StarEffect.Play ();
		});
		seq.Play ();
	}
	
	protected override void Dispose(bool disposing)
	{
		if(disposing)
		{
		}
		base.Dispose(disposing);
	}


	void Update()
	{

	}
}
