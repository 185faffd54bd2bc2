/*
 * Plays the client's end-of-game victory scene, then hands over to the gallery. Enter resets its
 * flags and calls SetUpVictory. That method closes the curtains, places up to two network players'
 * avatars clapping in front of the camera, spawns the banner and the hangman score panel, switches
 * to the victory camera and starts the DoVictory timeline. The fade-out needs both DoVictory to
 * finish and the host's victory-finished message, in either order. CheckAndDoFadeOut is called
 * from both places and fades only once both have happened. When the fade completes, FadedOut hides
 * the avatars and sets the flag that CheckTransitions uses to move to GALLERY.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
 
public class scr_state_client_hangmanVictory : scr_clientState
{
	private scr_players playerHandler;
	private scr_networkPlayer[] netPlayers;
 
	private OVRScreenFade victoryFade;
	private GameObject sofa;
	private GameObject banner;
 
	private GameObject fadePlaneObj;
	private GameObject fadePlane;
 
	private AudioSource sourceFanfare;
	private AudioSource sourceLoop;
 
	private GameObject winnerParent;
	private AudioClip fanfare;
	private scr_hangmanFinalScore scoring;
 
	/// <summary>
	/// receivedHostOK is cleared in Exit and finishedVictorySequence in Enter; together they gate
	/// the fade-out.
	/// </summary>
	private bool receivedHostOK;
	private bool finishedVictorySequence;
	private bool fadedOut;
 
 
	public scr_state_client_hangmanVictory(scr_multiplayerClient client, int stateID) : base(client, stateID)
	{
		// calls /before/ Enter()
		playerHandler = ServiceProvider.Instance.GetService<scr_players>();
 
		sofa = GameObject.Find("Sofa");
		victoryFade = multiplayerClient.cameraVictory.GetComponent<OVRScreenFade>();
 
		// Only the prefab is loaded here; each Enter creates a fresh plane and Exit destroys it.
		fadePlaneObj = Resources.Load<GameObject>("VictoryFadePlane");
	}
 
	public override void Enter()
	{
		// reset transition-based flags
		finishedVictorySequence = false;
		fadedOut = false;
 
		SetUpVictory();
 
		Transform t;
		// The audio sources are children of the victory camera, and a missing one is only logged.
		t = multiplayerClient.cameraVictory.transform.Find("VictoryFanfare");
		if(t != null) sourceFanfare = t.GetComponent<AudioSource>();
		else Debug.LogError("Could not find the victory fanfare");
 
		t = multiplayerClient.cameraVictory.transform.Find("VictoryLoop");
		if(t != null) sourceLoop = t.GetComponent<AudioSource>();
		else Debug.LogError("Could not find the victory fanfare");
 
		base.Enter();
	}
 
	public override void Update()
	{
		base.Update();
	}
 
	public override int CheckTransitions()
	{
		if(fadedOut)
		{
			return (int)ClientMultiplayerStates.GALLERY;
		}
		return base.CheckTransitions();
	}
 
	public override void Exit()
	{
		// clears transition-based flags
		receivedHostOK = false;
		fadedOut = false;
 
		if(banner != null) Destroy(banner.gameObject);
		if(fadePlane != null) Destroy(fadePlane);
		// Hiding the parent also hides the avatars that SetUpVictory moved under it.
		winnerParent.SetActive(false);
		if(scoring != null) Destroy(scoring.gameObject);
 
		base.Exit();
	}
 
	//MESSAGE HANDLERS
	public void OnMsgVictoryFinished(NetworkMessage msg)
	{
		receivedHostOK = true;
		// The host may finish before or after the local sequence, and whichever comes second
		// starts the fade.
		CheckAndDoFadeOut();
	}
 
	// custom methods
	private void SetUpVictory()
	{
		scr_soundhandlerMP.Instance.snapNoMusic.TransitionTo(0.25f);
 
		scr_curtains curtains = ServiceProvider.Instance.GetService<scr_curtains>();
		curtains.Close();
 
		fadePlane = Object.Instantiate(fadePlaneObj, new Vector3(-0.027f, -0.94f, 1.19f), Quaternion.Euler(-63.2f, 0, 0));
 
		// get the network players
		netPlayers = playerHandler.GetNetworkPlayers();
 
		// activate the normal theater
		scr_theaterFrontClient theaterFrontClient = ServiceProvider.Instance.GetService<scr_theaterFrontClient>();
		theaterFrontClient.ActivateDefaultTheater();
 
		// position the players in a parent to match to their original position
		Vector3 basePosition = new Vector3(0, -1.5f, 0.9f);
		winnerParent = new GameObject("winners");
		winnerParent.transform.position = basePosition;
		winnerParent.transform.eulerAngles = new Vector3(0, 180, 0);
		// Index 0 goes left and index 1 goes right, each turned 45 degrees toward the middle; from
		// index 2 on, players keep their current place.
		for(int i=0; i<netPlayers.Length; i++)
		{
			if(i >= 2)
			{
				// no room for anyone else, they just stay at their seat
				continue;
			}
 
			netPlayers[i].GetAvatar().transform.parent = winnerParent.transform;
			if(i == 0)
			{
				// 1st place, left side
				netPlayers[i].GetAvatar().transform.localPosition = new Vector3(-0.65f, 0, 0);
				netPlayers[i].GetAvatar().transform.localEulerAngles = new Vector3(0, 45, 0);
			}
			else
			{
				// 2nd place, right side
				netPlayers[i].GetAvatar().transform.localPosition = new Vector3(0.65f, 0, 0);
				netPlayers[i].GetAvatar().transform.localEulerAngles = new Vector3(0, -45, 0);
			}
 
			netPlayers[i].GetAvatar().characterAnimator.Play("Clap");
		}
		// netPlayers[0] is read without a check, so at least one network player must exist here.
		fanfare = netPlayers[0].GetAvatar().victoryFanfare;
 
		// center in the theater
		scr_cbUtility.CenterOnChildren(winnerParent.transform);
		// basePosition is applied again after centering on the children.
		winnerParent.transform.position = basePosition;
 
		// deactivate the sofa so players don't get confused
		sofa.SetActive(false);
 
		// play fanfare, create ending banner
		GameObject bannerObj = Resources.Load<GameObject>("EndBannerScore");
		banner = Object.Instantiate(bannerObj, new Vector3(0, -0.58f, 0.95f), Quaternion.identity);
		// Starts at zero scale so that DoVictory can grow it into view.
		banner.transform.localScale = Vector3.zero;
 
		scr_hangmanFinalScore scoreObj = Resources.Load<scr_hangmanFinalScore>("Hangman Score");
		scoring = Object.Instantiate(scoreObj, new Vector3(0, -1.2f, 0.614f), Quaternion.identity);
		scr_mp_state_hangman.HangmanScore scorePackage = multiplayerClient.GetHangmanScorePackage();
		// The score figures all come from the client's hangman score package.
		scoring.SetUpScore(scorePackage.score, scorePackage.avgTime, scorePackage.fastestTime, scorePackage.slowestTime, scorePackage.fastestWord, scorePackage.slowestWord);
 
		multiplayerClient.SetCamera(ClientCameras.VICTORY);
		victoryFade.StartFadeIn();
		StartCoroutine(DoVictory());
	}
 
	private IEnumerator DoVictory()
	{
		// The timeline runs as follows: a 0.3 s pause, then the banner overshoots to 3.5 over 0.4
		// s and settles to 3 after another 0.5 s. After 0.3 s more, the audio and score animation
		// start, and a final 1.5 s passes before the host is told, about 2.6 s in all.
		yield return new WaitForSeconds(0.3f);
		iTween.ScaleTo(banner, iTween.Hash("scale", new Vector3(3.5f, 3.5f, 1f), "time", 0.4f, "easetype", iTween.EaseType.easeOutBack));
 
		yield return new WaitForSeconds(0.5f);
 
		iTween.ScaleTo(banner, iTween.Hash("scale", new Vector3(3f, 3f, 1f), "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
 
		yield return new WaitForSeconds(0.3f);
 
		// audio
		if(fanfare != null)
		{
			// Without an avatar clip, the source keeps whatever clip it already holds.
			sourceFanfare.clip = fanfare;
		}
		sourceFanfare.Play();
		sourceLoop.Play();
		scr_soundhandlerMP.Instance.snapVictory.TransitionTo(0.2f);
		// end audio
 
		scoring.StartScoreAnimation();
 
		yield return new WaitForSeconds(1.5f);
 
		// the point of the following lines is simply to avoid potential deadlocks
		// elsewhere in the system, so there is never any wait period once the actual
		// game has ended and the users are just watching their victory sequence
		NetworkManager.singleton.client.Send((short)MsgTypes.PUPPET_FEVER_VICTORY, new MsgEmpty());
		finishedVictorySequence = true;
		CheckAndDoFadeOut();
	}
 
	private void CheckAndDoFadeOut()
	{
		// !fadedOut stops a new fade from starting once a fade has completed.
		if(finishedVictorySequence && receivedHostOK && !fadedOut)
		{
			victoryFade.StartFadeOut(FadedOut);
		}
	}
 
	private void FadedOut()
	{
		for(int i=0; i<netPlayers.Length; i++)
		{
			// Every network player's avatar is hidden, including those that stayed in their seats.
			netPlayers[i].GetAvatar().gameObject.SetActive(false);
		}
		fadedOut = true;
	}
}
