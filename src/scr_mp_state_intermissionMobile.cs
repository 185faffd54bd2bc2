/*
 * Plays the intermission in the main scene without a dedicated camera. Enter saves the top
 * players' transforms, prepares hidden score displays and zero-scaled photos, and sends the scores
 * to clients. DoIntermission pops each photo in and out with DOTween, moves the avatars to spots
 * from SetPlayerPosition, tallies this round's cards, cheers the leaders, returns the avatars to
 * their saved transforms and sets intermissionDone. When the game is over, a fade on insideFade
 * must also finish before GAMEOVER. That fade is started by whichever comes last: the end of the
 * coroutine or the client's ready message. Exit resets every flag for the next intermission.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class scr_mp_state_intermissionMobile: scr_multiplayerState
{
	private List<scr_polaroidPhoto> photos;
	
	Cyrobex.Multiplayer.scr_audiencePlayer[] currentPlayers;

	List<scr_scoreDisplayHandler> playerScore;

    scr_players playerHandler;

    /// <summary>
    /// Offline, Enter sets this to true. Online it stays false, as reset by Exit, until
    /// OnMsgIntermissionClientReady.
    /// </summary>
    bool gotOKFromClient;
	bool intermissionDone;

    /// <summary>
    /// isFadingOut stops the game-over fade from starting twice. finishedFadingOut is what
    /// CheckTransitions needs before it returns GAMEOVER.
    /// </summary>
    bool isFadingOut;
    bool finishedFadingOut;

	public scr_mp_state_intermissionMobile(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
	{
		startPositions = new List<Vector3>();
		startRotation = new List<Vector3>();
	}

	public override void Enter()
	{
		// Unlike the camera-based intermission, base.Enter runs first here.
		base.Enter();

		//if not online, set got ok to true
		if (!multiplayer.isNetwork)
        {
			gotOKFromClient = true;
        }		

		playerHandler = multiplayer.GetPlayerHandler();

        //get these positions because they might be needed later
        currentPlayers = playerHandler.GetTheTopFourPlayers(multiplayer.IsDedicatedPuppetMaster());

		for (int i = 0; i < currentPlayers.Length; i++)
		{
			startPositions.Add(currentPlayers[i].transform.position);
			startRotation.Add(currentPlayers[i].transform.eulerAngles);
			currentPlayers[i].avatar.Idle();
		}

		if(playerScore == null)
        {
			playerScore = new List<scr_scoreDisplayHandler>();
			for (int i = 0; i < 4; i++)
			{
				// Each display is created rotated 90 degrees about y.
				scr_scoreDisplayHandler score = GameObject.Instantiate(multiplayer.scoreDisplayHandler, Vector3.zero,Quaternion.Euler(0f,90f,0f));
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

        //position the score display
        Vector3 pPos = Vector3.zero;
        Vector3 pRot = Vector3.zero;
        for (int i = 0; i < playerScore.Count; i++)
		{
			if(i < currentPlayers.Length)
            {

                SetPlayerPosition(i, out pPos, out pRot);
                // Subtracting (0, -0.9, -0.2) raises the display by 0.9 and moves it 0.2 along z.
                // A spot at (1, 0, 0) gives (1, 0.9, 0.2).
                pPos -= new Vector3(0, -0.9f, -0.2f);
                playerScore[i].transform.position = pPos;
            }
			// Every display is hidden here, including unused ones. The coroutine shows one per
			// player later.
			playerScore[i].Hide();
		}

		//set positions
		photos = new List<scr_polaroidPhoto>();

		scr_screenshotHandler.Photo[] interPhotos = multiplayer.screenshotHandler.GetIntermissionPhotos();

		// Photos are created far below the scene at scale zero and become visible only when
		// DOScale grows them.
		Vector3 photoStartPos = new Vector3(0, -100, -1);

		for (int i = 0; i < interPhotos.Length; i++)
		{
			scr_polaroidPhoto uiNewWordPhoto = GameObject.Instantiate(
						multiplayer.wordCardPhoto
						, photoStartPos
						, Quaternion.Euler(0f,0f,0f));

			uiNewWordPhoto.SetUp(interPhotos[i].word, interPhotos[i].texture, interPhotos[i].wasCorrect, interPhotos[i].wasDifficult);

			uiNewWordPhoto.transform.localScale = Vector3.zero;

			photos.Add(uiNewWordPhoto);
		}

		//send msg to all clients
		if (multiplayer.isNetwork)
		{
			var msg = new MsgIntermissionInit();

			// This local hides the field and passes false, so clients get the top four without the
			// puppet-master exclusion used above.
			var currentPlayers = playerHandler.GetTheTopFourPlayers(false);

			msg.scores = new PlayerScorePackage[currentPlayers.Length];
			for (int i = 0; i < msg.scores.Length; i++)
			{
				msg.scores[i] = new PlayerScorePackage();
				msg.scores[i].playerIndex = (byte)currentPlayers[i].index;
				msg.scores[i].score = currentPlayers[i].GetRawScore();
			}

			NetworkServer.SendToAll(7005, msg);
		}

        StartCoroutine(DoIntermission());
    }

	IEnumerator DoIntermission()
	{
        //wait a bit before first card lands
        yield return new WaitForSeconds(1f);
        multiplayer.RecenterHidePrompts();
        scr_soundhandlerMP.Instance.BreaktimeStart();
        yield return new WaitForSeconds(0.5f);

		scr_soundhandlerMP.Instance.hasPlayedSong = false;
		yield return new WaitForSeconds(1.5f);

		//show photos
		foreach (scr_polaroidPhoto photo in photos)
		{
			Vector3 currentPhotoPos = photo.transform.position;
			photo.transform.position = currentPhotoPos;
			// The default ease is switched before each tween and restored to InOutQuad, giving
			// OutBack on pop-in and InBack on shrink. Each photo takes 3.7 s, so five photos take
			// about 18.5 s.
			DOTween.defaultEaseType = Ease.OutBack;
			photo.transform.DOScale(Vector3.one, 0.3f);
			DOTween.defaultEaseType = Ease.InOutQuad;

			yield return new WaitForSeconds(3.4f);
			DOTween.defaultEaseType = Ease.InBack;
			photo.transform.DOScale(Vector3.zero,0.4f);
			DOTween.defaultEaseType = Ease.InOutQuad;

            yield return new WaitForSeconds(0.3f);
		}

        yield return new WaitForSeconds(0.4f);
        //show players, fade them in
        Vector3 playerPos = Vector3.zero;
        Vector3 playerRot = Vector3.zero;
        for (int i = 0; i < currentPlayers.Length; i++)
		{
            SetPlayerPosition(i, out playerPos, out playerRot);
            // Avatars are moved only now, after all photos have been shown.
            currentPlayers[i].avatar.transform.position = playerPos;
            currentPlayers[i].avatar.transform.eulerAngles = playerRot;
            currentPlayers[i].avatar.PlayJoin();
			GameObject.Instantiate(multiplayer.particleNewPlayer, playerPos, Quaternion.Euler(-100,0f,0f));

			yield return new WaitForSeconds(0.2f);

			//show the scores
			playerScore[i].Show();
		}

		yield return new WaitForSeconds(0.6f);

		//show scores one by one.
		
		//get the scores and coint the highest
		bool[][] score = new bool[currentPlayers.Length][];
		int highestScore = 0;
		for (int i = 0; i < currentPlayers.Length; i++)
        { 
            score[i] = currentPlayers[i].GetRawScore();
			if(score[i].Length > highestScore)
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
				// The tally step uses the same offset past the previous rounds' index.
				int card = currentPlayers[j].GetPreviousRoundsScoreIndex() + i + 1 ;
				if(card < score[j].Length)
                {
					addedScore = true;
					playerScore[j].AddScore(score[j][card]);
				}
			}
			if (addedScore)
			{
				scr_soundhandlerMP.Instance.sndGoldcardGet.pitch = 1f + i * 0.08f;
				scr_soundhandlerMP.Instance.sndGoldcardGet.Play();
			}
			yield return new WaitForSeconds(0.25f);
		}

		//play leading players animation
		var leadingPlayers = playerHandler.GetLeadingPlayers(false);

		for (int i = 0; i < leadingPlayers.Length; i++)
		{
			leadingPlayers[i].avatar.characterAnimator.Play("Victory ArmsUp");
		}

		yield return new WaitForSeconds(0.5f);

		scr_soundhandlerMP.Instance.sndFanfareScore.Play();
		scr_soundhandlerMP.Instance.sndPlayerApplauseShort.Play();

		yield return new WaitForSeconds(4f);

		//hide the scores
		for (int i = 0; i < currentPlayers.Length; i++)
		{
			playerScore[i].Hide();
			GameObject.Instantiate(multiplayer.particleNewPlayer, currentPlayers[i].avatar.transform.position, Quaternion.Euler(-100, 0f, 0f));
			// startPositions[i] was saved in Enter for the same currentPlayers[i].
			currentPlayers[i].avatar.transform.position = startPositions[i];
			currentPlayers[i].avatar.transform.eulerAngles = startRotation[i];
            currentPlayers[i].avatar.characterAnimator.Play("Idle");
            yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(0.2f);

		multiplayer.IncreaseTurnCounter();

		// Set before the clients are told and before the game-over fade can start.
		intermissionDone = true;
		//tell clients intermission is over
		if (multiplayer.isNetwork)
		{
			MsgFlag msg = new MsgFlag();
			msg.flag = multiplayer.GameIsOver();

			NetworkServer.SendToAll(7010, msg);
		}

        //if client is ready and game is over, initiate ending
        if (multiplayer.GameIsOver() && gotOKFromClient && !isFadingOut)
        {
            isFadingOut = true;
            multiplayer.insideFade.StartFadeOut(GameOverFadedOut);
        }
    }

	void GameOverFadedOut()
    {
        intermissionDone = true;
        // Sends the flag to clients a second time, after the fade.
        finishedFadingOut = true;

		if (multiplayer.isNetwork)
		{
			MsgFlag msg = new MsgFlag();
			msg.flag = multiplayer.GameIsOver();

			NetworkServer.SendToAll(7010, msg);
		}
	}

	public override void Update()
	{
		base.Update();
	}

	public override int CheckTransitions()
	{
		if (intermissionDone && gotOKFromClient)
		{
			if (multiplayer.GameIsOver())
			{
				// When the game is over, the state waits here until the fade has finished.
				if (finishedFadingOut)
				{
					return (int)scr_multiplayerState.MULTIPLAYERSTATES.GAMEOVER;
				}
			}
			else
			{
				scr_soundhandlerMP.Instance.Intermission();
				return (int)scr_multiplayerState.MULTIPLAYERSTATES.ACTION;
			}
		}

		return base.CheckTransitions();
	}

	public override void Exit()
	{
        base.Exit();
		currentPlayers = null;
		startPositions.Clear();
		startRotation.Clear();

		//disable all score displays
		for (int i = 0; i < playerScore.Count; i++)
		{
			playerScore[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < photos.Count; i++)
		{
			GameObject.Destroy(photos[i].gameObject);
		}

		multiplayer.screenshotHandler.ClearIntermissionPhotos();

        // Enter sets this only when offline, so it must be cleared here for the next network
        // intermission.
        gotOKFromClient = false;
        intermissionDone = false;

        isFadingOut = false;
        finishedFadingOut = false;
    }

    public void OnMsgIntermissionClientReady(NetworkMessage msg)
    {
        if (gotOKFromClient)
        {
            return;
        }

        gotOKFromClient = true;

        //initiate ending if intermission already done
        if (intermissionDone && !isFadingOut && multiplayer.GameIsOver())
        {
            isFadingOut = true;
            multiplayer.insideFade.StartFadeOut(GameOverFadedOut);
        }
	}
}
