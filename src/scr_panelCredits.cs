/*
 * Cycles through the credit screens while both the panel and the menu are active. Each screen is
 * shown for timePerScreen seconds, and its children pop in with random delays and tilts. Activate
 * restarts from the first screen without animation.
 */
using DG.Tweening;
using UnityEngine;

public class scr_panelCredits : scr_baseMenuPanel {
	#region VARIABLES
	public GameObject[] creditsScreens;
	public float timePerScreen = 2f;
	private int currentScreen = 0;
	private float currentTime = 0;
	#endregion
	#region START CALLS
	protected override void Initialize() {
		base.Initialize();
	}


	public override void Activate() {
		base.Activate();
		currentTime = 0f;
		currentScreen = 0;
		SetActiveScreen(0, false);
	}

	public override void Deactivate() {
		base.Deactivate();
	}
	#endregion
	#region UPDATE CALLS

	void Update () {
		if (!isActive || !menuHandler.IsActive()) { return; }
		currentTime += Time.deltaTime;
		if (currentTime >= timePerScreen) {
			currentScreen++;
			// Wraps to the first screen after the last. With an empty array, index 0 is rejected
			// by the range check in SetActiveScreen.
			if (currentScreen >= creditsScreens.Length) {
				currentScreen = 0;
			}			
			SetActiveScreen(currentScreen, true);
			currentTime = 0f;
		}
	}

	private void SetActiveScreen(int to, bool animate) {
		if (to < 0 || to >= creditsScreens.Length) { return; }
		// Disable all screens
		for (int i = 0; i < creditsScreens.Length; i++) {
			creditsScreens[i].SetActive(false);
		}
		creditsScreens[to].SetActive(true);
		if (animate) {
			float time = 0f;
			Transform parent = creditsScreens[to].transform;
			for (int i = 0; i < parent.childCount; i++) {
				Transform child = parent.GetChild(i);
				time = Random.Range(0f, 0.2f);
				// From() makes each child grow from zero width and height, and tilt in from up to
				// five degrees either way, back to its set pose. Each child starts after its own
				// random delay of 0 to 0.2 seconds.
				child.DOScale(new Vector3(0f, 0f, 1f), 0.5f).From().SetEase(Ease.OutBack).SetDelay(time);
				child.DORotate(new Vector3(0f, 0f, Random.Range(-5f, 5f)), 0.4f + Random.Range(0f, 0.2f)).From().SetEase(Ease.OutBack).SetDelay(time);
			}
		}
	}
	#endregion
}
