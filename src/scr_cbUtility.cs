using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

//Small helpers shared by the game's scripts.
public static class scr_cbUtility
{
	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;

		Transform parent = obj.transform;
		for (int i = 0; i < parent.childCount; i++)
			SetLayerRecursively(parent.GetChild(i).gameObject, layer);
	}

	//Moves a parent to the middle of its children without moving the children.
	public static void CenterOnChildren(Transform parent)
	{
		int count = parent.childCount;
		if (count == 0)
			return;

		Vector3[] positions = new Vector3[count];
		Vector3 center = Vector3.zero;
		for (int i = 0; i < count; i++)
		{
			positions[i] = parent.GetChild(i).position;
			center += positions[i];
		}

		parent.position = center / count;

		for (int i = 0; i < count; i++)
			parent.GetChild(i).position = positions[i];
	}

	//The rectangle a centred RectTransform covers in the world, at the given scale.
	public static Rect GetWorldRect(RectTransform rectTransform, Vector3 scale)
	{
		Vector2 size = new Vector2(rectTransform.sizeDelta.x * scale.x, rectTransform.sizeDelta.y * scale.y);
		Vector3 position = rectTransform.position;

		return new Rect(position.x - size.x * 0.5f, position.y - size.y * 0.5f, size.x, size.y);
	}

	//Finds a game object of the active scene by name, active or not.
	public static GameObject FindIncludingInactive(string name)
	{
		GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
		for (int i = 0; i < roots.Length; i++)
		{
			Transform found = FindInChildren(roots[i].transform, name);
			if (found != null)
				return found.gameObject;
		}

		return null;
	}

	static Transform FindInChildren(Transform parent, string name)
	{
		if (parent.name == name)
			return parent;

		for (int i = 0; i < parent.childCount; i++)
		{
			Transform found = FindInChildren(parent.GetChild(i), name);
			if (found != null)
				return found;
		}

		return null;
	}

	//A colour in 32 bits, a byte a channel: red, green, blue, alpha.
	public static uint PackColor(Color color)
	{
		uint r = (uint)Mathf.RoundToInt(Mathf.Clamp01(color.r) * 255f);
		uint g = (uint)Mathf.RoundToInt(Mathf.Clamp01(color.g) * 255f);
		uint b = (uint)Mathf.RoundToInt(Mathf.Clamp01(color.b) * 255f);
		uint a = (uint)Mathf.RoundToInt(Mathf.Clamp01(color.a) * 255f);

		return (r << 24) | (g << 16) | (b << 8) | a;
	}

	public static Color UnpackColor(uint packed)
	{
		return new Color(
			((packed >> 24) & 0xFF) / 255f,
			((packed >> 16) & 0xFF) / 255f,
			((packed >> 8) & 0xFF) / 255f,
			(packed & 0xFF) / 255f);
	}

	//A hashtag holds letters, digits and underscores after its #.
	public static string MakeStringHashTagFriendly(string text)
	{
		StringBuilder builder = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (char.IsLetterOrDigit(c) || c == '_' || (c == '#' && i == 0))
				builder.Append(c);
		}

		return builder.ToString();
	}

	public static string MakeStringFilenameSafe(string text)
	{
		HashSet<char> invalid = new HashSet<char>(Path.GetInvalidFileNameChars());
		foreach (char c in "<>:\"/\\|?*")
			invalid.Add(c);

		StringBuilder builder = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
			builder.Append(invalid.Contains(text[i]) || char.IsControl(text[i]) ? '_' : text[i]);

		return builder.ToString();
	}

	public static bool DoesStringContainsNumbers(string text)
	{
		for (int i = 0; i < text.Length; i++)
		{
			if (char.IsDigit(text[i]))
				return true;
		}

		return false;
	}
}
