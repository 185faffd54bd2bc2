/*
 * Shows a photo card: SetUp stores the word, texture and result flags, puts the word and image on
 * screen, then shows exactly one of three frames; the getters return the stored values.
 */
using UnityEngine;

public class scr_polaroidPhoto : MonoBehaviour {
	public Renderer photoRenderer;
	public SuperTextMesh wordText;
	
	public GameObject frameEasy;
	public GameObject frameHard;
	public GameObject frameFail;

	private Texture2D texture;

	private string word = string.Empty;
	private bool isCorrect;
	private bool isDifficult;

	// Use this for initialization
	void Start () {
	
	}

	public void SetUp(string photoWord, Texture2D photoTexture, bool correct, bool difficult)
	{
		isCorrect = correct;
		isDifficult = difficult;
		
		word = photoWord;
		wordText.text = photoWord;
		
		texture = photoTexture;
		photoRenderer.material.SetTexture("_MainTex", photoTexture);
		
		EnableFrame();
	}

	void EnableFrame()
	{
		// All three are cleared first so a repeated SetUp leaves only one visible.
		frameEasy.SetActive(false);
		frameHard.SetActive(false);
		frameFail.SetActive(false);
		
		// A wrong guess gets the fail frame whatever its difficulty; difficulty only chooses
		// between hard and easy when correct.
		if(!isCorrect)
		{
			frameFail.SetActive(true);
		}
		else if(isDifficult)
		{
			frameHard.SetActive(true);
		}
		else
		{
			frameEasy.SetActive(true);
		}
	}
	
	public Texture2D GetTexture() {
		return texture;
	}

	public string GetWord() {
		return word;
	}

	public bool IsCorrect() {
		return isCorrect;
	}

	public bool IsDifficult() {
		return isDifficult;
	}
}
