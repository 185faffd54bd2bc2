using UnityEngine;

// The studio's curtain button: shows which way pressing it moves the curtains.
public class scr_buttonCurtain : MonoBehaviour
{
	public GameObject iconOpen;
	public GameObject iconClose;

	public void SetOpen()
	{
		iconOpen.SetActive(true);
		iconClose.SetActive(false);
	}

	public void SetClosed()
	{
		iconOpen.SetActive(false);
		iconClose.SetActive(true);
	}
}
