using UnityEngine;

/// <summary>
/// Freezes game time through Time.timeScale while input focus or the system overlay is away. Time
/// always resumes at 1, not at any earlier scale.
/// </summary>
public class scr_oculusDashboardHandler : MonoBehaviour
{
	private bool pausedFromSystemOverlay = false;
	private void Start()
	{
		Debug.Log("activate");
	}

	void LostInputFocus() 
	{
		// Note: LostInputFocus and AcquiredInputFocus is called during the same frame when open and closing dropdown window
		// Note: Individual Overlay Prefab might block input stops it from becoming active
		Time.timeScale = 0f;
	}

	void AcquiredInputFocus() 
	{
		// Note: LostInputFocus and AcquiredInputFocus is called during the same frame when open and closing dropdown window so restoring values during OnSystemOverlayHide
		if(pausedFromSystemOverlay)
			return;
		Time.timeScale = 1f;
	}

	/// <summary>
	/// The overlay pause lasts through any input-focus changes until OnSystemOverlayHide.
	/// </summary>
	void OnSystemOverlayPresent() 
	{
		Debug.Log("Overlay active");
		pausedFromSystemOverlay = true;
		Time.timeScale = 0f;
	}

	void OnSystemOverlayHide() 
	{
		Debug.Log("Overlay removed");
		pausedFromSystemOverlay = false;
		Time.timeScale = 1f;
	}

	private void OnDestroy()
	{
		Debug.Log("deactivate");
	}
}
