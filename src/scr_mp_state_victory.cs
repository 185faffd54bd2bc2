/*
 * Shows the end of the game. Enter moves the camera rig, lines the losing avatars up clapping,
 * sets at most two winners in the middle, swaps to the victory camera and starts DoVictory. After
 * six seconds the coroutine tells the phones the victory is over, waits until OnVictoryClientOK
 * has set receivedClientOK, and fades the inside view out; the fade's callback then sets fadedOut.
 * CheckTransitions goes to GALLERY only when fadedOut and receivedClientOK are both true, and Exit
 * hides every active avatar and the winners' group.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Cyrobex.Multiplayer;

public class scr_mp_state_victory : scr_multiplayerState
{
    private const short MSG_VICTORY_FINISHED = 8010;

    private GameObject winnerParent;
    private OVRScreenFade victoryFade;

    private bool receivedClientOK;
    private bool fadedOut;

    public scr_mp_state_victory(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
        cameraFinalPosition = new Vector3(0f, -0.8f, -0.64f);
        cameraFinalRotation = Vector3.zero;
    }

    public override void Enter()
    {
        // Offline there is no phone to answer, so the client's OK is taken as given.
        receivedClientOK = !multiplayer.isNetwork;
        fadedOut = false;

        multiplayer.CloseCurtains();
        multiplayer.DestroyPuppetMasterNameCard();
        multiplayer.AbortRecenter();
        multiplayer.cameraRig.position = cameraFinalPosition;
        multiplayer.cameraRig.eulerAngles = cameraFinalRotation;
        multiplayer.insideFade.StartFadeIn();
        multiplayer.sofa.SetActive(false);

        scr_players players = multiplayer.GetPlayerHandler();

        scr_audiencePlayer[] losers = players.GetLosingPlayers();
        // Losers get the victory positions in order; when there are more losers than positions,
        // the extra ones are left where they are.
        for (int i = 0; i < losers.Length && i < multiplayer.victoryPositions.Count; i++)
        {
            losers[i].avatar.transform.parent = null;
            losers[i].avatar.transform.position = multiplayer.victoryPositions[i].position;
            losers[i].avatar.transform.eulerAngles = multiplayer.victoryPositions[i].eulerAngles;
            losers[i].avatar.characterAnimator.Play("Clap");
        }

        //At most two winners share the middle of the stage.
        scr_audiencePlayer[] winners = players.GetLeadingPlayers(multiplayer.IsDedicatedPuppetMaster());
        winnerParent = new GameObject("winners");
        winnerParent.transform.position = new Vector3(0f, -1.5f, 0.9f);
        // The group is yawed 180 degrees, so the winner offsets and turns below are applied in a
        // frame facing back along z.
        winnerParent.transform.eulerAngles = new Vector3(0f, 180f, 0f);

        for (int i = 0; i < winners.Length && i < 2; i++)
        {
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

            winners[i].avatar.characterAnimator.Play("Victory ArmsUp");
        }

        scr_cbUtility.CenterOnChildren(winnerParent.transform);
        // The position is set again after CenterOnChildren, so whatever that call moves, the
        // group's origin ends at this spot.
        winnerParent.transform.position = new Vector3(0f, -1.5f, 0.9f);

        multiplayer.stageCamera.gameObject.SetActive(false);
        multiplayer.actionCamera.gameObject.SetActive(false);
        multiplayer.victoryCamera.gameObject.SetActive(true);
        multiplayer.victoryCamera.enabled = true;
        // The fade component is optional on the victory camera; without one, no fade-in is started
        // here.
        victoryFade = multiplayer.victoryCamera.GetComponent<OVRScreenFade>();

        if (victoryFade != null)
        {
            victoryFade.StartFadeIn();
        }

        scr_soundhandlerMP.Instance.Victory(0.2f, 1f);

        StartCoroutine(DoVictory());

        base.Enter();
    }

    private IEnumerator DoVictory()
    {
        yield return new WaitForSeconds(6f);

        if (multiplayer.isNetwork)
        {
            NetworkServer.SendToAll(MSG_VICTORY_FINISHED, new MsgEmpty());
        }

        // This polls once per frame; on a network game the wait lasts until the phone's OK message
        // arrives.
        while (!receivedClientOK)
        {
            yield return null;
        }

        multiplayer.insideFade.StartFadeOut(FadedOut);
    }

    private void FadedOut()
    {
        multiplayer.victoryCamera.enabled = false;
        fadedOut = true;
    }

    public override int CheckTransitions()
    {
        if (fadedOut && receivedClientOK)
        {
            return (int)scr_multiplayer.MultiplayerStates.GALLERY;
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {
        // Only active players' avatars are hidden, and entries without an avatar are skipped.
        scr_audiencePlayer[] avatars = multiplayer.GetPlayerHandler().GetAllActivePlayers();
        for (int i = 0; i < avatars.Length; i++)
        {
            if (avatars[i].avatar != null)
            {
                avatars[i].avatar.gameObject.SetActive(false);
            }
        }

        if (winnerParent != null)
        {
            winnerParent.SetActive(false);
        }

        base.Exit();
    }

    public void OnVictoryClientOK(NetworkMessage msg)
    {
        receivedClientOK = true;
    }
}
