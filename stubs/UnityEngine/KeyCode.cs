// Stand-in for Unity's KeyCode: the keyboard keys the game reads (Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Keypad4 = 260,
		Keypad5 = 261,
		Keypad6 = 262,
		Keypad7 = 263,
		Keypad8 = 264,
		Keypad9 = 265,
		F1 = 282,
		F2 = 283
	}
}
