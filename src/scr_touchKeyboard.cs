using System;
using UnityEngine;
using UnityEngine.UI;

// The phone's letter keyboard: each key is a button named after the value it sends ("A" ... "Z", "BACK").
public class scr_touchKeyboard : MonoBehaviour
{
	public event Action<string> OnKeyboardPressed;

	private Button[] keys;

	private void Awake()
	{
		keys = GetComponentsInChildren<Button>(true);
		for(int i = 0; i < keys.Length; i++)
		{
			string value = keys[i].name;
			keys[i].onClick.AddListener(() => KeyPressed(value));
		}
		SetKeysInteractable(false);
	}

	public void EnableKeyboard()
	{
		SetKeysInteractable(true);
	}

	public void DisableKeyboard()
	{
		SetKeysInteractable(false);
	}

	private void SetKeysInteractable(bool to)
	{
		for(int i = 0; i < keys.Length; i++)
		{
			keys[i].interactable = to;
		}
	}

	private void KeyPressed(string value)
	{
		if(OnKeyboardPressed != null)
			OnKeyboardPressed(value);
	}
}
