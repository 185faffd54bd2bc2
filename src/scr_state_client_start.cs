/// <summary>
/// Holds the client until OnReceivedGameSettings fires, then goes to STUDIO if IsStudio is true, or
/// to LOBBY if not; until then the base class decides. Subscribing in the constructor means
/// settings that arrive before Enter still count. Exit builds the UI with InitializeUI before the
/// base Exit.
/// </summary>
public class scr_state_client_start : scr_clientState
{
    private bool gotGameSettings;

    public scr_state_client_start(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
        client.OnReceivedGameSettings += OnReceivedGameSettings;
    }

    private void OnReceivedGameSettings()
    {
        gotGameSettings = true;
    }

    //Waits for the host's game settings, sent as soon as the phone has connected.
    public override int CheckTransitions()
    {
        if (gotGameSettings)
        {
            if (multiplayerClient.IsStudio())
            {
                return (int)ClientMultiplayerStates.STUDIO;
            }

            return (int)ClientMultiplayerStates.LOBBY;
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {
        multiplayerClient.InitializeUI();

        base.Exit();
    }
}
