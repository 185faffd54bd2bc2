// Stand-in for DOTween's shortcut and settings extensions (DG.Tweening): DOScale, DORotate, DOFade, DOAnchorPosY, From, SetEase, SetDelay.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);
		}

		// Euler angles, each axis the short way round.
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3>(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, LerpAngles);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return new TweenerCore<float>(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration, Mathf.LerpUnclamped);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			return new TweenerCore<float>(target, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, Mathf.LerpUnclamped);
		}

		static Vector3 LerpAngles(Vector3 from, Vector3 to, float t)
		{
			return new Vector3(from.x + ShortDelta(from.x, to.x) * t, from.y + ShortDelta(from.y, to.y) * t, from.z + ShortDelta(from.z, to.z) * t);
		}

		static float ShortDelta(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T From<T>(this T t) where T : Tweener
		{
			t.MakeFrom();
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (!t.started)
				t.delay = delay;
			return t;
		}
	}
}
