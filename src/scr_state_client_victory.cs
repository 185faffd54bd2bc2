/*
 * Plays the client's victory scene, then hands over to the gallery. Enter ranks the network
 * players, puts up to two tied leaders on a new parent to cheer while the rest clap, and fades in
 * the victory camera. The fade out needs both the 6-second coroutine and the host's
 * OnMsgVictoryFinished, in either order. Whichever comes second calls CheckAndDoFadeOut, and that
 * fade's callback sets fadedOut for CheckTransitions.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class scr_state_client_victory : scr_clientState
{
    private scr_players playerHandler;
    private OVRScreenFade victoryFade;
    private GameObject sofa;
    private GameObject winnerParent;

    private bool finishedVictorySequence;
    private bool receivedHostOK;
    /// <summary>
    /// Set the first time both conditions hold, so the host gets one reply and the screen gets one
    /// fade.
    /// </summary>
    private bool isFadingOut;
    private bool fadedOut;

    public scr_state_client_victory(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
        playerHandler = ServiceProvider.Instance.GetService<scr_players>();
        victoryFade = client.cameraVictory.GetComponent<OVRScreenFade>();
        // Looked up by name once, when the state is built; it is null if nothing is called Sofa,
        // which Enter checks.
        sofa = GameObject.Find("Sofa");
    }

    public override void Enter()
    {
        // Cleared on each Enter so a later visit waits again for both the timer and the host.
        finishedVictorySequence = false;
        receivedHostOK = false;
        isFadingOut = false;
        fadedOut = false;

        scr_curtains curtains = ServiceProvider.Instance.GetService<scr_curtains>();
        if (curtains != null)
        {
            curtains.Close();
        }

        //The leaders, most cards first then most gold cards, take the middle of the stage.
        scr_networkPlayer[] netPlayers = playerHandler.GetNetworkPlayers();
        // Sorts by total points, highest first, with gold points breaking ties. For example,
        // totals 5, 7, 7 with gold 1, 0, 2 sort to 7/2, 7/0, 5/1.
        Array.Sort(netPlayers, (p1, p2) => p1.GetTotalPoints() != p2.GetTotalPoints()
            ? p2.GetTotalPoints().CompareTo(p1.GetTotalPoints())
            : p2.CountGoldPoints().CompareTo(p1.CountGoldPoints()));

        Vector3 basePosition = new Vector3(0f, -1.5f, 0.9f);
        winnerParent = new GameObject("winners");
        winnerParent.transform.position = basePosition;
        winnerParent.transform.eulerAngles = new Vector3(0f, 180f, 0f);

        for (int i = 0; i < netPlayers.Length; i++)
        {
            // A player wins only by matching the first player in both totals and gold, so in the
            // example above only the 7/2 player wins.
            bool isWinner = netPlayers[i].GetTotalPoints() == netPlayers[0].GetTotalPoints() &&
                netPlayers[i].CountGoldPoints() == netPlayers[0].CountGoldPoints();

            // At most the first two winners go on stage; everyone else, including a third tied
            // winner, claps.
            if (!isWinner || i >= 2)
            {
                netPlayers[i].GetAvatar().characterAnimator.Play("Clap");
                continue;
            }

            netPlayers[i].Show();
            netPlayers[i].GetAvatar().transform.parent = winnerParent.transform;
            // The first winner stands at x -0.65 and the second at x 0.65 on the parent, turned 45
            // and -45 degrees.
            netPlayers[i].GetAvatar().transform.localPosition = new Vector3(i == 0 ? -0.65f : 0.65f, 0f, 0f);
            netPlayers[i].GetAvatar().transform.localEulerAngles = new Vector3(0f, i == 0 ? 45f : -45f, 0f);
            netPlayers[i].GetAvatar().characterAnimator.Play("Victory ArmsUp");
        }

        scr_cbUtility.CenterOnChildren(winnerParent.transform);
        winnerParent.transform.position = basePosition;

        if (sofa != null)
        {
            sofa.SetActive(false);
        }

        multiplayerClient.SetCamera(ClientCameras.VICTORY);
        victoryFade.StartFadeIn();
        scr_soundhandlerMP.Instance.Victory(0.2f, 1f);

        StartCoroutine(DoVictory());

        base.Enter();
    }

    private IEnumerator DoVictory()
    {
        yield return new WaitForSeconds(6f);

        finishedVictorySequence = true;
        CheckAndDoFadeOut();
    }

    //Both have shown the winners: answer the host and leave for the gallery.
    private void CheckAndDoFadeOut()
    {
        if (finishedVictorySequence && receivedHostOK && !isFadingOut)
        {
            isFadingOut = true;
            NetworkManager.singleton.client.Send((short)scr_puppetFeverMsgTypes.MsgTypes.PUPPET_FEVER_VICTORY, new MsgEmpty());
            victoryFade.StartFadeOut(FadedOut);
        }
    }

    private void FadedOut()
    {
        winnerParent.SetActive(false);
        fadedOut = true;
    }

    public override int CheckTransitions()
    {
        if (fadedOut)
        {
            return (int)ClientMultiplayerStates.GALLERY;
        }

        return base.CheckTransitions();
    }

    public void OnMsgVictoryFinished(NetworkMessage msg)
    {
        receivedHostOK = true;
        CheckAndDoFadeOut();
    }
}
