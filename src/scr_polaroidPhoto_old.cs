/*
 * Shows a photo and its word on a polaroid card, along with the names and coins of the acting
 * player and the guessing player. The first SetUp shows only the photo and the word. The second
 * reads a screenshot photo and keeps its player indices and correctness for later queries. It uses
 * gold coins for difficult correct words and silver for other correct words, and hides the
 * guesser's parts when the guess failed. The coin getters detach a coin object so it can be
 * handled on its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class scr_polaroidPhoto_old : MonoBehaviour {

	[Header("Graphics")]
	public Sprite goldCoinMaster;
	public Sprite goldCoinGuess;
	public Sprite silverCoinMaster;
	public Sprite silverCoinGuess;
	public Sprite transparentTexture;

	[Header("Child Objects")]
	public RawImage photoRenderer;
	public Text wordText;
	public Image coinGuess;
	public Image coinMaster;
	public Image nameBorderMaster;
	public Image nameBorderGuess;
	public Text nameMaster;
	public Text nameGuess;
	public GameObject masterCoinObject;
	public GameObject guessCoinObject;

	private bool isCorrect = false;
	/// <summary>
	/// Both indices stay -1 until the photo overload of SetUp runs.
	/// </summary>
	private int masterIndex = -1;
	private int guessIndex = -1;

	public void SetUp( string word, Texture2D photoTexture ) {
		photoRenderer.texture = photoTexture;
		wordText.text = word;
		nameMaster.gameObject.SetActive (false);
		nameBorderMaster.gameObject.SetActive (false);
		nameGuess.gameObject.SetActive (false);
		nameBorderGuess.gameObject.SetActive (false);
		coinGuess.gameObject.SetActive (false);
		coinMaster.gameObject.SetActive (false);
	}

	public void SetUp( scr_screenshotHandler.Photo photo, string masterName, string guessName ) {
		photoRenderer.texture = photo.texture;
		wordText.text = photo.word;
		nameMaster.text = masterName;
		masterIndex = photo.master;
		guessIndex = photo.guesser;

		if( photo.wasCorrect ) { 
			nameGuess.text = guessName;

			if( photo.wasDifficult ) {
				coinMaster.sprite = goldCoinMaster;
				coinGuess.sprite = goldCoinGuess;
			}
			else { 
				coinMaster.sprite = silverCoinMaster;
				coinGuess.sprite = silverCoinGuess;
			}

			isCorrect = true;
		}
		else {
			nameGuess.gameObject.SetActive (false);
			nameBorderGuess.gameObject.SetActive (false);
			coinGuess.gameObject.SetActive (false);
			isCorrect = false;
			// The master coin stays active here, but it draws the transparent sprite.
			coinMaster.sprite = transparentTexture;
		}
			
	}

	public bool IsCorrect() {
		return isCorrect;
	}

	public GameObject GetCoinMaster() {
		// Setting parent to null keeps the world position, so the coin stays in place but no
		// longer moves with the card. Sorting order 1 on its canvas draws it over canvases at
		// order 0.
		masterCoinObject.transform.parent = null;
		Canvas c = masterCoinObject.GetComponentInChildren<Canvas> ();
		c.sortingOrder = 1;
		return masterCoinObject.gameObject;
	}

	public GameObject GetCoinGuess() {
		guessCoinObject.transform.parent = null;
		Canvas c = guessCoinObject.GetComponentInChildren<Canvas> ();
		c.sortingOrder = 1;
		return guessCoinObject.gameObject;
	}

	public int GetMasterIndex() {
		return masterIndex;
	}

	public int GetGuessIndex() {
		return guessIndex;
	}
}
