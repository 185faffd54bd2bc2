/*
 * Handles a lost connection: Enter locks the HUD and inventory, then a coroutine run on the
 * multiplayer object plays the error sound, waits MESSAGE_DURATION seconds and returns to the
 * lobby.
 */
using System.Collections;
using UnityEngine;

public class scr_mp_state_serverError : scr_multiplayerState
{
    private const float MESSAGE_DURATION = 3f;

    public scr_mp_state_serverError(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
    }

    public override void Enter()
    {
        base.Enter();

        Debug.LogError("Puppet Fever lost the connection to the game, returning to the menu");
        multiplayer.DisableHudButtons();
        multiplayer.DisableInventory(true);

        StartCoroutine(DoReturnToMenu());
    }

    private IEnumerator DoReturnToMenu()
    {
        scr_soundhandlerMP.Instance.sndInterfaceError.Play();

        yield return new WaitForSeconds(MESSAGE_DURATION);

        multiplayer.GoBackToLobby();
    }
}
