/*
 * Fills a speech bubble with a guess, a user name and a portrait, and colours the guess with
 * textCorrect or textWrong. With usePointer set, only the pointer at couchIndex is shown.
 * Otherwise, or when couchIndex matches no pointer, all pointers are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class scr_aiSpeechBubble : MonoBehaviour {

	public Text textObject;
	public Text textUserName;
	public Image faceSprite;
	public GameObject[] pointers;

	public Color textWrong = Color.white;
	public Color textCorrect = Color.green;

	public void SetUp( string guess, string username, Sprite portrait, int couchIndex, bool greenText, bool usePointer ) {
		textObject.text = guess;
		textUserName.text = username;
		faceSprite.sprite = portrait;
		if( greenText )
			textObject.color = textCorrect;
		else
			textObject.color = textWrong;

		if (usePointer) {
			for (int i = 0; i < pointers.Length; i++) {
				if (i == couchIndex) {
					pointers [i].SetActive (true);
				} else {
					pointers [i].SetActive (false);
				}
			}
		} else {
			for (int i = 0; i < pointers.Length; i++) {
				pointers [i].SetActive (false);
			}
		}
	}
}
