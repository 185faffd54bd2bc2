/*
 * Runs the between-rounds intermission on the host with its own camera and fade. Enter switches to
 * the intermission camera, moves the top players' avatars onto fixed intermission spots, resets
 * the reusable score displays to earlier rounds' totals, spawns one polaroid per intermission
 * photo, and tells clients the scores. The DoIntermission coroutine then animates the photos, adds
 * this round's cards to each display, celebrates the leaders and fades out into FadedOut, which
 * sends everyone back to the sofa and sets intermissionDone. CheckTransitions leaves the state
 * only once intermissionDone and gotOKFromClient are both true, and Exit destroys the photos and
 * hides the displays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class scr_mp_state_intermission: scr_multiplayerState
{
	private List<scr_polaroidPhoto> photos;

	Camera intermissionCamera;
	OVRScreenFade screenFade;
	/// <summary>
	/// Set only by FadedOut, after the whole coroutine and the fade have run. Together with
	/// gotOKFromClient it gates CheckTransitions.
	/// </summary>
	bool intermissionDone = false;

	/// <summary>
	/// Four displays are created on the first Enter and kept across intermissions. Index i of this
	/// list, of intermissionPositions and of intermissionConfetti all refer to currentPlayers[i].
	/// </summary>
	List<scr_scoreDisplayHandler> playerScore;

	Cyrobex.Multiplayer.scr_audiencePlayer[] currentPlayers;

	/// <summary>
	/// True when the host is a dedicated puppet master. It is passed to both GetTheTopFourPlayers
	/// and GetLeadingPlayers, so both lists use the same rule.
	/// </summary>
	bool excludePuppetMaster = false;

	/// <summary>
	/// In a network game this waits for OnMsgIntermissionClientReady. Offline, Enter sets it to
	/// true, so only intermissionDone matters.
	/// </summary>
	bool gotOKFromClient = false;

	public scr_mp_state_intermission(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
	{
		// Fetched once in the constructor and reused for the fade in and fade out of every
		// intermission.
		screenFade = multiplayer.intermissionCamera.GetComponent<OVRScreenFade>();

		startPositions = new List<Vector3>();
		startRotation = new List<Vector3>();
	}

	public override void Enter()
	{
		intermissionDone = false;

		if (multiplayer.isNetwork)
        {
			gotOKFromClient = false;
        }
		else
        {
			gotOKFromClient = true;
        }

		intermissionCamera = multiplayer.intermissionCamera;
		multiplayer.actionCamera.DisableActionCamera();
		multiplayer.stageCamera.DisableStageCam();
		screenFade.StartFadeIn();
		intermissionCamera.enabled = true;

		excludePuppetMaster = false;
        if (multiplayer.IsDedicatedPuppetMaster())
        {
            excludePuppetMaster = true;
        }

		scr_players playerHandler = multiplayer.GetPlayerHandler();
		// Each returned player takes the intermission spot, score display and confetti slot with
		// the same index.
		currentPlayers = playerHandler.GetTheTopFourPlayers(excludePuppetMaster);

		for (int i = 0; i < currentPlayers.Length; i++)
        {
            currentPlayers[i].avatar.Idle();
            // The transforms are saved into the base-class lists, and Exit clears them again.
            startPositions.Add(currentPlayers[i].transform.position);
            startRotation.Add(currentPlayers[i].transform.eulerAngles);
            // Detaching the avatar makes the spot's position and rotation apply in world space,
            // independent of the player's own transform.
            currentPlayers[i].avatar.transform.parent = null;
            currentPlayers[i].avatar.transform.position = multiplayer.intermissionPositions[i].position;
            currentPlayers[i].avatar.transform.eulerAngles = multiplayer.intermissionPositions[i].eulerAngles;
        }

        // On later intermissions, each display is reset to the previous rounds' total. The
        // coroutine then adds only this round's cards on top.
        if (playerScore == null)
        {
            playerScore = new List<scr_scoreDisplayHandler>();
            for (int i = 0; i < 4; i++)
            {
                scr_scoreDisplayHandler score = GameObject.Instantiate(multiplayer.scoreDisplayHandler);
                playerScore.Add(score);
            }
        }
        else
        {
            //clear all scores if player joined
            for (int i = 0; i < playerScore.Count; i++)
            {
                playerScore[i].gameObject.SetActive(true);
                if (i >= currentPlayers.Length)
                {
                    playerScore[i].ClearScore();
                }
                else
                {
                    // A player whose score is zero gets an empty display instead of the previous
                    // rounds' score.
                    if(currentPlayers[i].Score > 0)
                    {
                        playerScore[i].SetScore(currentPlayers[i].GetPreviousRoundsScore());
                    }
                    else
                    {
                        playerScore[i].ClearScore();
                    }
                }
            }
        }

        for (int i = 0; i < playerScore.Count; i++)
        {
            if (i < currentPlayers.Length)
            {
                Vector3 pos = currentPlayers[i].avatar.transform.position;
                // The display sits a little left of the avatar at a fixed height. An avatar at x
                // 2.0 gives a display at x 1.87, y -0.7.
                pos.x -= 0.13f;
                pos.y = -0.7f;
                playerScore[i].transform.position = pos;
            }
        }

        multiplayer.sofa.SetActive(false);

        photos = new List<scr_polaroidPhoto>();

        scr_screenshotHandler.Photo[] interPhotos = multiplayer.screenshotHandler.GetIntermissionPhotos();

        // Photos start below the view at the camera's depth. Each next photo is shifted 0.05 right
        // and 0.01 up, so the third one starts at (1.4, -1.98).
        Vector3 photoStartPos = new Vector3(1.3f, -2f, intermissionCamera.transform.position.z);

        for (int i = 0; i < interPhotos.Length; i++)
        {
            scr_polaroidPhoto uiNewWordPhoto = GameObject.Instantiate(
                        multiplayer.wordCardPhoto
                        , photoStartPos
                        , Quaternion.Euler(0f, -90, 0f));

            uiNewWordPhoto.SetUp(interPhotos[i].word, interPhotos[i].texture, interPhotos[i].wasCorrect, interPhotos[i].wasDifficult);

            photos.Add(uiNewWordPhoto);

            photoStartPos.x += 0.05f;
            photoStartPos.y += 0.01f;
        }
		
		
		

		//send msg to all clients
		if(multiplayer.isNetwork)
        {
            MsgIntermissionInit msg = new MsgIntermissionInit();

            // Clients get each shown player's index and raw score array so they can show the same
            // tally.
            msg.scores = new PlayerScorePackage[currentPlayers.Length];
            for (int i = 0; i < msg.scores.Length; i++)
            {
                msg.scores[i] = new PlayerScorePackage();
                msg.scores[i].playerIndex = (byte)currentPlayers[i].index;
                msg.scores[i].score = currentPlayers[i].GetRawScore();
            }

            NetworkServer.SendToAll(7005, msg);
        }
        
		
		// The coroutine runs for many seconds. Until it finishes, CheckTransitions falls through
		// to the base result.
		StartCoroutine(DoIntermission());

		
		base.Enter();
	}

	IEnumerator DoIntermission()
    {
		//wait a bit before first card lands
		scr_soundhandlerMP.Instance.BreaktimeStart();
		yield return new WaitForSeconds(0.5f);

		scr_players playerHandler = multiplayer.GetPlayerHandler();

		scr_soundhandlerMP.Instance.hasPlayedSong = false;
		//show photos
		for (int i = 0; i < photos.Count; i++)
        {
			GameObject photoGo = photos[i].gameObject;
			// Each photo rises to y 0.35 over 0.4 s, and the next one starts 0.045 s later.
			iTween.MoveTo(photoGo
				, iTween.Hash("y",0.35f,"time",0.4f,"easetype"
				,iTween.EaseType.easeInSine));

			yield return new WaitForSeconds(0.045f);

			//play card sound
			scr_soundhandlerMP.Instance.sndShowCard.Play();
        }

        yield return new WaitForSeconds(0.5f);

		//move card down
		for (int i = 0; i < photos.Count; i++)
		{
			GameObject photoGo = photos[i].gameObject;
			// Each photo snaps to a fixed start and slides down over 8 s, with a delay of i*2.8 s.
			// Photo 2 therefore waits 5.6 s after its tween is created.
			photoGo.transform.position = new Vector3(1, 0.1f, intermissionCamera.transform.position.z);
			iTween.MoveTo(photoGo
				, iTween.Hash("y", -1.5f, "time", 8f,"delay",i*2.8f,"easetype"
				, iTween.EaseType.linear));

			yield return new WaitForSeconds(0.5f);
		}

		// The wait grows with the photo count. Four photos give 17 s after the last slide was
		// queued.
		yield return new WaitForSeconds(photos.Count * 3f + 5);

		//show scores one by one.
		bool[][] score = new bool[currentPlayers.Length][];
		int highestScore = 0;
		for (int i = 0; i < currentPlayers.Length; i++)
		{
			score[i] = currentPlayers[i].GetRawScore();
			if (score[i].Length > highestScore)
			{
				highestScore = score[i].Length;
			}
		}

		scr_soundhandlerMP.Instance.sndNormalCardGet.pitch = 1f;
		scr_soundhandlerMP.Instance.sndGoldcardGet.pitch = 1f;
		for (int i = 0; i < highestScore; i++)
		{
			bool addedScore = false;
			
			for (int j = 0; j < currentPlayers.Length; j++)
			{	
				//make sure there is a card to get
				int card = currentPlayers[j].GetPreviousRoundsScoreIndex() + i + 1 ;
				if (card < score[j].Length )
				{
					addedScore = true;
					playerScore[j].AddScore(score[j][card]);
				}			
				
			}
			if (addedScore)
			{
				// The pitch rises by 0.08 per step, so step 5 plays at 1.4.
				scr_soundhandlerMP.Instance.sndGoldcardGet.pitch = 1f + i * 0.08f;
				scr_soundhandlerMP.Instance.sndGoldcardGet.Play();
			}
			
			yield return new WaitForSeconds(0.25f);
		} 

		//play leading players animation

		var leadingPlayers = playerHandler.GetLeadingPlayers(excludePuppetMaster);

		for(int i = 0; i < leadingPlayers.Length; i++)
        {
			leadingPlayers[i].avatar.characterAnimator.Play("Victory ArmsUp");
		}

		yield return new WaitForSeconds(0.5f);

		scr_soundhandlerMP.Instance.sndFanfareScore.Play();
		scr_soundhandlerMP.Instance.sndPlayerApplauseShort.Play();

		//show confetti
        for (int i = 0; i < leadingPlayers.Length; i++)
        {
            // The confetti array follows currentPlayers order, so each leader is looked up there.
            // A leader missing from currentPlayers gets no confetti.
            for (int j = 0; j < currentPlayers.Length; j++) {
                if (leadingPlayers[i].index == currentPlayers[j].index) {
                    multiplayer.intermissionConfetti[j].Play();
                    break;
                }
            }
        }

		yield return new WaitForSeconds(3f);

		//fade out
		screenFade.StartFadeOut(FadedOut);
	}

	void FadedOut()
    {
		scr_players players = multiplayer.GetPlayerHandler();
		var allPlayers = players.GetAllActivePlayers();

		for(int i = 0; i < allPlayers.Length; i++)
        {
			// All active players go back to the sofa, not just the four that were shown.
			allPlayers[i].SetToSofaLocation();
		}

		intermissionCamera.enabled = false;
		intermissionDone = true;
		// The turn counter is advanced before GameIsOver is read for the clients' flag.
		multiplayer.IncreaseTurnCounter();

		//tell clients intermission is over
		if (multiplayer.isNetwork)
		{
			MsgFlag msg = new MsgFlag();
			msg.flag = multiplayer.GameIsOver();

			NetworkServer.SendToAll(7010, msg);
		}
	}

	public override int CheckTransitions()
	{
		if(intermissionDone && gotOKFromClient)
        {
			if (multiplayer.GameIsOver())
			{
				return (int)scr_multiplayerState.MULTIPLAYERSTATES.GAMEOVER;
			}
			else
			{
				// The intermission sound call happens only on the path back to ACTION.
				scr_soundhandlerMP.Instance.Intermission();
				return (int)scr_multiplayerState.MULTIPLAYERSTATES.ACTION;
			}

		}
		return base.CheckTransitions();
	}

	public override void Exit()
	{
		multiplayer.sofa.SetActive(true);
		intermissionCamera = null;
		currentPlayers = null;

		// Under Unity's equality, a destroyed photo compares equal to null, so it is skipped.
		for (int i = 0; i < photos.Count; i++)
        {
			if(photos[i] != null)
            {
				GameObject.Destroy(photos[i].gameObject);
			}
        }

		startPositions.Clear();
		startRotation.Clear();

		//disable all score displays
		for(int i = 0; i < playerScore.Count; i++)
        {
			playerScore[i].gameObject.SetActive(false);
        }

		multiplayer.screenshotHandler.ClearIntermissionPhotos();

		base.Exit();
	}

	public void OnMsgIntermissionClientReady(NetworkMessage msg)
    {
		// Repeated ready messages are ignored.
		if(gotOKFromClient)
        {
			return;
        }

		gotOKFromClient = true;
	}
}
