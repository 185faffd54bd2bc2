/*
 * Prepares the menu scene. Start makes sure the headset handler singleton exists with headset
 * pause enabled, caches the hands and the player rig, marks recentering as done and shows the
 * menu. ShowLogos is a longer path: it plays the logo sequence, widens the outside camera's view
 * and switches the audio snapshot, with ShowMenu running as its completion callback.
 * CreatedPlayerRig attaches the loading sphere to the rig once a rig exists.
 */
using Cyrobex.Multiplayer;
using UnityEngine;
using UnityEngine.Audio;

public class scr_menuSceneHandler : MonoBehaviour {
	#region VARIABLES
	// Main handlers
	public scr_recenter recenter;
	public scr_menu menu;
	public scr_menuHeadsetInstructions headsetInstructions;
	public scr_loadingSphere loadingSphere;

	// Renderers
	public MeshRenderer aimRight;
	public MeshRenderer aimLeft;

	// Logos that plays in the scene at the start
	public scr_logoViewerOutside logoView;

	// Controllers
	public scr_controller controller_left;
	public scr_controller controller_right;

	public Camera outsideCamera;
	public GameObject infoSigns;

	// Some sounds
	public AudioMixerSnapshot snap_menuWaiting;
	public AudioMixerSnapshot snap_menuMain;

	// Puppet master rig
	private scr_puppetMasterRig puppetMaster;

	// Hands
	private scr_followHand[] hands;
	#endregion
	#region START CALLS
	private void Start() {
		// Initialize OculusHandler
		
		if (scr_oculusHandler.Instance == null) {
			// If no instance exists yet, one is created from a prefab in Resources and configured
			// at once; otherwise the existing instance is reused.
			scr_oculusHandler oculusHandlerPrefab = Resources.Load<scr_oculusHandler>("OculusHandler");
			Instantiate<scr_oculusHandler>(oculusHandlerPrefab).SetShouldPauseFromHeadset(true);
		} else {
			scr_oculusHandler.Instance.SetShouldPauseFromHeadset(true);
		}

		hands = FindObjectsOfType<scr_followHand>();
		puppetMaster = FindObjectOfType<scr_puppetMasterRig>();

		#region TESTING
		FinishedRecenter();
		#endregion
		ShowMenu();
	}
	#endregion
	#region SETUP
	public void CreatedPlayerRig() {
		// The rig is looked up again because it may be created after Start. It must exist at this
		// point, since its transform and screenFade are used straight away.
		puppetMaster = FindObjectOfType<scr_puppetMasterRig>();
		loadingSphere.SetUp(puppetMaster.transform, puppetMaster.screenFade);
	}
	private void FinishedRecenter() {
		// Sets the shared static flag, which other scenes can read to skip recentering.
		PuppetFeverVR.haveRecentered = true;
		headsetInstructions.Hide();
	}

	private void ShowLogos() {
		for (int i = 0; i < hands.Length; i++) {
			hands[i].SetPosition();
		}

		// iTween calls UpdateFOV by name on every step, going from the current field of view to 53
		// over 0.25 seconds after a 1.1 second delay, so UpdateFOV must keep its name and its
		// float parameter.
		iTween.ValueTo(gameObject, iTween.Hash("from", outsideCamera.fieldOfView, "to", 53f, "time", 0.25f, "delay", 1.1f, "onupdate", "UpdateFOV"));
		headsetInstructions.gameObject.SetActive(false);
		logoView.gameObject.SetActive(true);
		logoView.StartShowingLogos(ShowMenu);
		snap_menuMain.TransitionTo(0.9f);
	}

	private void ShowMenu() {
		logoView.gameObject.SetActive(false);
		infoSigns.SetActive(true);
		menu.gameObject.SetActive(true);
	}

	private void UpdateFOV(float fov) {
		outsideCamera.fieldOfView = fov;
	}
	#endregion
}
