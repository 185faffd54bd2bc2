/*
 * Singleton created on first use of Instance, kept across scene loads, which polls the Back button
 * on the dominant hand's tracked remote every frame. A press raises OnBackPressed right away, and
 * on the next Update an exit prompt is spawned in front of the puppet rig unless one already
 * exists. A listener can call MarkBackAsUsed during the event to consume the press so no prompt
 * appears.
 */
using UnityEngine;

public class scr_goBackHandler : MonoBehaviour
{
	private static scr_goBackHandler instance = null;
	public static scr_goBackHandler Instance {
		get
		{
			// Unity's overloaded equality also treats a destroyed handler as null, so a new
			// GameObject is created in that case too.
			if(instance == null)
			{
				GameObject go = new GameObject("Go Back Handler");
				instance = go.AddComponent<scr_goBackHandler>();
			}

			return instance;
		}
	}

	//ACTION
	public event System.Action OnBackPressed;

	private bool backPressed = false;

	private scr_goExitPrompt exitPromptObject;
	private scr_goExitPrompt currentExitPrompt;

	private void Start()
	{
		DontDestroyOnLoad(gameObject);

		exitPromptObject = Resources.Load<scr_goExitPrompt>("Go-BackPrompt");
	}

	private void Update()
	{
		// This reads the press polled in the previous frame, which gives OnBackPressed listeners
		// one frame to clear it.
		if(backPressed)
		{
			if(currentExitPrompt == null)
			{
				scr_puppetMasterRig rig = FindObjectOfType<scr_puppetMasterRig>();
				Debug.Log("rig: " + rig);
				if(rig != null)
				{				
					currentExitPrompt = Instantiate<scr_goExitPrompt>(exitPromptObject, rig.transform);
					RectTransform rt 	= currentExitPrompt.GetComponent<RectTransform>();
					// Converts the eye's world forward into the rig's local space and places the
					// prompt 0.7 units along it, then turns it toward the eye.
					rt.localPosition 	= rig.transform.InverseTransformDirection(rig.centerEye.forward).normalized * 0.7f;
					rt.LookAt(rig.centerEye);
					Debug.Log("prompt created at: " + rt.localPosition);
				}
			}
			// Cleared even when no rig was found, so the prompt is not retried on later frames
			// without a new press.
			backPressed = false;
		}
		CheckForBackPress();
	}

	private void CheckForBackPress ()
	{
		if(OVRPlugin.GetDominantHand() == OVRPlugin.Handedness.LeftHanded)
			backPressed = OVRInput.GetDown(OVRInput.Button.Back, OVRInput.Controller.LTrackedRemote);
		else
			backPressed = OVRInput.GetDown(OVRInput.Button.Back, OVRInput.Controller.RTrackedRemote);

		if(backPressed && OnBackPressed != null)
			OnBackPressed();
	}

	public void MarkBackAsUsed ()
	{
		backPressed = false;
	}
}
