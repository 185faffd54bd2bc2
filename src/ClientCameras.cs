/// <summary>
/// The camera views a client switches between, from lobby to gallery.
/// </summary>
public enum ClientCameras
{
    LOBBY,
    STAGE,
    ACTION,
    SWITCH_TURNS,
    INTERMSSION,
    VICTORY,
    GALLERY
}
