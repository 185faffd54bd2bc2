/*
 * Runs the client side of the intermission between rounds: it stands the players on four marked
 * spots, shows their score boards and the round's photos, then adds each player's new points one
 * by one. Enter starts the DoIntermission coroutine, which waits for the host's score message
 * (OnMsgIntermissionInitialize) before the scores are revealed. When the reveal ends, the client
 * tells the host it is ready. The fade-out starts on whichever comes second, this or the host's
 * ready message (OnMsgIntermissionHostReady). When the fade ends, FinishedFadingOut tidies the
 * scene and sets the flag that CheckTransitions uses to leave the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

#pragma warning disable 0618

/// <summary>
/// Client state for the intermission. The flags below are shared between the coroutine, the network
/// handlers and the fade callback.
/// </summary>
public class scr_state_client_intermission : scr_clientState
{
    private scr_players playerHandler;
    private scr_screenshotHandler screenshotHandler;
    private scr_scoreDisplayHandler scoreDisplayHandlerObject;
    private scr_polaroidPhoto polaroidPhotoObject;

    /// <summary>
    /// Players sorted by player index, filled when the intermission starts and cleared in Exit;
    /// every lookup helper returns null or a default while it is null.
    /// </summary>
    private scr_networkPlayer[] netPlayers;
    /// <summary>
    /// Per-player score arrays sent by the host; they replace the locally held scores of the
    /// matching players.
    /// </summary>
    private PlayerScorePackage[] scoreThisIntermission;

    private OVRScreenFade screenFade;

    /// <summary>
    /// Score boards made once, on the first intermission, and then reused by hiding and showing
    /// them; entry i belongs to currentPlayers[i].
    /// </summary>
    private List<scr_scoreDisplayHandler> playerScores;
    private List<scr_polaroidPhoto> photos;

    private Transform[] IntermissionPositions;

    /// <summary>
    /// One particle system per intermission spot, in the same order as IntermissionPositions.
    /// </summary>
    private ParticleSystem[] playerConfetti;

    private GameObject sofa;

    /// <summary>
    /// gameIsOver comes from the host's ready message and picks the next state once
    /// readyToSwitchState is set by FinishedFadingOut.
    /// </summary>
    private bool gameIsOver;
    private bool hostIsReady;
    private bool clientIsReady;
    private bool gotScore;
    private bool readyToSwitchState;

    /// <summary>
    /// Finds the sofa and the four spots named "IP 1" to "IP 4" in the scene, so those objects must
    /// exist when the state is built, and takes the confetti from under each spot.
    /// </summary>
    public scr_state_client_intermission(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
        playerHandler = ServiceProvider.Instance.GetService<scr_players>();
        screenshotHandler = ServiceProvider.Instance.GetService<scr_screenshotHandler>();
        screenFade = client.cameraIntermission.GetComponent<OVRScreenFade>();

        scoreDisplayHandlerObject = Resources.Load<scr_scoreDisplayHandler>("PlayerScoreDisplay");
        polaroidPhotoObject = Resources.Load<scr_polaroidPhoto>("CardFrame");
        sofa = GameObject.Find("Sofa");

        IntermissionPositions = new Transform[4];
        IntermissionPositions[0] = GameObject.Find("IP 1").transform;
        IntermissionPositions[1] = GameObject.Find("IP 2").transform;
        IntermissionPositions[2] = GameObject.Find("IP 3").transform;
        IntermissionPositions[3] = GameObject.Find("IP 4").transform;
        playerConfetti = new ParticleSystem[IntermissionPositions.Length];
        for (int i = 0; i < playerConfetti.Length; i++)
        {
            playerConfetti[i] = IntermissionPositions[i].GetComponentInChildren<ParticleSystem>();
        }
    }

    /// <summary>
    /// gotScore is not reset here; Exit clears it, so a score message that arrives before Enter
    /// still counts.
    /// </summary>
    public override void Enter()
    {
        hostIsReady = false;
        clientIsReady = false;
        gameIsOver = false;
        readyToSwitchState = false;

        StartCoroutine(DoIntermission());

        base.Enter();
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Stays in this state until the fade-out has finished; after that it goes to game over if the
    /// host flagged it, or else to the next state.
    /// </summary>
    public override int CheckTransitions()
    {
        if (readyToSwitchState)
        {
            if (gameIsOver)
            {
                return (int) ClientMultiplayerStates.GAME_OVER;
            }

            return (int) ClientMultiplayerStates.SWITCH_STATE;
        }

        return base.CheckTransitions();
    }

    /// <summary>
    /// Puts every player back to the Idle animation, which also ends the victory pose of the
    /// leaders, then drops the player list and the stored intermission photos.
    /// </summary>
    public override void Exit()
    {
        scr_networkPlayer[] netPlayers = GetCurrentPlayers(false);
        for (int i = 0; i < netPlayers.Length; i++)
        {
            if (netPlayers[i] != null)
            {
                netPlayers[i].GetAvatar().characterAnimator.Play("Idle");
            }
        }

        this.netPlayers = null;
        hostIsReady = false;
        clientIsReady = false;
        gotScore = false;
        screenshotHandler.ClearIntermissionPhotos();

        base.Exit();
    }

    /// <summary>
    /// Only the first score message is used; later copies are ignored until Exit clears gotScore.
    /// Setting the flag lets DoIntermission go past its wait.
    /// </summary>
    public void OnMsgIntermissionInitialize(NetworkMessage msg)
    {
        if (gotScore)
        {
            return;
        }

        gotScore = true;
        MsgIntermissionInit MSG = msg.ReadMessage<MsgIntermissionInit>();
            
        scoreThisIntermission = MSG.scores;
    }

    /// <summary>
    /// Ignores repeats. If the client has already finished its reveal, this message starts the
    /// fade-out; otherwise the end of DoIntermission starts it.
    /// </summary>
    public void OnMsgIntermissionHostReady(NetworkMessage msg)
    {
        if (hostIsReady)
        {
            return;
        }
        
        MsgFlag MSG = msg.ReadMessage<MsgFlag>();
        gameIsOver = MSG.flag;
        
        hostIsReady = true;
        if (clientIsReady)
        {
            DoFadeOut();
        }
    }

    /// <summary>
    /// Returns an empty string when the list is unset or no player has that index.
    /// </summary>
    private string GetPlayerName(int playerIndex)
    {
        if (netPlayers != null)
        {
            for (int i = 0; i < netPlayers.Length; i++)
            {
                if (netPlayers[i].GetPlayerIndex() == playerIndex)
                {
                    return netPlayers[i].GetName();
                }
            }
        } 
        return String.Empty;
    }

    /// <summary>
    /// Gives the last score slot a player already held before this round (total points minus one).
    /// For example, 3 points gives 2, so the reveal starts at slot 3, and 0 points gives -1, so it
    /// starts at slot 0. Returns 0 if no player has that index.
    /// </summary>
    private int GetPlayerScoreIndex(int playerIndex)
    {
        if (netPlayers != null)
        {
            for (int i = 0; i < netPlayers.Length; i++)
            {
                if (netPlayers[i].GetPlayerIndex() == playerIndex)
                {
                    return netPlayers[i].GetTotalPoints() - 1;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// The first pass finds the highest total and, among players with that total, the highest gold
    /// count. For example, A with 5 points and 2 gold, B with 5 and 3, and C with 4 give 5 and 3.
    /// The second pass collects every player matching both numbers, so full ties all win.
    /// </summary>
    private scr_networkPlayer[] GetLeadingPlayers(bool excludePuppetMaster)
    {
        if (netPlayers == null)
        {
            return null;
        }

        List<scr_networkPlayer> leadingPlayers = new List<scr_networkPlayer>();
        // Starting from zero means that when nobody has points, every player with no gold counts
        // as a leader.
        int highestScore = 0;
        int goldPoints = 0;
        int puppetMasterIndex = multiplayerClient.GetCurrentPuppetMasterIndex();
            
        for (int i = 0; i < netPlayers.Length; i++)
        {
            if (excludePuppetMaster && netPlayers[i].GetPlayerIndex() == puppetMasterIndex)
            {
                continue;
            }
                
            if (netPlayers[i].GetTotalPoints() > highestScore ||
                (netPlayers[i].GetTotalPoints() == highestScore && netPlayers[i].CountGoldPoints() > goldPoints))
            {
                highestScore = netPlayers[i].GetTotalPoints();
                goldPoints = netPlayers[i].CountGoldPoints();
            }
        }

        for (int i = 0; i < netPlayers.Length; i++)
        {
            if (excludePuppetMaster && netPlayers[i].GetPlayerIndex() == puppetMasterIndex)
            {
                continue;
            }
                
            if (netPlayers[i].GetTotalPoints() == highestScore &&
                netPlayers[i].CountGoldPoints() == goldPoints)
            {
                leadingPlayers.Add(netPlayers[i]);
            }
        }

        return leadingPlayers.ToArray();
    }

    /// <summary>
    /// Returns a new array, so callers can change it without changing netPlayers.
    /// </summary>
    private scr_networkPlayer[] GetCurrentPlayers(bool excludePuppetMaster)
    {
        if (netPlayers == null)
        {
            return null;
        }

        List<scr_networkPlayer> currentPlayers = new List<scr_networkPlayer>();
        int puppetMasterIndex = multiplayerClient.GetCurrentPuppetMasterIndex();
        for (int i = 0; i < netPlayers.Length; i++)
        {
            if (excludePuppetMaster && netPlayers[i].GetPlayerIndex() == puppetMasterIndex)
            {
                continue;
            }

            currentPlayers.Add(netPlayers[i]);
        }

        return currentPlayers.ToArray();
    }

    /// <summary>
    /// The steps run in order across frames: set up the scene, wait for the host's scores, play the
    /// photo show, reveal the scores, celebrate the leaders, then send the client-ready message.
    /// </summary>
    public IEnumerator DoIntermission()
    {
        scr_soundhandlerMP.Instance.BreaktimeStart();
        multiplayerClient.SetCamera(ClientCameras.INTERMSSION);
        screenFade.StartFadeIn();

        bool dedicatedPuppetMaster = false;
        int puppetMasterIndex = multiplayerClient.GetCurrentPuppetMasterIndex();

        if (multiplayerClient.IsDedicatedPuppetMaster())
        {
            dedicatedPuppetMaster = true;
        }
        
        netPlayers = playerHandler.GetNetworkPlayers();
        // Sorting by player index makes the spot order, the score-board order and the confetti
        // index follow player numbers.
        Array.Sort(netPlayers, (p1, p2) => p1.GetPlayerIndex().CompareTo(p2.GetPlayerIndex()));
        scr_networkPlayer[] currentPlayers = GetCurrentPlayers(false);
        int positionIndex = 0;
        int i;
        for (i = 0; i < currentPlayers.Length; i++)
        {
            // With a dedicated puppet master, player 1 gets no spot, so the others move up one
            // spot each.
            if (dedicatedPuppetMaster && currentPlayers[i].GetPlayerIndex() == 1)
            {
                continue;
            }

            currentPlayers[i].GetAvatar().Idle();
            currentPlayers[i].Show();
            currentPlayers[i].transform.parent = null;
            currentPlayers[i].transform.position = IntermissionPositions[positionIndex].position;
            currentPlayers[i].transform.rotation = IntermissionPositions[positionIndex].rotation;
            positionIndex++;
        }

        if (playerScores == null)
        {
            playerScores = new List<scr_scoreDisplayHandler>();
            for (i = 0; i < currentPlayers.Length; i++)
            {
                scr_scoreDisplayHandler newScoreHandler =
                    UnityEngine.Object.Instantiate<scr_scoreDisplayHandler>(scoreDisplayHandlerObject);
                playerScores.Add(newScoreHandler);
            }

            // Waits one frame after creating the score boards before they are placed.
            yield return null;
        }
        else
        {
            for (i = 0; i < playerScores.Count && i < currentPlayers.Length; i++)
            {
                playerScores[i].gameObject.SetActive(true);
                // On later intermissions, each reused board is loaded with the player's current
                // score before the new points are added.
                if (currentPlayers[i].GetTotalPoints() >= 0)
                {
                    playerScores[i].SetScore(currentPlayers[i].GetCurrentScore());
                }
            }
        }

        // Each board sits slightly left of its player's avatar, at a fixed height.
        for (i = 0; i < playerScores.Count; i++)
        {
            if (i < currentPlayers.Length)
            {
                Vector3 playerScorePos = currentPlayers[i].GetAvatar().transform.position;
                playerScorePos.x -= .13f;
                playerScorePos.y = -0.7f;
                playerScores[i].transform.position = playerScorePos;
            }
        }

        sofa.SetActive(false);

        photos = new List<scr_polaroidPhoto>();
        scr_screenshotHandler.Photo[] photosList = screenshotHandler.GetIntermissionPhotos();

        // Photos start stacked below view, each shifted by 0.05 in x and 0.01 in y from the one
        // before.
        Vector3 photoStart = new Vector3(1.3f, -2f, multiplayerClient.cameraIntermission.transform.position.z);
        for (i = 0; i < photosList.Length; i++)
        {
            scr_polaroidPhoto photo = UnityEngine.Object.Instantiate<scr_polaroidPhoto>(polaroidPhotoObject,
                photoStart,
                Quaternion.Euler(0,-90, 0));
            photo.SetUp(photosList[i].word, photosList[i].texture, photosList[i].wasCorrect, photosList[i].wasDifficult);
            photos.Add(photo);
            photoStart.x += .05f;
            photoStart.y += .01f;
        }

        // Polls once per frame until the host's score message has arrived.
        while (!gotScore)
        {
            yield return null;
        }

        yield return new WaitForSeconds(.5f);

        for (i = 0; i < photos.Count; i++)
        {
            GameObject photo = photos[i].gameObject;
            iTween.MoveTo(photo, iTween.Hash("y", .35f, "time", .4f, "easetype", iTween.EaseType.easeInSine));
            yield return new WaitForSeconds(.045f);
            scr_soundhandlerMP.Instance.sndShowCard.Play();
        }

        yield return new WaitForSeconds(.5f);

        // Each photo is put back at a shared start point and slides down over 8 seconds, starting
        // 2.8 seconds after the one before, and the loop also waits half a second per photo. The
        // wait that follows gives the slides time to finish.
        for (i = 0; i < photos.Count; i++)
        {
            GameObject photo = photos[i].gameObject;
            photo.transform.position = new Vector3(1f, 0.1f, multiplayerClient.cameraIntermission.transform.position.z);
            iTween.MoveTo(photo, iTween.Hash("y", -1.5f, "time", 8f, "delay", i * 2.80f, "easetype", iTween.EaseType.linear));
            yield return new WaitForSeconds(.5f);
        }

        yield return new WaitForSeconds(photos.Count * 3f + 5f);
        scr_soundhandlerMP.Instance.hasPlayedSong = false;
        int playerWithMostScore = 0;
        int maxScore = 0;
        // Holds each current player's full score array. It starts from the local scores and is
        // then overwritten by the host's arrays.
        bool[][] playerScorePoints = new bool[currentPlayers.Length][];
        int[] pointsBeforeThisIntermission = new int[currentPlayers.Length];
        for (i = 0; i < currentPlayers.Length; i++)
        {
            pointsBeforeThisIntermission[i] = GetPlayerScoreIndex(currentPlayers[i].GetPlayerIndex());
            playerScorePoints[i] = currentPlayers[i].GetCurrentScore();
        }
        for (i = 0; i < scoreThisIntermission.Length; i++)
        {
            int playerIndex = scoreThisIntermission[i].playerIndex;
            // Matches the host's entries to current players by player index, not by position in
            // the message.
            playerScorePoints[Array.FindIndex(currentPlayers, player => player.GetPlayerIndex() == playerIndex)] = scoreThisIntermission[i].score;
        }
        for (i = 0; i < playerScorePoints.Length; i++)
        {
            if (i >= currentPlayers.Length)
            {
                continue;
            }
            
            int difference = 0;
            difference = playerScorePoints[i].Length - pointsBeforeThisIntermission[i];
            if (difference > maxScore)
            {
                maxScore = difference;
            }

            // Chooses the player with the longest score array; that length sets how many reveal
            // steps run.
            if (playerScorePoints[i].Length > playerScorePoints[playerWithMostScore].Length)
            {
                playerWithMostScore = i;
            }
        }

        scr_soundhandlerMP.Instance.sndNormalCardGet.pitch = 1;
        scr_soundhandlerMP.Instance.sndGoldcardGet.pitch = 1;
        
        // Each step reveals one slot index for every player who gained that slot this round; slots
        // a player already held are skipped.
        for (int score = 0; score < playerScorePoints[playerWithMostScore].Length; score++)
        {
            bool somethingWasPlayed = false;

            for (i = 0; i < playerScorePoints.Length; i++)
            {
                if (i >= currentPlayers.Length || score >= playerScorePoints[i].Length ||
                    pointsBeforeThisIntermission[i] >= score)
                {
                    continue;
                }

                playerScores[i].AddScore(playerScorePoints[i][score]);
                somethingWasPlayed = true;
            }

            if (somethingWasPlayed)
            {
                // The sound rises by 0.08 in pitch per slot index (slot 5 plays at 1.4), and the
                // pause runs only when some board changed.
                scr_soundhandlerMP.Instance.sndGoldcardGet.pitch = 1f + score * .08f;
                scr_soundhandlerMP.Instance.sndGoldcardGet.Play();
                
                yield return new WaitForSeconds(0.25f);
            }
        }

        // Stores the merged scores on the players, so the next intermission's starting points
        // include this round.
        for (i = 0; i < currentPlayers.Length; i++)
        {
            currentPlayers[i].SetScore(playerScorePoints[i]);
        }

        // With a dedicated puppet master, the puppet master is left out of the leaders.
        scr_networkPlayer[] leadingPlayers = GetLeadingPlayers(dedicatedPuppetMaster);
        for (i = 0; i < leadingPlayers.Length; i++)
        {
            leadingPlayers[i].GetAvatar().characterAnimator.Play("Victory ArmsUp");
        }

        yield return new WaitForSeconds(.5f);

        scr_soundhandlerMP.Instance.sndFanfareScore.Play();
        scr_soundhandlerMP.Instance.sndPlayerApplauseShort.Play();
        foreach (var leadingPlayer in leadingPlayers)
        {
            // Player indexes start at 1 and map to spots in order, minus one more when player 1
            // has no spot. With numbers running from 1, this gives the same spot the player was
            // placed on.
            playerConfetti[leadingPlayer.GetPlayerIndex() - 1 - (dedicatedPuppetMaster ? 1 : 0)].Play();
        }

        yield return new WaitForSeconds(3f);

        // Marks the client as ready and tells the host; if the host's ready message came first,
        // the fade starts here.
        clientIsReady = true;
        NetworkManager.singleton.client.Send((short)MsgTypes.INTERMISSION_SHOW_SCREEN_CLIENT, new MsgEmpty());

        if (hostIsReady)
        {
            DoFadeOut();
        }
    }

    private void DoFadeOut()
    {
        screenFade.StartFadeOut(FinishedFadingOut);
    }

    /// <summary>
    /// Called when the fade ends. It removes the photos, hides the boards for reuse, puts every
    /// player on the sofa, hides the current puppet master, and only then allows the state change.
    /// </summary>
    private void FinishedFadingOut()
    {
        for (int i = 0; i < photos.Count; i++)
        {
            UnityEngine.Object.Destroy(photos[i].gameObject);
        }
        photos.Clear();
        for (int i = 0; i < playerScores.Count; i++)
        {
            playerScores[i].gameObject.SetActive(false);
        }
        sofa.SetActive(true);

        int puppetMasterIndex = multiplayerClient.GetCurrentPuppetMasterIndex();
        for (int i = 0; i < netPlayers.Length; i++)
        {
            netPlayers[i].SetToSofa();
            if (netPlayers[i].GetPlayerIndex() == puppetMasterIndex)
            {
                netPlayers[i].Hide();
            }
        }

        readyToSwitchState = true;
    }
}
