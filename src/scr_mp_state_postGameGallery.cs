/*
 * Runs the post-game photo gallery. Enter creates one polaroid per captured photo and parks them
 * off-screen, and the SetUpPage coroutine places six per page, showing the next and previous
 * buttons according to the page bounds. Pressing a photo zooms it into one shared enlarged copy,
 * which can be saved as a JPG or posted with media through the accounts singleton. Each of these
 * paths disables buttons first and re-enables them when its feedback coroutine finishes. The press
 * handlers check the flags isChangingPage, zoomedPhoto, isSharingToTwitter and isReturningToMenu,
 * so they refuse presses while an animation or request is running. When the game is networked,
 * page changes, zoom in and out, and leaving to the menu are sent to clients with
 * NetworkServer.SendToAll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Networking;

public class scr_mp_state_postGameGallery : scr_multiplayerState
{
	/// <summary>
	/// Number of photo slots on one page. SetUpPage fills slots 0 to 5 of polaroidPhotoPosition, so
	/// that array needs at least this many entries.
	/// </summary>
	private const int PHOTOS_PER_PAGE = 6;

	private scr_controlHandler controlHandler;

	private List<scr_button> saveButtons;

	private List<scr_button> shareButtons;

	/// <summary>
	/// One polaroid per captured photo, in capture order. An index into this list is the index used
	/// for zoom, save and share, and page p shows indices p*6 to p*6+5.
	/// </summary>
	private List<scr_polaroidPhoto> photos;

	/// <summary>
	/// A single enlarged polaroid reused for every zoom. DoZoomIn copies the chosen photo's data
	/// into it, and it sits at (999,999,999) whenever it is not shown.
	/// </summary>
	private scr_polaroidPhoto zoomedInPhoto;

	private scr_shareScreenshotHandler shareScreenshot;

	private scr_button buttonNextPage;

	private scr_button buttonPreviousPage;

	private scr_button buttonBack;

	private scr_button buttonMenu;

	private scr_button buttonPlay;

	private scr_button buttonZoomSave;

	private scr_button buttonZoomShare;

	private scr_loadingSphere loadingSphere;

	private OVRScreenFade galleryFade;

	/// <summary>
	/// Zero-based index of the last page, not a page count. NextPage, SetUpPage and DoShowZoomOut
	/// compare currentPage against it.
	/// </summary>
	private int pages;

	private int currentPage;

	/// <summary>
	/// Index into photos of the photo being shown zoomed; the zoom save and zoom share buttons act
	/// on it.
	/// </summary>
	private int zoomIndex;

	/// <summary>
	/// True while SetUpPage is laying out a page. The page buttons ignore presses until it is
	/// cleared.
	/// </summary>
	private bool isChangingPage;

	private float startZ;

	private bool isSharingToTwitter;

	/// <summary>
	/// Set at the start of DoShowZoomIn and cleared at the end of DoShowZoomOut, so it covers both
	/// animations. While it is set, grid presses are refused and EnableButtons restores only the
	/// back button.
	/// </summary>
	private bool zoomedPhoto;

	/// <summary>
	/// Set once Menu or Play Again has been taken, so no later press can start another transition
	/// or a zoom.
	/// </summary>
	private bool isReturningToMenu;

	private bool gotTwitter;

	public scr_mp_state_postGameGallery(scr_multiplayer theMultiplayer, int stateID)
		: base(theMultiplayer, stateID)
	{
		controlHandler = base.multiplayer.controlHandler;
		// ZOOMED_PHOTO_POSITION is where DoShowZoomIn moves the enlarged polaroid.
		base.ZOOMED_PHOTO_POSITION = new Vector3(0f, -0.4f, 0.841f);
		base.NOTIFICATION_SCALE = new Vector3(0.003f, 0.003f, 1f);
		twitterStartScale = Vector3.one;
	}

	public override void Enter()
	{
		base.Enter();
		// The flags are reset on every Enter, so a state that is entered again does not keep a
		// gate left over from an earlier visit.
		isChangingPage = false;
		zoomedPhoto = false;
		isSharingToTwitter = false;
		isReturningToMenu = false;
		gotTwitter = scr_accounts.Instance.GotTwitter();
		shareScreenshot = UnityEngine.Object.FindObjectOfType<scr_shareScreenshotHandler>();
		loadingSphere = UnityEngine.Object.FindObjectOfType<scr_loadingSphere>();
		loadingSphere.SetUp(base.multiplayer.puppetMasterRig.transform, base.multiplayer.insideFade);
		base.multiplayer.sofa.SetActive(false);
		// The page buttons start hidden; SetUpPage decides which one to show after the first page
		// is laid out.
		buttonNextPage = base.multiplayer.galleryNextButton;
		buttonNextPage.gameObject.SetActive(false);
		buttonPreviousPage = base.multiplayer.galleryPreviousButton;
		buttonPreviousPage.gameObject.SetActive(false);
		buttonBack = base.multiplayer.galleryButtonBack;
		buttonBack.onPressed += OnBackPressed;
		// The back, save and share buttons act on the zoomed photo. Their handlers do nothing
		// unless zoomedPhoto is set.
		base.multiplayer.galleryButtonSave.onPressed += OnZoomSavePressed;
		base.multiplayer.galleryButtonShare.onPressed += ZoomSharePressed;
		buttonMenu = base.multiplayer.galleryButtonMenu;
		buttonMenu.onPressed += OnMenuPressed;
		buttonMenu.gameObject.SetActive(true);
		// iTween.ScaleFrom animates from zero up to the button's current scale, so the button pops
		// into view.
		iTween.ScaleFrom(buttonMenu.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f));
		buttonPlay = base.multiplayer.galleryButtonPlayAgain;
		buttonPlay.onPressed += OnPlayAgainPressed;
		buttonPlay.gameObject.SetActive(true);
		iTween.ScaleFrom(buttonPlay.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f));
		base.multiplayer.cameraRig.position = new Vector3(0f, -0.4f, -0.64f);
		base.multiplayer.cameraRig.eulerAngles = new Vector3(0f, 0f, 0f);
		base.multiplayer.insideFade.StartFadeIn();
		galleryFade = base.multiplayer.galleryCamera.GetComponent<OVRScreenFade>();
		galleryFade.StartFadeIn();
		photos = new List<scr_polaroidPhoto>();
		saveButtons = new List<scr_button>();
		shareButtons = new List<scr_button>();
		scr_screenshotHandler.Photo[] allPhotos = base.multiplayer.screenshotHandler.GetAllPhotos();
		for (int i = 0; i < allPhotos.Length; i++)
		{
			// Each polaroid is created far away at (999,999,999) and turned 180 degrees about Y.
			// SetUpPage later moves only the current page's photos into view. The photo's own
			// scr_button sends presses and hovers back to this state.
			scr_polaroidPhoto photo = UnityEngine.Object.Instantiate(base.multiplayer.galleryPhoto, new Vector3(999f, 999f, 999f), Quaternion.Euler(0f, 180f, 0f));
			photo.SetUp(allPhotos[i].word, allPhotos[i].texture, allPhotos[i].wasCorrect, allPhotos[i].wasDifficult);
			photos.Add(photo);
			scr_button photoButton = photo.GetComponent<scr_button>();
			photoButton.onPressed += OnPhotoPressed;
			photoButton.onHoverEnter += OnPhotoHoverEnter;
		}
		zoomedInPhoto = UnityEngine.Object.Instantiate(base.multiplayer.galleryPhotoZoom, new Vector3(999f, 999f, 999f), Quaternion.Euler(0f, 180f, 0f));
		// Example: 7 photos give floor(7/6)=1 with remainder 1, so pages stays 1, meaning pages 0
		// and 1. 6 photos also give 1, but the decrement makes it 0 because the sixth photo fills
		// page 0 exactly. 12 photos give 2, which drops to 1.
		pages = Mathf.FloorToInt((float)photos.Count / PHOTOS_PER_PAGE);
		if (photos.Count % PHOTOS_PER_PAGE == 0)
		{
			pages--;
		}
		currentPage = 0;
		base.multiplayer.controlHandler.SetControllerStateToMisc(true);
		scr_controller[] controllers = base.multiplayer.controlHandler.controllers;
		foreach (scr_controller controller in controllers)
		{
			controller.GetWordPickUpState().SetUseOffset(false);
		}
		buttonNextPage.onPressed += OnButtonNextPressed;
		buttonPreviousPage.onPressed += OnPreviousPressed;
		// Lays out page 0. currentPage and both page-button handlers must already be set up when
		// this starts.
		StartCoroutine(SetUpPage());
	}

	private void OnMenuPressed(scr_button button)
	{
		// Ignored while a post, a zoom or an earlier exit is in progress.
		if (!isSharingToTwitter && !zoomedPhoto && !isReturningToMenu)
		{
			// When networked, every client is sent an empty message with id 9020 and is then
			// disconnected, before this side returns to the menu.
			if (base.multiplayer.isNetwork)
			{
				NetworkServer.SendToAll(9020, new MsgEmpty());
				NetworkServer.DisconnectAll();
			}
			isReturningToMenu = true;
			base.multiplayer.ReturnToMenu();
		}
	}

	private void OnPlayAgainPressed(scr_button button)
	{
		if (!isSharingToTwitter && !zoomedPhoto && !isReturningToMenu)
		{
			base.multiplayer.RestartScene();
			isReturningToMenu = true;
		}
	}

	private void GalleryCameraFadedOut()
	{
		galleryFade.transform.position = new Vector3(-999f, -999f, -999f);
	}

	/// <summary>
	/// Hover enlarges a small button from its 1.2 resting scale to 1.3; SmallButtonHoverLeave sets
	/// it back to 1.2.
	/// </summary>
	private void SmallButtonHoverEnter(scr_button button)
	{
		button.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
	}

	private void SmallButtonHoverLeave(scr_button button)
	{
		button.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
	}

	private void OnSaveLocalPressed(scr_button button)
	{
		if (!isSharingToTwitter && !zoomedPhoto && !isReturningToMenu)
		{
			scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
			DisableAllButtons();
			bool wasSuccessful = false;
			bool foundButton = false;
			int buttonIndex = 0;
			// Finds the pressed button among saveButtons by its GameObject and uses its position
			// in that list as the photo index. Feedback runs only when a match was found.
			while (buttonIndex < saveButtons.Count)
			{
				if (saveButtons[buttonIndex].gameObject == button.gameObject)
				{
					foundButton = true;
					wasSuccessful = SavePhotoLocal(buttonIndex);
					break;
				}
				buttonIndex++;
			}
			if (foundButton)
			{
				StartCoroutine(DoSaveImageFeedback(wasSuccessful));
			}
		}
	}

	private void OnSharePressed(scr_button button)
	{
		if (!isSharingToTwitter && !zoomedPhoto && !isReturningToMenu)
		{
			scr_soundhandlerMP.Instance.sndInterfaceTwitter.Play();
			// Matches the pressed button against shareButtons in the same way; its position in
			// that list is the photo index that gets posted.
			for (int i = 0; i < shareButtons.Count; i++)
			{
				if (shareButtons[i].gameObject == button.gameObject)
				{
					TweetPhoto(i);
					break;
				}
			}
		}
	}

	private void LargeButtonOnHoverLeave(scr_button button)
	{
		// Large buttons change scale on hover only while a post or a zoom is active; at other
		// times their scale is left as it is.
		if (isSharingToTwitter || zoomedPhoto)
		{
			button.transform.localScale = new Vector3(2.1f, 2.1f, 1f);
		}
	}

	private void LargeButtonOnHoverEnter(scr_button button)
	{
		if (isSharingToTwitter || zoomedPhoto)
		{
			button.transform.localScale = new Vector3(2.2f, 2.2f, 1f);
		}
	}

	private void OnZoomSavePressed(scr_button button)
	{
		// Saves the zoomed photo. DoSaveImageFeedback ends with EnableButtons, which while zoomed
		// re-enables only the back button.
		if (!isSharingToTwitter && zoomedPhoto)
		{
			scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
			DisableAllButtons();
			bool wasSuccessful = SavePhotoLocal(zoomIndex);
			StartCoroutine(DoSaveImageFeedback(wasSuccessful));
		}
	}

	private void ZoomSharePressed(scr_button button)
	{
		if (!isSharingToTwitter && zoomedPhoto)
		{
			scr_soundhandlerMP.Instance.sndInterfaceTwitter.Play();
			TweetPhoto(zoomIndex);
		}
	}

	private void OnBackPressed(scr_button button)
	{
		if (!isSharingToTwitter && zoomedPhoto)
		{
			scr_soundhandlerMP.Instance.sndInterfaceCancel.Play();
			DoZoomOut();
		}
	}

	private void OnPhotoHoverLeave(scr_button button)
	{
	}

	private void OnPhotoHoverEnter(scr_button button)
	{
		// A small vertical shake of 0.005 over 0.2 seconds acts as the hover cue.
		iTween.ShakePosition(button.gameObject, iTween.Hash("y", 0.005f, "time", 0.2f));
	}

	private void OnPhotoPressed(scr_button button)
	{
		if (!isSharingToTwitter && !zoomedPhoto && !isReturningToMenu)
		{
			// The pressed scr_button sits on the photo's own GameObject, so matching GameObjects
			// gives the photo index.
			for (int i = 0; i < photos.Count; i++)
			{
				if (photos[i].gameObject == button.gameObject)
				{
					scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
					DoZoomIn(i);
					break;
				}
			}
		}
	}

	private void DoZoomIn(int index)
	{
		if (!isSharingToTwitter && !zoomedPhoto && !isReturningToMenu)
		{
			zoomIndex = index;
			// Copies the word, texture, correct flag and difficult flag into the shared zoomed
			// polaroid. When networked, the index is sent as a byte with message id 9010.
			zoomedInPhoto.SetUp(photos[index].GetWord(), photos[index].GetTexture(), photos[index].IsCorrect(), photos[index].IsDifficult());
			StartCoroutine(DoShowZoomIn());
			if (base.multiplayer.isNetwork)
			{
				MsgIndex msgIndex = new MsgIndex();
				msgIndex.index = (byte)index;
				NetworkServer.SendToAll(9010, msgIndex);
			}
		}
	}

	private IEnumerator DoShowZoomIn()
	{
		// The flag is set before the first yield, so a second press in the same frame is already
		// refused by DoZoomIn and the press handlers.
		zoomedPhoto = true;
		DisableAllButtons();
		buttonNextPage.enabled = false;
		buttonPreviousPage.enabled = false;
		buttonMenu.enabled = false;
		buttonPlay.enabled = false;
		yield return null;
		// Range of the current page. Example: page 1 with 7 photos gives start=6 and
		// end=min(7,12)=7, so only photo 6 shrinks.
		int start = Mathf.Max(0, currentPage * PHOTOS_PER_PAGE);
		int end = Mathf.Min(photos.Count, start + PHOTOS_PER_PAGE);
		for (int i = start; i < end; i++)
		{
			// Scaling to (0,0,1) keeps the z scale. A random delay of up to 0.05 seconds staggers
			// the shrink across the grid.
			iTween.ScaleTo(photos[i].gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.05f)));
		}
		buttonNextPage.gameObject.SetActive(false);
		buttonPreviousPage.gameObject.SetActive(false);
		buttonMenu.gameObject.SetActive(false);
		buttonPlay.gameObject.SetActive(false);
		// Waits 0.35 seconds so the grid shrink (0.2 seconds plus up to 0.05 delay) has finished
		// before the enlarged photo appears.
		yield return new WaitForSeconds(0.35f);
		scr_soundhandlerMP.Instance.sndGalleryZoomIn.Play();
		zoomedInPhoto.transform.position = ZOOMED_PHOTO_POSITION;
		// ScaleFrom grows the photo from zero to its current scale. After each zoom-out,
		// DoShowZoomOut restores that scale to (2,2,1).
		iTween.ScaleFrom(zoomedInPhoto.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
		yield return new WaitForSeconds(0.1f);
		yield return new WaitForSeconds(0.4f);
		// The back button appears only after a further 0.5 seconds, so it cannot be pressed while
		// the photo is still growing.
		buttonBack.gameObject.SetActive(true);
		buttonBack.enabled = true;
	}

	private void DoZoomOut()
	{
		if (!isSharingToTwitter && zoomedPhoto && !isReturningToMenu)
		{
			// When networked, the zoom-out is sent to clients with message id 9015.
			StartCoroutine(DoShowZoomOut());
			if (base.multiplayer.isNetwork)
			{
				NetworkServer.SendToAll(9015, new MsgEmpty());
			}
		}
	}

	private IEnumerator DoShowZoomOut()
	{
		buttonBack.gameObject.SetActive(false);
		scr_soundhandlerMP.Instance.sndGalleryZoomOut.Play();
		// The shrink takes 0.1 seconds of delay plus 0.3 seconds of tween, which ends before the
		// 0.45 second wait is over. Only then is the photo parked.
		iTween.ScaleTo(zoomedInPhoto.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.3f, "delay", 0.1f, "easetype", iTween.EaseType.easeInBack));
		yield return new WaitForSeconds(0.45f);
		zoomedInPhoto.transform.position = new Vector3(999f, 999f, 999f);
		int start = Mathf.Max(0, currentPage * PHOTOS_PER_PAGE);
		int end = Mathf.Min(photos.Count, start + PHOTOS_PER_PAGE);
		for (int i = start; i < end; i++)
		{
			iTween.ScaleTo(photos[i].gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.05f)));
		}
		yield return new WaitForSeconds(0.15f);
		// Undoes the zero scale left by the shrink tween. Without this, the next ScaleFrom in
		// DoShowZoomIn would animate from zero to zero.
		zoomedInPhoto.transform.localScale = new Vector3(2f, 2f, 1f);
		// Same bounds rule as SetUpPage: next is hidden on the last page and previous is hidden on
		// page 0.
		if (currentPage >= pages)
		{
			buttonNextPage.gameObject.SetActive(false);
		}
		else
		{
			buttonNextPage.gameObject.SetActive(true);
			iTween.ScaleTo(buttonNextPage.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.1f));
		}
		if (currentPage == 0)
		{
			buttonPreviousPage.gameObject.SetActive(false);
		}
		else
		{
			buttonPreviousPage.gameObject.SetActive(true);
			iTween.ScaleTo(buttonPreviousPage.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.1f));
		}
		buttonMenu.gameObject.SetActive(true);
		buttonPlay.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		buttonNextPage.enabled = true;
		buttonPreviousPage.enabled = true;
		buttonMenu.enabled = true;
		buttonPlay.enabled = true;
		// EnableAllButtons restores only the photo, save and share buttons; the lines above
		// re-enable the page, menu and play buttons. zoomedPhoto is cleared last, so grid presses
		// stay refused until everything is back.
		EnableAllButtons();
		zoomedPhoto = false;
	}

	private void TweetPhoto(int index)
	{
		// Allows only one post at a time. The flag is set before the request, so the press
		// handlers refuse presses until DoTweetCallback clears it.
		if (!isSharingToTwitter)
		{
			DisableAllButtons();
			scr_soundhandlerMP.Instance.sndShowCard.Play();
			base.multiplayer.galleryNotificationPosting.transform.localScale = Vector3.one;
			base.multiplayer.galleryNotificationPosting.gameObject.SetActive(true);
			base.multiplayer.galleryNotificationPosting.ScaleFrom(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeOutBack);
			isSharingToTwitter = true;
			Texture2D tweetPhoto = shareScreenshot.GetTweetPhoto(photos[index].GetWord(), photos[index].GetTexture(), photos[index].IsCorrect(), photos[index].IsDifficult());
			// Example: the word "Big Hat" becomes "BigHat", then "bighat", then "#PFbighat", and
			// is then passed through MakeStringHashTagFriendly.
			string hashTag = photos[index].GetWord();
			hashTag = hashTag.Replace(" ", string.Empty);
			hashTag = hashTag.ToLower();
			hashTag = hashTag.Insert(0, "#PF");
			hashTag = scr_cbUtility.MakeStringHashTagFriendly(hashTag);
			// TweetCallback receives a success flag and an error string, and starts
			// DoTweetCallback to show the result.
			scr_accounts.Instance.DoPostTweetWithMedia("#PuppetFever " + hashTag, tweetPhoto, TweetCallback);
		}
	}

	private void TweetCallback(bool success, string error)
	{
		StartCoroutine(DoTweetCallback(success));
		Debug.Log("Shared to twitter done: " + success + " " + error);
	}

	private IEnumerator DoTweetCallback(bool success)
	{
		// Hides the posting notice and shows the success or failure notice for 1.5 seconds. The
		// notice then shrinks over 0.5 seconds, and both notices are hidden after a further 0.6
		// seconds.
		base.multiplayer.galleryNotificationPosting.Stop();
		base.multiplayer.galleryNotificationPosting.gameObject.SetActive(false);
		if (success)
		{
			scr_soundhandlerMP.Instance.sndInterfaceSuccess.Play();
			base.multiplayer.galleryNotificationSuccess.transform.localScale = Vector3.one;
			base.multiplayer.galleryNotificationSuccess.gameObject.SetActive(true);
			base.multiplayer.galleryNotificationSuccess.ScaleFrom(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeOutBack);
		}
		else
		{
			scr_soundhandlerMP.Instance.sndInterfaceError.Play();
			base.multiplayer.galleryNotificationFailure.transform.localScale = Vector3.one;
			base.multiplayer.galleryNotificationFailure.gameObject.SetActive(true);
			base.multiplayer.galleryNotificationFailure.ScaleFrom(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeOutBack);
		}
		yield return new WaitForSeconds(1.5f);
		if (success)
		{
			base.multiplayer.galleryNotificationSuccess.ScaleTo(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeInBack);
		}
		else
		{
			base.multiplayer.galleryNotificationFailure.ScaleTo(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeInBack);
		}
		yield return new WaitForSeconds(0.6f);
		base.multiplayer.galleryNotificationSuccess.gameObject.SetActive(false);
		base.multiplayer.galleryNotificationFailure.gameObject.SetActive(false);
		// The flag is cleared before buttons are re-enabled so they accept presses again.
		// EnableButtons checks zoomedPhoto, so after a post made while zoomed only the back button
		// comes back.
		isSharingToTwitter = false;
		controlHandler.EnableControllers();
		EnableButtons();
	}

	private void OnPreviousPressed(scr_button button)
	{
		// Page presses are ignored while a post is running or while a page is still being laid
		// out.
		if (!isSharingToTwitter && !isChangingPage)
		{
			scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
			PreviousPage();
		}
	}

	private void OnButtonNextPressed(scr_button button)
	{
		if (!isSharingToTwitter && !isChangingPage)
		{
			scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
			NextPage();
		}
	}

	private void PreviousPage()
	{
		// Previous stops at page 0 and next stops at pages. When networked, the new page is sent
		// as a byte with message id 9005.
		if (currentPage != 0)
		{
			currentPage--;
			StartCoroutine(SetUpPage());
			if (base.multiplayer.isNetwork)
			{
				MsgIndex msgIndex = new MsgIndex();
				msgIndex.index = (byte)currentPage;
				NetworkServer.SendToAll(9005, msgIndex);
			}
		}
	}

	private void NextPage()
	{
		if (currentPage != pages)
		{
			currentPage++;
			StartCoroutine(SetUpPage());
			if (base.multiplayer.isNetwork)
			{
				MsgIndex msgIndex = new MsgIndex();
				msgIndex.index = (byte)currentPage;
				NetworkServer.SendToAll(9005, msgIndex);
			}
		}
	}

	private IEnumerator SetUpPage()
	{
		isChangingPage = true;
		// Input is disabled and every controller is force-released, so nothing stays held while
		// the photos move.
		controlHandler.DisableControllers(true);
		buttonNextPage.enabled = false;
		buttonPreviousPage.enabled = false;
		buttonNextPage.gameObject.SetActive(false);
		buttonPreviousPage.gameObject.SetActive(false);
		controlHandler.ForceReleaseAllControllers();
		// Every photo is parked and set back to scale one, undoing the zero scale left by the
		// DoShowZoomIn shrink, before the current page is placed.
		for (int k = 0; k < photos.Count; k++)
		{
			photos[k].transform.position = new Vector3(999f, 999f, 999f);
			photos[k].transform.localScale = Vector3.one;
		}
		int start = Mathf.Max(0, currentPage * PHOTOS_PER_PAGE);
		int end = Mathf.Min(photos.Count, start + PHOTOS_PER_PAGE);
		Transform[] photoPositions = base.multiplayer.polaroidPhotoPosition;
		startZ = photoPositions[0].position.z;
		int index = 0;
		// The slot index restarts at 0 on each page. Each photo pops in with a sound, 0.1 seconds
		// after the previous one.
		for (int l = start; l < end; l++)
		{
			photos[l].transform.position = photoPositions[index].position;
			index++;
			scr_soundhandlerMP.Instance.sndShowCard.Play();
			iTween.ScaleFrom(photos[l].gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(0.1f);
		// Example with 7 photos (pages=1): page 0 shows only the next button, and page 1 shows
		// only the previous button.
		if (currentPage >= pages)
		{
			buttonNextPage.gameObject.SetActive(false);
		}
		else
		{
			buttonNextPage.gameObject.SetActive(true);
			iTween.ScaleTo(buttonNextPage.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.1f));
		}
		if (currentPage == 0)
		{
			buttonPreviousPage.gameObject.SetActive(false);
		}
		else
		{
			buttonPreviousPage.gameObject.SetActive(true);
			iTween.ScaleTo(buttonPreviousPage.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.1f));
		}
		yield return new WaitForSeconds(0.1f);
		// The page buttons and controllers come back after another 0.1 seconds, and isChangingPage
		// is cleared last.
		buttonNextPage.enabled = true;
		buttonPreviousPage.enabled = true;
		controlHandler.EnableControllers();
		isChangingPage = false;
	}

	public override int CheckTransitions()
	{
		return base.CheckTransitions();
	}

	public override void Exit()
	{
		base.Exit();
	}

	private void DisableAllButtons()
	{
		// Turns off every button the gallery uses. EnableAllButtons restores only the photo, save
		// and share lists, so callers re-enable the named buttons themselves.
		for (int i = 0; i < photos.Count; i++)
		{
			photos[i].GetComponent<scr_button>().enabled = false;
		}
		for (int j = 0; j < saveButtons.Count; j++)
		{
			saveButtons[j].enabled = false;
		}
		for (int k = 0; k < shareButtons.Count; k++)
		{
			shareButtons[k].enabled = false;
		}
		buttonBack.enabled = false;
		buttonNextPage.enabled = false;
		buttonPreviousPage.enabled = false;
		buttonMenu.enabled = false;
		buttonPlay.enabled = false;
	}

	private void EnableAllButtons()
	{
		for (int i = 0; i < photos.Count; i++)
		{
			photos[i].GetComponent<scr_button>().enabled = true;
		}
		for (int j = 0; j < saveButtons.Count; j++)
		{
			saveButtons[j].enabled = true;
		}
		for (int k = 0; k < shareButtons.Count; k++)
		{
			shareButtons[k].enabled = true;
		}
	}

	private void EnableButtons()
	{
		// While zoomed, only the back button is restored; the grid and page controls stay off
		// until zoom-out.
		if (zoomedPhoto)
		{
			buttonBack.enabled = true;
			return;
		}
		buttonNextPage.enabled = true;
		buttonPreviousPage.enabled = true;
		buttonMenu.enabled = true;
		buttonPlay.enabled = true;
		for (int i = 0; i < photos.Count; i++)
		{
			photos[i].GetComponent<scr_button>().enabled = true;
		}
		for (int j = 0; j < saveButtons.Count; j++)
		{
			saveButtons[j].enabled = true;
		}
		for (int k = 0; k < shareButtons.Count; k++)
		{
			shareButtons[k].enabled = true;
		}
	}

	private bool SavePhotoLocal(int index)
	{
		try
		{
			// Screenshots go into a subfolder of the save-game directory, which is created if it
			// does not exist.
			string directory = SaveGameLocation.getSaveGameDirectory() + "/Puppet Fever/Screenshots/";
			Texture2D savePhoto = shareScreenshot.GetSavePhoto(photos[index].GetWord(), photos[index].GetTexture(), photos[index].IsCorrect(), photos[index].IsDifficult());
			// The name combines the word with a timestamp to the second. A second save of the same
			// word within the same second gets the same name, and WriteAllBytes overwrites the
			// earlier file.
			string fileName = photos[index].GetWord() + " " + DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss");
			if (!System.IO.Directory.Exists(directory))
			{
				System.IO.Directory.CreateDirectory(directory);
			}
			System.IO.File.WriteAllBytes(directory + fileName + ".jpg", savePhoto.EncodeToJPG());
		}
		catch
		{
			// Any exception while composing, creating the folder, encoding or writing returns
			// false, and the caller then shows the failure notice.
			return false;
		}
		return true;
	}

	private IEnumerator DoSaveImageFeedback(bool success)
	{
		// A success notice grows in 0.3 seconds and stays 0.5 seconds; a failure notice stays 1.5
		// seconds. Both notices are hidden 0.6 seconds after shrinking starts, and buttons are
		// then restored through EnableButtons.
		if (success)
		{
			scr_soundhandlerMP.Instance.sndInterfaceSuccess.Play();
			base.multiplayer.galleryNotificationImageSaved.transform.localScale = Vector3.one;
			base.multiplayer.galleryNotificationImageSaved.gameObject.SetActive(true);
			base.multiplayer.galleryNotificationImageSaved.ScaleFrom(Vector3.zero, 0.3f, 0f, iTween.EaseType.easeOutBack);
			yield return new WaitForSeconds(0.5f);
			base.multiplayer.galleryNotificationImageSaved.ScaleTo(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeInBack);
		}
		else
		{
			scr_soundhandlerMP.Instance.sndInterfaceError.Play();
			base.multiplayer.galleryNotificationImageFailed.transform.localScale = Vector3.one;
			base.multiplayer.galleryNotificationImageFailed.gameObject.SetActive(true);
			base.multiplayer.galleryNotificationImageFailed.ScaleFrom(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeOutBack);
			yield return new WaitForSeconds(1.5f);
			base.multiplayer.galleryNotificationImageFailed.ScaleTo(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeInBack);
		}
		yield return new WaitForSeconds(0.6f);
		base.multiplayer.galleryNotificationImageSaved.gameObject.SetActive(false);
		base.multiplayer.galleryNotificationImageFailed.gameObject.SetActive(false);
		EnableButtons();
	}
}
