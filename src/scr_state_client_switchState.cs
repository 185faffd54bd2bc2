/*
 * Phone state between turns: it must answer the host's initialize message once, and leaves only
 * after it has answered and the host says it is ready. Enter and the initialize message may come
 * in either order, so both call Respond, which sends from whichever comes second. The initialize
 * flag picks the next state, INTERMISSION or PICK_WORD, and on Exit decides whether the puppet
 * master rig is shown again.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class scr_state_client_switchState : scr_clientState
{
    public event Action OnSwitchStateStarted;

    private bool gotInitialize;
    private bool toIntermission;
    private bool hostIsReady;
    private bool haveResponded;
    private bool isActive;

    public scr_state_client_switchState(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
    }

    //The host's messages of this state can come while the phone still finishes the previous one.
    public override void Enter()
    {
        isActive = true;
        haveResponded = false;

        multiplayerClient.SetCamera(ClientCameras.SWITCH_TURNS);

        if (OnSwitchStateStarted != null)
        {
            OnSwitchStateStarted();
        }

        Respond();

        base.Enter();
    }

    public override int CheckTransitions()
    {
        if (gotInitialize && hostIsReady && haveResponded)
        {
            if (toIntermission)
            {
                return (int)ClientMultiplayerStates.INTERMISSION;
            }

            return (int)ClientMultiplayerStates.PICK_WORD;
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {
        isActive = false;
        // Cleared here and not in Enter, so an initialize or host-ready message that arrives
        // before the next Enter is kept.
        gotInitialize = false;
        hostIsReady = false;

        if (!toIntermission)
        {
            multiplayerClient.ShowPuppetMasterRig();
        }

        base.Exit();
    }

    //The host waits for the phone once both are in the switch.
    private void Respond()
    {
        // Example: initialize arrives while the previous state still runs, so isActive is false
        // and nothing is sent; Enter then calls Respond with gotInitialize true and sends the
        // answer.
        if (!isActive || !gotInitialize || haveResponded)
        {
            return;
        }

        haveResponded = true;
        NetworkManager.singleton.client.Send((short)scr_puppetFeverMsgTypes.MsgTypes.SWITCH_SHOW_TRANSITION_MOB, new MsgEmpty());
    }

    public void OnMsgSwitchInitialize(NetworkMessage msg)
    {
        MsgFlag data = msg.ReadMessage<MsgFlag>();
        toIntermission = data.flag;
        gotInitialize = true;

        Respond();
    }

    public void OnMsgSwitchHeadsetRemoved(NetworkMessage msg)
    {
        multiplayerClient.HidePuppetMasterRig();
    }

    public void OnMsgSwitchHeadsetOn(NetworkMessage msg)
    {
        multiplayerClient.ShowPuppetMasterRig();
    }

    public void OnMsgSwitchHostReady(NetworkMessage msg)
    {
        hostIsReady = true;
    }
}
