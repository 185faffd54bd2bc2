/*
 * Phone state while the puppet master picks a word: the host's first ready message sets a flag and
 * answers the host once, after which CheckTransitions moves to ACTING.
 */
using UnityEngine;
using UnityEngine.Networking;

public class scr_state_client_pickWord : scr_clientState
{
    private bool gotWord;

    public scr_state_client_pickWord(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
    }

    //The phone watches the puppet master pick one of the word cards.
    public override void Enter()
    {
        // Reset on Enter, so a ready message left from an earlier round is dropped.
        gotWord = false;

        multiplayerClient.SetCamera(ClientCameras.STAGE);
        scr_soundhandlerMP.Instance.ChangeTrack();

        base.Enter();
    }

    public override int CheckTransitions()
    {
        if (gotWord)
        {
            return (int)ClientMultiplayerStates.ACTING;
        }

        return base.CheckTransitions();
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
