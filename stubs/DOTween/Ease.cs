// Stand-in for DOTween's Ease (DG.Tweening) and its ease curves.
using System;

namespace DG.Tweening
{
	public enum Ease
	{
		OutQuad,
		InOutQuad,
		InBack,
		OutBack
	}

	internal static class EaseManager
	{
		/// <summary>
		/// Fixed here; DOTween passes the overshoot in, with this as its default.
		/// </summary>
		const float Overshoot = 1.70158f;

		internal static float Evaluate(Ease ease, float time, float duration)
		{
			switch (ease)
			{
				case Ease.InOutQuad:
					if ((time /= duration * 0.5f) < 1f)
						return 0.5f * time * time;
					return -0.5f * ((--time) * (time - 2f) - 1f);
				case Ease.InBack:
					return (time /= duration) * time * ((Overshoot + 1f) * time - Overshoot);
				case Ease.OutBack:
					return ((time = time / duration - 1f) * time * ((Overshoot + 1f) * time + Overshoot) + 1f);
				default:
					return -(time /= duration) * (time - 2f);
			}
		}
	}
}
