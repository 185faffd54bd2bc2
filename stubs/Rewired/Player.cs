// Stand-in for Rewired's Player (namespace Rewired): actions by name, each a value per frame (buttons 1 or 0, axes -1..1) set by typed commands; "down" and "up" compare this frame with the last.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		// what the typed commands hold, what is pressed for the next frame only, and this and last frame's values
		readonly Dictionary<string, float> held = new Dictionary<string, float>();
		readonly Dictionary<string, float> pulse = new Dictionary<string, float>();
		Dictionary<string, float> current = new Dictionary<string, float>();
		Dictionary<string, float> previous = new Dictionary<string, float>();

		internal Player()
		{
			EngineLoop.onFrameStart += NextFrame;
		}

		void NextFrame()
		{
			previous = current;
			current = new Dictionary<string, float>(held);
			foreach (KeyValuePair<string, float> p in pulse)
				current[p.Key] = p.Value;
			pulse.Clear();
		}

		float Value(Dictionary<string, float> frame, string actionName)
		{
			float v;
			return frame.TryGetValue(actionName, out v) ? v : 0f;
		}

		public bool GetButton(string actionName)
		{
			return Value(current, actionName) > 0f;
		}

		public bool GetButtonDown(string actionName)
		{
			return Value(current, actionName) > 0f && !(Value(previous, actionName) > 0f);
		}

		public bool GetNegativeButtonDown(string actionName)
		{
			return Value(current, actionName) < 0f && !(Value(previous, actionName) < 0f);
		}

		public Vector2 GetAxis2D(string xAxisActionName, string yAxisActionName)
		{
			return new Vector2(Value(current, xAxisActionName), Value(current, yAxisActionName));
		}

		// Stand-in only: hold or release a button action from the next frame on.
		public void SetButton(string actionName, bool isHeld)
		{
			held[actionName] = isHeld ? 1f : 0f;
		}

		// Stand-in only: press a button action for the next frame only (down that frame, up the one after).
		public void PressButton(string actionName)
		{
			pulse[actionName] = 1f;
		}
	}
}
