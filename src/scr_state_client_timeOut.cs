/*
 * Phone state after time runs out: Enter silences the countdown sounds, closes the curtains, takes
 * the photo and tells the host its screen is shown. It then waits for two host messages in any
 * order, where to go next and that the host is ready. A pick-word order also starts the new
 * round's sound and reopens the curtains at once.
 */
using UnityEngine;
using UnityEngine.Networking;

public class scr_state_client_timeOut : scr_clientState
{
    private scr_curtains curtains;

    private bool goToIntermission;
    private bool goToPickWord;
    private bool hostIsReady;

    public scr_state_client_timeOut(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
    }

    //Nobody guessed the word in time: the phone shows it and tells the host it is ready.
    public override void Enter()
    {
        goToIntermission = false;
        goToPickWord = false;
        hostIsReady = false;

        // Fetched on each Enter and kept so OnMsgGoToPickWord can reopen the curtains; without the
        // service it stays null and both uses are skipped.
        curtains = ServiceProvider.Instance.GetService<scr_curtains>();

        multiplayerClient.SetCamera(ClientCameras.STAGE);
        multiplayerClient.HideCurrentCategory();

        scr_soundhandlerMP.Instance.sndTimeRunningOut.Stop();
        scr_soundhandlerMP.Instance.musicTimesRunningOut.Stop();
        scr_soundhandlerMP.Instance.sndTimesOut.Play();

        if (curtains != null)
        {
            curtains.Close();
        }

        //The same photo as the host's: the word, not guessed.
        Word word = multiplayerClient.GetCurrentWord();
        // GetWords()[0] needs at least one spelling; difficulty 2 or more counts as hard, the same
        // test as the word card's IsDifficult.
        ServiceProvider.Instance.GetService<scr_screenshotHandler>().TakePhoto(word.GetWords()[0],
            multiplayerClient.GetCurrentPuppetMasterIndex(), -1, false, word.GetDifficulty() >= 2);

        NetworkManager.singleton.client.Send((short)scr_puppetFeverMsgTypes.MsgTypes.TIME_OUT_SHOW_SCREEN, new MsgEmpty());

        base.Enter();
    }

    public override int CheckTransitions()
    {
        // Intermission is checked first and leads to SWITCH_STATE, not straight to INTERMISSION;
        // host ready with neither order keeps the phone here.
        if (hostIsReady)
        {
            if (goToIntermission)
            {
                return (int)ClientMultiplayerStates.SWITCH_STATE;
            }

            if (goToPickWord)
            {
                return (int)ClientMultiplayerStates.PICK_WORD;
            }
        }

        return base.CheckTransitions();
    }

    public void OnMsgGoToIntermission(NetworkMessage msg)
    {
        goToIntermission = true;
    }

    public void OnMsgGoToPickWord(NetworkMessage msg)
    {
        goToPickWord = true;
        scr_soundhandlerMP.Instance.NewRound();

        if (curtains != null)
        {
            curtains.Open();
        }
    }

    public void OnMsgHostReady(NetworkMessage msg)
    {
        hostIsReady = true;
    }
}
