// Stand-in for DOTween (Ease values and easing functions), not the real library.
using System;

namespace DG.Tweening
{
	// DOTween's numbering, so values stored as numbers keep their meaning.
	public enum Ease
	{
		Unset,
		Linear,
		InSine, OutSine, InOutSine,
		InQuad, OutQuad, InOutQuad,
		InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart,
		InQuint, OutQuint, InOutQuint,
		InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc,
		InElastic, OutElastic, InOutElastic,
		InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce
	}

	internal static class Easing
	{
		// Unset means DOTween's default, OutQuad. Each family is given by its "In" curve; "Out" and
		// "InOut" are that curve mirrored.
		internal static float Evaluate(Ease ease, float p)
		{
			if (ease == Ease.Unset)
				ease = Ease.OutQuad;
			if (ease == Ease.Linear || ease > Ease.InOutBounce)
				return p;
			int family = ((int)ease - 2) / 3;
			switch (((int)ease - 2) % 3)
			{
				case 0:
					return In(family, p);
				case 1:
					return 1f - In(family, 1f - p);
				default:
					return p < 0.5f ? In(family, 2f * p) / 2f : 1f - In(family, 2f - 2f * p) / 2f;
			}
		}

		static float In(int family, float p)
		{
			switch (family)
			{
				case 0:
					return 1f - (float)Math.Cos(p * Math.PI / 2);
				case 1:
				case 2:
				case 3:
				case 4:
					return (float)Math.Pow(p, family + 1);
				case 5:
					return p <= 0f ? 0f : (float)Math.Pow(2, 10 * p - 10);
				case 6:
					return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - p * p));
				case 7:
					return p <= 0f || p >= 1f ? p : -(float)(Math.Pow(2, 10 * p - 10) * Math.Sin((10 * p - 10.75) * 2 * Math.PI / 3));
				case 8:
					return p * p * (2.70158f * p - 1.70158f);
				default:
					return 1f - BounceOut(1f - p);
			}
		}

		static float BounceOut(float p)
		{
			const float n = 7.5625f, d = 2.75f;
			if (p < 1f / d)
				return n * p * p;
			if (p < 2f / d)
				return n * (p -= 1.5f / d) * p + 0.75f;
			if (p < 2.5f / d)
				return n * (p -= 2.25f / d) * p + 0.9375f;
			return n * (p -= 2.625f / d) * p + 0.984375f;
		}
	}
}
