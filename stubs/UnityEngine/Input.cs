// Stand-in for Unity's Input: keyboard and mouse state set by the start program's commands (stand-in-only PressKey/SetKey/ClickMouse).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();   // pressed for the next frame
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();      // down during this frame
		static readonly HashSet<int> s_MousePressed = new HashSet<int>();
		static readonly HashSet<int> s_MouseDown = new HashSet<int>();
		static Vector3 s_MousePosition;

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key) || s_Down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return s_MouseDown.Contains(button); }

		// Stand-in only: the key goes down during the next frame (GetKeyDown and GetKey true for that frame).
		public static void PressKey(KeyCode key) { s_Pressed.Add(key); }

		// Stand-in only: holds or releases a key (GetKey); holding also makes GetKeyDown true for the next frame.
		public static void SetKey(KeyCode key, bool held)
		{
			if (held) { if (s_Held.Add(key)) s_Pressed.Add(key); }
			else s_Held.Remove(key);
		}

		// Stand-in only: a mouse button (0 left) is pressed at the screen position during the next frame.
		public static void ClickMouse(int button, Vector3 position)
		{
			s_MousePosition = position;
			s_MousePressed.Add(button);
		}

		internal static void BeginFrame()
		{
			s_Down.Clear();
			s_Down.UnionWith(s_Pressed);
			s_Pressed.Clear();
			s_MouseDown.Clear();
			s_MouseDown.UnionWith(s_MousePressed);
			s_MousePressed.Clear();
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_MouseDown.Clear();
		}

		internal static void Clear()
		{
			s_Held.Clear();
			s_Pressed.Clear();
			s_Down.Clear();
			s_MousePressed.Clear();
			s_MouseDown.Clear();
			s_MousePosition = Vector3.zero;
		}
	}
}
