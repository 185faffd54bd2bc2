// Stand-in for Unity's AnimationCurve: keyframes evaluated with Hermite interpolation, clamped outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		/// <summary>
		/// This is a field, so writing keys[i] changes this curve, whereas Unity's keys property
		/// returns a copy.
		/// </summary>
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			List<Keyframe> list = new List<Keyframe>(keys ?? new Keyframe[0]);
			list.Sort((a, b) => a.time.CompareTo(b.time));
			this.keys = list.ToArray();
		}

		public int length { get { return keys.Length; } }

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			Keyframe last = keys[keys.Length - 1];
			if (time >= last.time) return last.value;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				Keyframe a = keys[i], b = keys[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return last.value;
		}
	}
}
