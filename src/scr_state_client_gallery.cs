/*
 * Shows this client's copy of the photo gallery, six photos per page, and follows the page and
 * zoom commands the host sends over the network. Each message handler records the host's latest
 * request in networkPage or networkZoomIndex. It starts an animation coroutine only when none is
 * running. Each coroutine (page layout, zoom in, zoom out) clears its busy flag at the end and
 * calls CheckForNewState, which replays whatever request arrived in the meantime, so the display
 * catches up to the host one animation at a time. Enter builds the photo objects from the
 * screenshot handler and Exit destroys them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
 
public class scr_state_client_gallery : scr_clientState
{
	// change the logic in SetUpPage if you change this
	private const int PHOTOS_PER_PAGE = 6;
 
	/// <summary>
	/// Where the single enlarged photo sits while zoomed in; the page's thumbnails are shrunk away
	/// at the same time.
	/// </summary>
	private readonly Vector3 ZOOMED_PHOTO_POSITION = new Vector3(0f, -0.4f, 0.841f);
	private readonly Vector3 NOTIFICATION_SCALE = new Vector3(0.003f, 0.003f, 1f);
 
	private List<scr_polaroidPhoto> photos;
	private Transform[] photoPositions;
 
	/// <summary>
	/// One shared enlarged copy, reused for every zoom by calling SetUp with the chosen photo's
	/// data.
	/// </summary>
	private scr_polaroidPhoto zoomedInPhoto;
	private scr_polaroidPhoto photoObj;
	private scr_polaroidPhoto photoZoomObj;
	private OVRScreenFade galleryFade;
 
	private int pages;
	private int currentPage;
 
	/// <summary>
	/// The host's latest requested page and zoom index, where -1 means no zoom is wanted; these can
	/// run ahead of currentPage and zoomIndex while an animation is playing.
	/// </summary>
	private int networkPage;
	private int networkZoomIndex = -1;
	private Vector3 zoomScale;
	private int zoomIndex = -1;
 
	/// <summary>
	/// isChangingPage and isZooming mark a running coroutine (see IsBusy); isZoomedIn marks the
	/// enlarged view as shown or on its way in.
	/// </summary>
	private bool isChangingPage;
	private bool isZooming;
	private bool isZoomedIn;
 
	public scr_state_client_gallery(scr_multiplayerClient client, int stateID) : base(client, stateID)
	{
		zoomScale = Vector3.one;
		galleryFade = multiplayerClient.cameraGallery.GetComponent<OVRScreenFade>();
 
		photoObj = Resources.Load<scr_polaroidPhoto>("CardFrameGallery");
		photoZoomObj = Resources.Load<scr_polaroidPhoto>("CardFrameGalleryZoom");
		// Read from the prefab so the zoom-in tween can grow the instance to its authored size,
		// since the instance itself starts at scale (0, 0, 1).
		zoomScale = photoZoomObj.transform.localScale; // real value
 
		photoPositions = new Transform[PHOTOS_PER_PAGE];
		// Slot order matches the offset within a page: offset 0 goes to Photo 1 and offset 5 to
		// Photo 6.
		photoPositions[0] = GameObject.Find("Photo 1").transform;
		photoPositions[1] = GameObject.Find("Photo 2").transform;
		photoPositions[2] = GameObject.Find("Photo 3").transform;
		photoPositions[3] = GameObject.Find("Photo 4").transform;
		photoPositions[4] = GameObject.Find("Photo 5").transform;
		photoPositions[5] = GameObject.Find("Photo 6").transform;
	}
 
	public override void Enter()
	{
		InitializeGallery();
 
		base.Enter();
	}
 
	public override void Update()
	{
		base.Update();
	}
 
	public override int CheckTransitions()
	{
		return base.CheckTransitions();
	}
 
	public override void Exit()
	{
		// Photos and the zoom copy are created anew on every Enter, so they are destroyed here to
		// keep them from piling up across visits.
		for(int i=0; i<photos.Count; i++)
		{
			Object.Destroy(photos[i].gameObject);
		}
		Object.Destroy(zoomedInPhoto.gameObject);
 
		base.Exit();
	}
 
	private void InitializeGallery()
	{
		multiplayerClient.SetCamera(ClientCameras.GALLERY);
		galleryFade.StartFadeIn();
 
		scr_screenshotHandler screenshotHandler = ServiceProvider.Instance.GetService<scr_screenshotHandler>();
 
		photos = new List<scr_polaroidPhoto>();
		scr_screenshotHandler.Photo[] loadedPhotos = screenshotHandler.GetAllPhotos();
		for(int i=0; i<loadedPhotos.Length; i++)
		{
			// Spawned far off-screen; SetUpPage moves only the current page's photos into their
			// slots.
			scr_polaroidPhoto photo = Object.Instantiate(photoObj, new Vector3(999, 999, 999), Quaternion.Euler(0, 180, 0));
			Object.Destroy(photo.GetComponent<scr_button>()); // shouldn't be buttons during cutscenes
 
			photo.SetUp(loadedPhotos[i].word, loadedPhotos[i].texture, loadedPhotos[i].wasCorrect, loadedPhotos[i].wasDifficult);
			photos.Add(photo);
		}
 
		// Scale (0, 0, 1) keeps the zoom copy invisible until DoShowZoomIn tweens it to zoomScale.
		zoomedInPhoto = Object.Instantiate(photoZoomObj, new Vector3(999, 999, 999), Quaternion.Euler(0, 180, 0));
		zoomedInPhoto.transform.localScale = new Vector3(0f, 0f, 1f);
 
		// pages ends up as the index of the last page: 7 photos give 1, 12 photos give 2 - 1 = 1,
		// and 6 photos give 0.
		pages = Mathf.FloorToInt((float)photos.Count / PHOTOS_PER_PAGE);
		if(photos.Count % PHOTOS_PER_PAGE == 0)
		{
			pages -= 1;
		}
		currentPage = 0;
 
		StartCoroutine(SetUpPage());
	}
 
	private IEnumerator SetUpPage()
	{
		// Parks every photo off-screen at full scale, then drops in the current page's photos one
		// at a time.
		isChangingPage = true;
 
		for(int i=0; i<photos.Count; i++)
		{
			photos[i].transform.position = new Vector3(999, 999, 999);
			photos[i].transform.localScale = Vector3.one;
		}
 
		// Page 1 with 8 photos gives start 6 and end 8, so only slots 0 and 1 are filled.
		int start = Mathf.Max(0, currentPage * PHOTOS_PER_PAGE);
		int end = Mathf.Min(photos.Count, start + PHOTOS_PER_PAGE);
 
		int positionIndex = 0;
 
		for(int i=start; i<end; i++)
		{
			scr_soundhandlerMP.Instance.sndShowCard.Play();
			photos[i].transform.position = photoPositions[positionIndex].position;
			++positionIndex;
 
			// Each photo pops up from zero scale over 0.2 s while the next one waits 0.1 s, which
			// staggers the reveal.
			iTween.ScaleFrom(photos[i].gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
			yield return new WaitForSeconds(0.1f);
		}
 
		yield return new WaitForSeconds(0.1f);
 
		// From here on, queued host requests can run, and CheckForNewState picks up any page or
		// zoom change that arrived during the animation.
		isChangingPage = false;
		CheckForNewState();
	}
 
	private IEnumerator DoShowZoomIn()
	{
		isZooming = true;
		isZoomedIn = true;
 
		// zoomIndex indexes the whole photos list, not a slot on the page.
		zoomedInPhoto.SetUp(photos[zoomIndex].GetWord(), photos[zoomIndex].GetTexture(), photos[zoomIndex].IsCorrect(), photos[zoomIndex].IsDifficult());
 
		int start = Mathf.Max(0, currentPage * PHOTOS_PER_PAGE);
		int end = Mathf.Min(photos.Count, start + PHOTOS_PER_PAGE);
		for(int i=start; i<end; i++)
		{
			// Thumbnails shrink to zero width and height, each with its own small random delay,
			// and the enlarged copy appears only after the 0.35 s wait.
			iTween.ScaleTo(photos[i].gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", Random.Range(0f ,0.05f)));
		}
		scr_soundhandlerMP.Instance.sndGalleryZoomIn.Play();
		yield return new WaitForSeconds(0.35f);
 
		zoomedInPhoto.transform.position = ZOOMED_PHOTO_POSITION;
		iTween.ScaleTo(zoomedInPhoto.gameObject, iTween.Hash("scale", zoomScale, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
 
		yield return new WaitForSeconds(0.5f);
 
		isZooming = false;
		CheckForNewState();
	}
 
	private IEnumerator DoShowZoomOut()
	{
		isZooming = true;
 
		iTween.ScaleTo(zoomedInPhoto.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
		scr_soundhandlerMP.Instance.sndGalleryZoomOut.Play();
		yield return new WaitForSeconds(0.35f);
 
		int start = Mathf.Max(0, currentPage * PHOTOS_PER_PAGE);
		int end = Mathf.Min(photos.Count, start + PHOTOS_PER_PAGE);
		for(int i=start; i<end; i++)
		{
			// i - start turns the list index back into slot 0 to 5 on the current page, which
			// CheckForNewState may have changed while the view was zoomed in.
			photos[i].transform.position = photoPositions[i - start].position;
			iTween.ScaleTo(photos[i].gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.2f, "delay", Random.Range(0f ,0.05f)));
		}
		yield return new WaitForSeconds(0.15f);
 
		isZooming = false;
		isZoomedIn = false;
 
		CheckForNewState();
	}
 
	//MESSAGE HANDLERS
	public void OnMsgGalleryPageChange(NetworkMessage msg)
	{
		MsgIndex indexMsg = msg.ReadMessage<MsgIndex>();
		// The request is stored even when busy, so a finishing coroutine can apply it through
		// CheckForNewState.
		networkPage = indexMsg.index;
 
		if(!IsBusy())
		{
			currentPage = networkPage;
			StartCoroutine(SetUpPage());
		}
	}
 
	public void OnMsgGalleryZoomIn(NetworkMessage msg)
	{
		MsgIndex indexMsg = msg.ReadMessage<MsgIndex>();
		networkZoomIndex = indexMsg.index;
 
		if(!IsBusy())
		{
			zoomIndex = networkZoomIndex;
			StartCoroutine(DoShowZoomIn());
		}
	}
 
	public void OnMsgGalleryZoomOut(NetworkMessage msg)
	{
		// Clearing the target lets CheckForNewState zoom out later if a zoom-in is still
		// animating.
		networkZoomIndex = -1;
 
		if(!IsBusy())
		{
			StartCoroutine(DoShowZoomOut());
		}
	}
 
	public void OnMsgGalleryHostExit(NetworkMessage msg)
	{
		NetworkManager.singleton.client.Disconnect();
	}
 
	private bool IsBusy()
	{
		// isZoomedIn is not included, so a settled zoomed view still accepts new requests.
		return isChangingPage || isZooming;
	}
 
	private void CheckForNewState()
	{
		// Checks run in this order: a pending zoom-in, then a pending zoom-out, then a plain page
		// change. Only one coroutine is started per call, and it calls back here when it finishes.
		if(!isZoomedIn && networkZoomIndex >= 0)
		{
			zoomIndex = networkZoomIndex;
			// StartCoroutine runs DoShowZoomIn up to its first yield straight away, so the old
			// page's thumbnails shrink before currentPage switches, and the later zoom-out shows
			// the new page.
			StartCoroutine(DoShowZoomIn());
 
			// change page ready for hiding/closeup
			if(currentPage != networkPage)
			{
				currentPage = networkPage;
			}
		}
		else if(isZoomedIn && networkZoomIndex < 0)
		{
			// change page ready for showing
			if(currentPage != networkPage)
			{
				// Switching before the zoom-out makes DoShowZoomOut lay out the host's current
				// page directly.
				currentPage = networkPage;
			}
 
			StartCoroutine(DoShowZoomOut());
		}
		else if(currentPage != networkPage)
		{
			currentPage = networkPage;
			StartCoroutine(SetUpPage());
		}
	}
}
