/// <summary>
/// The state that waits before the studio. Enter shows the lobby scene and camera, clears any name
/// cards, puts the controllers in their misc state and marks the start button ready, since no seats
/// need filling. A button press, or a host start message when networked, sets startPressed, and
/// CheckTransitions then goes to STUDIO. Exit unhooks and hides the button, hides the lobby scene
/// and camera, and stops the lobby music.
/// </summary>
public class scr_mp_state_studio_lobby : scr_multiplayerState
{
    private bool startPressed;

    public scr_mp_state_studio_lobby(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
    }

    //The audience connects with their phones while the puppet master waits in the lobby, the start button opens the studio.
    public override void Enter()
    {
        base.Enter();

        startPressed = false;

        multiplayer.lobbyCamera.gameObject.SetActive(true);
        multiplayer.lobbySceneObject.SetActive(true);
        multiplayer.nameCardHandler.CleanUp();

        multiplayer.controlHandler.SetControllerStateToMisc(false);
        multiplayer.controlHandler.EnableControllers();

        multiplayer.lobbyStartButton.onPressed += OnStartPressed;
        multiplayer.lobbyStartButton.MarkEnoughPlayers();

        scr_soundhandlerMP.Instance.musicLobby.Play();
    }

    public override void Update()
    {
        // Either path only sets the flag. The switch itself waits for CheckTransitions, which runs
        // after this update.
        if (multiplayer.isNetwork && multiplayer.multiplayerHost.HaveReceivedLobbyStart())
        {
            startPressed = true;
        }

        base.Update();
    }

    private void OnStartPressed()
    {
        startPressed = true;
    }

    public override int CheckTransitions()
    {
        if (startPressed)
        {
            return (int)scr_multiplayer.MultiplayerStates.STUDIO;
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {
        multiplayer.lobbyStartButton.onPressed -= OnStartPressed;
        multiplayer.lobbyStartButton.gameObject.SetActive(false);
        multiplayer.lobbySceneObject.SetActive(false);
        multiplayer.lobbyCamera.gameObject.SetActive(false);

        scr_soundhandlerMP.Instance.musicLobby.Stop();

        base.Exit();
    }
}
