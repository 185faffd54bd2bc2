/*
 * Client-side acting state of a round. Messages from the host set flags (timer start, scoring on
 * or off, scoring target, time out, next state, host ready) and drive the curtains, camera and
 * avatars. Update advances the act timer and light frame, and CheckTransitions turns the flags
 * into the next state id. When a point is given, DoGetPointCutscene plays the correct-guess
 * sequence, then marks the score sequence finished and sends ACT_DONE. Enter resets the per-round
 * flags so the same instance serves every round.
 */
using System;
using System.Collections;
using Cyrobex.Multiplayer;
using UnityEngine;
using UnityEngine.Networking;

public class scr_state_client_acting : scr_clientState
{
    public event Action OnActingFinished;

    private scr_actionCam actionCamera;
    private scr_lightFrameMobile lightFrame;
    private scr_curtains curtains;

    private Transform scorePointStandard;
    private Transform scorePointGold;

    private float actTimer, maxActTime;

    private bool timerStarted = false;
    private bool showedCategory = false;
    private bool scoringActive = false;
    private bool timesOut = false;
    private bool goToIntermission = false;
    private bool goToPickWord = false;
    private bool finishedScoreSequence = false;
    private bool startedTimeRunningOut = false;
    private bool hostIsReady = false;
    /// <summary>
    /// Holds the running unpause coroutine, so a later DeactivateScoring can stop it before
    /// starting another.
    /// </summary>
    private IEnumerator unpauseMusic;

    public scr_state_client_acting(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
        // -1 means no scoring target is set.
        scoringTarget = -1;

        lightFrame = GameObject.FindObjectOfType<scr_lightFrameMobile>();
        curtains = ServiceProvider.Instance.GetService<scr_curtains>();
        actionCamera = client.cameraAction.GetComponent<scr_actionCam>();

        // Both score-point props are loaded and instantiated once per state instance. They are
        // parked far away at (-999, 999, 999) until a point is shown.
        GameObject normalScore = Resources.Load<GameObject>("ScorePointNormal");
        GameObject goldScore = Resources.Load<GameObject>("ScorePointGold");

        scorePointStandard = GameObject.Instantiate(normalScore, new Vector3(-999, 999, 999), Quaternion.identity).transform;
        scorePointGold = GameObject.Instantiate<GameObject>(goldScore, new Vector3(-999, 999, 999), Quaternion.identity).transform;
    }

    public override void Enter()
    {
        // Every flag is reset because the same instance is entered again each round. maxActTime is
        // not reset here; OnMsgActingInitTimer sets it.
        actTimer = 0f;
        timerStarted = false;
        showedCategory = false;
        scoringActive = false;
        timesOut = false;
        goToIntermission = false;
        goToPickWord = false;
        finishedScoreSequence = false;
        startedTimeRunningOut = false;
        hostIsReady = false;
        scoringTarget = -1;
        lightFrame.ResetLights();

        base.Enter();
    }

    public override void Update()
    {
        // The timer stops while scoring is active or the game is paused, so neither counts against
        // the act time.
        if (timerStarted && !scoringActive && !multiplayerClient.GameIsPaused())
        {
            actTimer += Time.deltaTime;
            // percentage runs from 0 to 1 over the act. For example, actTimer 45 with maxActTime
            // 90 gives 0.5. It keeps rising past 1 if the timer runs over.
            float percentage = actTimer / maxActTime;
            lightFrame.UpdateLights(percentage);

            // The warning music starts once, when 30 s remain: with maxActTime 90 it fires on the
            // first counted frame where actTimer reaches 60. If maxActTime is 30 or less, it fires
            // on the first counted frame. Stop before Play restarts the clip.
            if (!startedTimeRunningOut && actTimer >= maxActTime - 30f)
            {
                scr_soundhandlerMP.Instance.musicTimesRunningOut.Stop();
                scr_soundhandlerMP.Instance.musicTimesRunningOut.Play();
                scr_soundhandlerMP.Instance.TimeRunningOut();
                startedTimeRunningOut = true;
            }
        }
        
        base.Update();
    }

