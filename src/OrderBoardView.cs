/*
 * Plays a looping squash-and-bounce on the board's art while the view model reports HasCanSell,
 * and lets it stop repeating once that turns false. Awake defers BindView, which subscribes to
 * HasCanSell. OnStructureLoaded runs the same update once to match the starting value. The
 * sequence field is kept between calls so a running loop is not rebuilt on every notification.
 */
using System.ComponentModel;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ExtensionMethods;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using LanteFen.ViewModels;
using LanteFen.Models.DB;

public class OrderBoardView : StructureView
{
	#region Property

	public new OrderBoardViewModel ViewModel
	{
		get
		{
			return (OrderBoardViewModel)base.ViewModel;
		}
		set
		{
			base.ViewModel = value;
		}
	}

	/// <summary>
	/// Shared by every call to UpdatOrderBoardAnimation; null until the first loop is built.
	/// </summary>
	private Sequence _tweenSequence;
	
	#endregion

	#region Core

	protected override void Awake()
	{
		base.Awake();

		_tweenSequence = null;
		this.DelayBind(BindView);
	}

	protected override void OnStructureLoaded()
	{
		base.OnStructureLoaded();

		UpdatOrderBoardAnimation();
	}

	public void UpdatOrderBoardAnimation(object sender = null, PropertyChangedEventArgs e = null)
	{
		if(ViewModel.HasCanSell)
		{
			// A sequence is built only when none exists or the last one completed, so repeated
			// true notifications don't stack tweens.
			if(_tweenSequence == null || _tweenSequence.isComplete)
			{
				// Resets Y scale to 1 so each new pulse starts from rest.
				structureArt.transform.localScale = new UnityEngine.Vector3(structureArt.transform.localScale.x, 1f, structureArt.transform.localScale.z);
				
				_tweenSequence = new Sequence();
				
				// Four 0.15s steps (1.02, 1.0, 1.05, 1.0) give a 0.6s double bounce; with the 2s
				// interval each loop lasts 2.6s.
				_tweenSequence.Append(HOTween.To(this.structureArt.transform, 0.15f, new TweenParms().Prop("localScale", new PlugVector3Y(1.02f))));
				_tweenSequence.Append(HOTween.To(this.structureArt.transform, 0.15f, new TweenParms().Prop("localScale", new PlugVector3Y(1.0f))));
				_tweenSequence.Append(HOTween.To(this.structureArt.transform, 0.15f, new TweenParms().Prop("localScale", new PlugVector3Y(1.05f))));
				_tweenSequence.Append(HOTween.To(this.structureArt.transform, 0.15f, new TweenParms().Prop("localScale", new PlugVector3Y(1.0f))));
				
				_tweenSequence.AppendInterval(2f);
				
				// In HOTween, -1 loops repeat without end.
				_tweenSequence.loops = -1;
				_tweenSequence.Play();
			}
		}
		else 
		{
			// The loop count is cut to 1 rather than killing the sequence; a later true value
			// rebuilds only after isComplete.
			if(_tweenSequence != null)
				_tweenSequence.loops = 1;
		}
	}
	
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
		}
		
		base.Dispose(disposing);
	}

	#endregion

	#region Binding

	private void BindView()
	{
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.HasCanSell, UpdatOrderBoardAnimation));
	}
	#endregion
}
