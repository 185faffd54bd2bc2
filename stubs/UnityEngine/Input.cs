// Stand-in for Unity's Input: keyboard state set by the start program's commands (stand-in-only PressKey); there is no mouse.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();   // pressed for the next frame
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();      // down during this frame

		/// <summary>
		/// This is always the origin. Unity gives the mouse's current screen position in pixels.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key) || s_Down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return false; }

		// Stand-in only: the key goes down during the next frame (GetKeyDown and GetKey true for that frame).
		public static void PressKey(KeyCode key) { s_Pressed.Add(key); }


		internal static void BeginFrame()
		{
			s_Down.Clear();
			s_Down.UnionWith(s_Pressed);
			s_Pressed.Clear();
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
		}

		internal static void Clear()
		{
			s_Held.Clear();
			s_Pressed.Clear();
			s_Down.Clear();
		}
	}
}