    public override int CheckTransitions()
    {
        // Time-out is checked before the score-sequence transitions. Both wait for hostIsReady,
        // but OnMsgTimesOut sets that flag itself.
        if (timesOut && hostIsReady)
        {
            return (int)ClientMultiplayerStates.TIME_OUT;
        }

        // After a point, the host's choice picks the next state, and intermission wins if both
        // flags are set. With neither flag set, the method falls through to the base check.
        if (finishedScoreSequence && hostIsReady)
        {
            if (goToIntermission)
            {
                return (int)ClientMultiplayerStates.SWITCH_STATE;
            }
            else if (goToPickWord)
            {
                return (int)ClientMultiplayerStates.PICK_WORD;
            }
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {
        base.Exit();
    }

    public void OnMsgActingInitTimer(NetworkMessage msg)
    {
        // Only the first start-timer message in a round counts, so a repeated message cannot
        // change maxActTime mid-act.
        if (timerStarted)
        {
            return;
        }
        
        MSgStartTimer data = msg.ReadMessage<MSgStartTimer>();
        maxActTime = data.time;
        timerStarted = true;
    }

    public void OnMsgActingOpenCurtains(NetworkMessage msg)
    {
        curtains.Open();
    }

    public void OnMsgActingCloseCurtains(NetworkMessage msg)
    {
        curtains.Close();
    }

    public void OnMsgScoringStarted(NetworkMessage msg)
    {
        // Start and abort messages are ignored when scoring is already in that state, so
        // duplicates do not repeat the camera and avatar changes.
        if (scoringActive)
        {
            return;
        }

        ActivateScoring();
    }

    public void OnMsgScoringAborted(NetworkMessage msg)
    {
        if (!scoringActive)
        {
            return;
        }

        DeactivateScoring();
    }

    public void OnMsgScoringPointGiven(NetworkMessage msg)
    {
        // Point and target messages only take effect while scoring is active.
        if (!scoringActive)
        {
            return;
        }

        MsgIndex data = msg.ReadMessage<MsgIndex>();
        scr_networkPlayer player = multiplayerClient.GetPlayer(data.index);
        StartCoroutine(DoGetPointCutscene(player));
    }

    public void OnMsgScoringSetTarget(NetworkMessage msg)
    {
        if (!scoringActive)
        {
            return;
        }

        MsgIndex data = msg.ReadMessage<MsgIndex>();
        int target = data.index;

        // Resending the current target does not re-aim the camera.
        if (target != scoringTarget)
        {
            SetTargetScoring(target);
        }
    }

    public void OnMsgTimesOut(NetworkMessage msg)
    {
        if (timesOut)
        {
            return;
        }

        // Marking the host ready here lets the TIME_OUT transition happen at the next check.
        // OnActingFinished listeners are notified once.
        timesOut = true;
        hostIsReady = true;

        if (OnActingFinished != null)
        {
            OnActingFinished();
        }
    }

    public void OnMsgGoToIntermission(NetworkMessage msg)
    {
        if (goToIntermission)
        {
            return;
        }

        goToIntermission = true;
    }

    public void OnMsgGoToPickWord(NetworkMessage msg)
    {
        if (goToPickWord)
        {
            return;
        }

        goToPickWord = true;
    }

    public void OnMsgActingHostReady(NetworkMessage msg)
    {
        // Stays true until the next Enter.
        hostIsReady = true;
    }

    /// <summary>
    /// Switches to the action camera at its default look and pauses the act music. Every avatar
    /// resets its triggers and shows its name sign.
    /// </summary>
    private void ActivateScoring()
    {
        scoringActive = true;
        multiplayerClient.SetCamera(ClientCameras.ACTION);
        actionCamera.SwapTarget(multiplayerClient.actionCameraDefaultLook);
        scr_soundhandlerMP.Instance.PauseCurrentActMusic();

        var playerList = multiplayerClient.GetPlayers();
        for (int i = 0; i < playerList.Length; i++)
        {
            var avatar = playerList[i].GetAvatar();
            avatar.ResetTriggers();
            avatar.PresentNameSign();
        }
    }

    private void DeactivateScoring()
    {
        scoringActive = false;
        scoringTarget = -1;
        multiplayerClient.SetCamera(ClientCameras.STAGE);
		// Any earlier unpause coroutine is stopped first, so two never run at once.
		if (unpauseMusic != null) StopCoroutine(unpauseMusic);
		unpauseMusic = scr_soundhandlerMP.Instance.UnpauseCurrentActMusic();
		StartCoroutine(unpauseMusic);

        var playerList = multiplayerClient.GetPlayers();
        for (int i = 0; i < playerList.Length; i++)
        {
            var avatar = playerList[i].GetAvatar();
            avatar.Idle();
        }
    }

    private int scoringTarget;
    private void SetTargetScoring(int playerIndex)
    {
        scoringTarget = playerIndex;

        var hasATarget = false;
        Transform target = null;

        // Only indexes above 0 are looked up. Index 0, index -1 and an index with no player all
        // aim at the default look.
        if (playerIndex > 0)
        {
            var player = multiplayerClient.GetPlayer(playerIndex);
            if (player != null)
            {
                hasATarget = true;
                target = player.GetNameSignTransform();
            }
        }

        if (!hasATarget)
        {
            actionCamera.SwapTarget(multiplayerClient.actionCameraDefaultLook);
        }
        else
        {
            actionCamera.SwapTarget(target);
        }
    }

    /// <summary>
    /// Correct-guess cutscene. With no intermission, the waits add up to 6.5 s (0.5 + 1.25 + 1.65 +
    /// 0.1 + 1 + 0.5 + 1.5). With an intermission they add up to 6.0 s, because the final 0.5 s
    /// wait is skipped.
    /// </summary>
    private IEnumerator DoGetPointCutscene(scr_networkPlayer player)
    {
        // Raises the same OnActingFinished event that a time-out raises, at the start of the
        // cutscene.
        if (OnActingFinished != null)
        {
            OnActingFinished();
        }

        lightFrame.GetPointAnimation();
        scr_soundhandlerMP.Instance.sndTimeRunningOut.Stop();
        scr_soundhandlerMP.Instance.Correct(1.9f, 3.0f);

        var currentWord = multiplayerClient.GetCurrentWord();
        var wordPresenter = ServiceProvider.Instance.GetService<scr_multiplayerUI>();

        var playerList = multiplayerClient.GetPlayers();

        // Players are matched by player index. The guesser's avatar becomes the camera target and
        // plays the correct-guess animation, and every other avatar claps.
        for (int i = 0; i < playerList.Length; i++)
        {
            var avatar = playerList[i].GetAvatar();
            if (playerList[i].GetPlayerIndex() == player.GetPlayerIndex())
            {
                actionCamera.SwapTarget(avatar.CardGrabPoint);
                avatar.GuessCorrect();
            }
            else
            {
                avatar.Clap();
            }
        }

        var difficulty = currentWord.GetDifficulty();

        // Difficulty 2 or more uses the gold prop. Both props get the same local offset on the
        // guesser's card grab point. The same >= 2 test sets TakePhoto's last argument.
        if (difficulty >= 2)
        {
            scorePointGold.transform.parent = player.GetAvatar().CardGrabPoint;
            scorePointGold.transform.localPosition = new Vector3(.214f, -.021f, -.006f);
            scorePointGold.transform.localEulerAngles = new Vector3(-100f, -238f, -300f);
        }
        else
        {
            scorePointStandard.transform.parent = player.GetAvatar().CardGrabPoint;
            scorePointStandard.transform.localPosition = new Vector3(.214f, -.021f, -.006f);
            scorePointStandard.transform.localEulerAngles = new Vector3(-100f, -238f, -300f);
        }

        yield return new WaitForSeconds(.5f);

        wordPresenter.ShowCorrectWords(currentWord, multiplayerClient.GetCategory(), player.GetName(), player.GetColor());

        yield return new WaitForSeconds(1.25f);

        // Both props are detached and parked again, at a different far-off position from the
        // constructor's.
        scorePointGold.parent = null;
        scorePointGold.position = new Vector3(-999f, -999f, 888f);

        scorePointStandard.parent = null;
        scorePointStandard.position = new Vector3(-999f, -999f, 888f);

        yield return new WaitForSeconds(1.65f);

        scr_screenshotHandler photoHandler = ServiceProvider.Instance.GetService<scr_screenshotHandler>();
        // TakePhoto gets the first entry of GetWords, the puppet master index, the guesser index,
        // true, and the gold test.
        photoHandler.TakePhoto(currentWord.GetWords()[0], multiplayerClient.GetCurrentPuppetMasterIndex(), 
            player.GetPlayerIndex(), true, currentWord.GetDifficulty() >= 2);

        yield return new WaitForSeconds(.1f);

        multiplayerClient.SetCamera(ClientCameras.STAGE);

        scr_curtains curtainsService = ServiceProvider.Instance.GetService<scr_curtains>();

        // The curtains are closed only when the service is registered.
        if (curtainsService != null)
        {
            curtainsService.Close();
        }

        yield return new WaitForSeconds(1f);

        for (int i = 0; i < playerList.Length; i++)
        {
            var avatar = playerList[i].GetAvatar();
            avatar.Watch();
        }

        bool isTimeForIntermission = multiplayerClient.TimeForIntermission();

        // Without an intermission, the correct words are hidden after 0.5 s and the curtains
        // reopen for a new round. With an intermission, the words are hidden and the curtains stay
        // closed.
        if (!isTimeForIntermission)
        {
            yield return new WaitForSeconds(.5f);

            wordPresenter.HideCorrectWords();
            scr_soundhandlerMP.Instance.NewRound();

            Debug.Log(">> Open curtain");
            curtainsService.Open();

            yield return new WaitForSeconds(1.5f);

        }
        else
        {
            wordPresenter.HideCorrectWords();

            Debug.Log(">> Keep curtain closed");

            yield return new WaitForSeconds(1.5f);

        }

        // finishedScoreSequence lets CheckTransitions move on once the host is ready. ACT_DONE
        // goes out through NetworkManager's client.
        finishedScoreSequence = true;
        NetworkManager.singleton.client.Send((short)MsgTypes.ACT_DONE, new MsgEmpty());
    }
}
