// Stand-in for HOTween's easing (Holoville.HOTween.EaseType) with the usual easing equations.
using System;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInCubic,
		EaseOutCubic,
		EaseInOutCubic,
		EaseInQuart,
		EaseOutQuart,
		EaseInOutQuart,
		EaseInQuint,
		EaseOutQuint,
		EaseInOutQuint,
		EaseInExpo,
		EaseOutExpo,
		EaseInOutExpo,
		EaseInCirc,
		EaseOutCirc,
		EaseInOutCirc,
		EaseInElastic,
		EaseOutElastic,
		EaseInOutElastic,
		EaseInBack,
		EaseOutBack,
		EaseInOutBack,
		EaseInBounce,
		EaseOutBounce,
		EaseInOutBounce,
		AnimationCurve
	}

	internal static class Easing
	{
		// Eased progress for t in 0..1; s is the overshoot of the Back eases.
		public static float Evaluate(EaseType ease, float t, float s)
		{
			const float halfPi = (float)(Math.PI / 2);
			switch (ease)
			{
				case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * halfPi);
				case EaseType.EaseOutSine: return (float)Math.Sin(t * halfPi);
				case EaseType.EaseInOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case EaseType.EaseInQuad: return Pow(t, 2);
				case EaseType.EaseOutQuad: return 1f - Pow(1f - t, 2);
				case EaseType.EaseInOutQuad: return InOut(t, 2);
				case EaseType.EaseInCubic: return Pow(t, 3);
				case EaseType.EaseOutCubic: return 1f - Pow(1f - t, 3);
				case EaseType.EaseInOutCubic: return InOut(t, 3);
				case EaseType.EaseInQuart: return Pow(t, 4);
				case EaseType.EaseOutQuart: return 1f - Pow(1f - t, 4);
				case EaseType.EaseInOutQuart: return InOut(t, 4);
				case EaseType.EaseInQuint: return Pow(t, 5);
				case EaseType.EaseOutQuint: return 1f - Pow(1f - t, 5);
				case EaseType.EaseInOutQuint: return InOut(t, 5);
				case EaseType.EaseInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
				case EaseType.EaseOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case EaseType.EaseInOutExpo:
					if (t <= 0f || t >= 1f) return t;
					return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
				case EaseType.EaseInCirc: return 1f - (float)Math.Sqrt(1 - t * t);
				case EaseType.EaseOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
				case EaseType.EaseInOutCirc:
					return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(1 - 4 * t * t)) : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1f);
				// The Elastic eases here ignore the amplitude passed as s and always use a period
				// of 0.3, with the in-out curve built from two halves of the out curve; HOTween
				// applies the amplitude and period given with the ease.
				case EaseType.EaseInElastic: return 1f - OutElastic(1f - t);
				case EaseType.EaseOutElastic: return OutElastic(t);
				case EaseType.EaseInOutElastic: return t < 0.5f ? 0.5f * (1f - OutElastic(1f - 2 * t)) : 0.5f * (1f + OutElastic(2 * t - 1f));
				case EaseType.EaseInBack: return t * t * ((s + 1) * t - s);
				case EaseType.EaseOutBack: t -= 1f; return t * t * ((s + 1) * t + s) + 1f;
				case EaseType.EaseInOutBack:
					s *= 1.525f;
					t *= 2f;
					if (t < 1f) return 0.5f * (t * t * ((s + 1) * t - s));
					t -= 2f;
					return 0.5f * (t * t * ((s + 1) * t + s) + 2f);
				case EaseType.EaseInBounce: return 1f - OutBounce(1f - t);
				case EaseType.EaseOutBounce: return OutBounce(t);
				case EaseType.EaseInOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2 * t)) : 0.5f * (1f + OutBounce(2 * t - 1f));
				// EaseType.AnimationCurve falls through to linear progress in this stub, whereas
				// HOTween evaluates the AnimationCurve given with the ease.
				default: return t;
			}
		}

		private static float Pow(float t, int n)
		{
			return (float)Math.Pow(t, n);
		}

		private static float InOut(float t, int n)
		{
			return t < 0.5f ? 0.5f * Pow(2 * t, n) : 1f - 0.5f * Pow(2 - 2 * t, n);
		}

		private static float OutElastic(float t)
		{
			if (t <= 0f || t >= 1f) return t;
			const float p = 0.3f;
			return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * (2 * Math.PI) / p) + 1);
		}

		private static float OutBounce(float t)
		{
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5 / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
