/*
 * Phone state that waits for the host's hangman word: the first ready message sets a flag and
 * answers the host once, the next CheckTransitions then moves to HANGMAN_ACT, and Exit clears the
 * flag.
 */
using UnityEngine;
using UnityEngine.Networking;

public class scr_state_client_hangmanWord : scr_clientState
{
    private bool gotWord;

    public scr_state_client_hangmanWord(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
    }

    //The host may send the next word before the phone has left the previous one.
    public override void Enter()
    {
        multiplayerClient.SetCamera(ClientCameras.STAGE);

        base.Enter();
    }

    public override int CheckTransitions()
    {
        if (gotWord)
        {
            return (int)ClientMultiplayerStates.HANGMAN_ACT;
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {
        // The flag is cleared on Exit, not in Enter, so a word that arrives before re-entry still
        // counts.
        gotWord = false;

        base.Exit();
    }

    public void OnMsgWordHostReady(NetworkMessage msg)
    {
        if (gotWord)
        {
            return;
        }

        gotWord = true;
        NetworkManager.singleton.client.Send((short)scr_puppetFeverMsgTypes.MsgTypes.WORD_SHOW_SCREEN_CLIENT, new MsgEmpty());
    }
}
