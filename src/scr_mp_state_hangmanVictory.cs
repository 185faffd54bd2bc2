/*
 * Runs the hangman victory screen. Enter poses the losing avatars clapping at preset spots and the
 * first two leading players under a shared parent. It spawns a fade plane, a banner, two buttons
 * and a score panel filled from the multiplayer hangman score package, then switches to the
 * victory camera. The DoDelay coroutine then times the music, the banner pop, the score animation
 * and the button reveal. Either button hands control back to multiplayer once. The state leaves
 * only when both fadedOut and receivedClientOK are true, and Exit removes the banner and score
 * panel and hides the winners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Cyrobex.Multiplayer;

public class Scr_mp_state_hangmanVictory : scr_multiplayerState
{
    bool gotExitInput = false;
    bool waitingForInput = false;
    /// <summary>
    /// Set only by FadedOut; together with receivedClientOK it gates CheckTransitions.
    /// </summary>
    bool fadedOut = false;

    Camera victoryCamera;
    OVRScreenFade victoryFade;

    GameObject winnerParent;
    GameObject banner;
    GameObject fadePlane;

    AudioSource sourceFanfare;
    AudioSource sourceLoop;

    AudioClip fanfare;

    scr_hangmanFinalScore scoring;

    scr_button buttonMenu;
    scr_button buttonReplay;

    /// <summary>
    /// Offline games start with this already true; network games wait for OnVictoryClientOK.
    /// </summary>
    bool receivedClientOK = false;
    /// <summary>
    /// The first press of either button sets this, so later presses of both buttons do nothing.
    /// </summary>
    bool isReturningToMenu = false;

    scr_loadingSphere sphere;


    /// <summary>
    /// The camera end pose is fixed here. The two audio sources are looked up once as children of
    /// the victory camera, and a missing child leaves its field null after logging an error.
    /// </summary>
    public Scr_mp_state_hangmanVictory(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
        cameraFinalPosition = new Vector3(-0.02f, -1.5f, -0.136f);
        cameraFinalRotation = new Vector3(-17.7f, -1.88f, 0);

        Transform victoryFanfare = multiplayer.victoryCamera.transform.Find("VictoryFanfare");
        if (victoryFanfare != null)
        {
            sourceFanfare = victoryFanfare.GetComponent<AudioSource>();
        }
        else
        {
            Debug.LogError("Could not find the victory fanfare");
        }


        Transform victoryLoop = multiplayer.victoryCamera.transform.Find("VictoryLoop");
        if (victoryLoop != null)
        {
            sourceLoop = victoryLoop.GetComponent<AudioSource>();
        }
        else
        {
            Debug.LogError("Could not find the victory fanfare");
        }
    }

    public override void Enter()
    {
        gotExitInput = false;
        waitingForInput = false;
        fadedOut = false;

        multiplayer.CloseCurtains();

        // A local game has no client to confirm, so the exit condition only waits for fadedOut.
        if (multiplayer.isNetwork)
        {
            receivedClientOK = false;
        }
        else
        {
            receivedClientOK = true;
        }

        // FindObjectOfType returns the first active instance in the scene, so Enter expects both a
        // loading sphere and a dressing locker to be present.
        sphere = UnityEngine.Object.FindObjectOfType<scr_loadingSphere>();
        sphere.SetUp(multiplayer.puppetMasterRig.transform, multiplayer.insideFade);

        scr_dressingLocker dressingLocker = UnityEngine.Object.FindObjectOfType<scr_dressingLocker>();
        dressingLocker.ActivateDefaultTheater();


        multiplayer.AbortRecenter();
        multiplayer.cameraRig.position = new Vector3(0f, -0.8f, -0.64f);
        multiplayer.cameraRig.eulerAngles = new Vector3(0f, 0f, 0f);
        multiplayer.insideFade.StartFadeIn();

        multiplayer.sofa.SetActive(false);

        GameObject prefab = Resources.Load<GameObject>("VictoryFadePlane");
        fadePlane = UnityEngine.Object.Instantiate(prefab, new Vector3(-0.027f, -0.94f, 1.19f), Quaternion.Euler(-63.2f, 0f, 0f));

        scr_soundhandlerMP.Instance.snapNoMusic.TransitionTo(0.25f);

        scr_players players = multiplayer.GetPlayerHandler();

        // Loser i is placed at victoryPositions[i], so that array needs at least as many entries
        // as there are losing players.
        scr_audiencePlayer[] loosers = players.GetLosingPlayers();
        for (int i = 0; i < loosers.Length; i++)
        {
            loosers[i].avatar.transform.parent = null;
            loosers[i].avatar.transform.position = multiplayer.victoryPositions[i].position;
            loosers[i].avatar.transform.eulerAngles = multiplayer.victoryPositions[i].eulerAngles;
            loosers[i].avatar.characterAnimator.Play("Clap");
        }


        bool excludeHost = false;
        // A dedicated puppet master host is left out of the winners so it is not posed on the
        // podium.
        if (multiplayer.IsDedicatedPuppetMaster())
        {
            excludeHost = true;
        }
        scr_audiencePlayer[] winners = players.GetLeadingPlayers(excludeHost);

        bool multipleWinners = (winners.Length > 1);

        Vector3 parentPos = new Vector3(0f, -1.5f, 0.9f);
        winnerParent = new GameObject("winners");
        winnerParent.transform.position = parentPos;
        winnerParent.transform.eulerAngles = new Vector3(0f, 180f, 0f);

        float extraHeight = 0f;
        // Only indices 0 and 1 are posed: the first sits at x -0.65 turned 45 degrees, the second
        // at x 0.65 turned -45, both inside a parent turned 180 degrees. Any further winners keep
        // their current transform and animation.
        for (int i = 0; i < winners.Length; i++)
        {
            if (i >= 2)
            {
                continue;
            }
            
            winners[i].avatar.transform.parent = winnerParent.transform;

            if (i == 0)
            {
                winners[i].avatar.transform.localPosition = new Vector3(-0.65f, 0f, 0f);
                winners[i].avatar.transform.localEulerAngles = new Vector3(0f, 45f, 0f);
            }
            else
            {
                winners[i].avatar.transform.localPosition = new Vector3(0.65f, 0f, 0f);
                winners[i].avatar.transform.localEulerAngles = new Vector3(0f, -45f, 0f);
            }

            winners[i].avatar.characterAnimator.Play("Clap");

            extraHeight += 0.5f;
        }


        // Setting parentPos again after centering makes the parent end at that point whatever
        // CenterOnChildren moved it to.
        scr_cbUtility.CenterOnChildren(winnerParent.transform);
        winnerParent.transform.position = parentPos;

        //Winner Banner
        GameObject prefabBanner = Resources.Load<GameObject>("EndBannerScore");
        banner = UnityEngine.Object.Instantiate(prefabBanner, new Vector3(0f, -0.5f, 0.95f), Quaternion.identity);
        // The banner starts at zero scale and becomes visible only when DoDelay scales it up.
        banner.transform.localScale = Vector3.zero;


        //Exit Button
        scr_button buttonPrefab = Resources.Load<scr_button>("HangmanExitButton");
        buttonMenu = UnityEngine.Object.Instantiate(buttonPrefab, new Vector3(-0.25f, -1.25f, 0.7f), Quaternion.Euler(16f, 0f, 0f));
        buttonMenu.onPressed += OnBackToMenuPressed;
        // Each button is both disabled and hidden, so it cannot be pressed before DoDelay reveals
        // it and then enables it.
        buttonMenu.enabled = false;
        buttonMenu.gameObject.SetActive(false);

        scr_button buttonPrefabReplay = Resources.Load<scr_button>("HangmanReplayButton");
        buttonReplay = UnityEngine.Object.Instantiate(buttonPrefabReplay, new Vector3(0.25f, -1.25f, 0.7f), Quaternion.Euler(16f, 0f, 0f));
        buttonReplay.onPressed += OnReplayPressed;
        buttonReplay.enabled = false;
        buttonReplay.gameObject.SetActive(false);

        //Hangman Scorepanel
        scr_hangmanFinalScore hangmanScorePrefab = Resources.Load<scr_hangmanFinalScore>("Hangman Score");
        scoring = UnityEngine.Object.Instantiate<scr_hangmanFinalScore>(hangmanScorePrefab, new Vector3(0f, -1f, 0.9f), Quaternion.Euler(8f, 0f, 0f));
        var rawScore = multiplayer.GetHangmanScorePackage();
        scoring.SetUpScore(rawScore.score, rawScore.avgTime, rawScore.fastestTime, rawScore.slowestTime, rawScore.fastestWord, rawScore.slowestWord);

        // Turning off the stage and action cameras leaves the victory camera, faded in just below,
        // as the view shown.
        multiplayer.stageCamera.DisableStageCam();
        multiplayer.actionCamera.DisableActionCamera();

        victoryCamera = multiplayer.victoryCamera;
        victoryFade = victoryCamera.GetComponent<OVRScreenFade>();
        victoryFade.StartFadeIn();

        StartCoroutine(DoDelay());

		base.Enter();
    }


    /// <summary>
    /// Timeline from start: music at 0.2 s, banner grows at 0.3 s, settles at 0.8 s, score
    /// animation at 1.1 s, menu button at 2.2 s, replay button at 2.3 s, and both become pressable
    /// at 2.7 s.
    /// </summary>
    IEnumerator DoDelay()
    {
        yield return new WaitForSeconds(0.2f);

        // An assigned fanfare clip replaces the source's clip. Otherwise the source plays whatever
        // clip it already holds.
        if(fanfare != null)
            sourceFanfare.clip = fanfare;

        sourceFanfare.Play();

        sourceLoop.Play();

        yield return new WaitForSeconds(0.1f);

        // Overshoots to 3.5, then the next tween settles at 3 to give a pop.
        iTween.ScaleTo(banner, iTween.Hash("scale", new Vector3(3.5f, 3.5f, 1), "time", 0.4f, "easetype", iTween.EaseType.easeOutBack));

        yield return new WaitForSeconds(0.5f);

        iTween.ScaleTo(banner, iTween.Hash("scale", new Vector3(3f, 3f, 1), "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));

        yield return new WaitForSeconds(0.3f);

        scoring.StartScoreAnimation();

        yield return new WaitForSeconds(1.1f);

        buttonMenu.gameObject.SetActive(true);
        // ScaleFrom animates from zero back up to the button's prefab scale.
        iTween.ScaleFrom(buttonMenu.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeOutBack));
        yield return new WaitForSeconds(0.1f);
        buttonReplay.gameObject.SetActive(true);
        iTween.ScaleFrom(buttonReplay.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeOutBack));
        yield return new WaitForSeconds(0.4f);
        // Enabling waits until the replay pop-in (0.4 s) has finished, so neither button reacts
        // while it is animating in.
        buttonMenu.enabled = true;
        buttonReplay.enabled = true;

        scr_soundhandlerMP.Instance.snapVictory.TransitionTo(0.2f);
    }

    private void OnBackToMenuPressed(scr_button button)
    {
        if (isReturningToMenu)
        {
            return;
        }

        // The call comes before the flag is set, so a re-entrant press during the call would not
        // yet be blocked.
        multiplayer.ReturnToMenu();
        isReturningToMenu = true;
    }

    private void OnReplayPressed(scr_button button)
    {
        if (isReturningToMenu)
        {
            return;
        }

        multiplayer.RestartScene();

        isReturningToMenu = true;
    }

    public override void Update()
    {
        base.Update();

    }

    /// <summary>
    /// Turns off the victory camera, hides the avatar of every active player and sets fadedOut,
    /// which is half of the exit condition.
    /// </summary>
    void FadedOut()
    {
        multiplayer.victoryCamera.enabled = false;

        scr_players players = multiplayer.GetPlayerHandler();
        scr_audiencePlayer[] avatars = players.GetAllActivePlayers();
        for (int i = 0; i < avatars.Length; i++)
        {
            avatars[i].avatar.gameObject.SetActive(false);
        }

        fadedOut = true;
    }

    /// <summary>
    /// Both the local fade and the client confirmation (or offline default) must be done before the
    /// state moves on.
    /// </summary>
    public override int CheckTransitions()
    {
        if (fadedOut && receivedClientOK)
        {
            return 9;   //go to lobby
        }


        return base.CheckTransitions();
    }


    public override void Exit()
    {

        if (banner != null)
            Destroy(banner.gameObject);

        if (scoring != null)
            Destroy(scoring.gameObject);

        // The winner avatars are children of winnerParent, so they are hidden here rather than
        // destroyed.
        winnerParent.SetActive(false);

        base.Exit();
    }

    /// <summary>
    /// Network message handler; any received message counts as the client's confirmation.
    /// </summary>
    public void OnVictoryClientOK(NetworkMessage msg)
    {
        receivedClientOK = true;
    }

}
