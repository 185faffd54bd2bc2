// Stand-in for DOTween's DOTween class (DG.Tweening): the default ease and the runner that moves every live tween once a frame from the engine loop.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static Ease defaultEaseType = Ease.OutQuad;

		static readonly List<Tween> tweens = new List<Tween>();
		static bool hooked;

		internal static void Add(Tween t)
		{
			if (!hooked)
			{
				hooked = true;
				EngineLoop.onFrameStart += Update;
			}
			tweens.Add(t);
		}

		static void Update()
		{
			if (tweens.Count == 0)
				return;
			float dt = Time.deltaTime;
			// a callback may start new tweens: those wait for the next frame
			Tween[] running = tweens.ToArray();
			for (int i = 0; i < running.Length; i++)
			{
				if (!running[i].Advance(dt))
					tweens.Remove(running[i]);
			}
		}
	}
}
