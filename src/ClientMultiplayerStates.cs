/// <summary>
/// The states a client's multiplayer flow passes through, including the hangman and studio modes.
/// </summary>
public enum ClientMultiplayerStates
{
    START,
    LOBBY,
    PICK_WORD,
    ACTING,
    SWITCH_STATE,
    TIME_OUT,
    INTERMISSION,
    GAME_OVER,
    GALLERY,
    HANGMAN_WORD,
    HANGMAN_ACT,
    HANGMAN_VICTORY,
    STUDIO
}
