/*
 * Adds looping texture-offset animations to a casino structure once it has loaded, and stops them
 * when the view is disposed. The light and the sign are found by their GameObject names among the
 * mesh renderers.
 */
using UnityEngine;
using LanteFen.ViewModels;

public class CasinoView : StructureView
{
	private Holoville.HOTween.Sequence _tweenLightSequence;
	private Holoville.HOTween.Sequence _tweenSignSequence;

	public new CasinoViewModel ViewModel
	{
		get { return (CasinoViewModel) base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void OnStructureLoaded()
	{
		base.OnStructureLoaded();
		InitCasinoAnimation();
	}

	/// <summary>
	/// Inits the casino animation.
	/// </summary>
	private void InitCasinoAnimation()
	{
		// Get Light mesh rendere and add Animation
		foreach (MeshRenderer meshrender in meshRenderers)
		{
			// The light switches instantly between x offsets 0 and 0.5, pausing 0.1 seconds after
			// each, and keeps the current y offset. Because the tween targets sharedMaterial,
			// every renderer using that material also flickers.
			if(meshrender != null && meshrender.gameObject.name == "IslandCasino_Light")
			{
				_tweenLightSequence = new Holoville.HOTween.Sequence();
				_tweenLightSequence.Append(
					Holoville.HOTween.HOTween.To(meshrender.sharedMaterial, 
						0.0f,
						new Holoville.HOTween.TweenParms().Prop("mainTextureOffset", new Vector2(0.0f, meshrender.sharedMaterial.mainTextureOffset.y)))
						);
				_tweenLightSequence.AppendInterval(0.1f);
				_tweenLightSequence.Append(
					Holoville.HOTween.HOTween.To(meshrender.sharedMaterial, 
						0.0f,
						new Holoville.HOTween.TweenParms().Prop("mainTextureOffset", new Vector2(0.5f, meshrender.sharedMaterial.mainTextureOffset.y)))
						);
				_tweenLightSequence.AppendInterval(0.1f);
				// A loop count of -1 makes the sequence repeat indefinitely until it is killed.
				_tweenLightSequence.loops = -1 ;
				_tweenLightSequence.Play();
			}
			else if(meshrender != null && meshrender.gameObject.name == "IslandCasino_Sign")
			{
				_tweenSignSequence = new Holoville.HOTween.Sequence();
				// The sign jumps to x offset 1, then scrolls linearly back to 0 over 5 seconds,
				// which gives one full texture scroll per loop.
				_tweenSignSequence.Append(
					Holoville.HOTween.HOTween.To(meshrender.sharedMaterial, 
						0.0f,
						new Holoville.HOTween.TweenParms().Prop("mainTextureOffset", new Vector2(1.0f, meshrender.sharedMaterial.mainTextureOffset.y)))
					);
				_tweenSignSequence.Append(
					Holoville.HOTween.HOTween.To(meshrender.sharedMaterial, 
						5f,
						new Holoville.HOTween.TweenParms().Prop("mainTextureOffset", new Vector2(0.0f, meshrender.sharedMaterial.mainTextureOffset.y)).Ease(Holoville.HOTween.EaseType.Linear))
					);
				_tweenSignSequence.loops = -1 ;
				_tweenSignSequence.Play();
			}

		}
	}

	/// <summary>
	/// On dispose.
	/// </summary>
	/// <param name="disposing">disposing</param>
	protected override void Dispose(bool disposing)
	{
		// Remove Animation
		if(disposing)
		{
			// Each sequence exists only if a renderer with the matching name was found, so both
			// null checks are needed.
			if(_tweenLightSequence != null)
			{
				_tweenLightSequence.Kill();
			}
			if(_tweenSignSequence != null)
			{
				_tweenSignSequence.Kill();
			}
		}
		
		base.Dispose(disposing);
	}
}
