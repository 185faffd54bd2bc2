/// <summary>
/// Phone state for studio mode: Enter shows the stage camera, opens the curtains when that service
/// is found and starts the studio music, and adds no transition of its own.
/// </summary>
public class scr_state_client_studio : scr_clientState
{
    public scr_state_client_studio(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
    }

    //The audience watches the puppet master's show on the stage.
    public override void Enter()
    {
        multiplayerClient.SetCamera(ClientCameras.STAGE);

        scr_curtains curtains = ServiceProvider.Instance.GetService<scr_curtains>();
        if (curtains != null)
        {
            curtains.Open();
        }

        scr_soundhandlerMP.Instance.StartStudioMusic();

        base.Enter();
    }
}
