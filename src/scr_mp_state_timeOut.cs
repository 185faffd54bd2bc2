/*
 * Ends a word that ran out of time on the host. Enter resets three flags, tells the phones and
 * starts the DoTimeOut coroutine, which plays the stage sequence and finally raises isFinished.
 * CheckTransitions leaves the state only once isFinished and clientIsReady are both set. The
 * branch the coroutine took picks the next state: SWITCH_STATE when the words-acted count says the
 * turn is over, PICK_WORD otherwise. On a network game clientIsReady comes from
 * OnMsgClientIsReady; offline it starts out true, so only the coroutine gates the exit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class scr_mp_state_timeOut : scr_multiplayerState
{
    /// <summary>
    /// These are message ids shared with the phones; each is sent to every client with an empty
    /// body.
    /// </summary>
    private const short MSG_ACTING_TIME_OUT = 4045;
    private const short MSG_GO_TO_INTERMISSION = 5005;
    private const short MSG_GO_TO_PICK_WORD = 5010;
    private const short MSG_HOST_READY = 5015;

    private scr_fever_effect feverEffect;

    private bool isFinished;
    private bool shouldSwitch;
    private bool clientIsReady;

    public scr_mp_state_timeOut(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
        feverEffect = FindObjectOfType<scr_fever_effect>();
    }

    public override void Enter()
    {
        isFinished = false;
        shouldSwitch = false;
        clientIsReady = !multiplayer.isNetwork;

        if (multiplayer.isNetwork)
        {
            NetworkServer.SendToAll(MSG_ACTING_TIME_OUT, new MsgEmpty());
        }

        StartCoroutine(DoTimeOut());

        base.Enter();
    }

    private IEnumerator DoTimeOut()
    {
        multiplayer.DisableHudButtons();
        multiplayer.DisableInventory(false);
        multiplayer.controlHandler.DisableControllers();

        if (feverEffect != null)
        {
            feverEffect.StopEffect();
        }

        scr_soundhandlerMP.Instance.sndTimeRunningOut.Stop();
        scr_soundhandlerMP.Instance.sndTimesRunningOutSteam.Stop();
        scr_soundhandlerMP.Instance.sndTimesOut.Play();

        if (multiplayer.promptTimeOut != null)
        {
            Instantiate(multiplayer.promptTimeOut, new Vector3(0f, -0.35f, 4f), Quaternion.identity);
        }

        // The photo records the current word as not guessed (guesser -1, correct false), and marks
        // it difficult at a difficulty of 2 or more.
        multiplayer.screenshotHandler.TakePhoto(multiplayer.GetCurrentWords()[0],
            multiplayer.GetPlayerHandler().GetPuppetMaster().index, -1, false,
            multiplayer.GetCurrentWordDifficulty() >= 2);

        yield return new WaitForSeconds(2f);

        multiplayer.CloseCurtains();
        multiplayer.DestroyCurrentWordCard();
        multiplayer.controlHandler.SetControllersState(ControllerStates.PICKING_WORD);

        yield return new WaitForSeconds(1.5f);

        multiplayer.ClearAllPuppets(false);

        // shouldSwitch is kept in a field because CheckTransitions reads it after the coroutine
        // has finished.
        shouldSwitch = multiplayer.IncreaseWordsActed();

        if (!shouldSwitch)
        {
            if (multiplayer.isNetwork)
            {
                NetworkServer.SendToAll(MSG_GO_TO_PICK_WORD, new MsgEmpty());
            }

            multiplayer.SetDefaultBackground();
            multiplayer.OpenCurtains();
            scr_soundhandlerMP.Instance.NewRound(1f);

            yield return new WaitForSeconds(1.6f);
        }
        else
        {
            if (multiplayer.isNetwork)
            {
                NetworkServer.SendToAll(MSG_GO_TO_INTERMISSION, new MsgEmpty());
            }

            multiplayer.IncreaseNameCardRoundsPlayed();
            multiplayer.SetDefaultBackground();
            scr_inventory.Instance.HideInventoryGroups();
            multiplayer.HideHudButtons(true);

            scr_soundhandlerMP.Instance.sndCloseDoorActing.Play();

            yield return new WaitForSeconds(0.2f);

            multiplayer.CloseStageDoors();

            yield return new WaitForSeconds(1.5f);
        }

        // Controllers are re-enabled only here, after the last wait of either branch, so they stay
        // disabled through the whole sequence. That is 2 + 1.5 + 1.6 s when picking another word,
        // and 2 + 1.5 + 0.2 + 1.5 s when switching.
        multiplayer.controlHandler.EnableControllers();

        isFinished = true;

        if (multiplayer.isNetwork)
        {
            NetworkServer.SendToAll(MSG_HOST_READY, new MsgEmpty());
        }
    }

    public override int CheckTransitions()
    {
        if (isFinished && clientIsReady)
        {
            if (shouldSwitch)
            {
                return (int)scr_multiplayer.MultiplayerStates.SWITCH_STATE;
            }

            return (int)scr_multiplayer.MultiplayerStates.PICK_WORD;
        }

        return base.CheckTransitions();
    }

    public void OnMsgClientIsReady(NetworkMessage msg)
    {
        clientIsReady = true;
    }
}
