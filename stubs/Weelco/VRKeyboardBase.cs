// Stand-in for Weelco's VR Keyboard base class (Weelco.VRKeyboard): a keyboard raises OnVRKeyboardBtnClick with the key's value ("A", "BACK", "ENTER", "CANCEL" ...) when a key is clicked; with no VR pointer, typed commands click keys.
using UnityEngine;

namespace Weelco.VRKeyboard
{
	public abstract class VRKeyboardBase : MonoBehaviour
	{
		public delegate void VRKeyboardBtnClick(string value);

		public event VRKeyboardBtnClick OnVRKeyboardBtnClick;

		// A key was clicked: tell the listeners. A keyboard may override this to refuse keys (e.g. while it cannot type).
		protected virtual void HandleClick(string value)
		{
			if (OnVRKeyboardBtnClick != null)
				OnVRKeyboardBtnClick(value);
		}

		// Stand-in only: click the key with this value on every active keyboard.
		public static void PressKey(string key)
		{
			foreach (VRKeyboardBase keyboard in FindObjectsOfType<VRKeyboardBase>())
			{
				if (keyboard.isActiveAndEnabled)
					keyboard.HandleClick(key);
			}
		}
	}
}
