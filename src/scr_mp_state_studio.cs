/// <summary>
/// Studio mode: Enter finds the scene's studio and sets it up, turns on the stage camera, gives the
/// controllers puppet control, enables the inventory and starts the studio music.
/// </summary>
public class scr_mp_state_studio : scr_multiplayerState
{
    private scr_studio studio;

    public scr_mp_state_studio(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
    }

    public override void Enter()
    {
        base.Enter();

        studio = FindObjectOfType<scr_studio>();
        studio.SetUpStudio();

        multiplayer.stageCamera.gameObject.SetActive(true);
        multiplayer.controlHandler.SetControllersState(ControllerStates.PUPPETS);
        multiplayer.controlHandler.EnableControllers();
        multiplayer.EnableInventory();

        scr_soundhandlerMP.Instance.StartStudioMusic();
    }
}
