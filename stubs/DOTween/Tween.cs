// Stand-in for DOTween's Tween, Tweener and TweenCallback (DG.Tweening): a tween runs over game time, sets its end value exactly and then calls onComplete.
using System;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public abstract class Tween
	{
		public TweenCallback onComplete;

		internal UnityEngine.Object target;
		internal float duration;
		internal float delay;
		internal Ease easeType;
		internal bool isFrom;
		internal bool started;
		internal bool killed;
		float elapsed;

		internal abstract void Startup();
		internal abstract void Goto(float easedPosition, bool atEnd);

		// One step of game time; returns false once the tween is over.
		internal bool Advance(float dt)
		{
			if (killed)
				return false;
			// safe mode: a tween whose target was destroyed dies quietly
			if (target == null)
			{
				killed = true;
				return false;
			}
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f)
					return true;
				dt = -delay;
				delay = 0f;
			}
			if (!started)
			{
				started = true;
				Startup();
			}
			elapsed += dt;
			if (elapsed >= duration)
			{
				Goto(1f, true);
				killed = true;
				if (onComplete != null)
					onComplete();
				return false;
			}
			Goto(EaseManager.Evaluate(easeType, elapsed, duration), false);
			return true;
		}
	}

	public abstract class Tweener : Tween
	{
		internal abstract void MakeFrom();
	}

	// A tweener of one value kind, read and written through its getter and setter.
	internal sealed class TweenerCore<T> : Tweener
	{
		readonly Func<T> getter;
		readonly Action<T> setter;
		readonly Func<T, T, float, T> interpolate;
		T startValue;
		T endValue;

		internal TweenerCore(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> interpolate)
		{
			this.target = target;
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.interpolate = interpolate;
			this.easeType = DOTween.defaultEaseType;
			DOTween.Add(this);
		}

		internal override void Startup()
		{
			if (!isFrom)
				startValue = getter();
		}

		// The given end becomes the start, the current value the end, and the target jumps to the start now.
		internal override void MakeFrom()
		{
			if (started || isFrom)
				return;
			isFrom = true;
			startValue = endValue;
			endValue = getter();
			setter(startValue);
		}

		internal override void Goto(float easedPosition, bool atEnd)
		{
			setter(atEnd ? endValue : interpolate(startValue, endValue, easedPosition));
		}
	}
}
