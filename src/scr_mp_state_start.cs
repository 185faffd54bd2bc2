/*
 * First state of a game: Enter either flags an error left by the previous game or starts
 * broadcasting, and CheckTransitions turns those two flags into the next state. A failure goes to
 * SERVER_ERROR, successful hosting goes to the studio lobby or the plain lobby, and with neither
 * flag set the state stays.
 */
using UnityEngine;

public class scr_mp_state_start : scr_multiplayerState
{
    private bool isHosting;
    private bool hostingFailed;

    public scr_mp_state_start(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
    }

    public override void Enter()
    {
        isHosting = false;
        hostingFailed = false;

        //The previous game lost its connection: tell the player before anything else.
        if (multiplayer.isNetwork && PlayerPrefs.GetInt("PuppetFever-server-error", 0) == 1)
        {
            hostingFailed = true;
        }
        else
        {
            multiplayer.StartBroadcastingGame();

            if (multiplayer.isNetwork && scr_puppetFeverNetwork.Instance.client == null)
            {
                Debug.LogError("scr_mp_state_start could not start hosting the game");
                hostingFailed = true;
            }
            else
            {
                isHosting = true;
            }
        }

        base.Enter();
    }

    public override int CheckTransitions()
    {
        if (hostingFailed)
        {
            return (int)scr_multiplayer.MultiplayerStates.SERVER_ERROR;
        }

        if (isHosting)
        {
            // Only a studio game whose saved studio type isn't THEATER goes to the studio lobby; a
            // theater studio uses the normal lobby.
            if (multiplayer.IsStudio() && (StudioType)PlayerPrefs.GetInt("PuppetFever-studio-type", 0) != StudioType.THEATER)
            {
                return (int)scr_multiplayer.MultiplayerStates.STUDIO_LOBBY;
            }

            return (int)scr_multiplayer.MultiplayerStates.LOBBY;
        }

        return base.CheckTransitions();
    }
}
