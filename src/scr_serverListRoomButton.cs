using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class scr_serverListRoomButton : MonoBehaviour
{
	public Sprite spriteDeselected;
	public Sprite spriteSelected;

	public Text[] childTexts = new Text[0];

	private RectTransform rectTransform;
	private Button button;
	private Image image;
	private scr_clientServerList serverList;
	private bool isSelected = false;

	private int serverID = -1;

	/// <summary>
	/// Must run before Select or Deselect, since it caches the RectTransform and Image they use;
	/// each call adds another click listener.
	/// </summary>
	public void SetUp (string roomName, string gameMode, string deviceName, int IdOfServer, scr_clientServerList list)
	{
		rectTransform 	= GetComponent<RectTransform>();
		serverID 		= IdOfServer;
		serverList 		= list;
		image 			= GetComponent<Image>();

		Text text 		= GetComponentInChildren<Text>();
		text.text 		= roomName;

		// childTexts may be shorter than two: element 0 shows the game mode, element 1 the device
		// name, and missing elements are skipped.
		if(childTexts.Length >= 1)
		{
			childTexts[0].text = gameMode;
		}
		if(childTexts.Length >= 2)
		{
			childTexts[1].text = deviceName;
		}

		button 			= GetComponent<Button>();
		button.onClick.AddListener(ButtonPressed);
	}

	private void ButtonPressed ()
	{
		if(serverList == null)
			return;

		if(scr_soundhandlerMP.Instance != null)
			scr_soundhandlerMP.Instance.PlayInterfaceClick();

		// Passes this server's ID and this button to the list, which can then call Select or
		// Deselect.
		serverList.SelectedRoom(serverID, this);
	}

	public void Select ()
	{
		if(isSelected)
			return;
		// The flag is set before the animation finishes, so repeated calls in between do nothing.
		StartCoroutine(DoSelection());
		isSelected = true;
	}

	public void Deselect ()
	{
		if(!isSelected)
			return;
		StartCoroutine(DoDeselection());
		isSelected = false;
	}
	private IEnumerator DoSelection ()
	{
		// Stops any tween still running on this object and waits a frame before starting the new
		// one, so a quick reselect does not leave two tweens resizing the row.
		iTween.Stop(gameObject);
		yield return null;
		image.sprite 		= spriteSelected;
		// iTween calls UpdateHeight by its name on every step, so renaming that method stops the
		// resize.
		iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.sizeDelta.y, 
							"to", 11, 
							"time", 0.2f,
							"easetype", iTween.EaseType.easeOutSine, 
							"onupdate", "UpdateHeight"));
		// The extra texts appear 0.15 seconds into the 0.2 second growth to height 11.
		yield return new WaitForSeconds(0.15f);
		for (int i = 0; i < childTexts.Length; i++)
		{
			childTexts[i].gameObject.SetActive(true);
		}
	}

	private IEnumerator DoDeselection ()
	{
		iTween.Stop(gameObject);
		yield return null;
		image.sprite 		= spriteDeselected;
		iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.sizeDelta.y, 
							"to", 8, 
							"time", 0.1f,
							"easetype", iTween.EaseType.easeOutSine, 
							"onupdate", "UpdateHeight"));
		// On deselection the extra texts are hidden at once while the row shrinks to 8.
		for (int i = 0; i < childTexts.Length; i++)
		{
			childTexts[i].gameObject.SetActive(false);
		}
	}

	private void UpdateHeight (float to)
	{
		Vector2 newSize = rectTransform.sizeDelta;
		newSize.y 		= to;
		rectTransform.sizeDelta = newSize;
	} 

	public RectTransform GetTransform ()
	{
		// Null until SetUp has run.
		return rectTransform;
	}
}
