/*
 * Keeps one instance across scenes, and any later copy destroys its own object. Each frame it
 * works out whether input should be paused, which is only when pausing is allowed and the headset
 * reports the user not present. It logs only when that result changes, and IsPaused reports it.
 */
using UnityEngine;
using UnityEngine.XR;

//Kept for the whole game: pauses the puppet master's input while the headset is off the head.
public class scr_oculusHandler : MonoBehaviour
{
	public static scr_oculusHandler Instance;

	public bool shouldPauseFromHeadset = true;

	private bool isPaused;

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void Update()
	{
		bool headsetOff = XRDevice.userPresence == UserPresenceState.NotPresent;
		bool pause = shouldPauseFromHeadset && headsetOff;

		if (pause != isPaused)
		{
			isPaused = pause;
			Debug.Log(isPaused ? "Headset removed, paused" : "Headset on, resumed");
		}
	}

	public void SetShouldPauseFromHeadset(bool to)
	{
		shouldPauseFromHeadset = to;

		if (!shouldPauseFromHeadset)
			isPaused = false;
	}

	public bool IsPaused()
	{
		return isPaused;
	}
}
