/*
 * Makes a surface look like moving water by tweening its material's texture offset and its
 * position with HOTween. WaveForward and WaveBackward each run one half of the cycle and hand over
 * to the other through a callback at the end of the texture sequence, so the motion keeps
 * alternating. With UseRandom, each half first rolls a new Offset and Duration.
 */
using UnityEngine;
using Holoville.HOTween;

public class WaterWaveEffect : MonoBehaviour {
		
		public Vector2 Offset = new Vector2(0, 0.2f);
		public float Duration = 5.0f;
		public bool UseRandom = true;

		void Start () {
				WaveForward();
		}
		
		void WaveForward(){
				if(UseRandom){
						Randomize();
				}
				Sequence seqo = new Sequence(new SequenceParms().Loops(1, LoopType.Incremental));
        		// These are relative tweens: two moves of -Offset, easing in and then out, shift
        		// the texture by twice Offset over 2 × Duration.
        		seqo.Append(HOTween.To(renderer.material, Duration, new TweenParms().Prop("mainTextureOffset", -Offset, true).Loops(1, LoopType.Incremental).Ease(EaseType.EaseInSine)));
				seqo.Append(HOTween.To(renderer.material, Duration, new TweenParms().Prop("mainTextureOffset", -Offset, true).Loops(1, LoopType.Incremental).Ease(EaseType.EaseOutSine)));
				seqo.AppendCallback(WaveBackward);
				seqo.Play();
				
				Sequence seqp = new Sequence(new SequenceParms().Loops(1, LoopType.Incremental));
				seqp.Append(HOTween.To(transform, Duration, new TweenParms().Prop("position", new Vector3(0, 0.02f, 0), true).Loops(1, LoopType.Incremental).Ease(EaseType.EaseInSine)));
				seqp = new Sequence(new SequenceParms().Loops(1, LoopType.Incremental));
				seqp.Append(HOTween.To(transform, Duration, new TweenParms().Prop("position", new Vector3(0, 0.05f, 0), true).Loops(1, LoopType.Incremental).Ease(EaseType.EaseOutSine)));
				// The position sequence that plays raises the object 0.05 on y over one Duration,
				// half the length of the texture sequence, and WaveBackward lowers it by the same
				// amount.
				seqp.Play();
		}
		
		void WaveBackward(){
				if(UseRandom){
						Randomize();
				}
				Sequence seqo = new Sequence(new SequenceParms().Loops(1, LoopType.Incremental));
        		seqo.Append(HOTween.To(renderer.material, Duration, new TweenParms().Prop("mainTextureOffset", Offset, true).Loops(1, LoopType.Incremental).Ease(EaseType.EaseInSine)));
				seqo.Append(HOTween.To(renderer.material, Duration, new TweenParms().Prop("mainTextureOffset", Offset, true).Loops(1, LoopType.Incremental).Ease(EaseType.EaseOutSine)));
				seqo.AppendCallback(WaveForward);
				seqo.Play();
				
				Sequence seqp = new Sequence(new SequenceParms().Loops(1, LoopType.Incremental));
				seqp.Append(HOTween.To(transform, Duration, new TweenParms().Prop("position", new Vector3(0, -0.02f, 0), true).Loops(1, LoopType.Incremental).Ease(EaseType.EaseInSine)));
				seqp = new Sequence(new SequenceParms().Loops(1, LoopType.Incremental));
				seqp.Append(HOTween.To(transform, Duration, new TweenParms().Prop("position", new Vector3(0, -0.05f, 0), true).Loops(1, LoopType.Incremental).Ease(EaseType.EaseOutSine)));
				seqp.Play();
		}
		
		void Randomize(){
				// x stays 0, so the texture only scrolls vertically; y falls between 0.1 and 0.8,
				// and Duration between 3 and 6 seconds. Because this runs before each half, the
				// forward and backward shifts differ, and the texture offset drifts over time.
				Offset = new Vector2(0, Random.Range(0.1f, 0.8f));
				Duration = Random.Range(3.0f, 6.0f);
		}
}
