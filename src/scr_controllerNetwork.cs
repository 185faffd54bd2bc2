using UnityEngine;

// A networked hand of the puppet master: shows the hand of the character (mask) being played.
public class scr_controllerNetwork : MonoBehaviour
{
	public GameObject[] characterHands = new GameObject[0];

	public void SetCharacterIndex(int index)
	{
		for (int i = 0; i < characterHands.Length; i++)
		{
			characterHands[i].SetActive(i == index);
		}
	}
}
