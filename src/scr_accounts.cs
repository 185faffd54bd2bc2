using System;
using System.Collections;
using UnityEngine;

//The player's Twitter account, to tweet photos from the gallery.
//Twitter sign-in is a web service that is not rebuilt here, so no account can be connected: every request is answered,
//a frame later as a web request would be, with a failure (no connect url, pin not accepted, tweet not posted),
//and the callers show their failure messages.
public class scr_accounts : MonoBehaviour
{
	public class TwitterConnectCallback
	{
		public bool success;
		public string url = string.Empty;
	}

	private const string NO_TWITTER = "No Twitter account can be connected";

	private static scr_accounts instance;

	public static scr_accounts Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("Accounts").AddComponent<scr_accounts>();
				DontDestroyOnLoad(instance.gameObject);
			}

			return instance;
		}
	}

	public bool GotTwitter()
	{
		return false;
	}

	public string GetTwitterUserName()
	{
		return string.Empty;
	}

	public void DoConnectTwitterAccount(Action<TwitterConnectCallback> callback)
	{
		TwitterConnectCallback result = new TwitterConnectCallback();
		result.success = false;

		StartCoroutine(Answer(() => callback(result)));
	}

	public void DoSendPinToTwitter(string pin, Action<bool, string> callback)
	{
		StartCoroutine(Answer(() => callback(false, NO_TWITTER)));
	}

	public void DoPostTweetWithMedia(string text, Texture2D media, Action<bool, string> callback)
	{
		StartCoroutine(Answer(() => callback(false, NO_TWITTER)));
	}

	IEnumerator Answer(Action answer)
	{
		yield return null;
		answer();
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}
}
