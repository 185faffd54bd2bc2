/*
 * Hands the game from one turn to the next. Enter tells the phones whether an intermission
 * follows, then takes one of three paths: it heads straight for the intermission, keeps a
 * dedicated puppet master wearing the headset, or picks the next puppet master and waits for the
 * headset to change hands and be recentered. Update watches headset presence and reports it to the
 * phones. The state leaves only once the host is ready and the client has answered.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.XR;
using Cyrobex.Multiplayer;

public class scr_mp_state_switchStateMobile : scr_multiplayerState
{
    private const short MSG_SWITCH_INITIALIZE = 6005;
    private const short MSG_HEADSET_REMOVED = 6010;
    private const short MSG_HEADSET_ON = 6015;
    private const short MSG_HOST_READY = 6020;

    private scr_recenter recenter;
    private scr_audiencePlayer puppetMaster;

    private bool toIntermission;
    private bool waitingForHeadset;
    private bool headsetRemoved;
    private bool isRecentering;
    private bool hostIsReady;
    private bool gotClientResponse;

    public scr_mp_state_switchStateMobile(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
    }

    public override void Enter()
    {
        base.Enter();

        recenter = multiplayer.GetRecenter();

        waitingForHeadset = false;
        headsetRemoved = false;
        isRecentering = false;
        hostIsReady = false;
        // Without a network there is no client to wait for, so the response counts as already
        // received.
        gotClientResponse = !multiplayer.isNetwork;

        TurnTypes turn = multiplayer.GetCurrentTurnType();
        // END is treated like INTERMISSION here, so both take the intermission path below.
        toIntermission = turn == TurnTypes.INTERMISSION || turn == TurnTypes.END;

        multiplayer.DisableHudButtons();
        multiplayer.DisableInventory(true);
        multiplayer.controlHandler.DisableControllers();
        multiplayer.switchStateCamera.gameObject.SetActive(true);

        if (multiplayer.isNetwork)
        {
            MsgFlag msg = new MsgFlag();
            msg.flag = toIntermission;
            NetworkServer.SendToAll(MSG_SWITCH_INITIALIZE, msg);
        }

        if (toIntermission)
        {
            //Everybody takes off the headset and watches the scores, the intermission hides the prompt.
            multiplayer.DestroyPuppetMasterNameCard();
            multiplayer.DoRecenter(null, string.Empty, true);
            SetHostReady();
            return;
        }

        // Coming from the lobby means this is the first turn, so ChangePuppetMaster is skipped and
        // the current puppet master is kept.
        bool firstTurn = multiplayer.GetPreviousState() == scr_multiplayer.MultiplayerStates.LOBBY;
        scr_players players = multiplayer.GetPlayerHandler();

        if (!firstTurn)
        {
            players.ChangePuppetMaster();
        }

        puppetMaster = players.GetPuppetMaster();
        multiplayer.CreatePuppetMasterNameCard();
        scr_soundhandlerMP.Instance.SwapMaster();

        if (multiplayer.IsDedicatedPuppetMaster() && !firstTurn)
        {
            //The dedicated puppet master keeps the headset on.
            SetHostReady();
            return;
        }

        //After an intermission the headset is already off and the view is in the recenter room.
        bool shouldFade = multiplayer.GetPreviousState() != scr_multiplayer.MultiplayerStates.INTERMISSION;

        // From here the state waits. Either the recenter panel's button or the headset going back
        // on starts the recenter, and OnRecenterDone ends the wait. Exit removes the subscription.
        waitingForHeadset = true;
        recenter.OnRecenterPressedDone += OnGiveHeadsetDone;
        multiplayer.DoRecenter(OnRecenterDone, puppetMaster.GetPlayerName(), shouldFade);
    }

    public override void Update()
    {
        // Presence is watched only while waiting and before a recenter has started. headsetRemoved
        // makes each removal and each return be reported once, and a return counts only after a
        // removal.
        if (waitingForHeadset && !isRecentering)
        {
            UserPresenceState presence = XRDevice.userPresence;

            if (!headsetRemoved && presence == UserPresenceState.NotPresent)
            {
                headsetRemoved = true;

                if (multiplayer.isNetwork)
                {
                    NetworkServer.SendToAll(MSG_HEADSET_REMOVED, new MsgEmpty());
                }
            }
            else if (headsetRemoved && presence == UserPresenceState.Present)
            {
                headsetRemoved = false;

                if (multiplayer.isNetwork)
                {
                    NetworkServer.SendToAll(MSG_HEADSET_ON, new MsgEmpty());
                }

                StartRecenter();
            }
        }

        base.Update();
    }

    private void OnGiveHeadsetDone()
    {
        StartRecenter();
    }

    //The next puppet master has the headset: hold the trigger to take over the stage.
    private void StartRecenter()
    {
        // Both the button callback and the headset check can call this, so the flag lets the
        // recenter start only once per visit to this state.
        if (isRecentering)
        {
            return;
        }

        isRecentering = true;
        recenter.StartRecenter(puppetMaster);
    }

    private void OnRecenterDone()
    {
        waitingForHeadset = false;
        SetHostReady();
    }

    private void SetHostReady()
    {
        hostIsReady = true;

        if (multiplayer.isNetwork)
        {
            NetworkServer.SendToAll(MSG_HOST_READY, new MsgEmpty());
        }
    }

    public override int CheckTransitions()
    {
        if (hostIsReady && gotClientResponse)
        {
            if (toIntermission)
            {
                return (int)scr_multiplayer.MultiplayerStates.INTERMISSION;
            }

            return (int)scr_multiplayer.MultiplayerStates.PICK_WORD;
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {
        // Removing the handler here stops a later recenter press from reaching a state that has
        // already been left. It does nothing when the handler was never added.
        recenter.OnRecenterPressedDone -= OnGiveHeadsetDone;
        multiplayer.switchStateCamera.gameObject.SetActive(false);
        // Enter disabled the controllers, so they are turned back on whichever path the state
        // took.
        multiplayer.controlHandler.EnableControllers();

        base.Exit();
    }

    /// <summary>
    /// Called from outside this state when a client answers; in a network game CheckTransitions
    /// waits for it before leaving.
    /// </summary>
    public void GotClientResponse()
    {
        gotClientResponse = true;
    }
}
