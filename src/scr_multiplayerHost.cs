/*
 * Watches the host's network connection and routes game messages to the running multiplayer state.
 * Start subscribes to the connection events of the network singleton. The first connection result
 * registers the same handlers on both the server and the local client. The game-phase handlers
 * forward a message only when the multiplayer is in the state that message belongs to. A
 * disconnect, a disconnect message or a missing alive response reloads the active scene once,
 * unless the game is already returning to the menu.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class scr_multiplayerHost : MonoBehaviour
{
    /// <summary>
    /// Seconds allowed, once StartWaitingForAlive has been called, for an alive response to arrive
    /// before the game is treated as dead.
    /// </summary>
    private const float ALIVE_RESPONSE_WAIT_TIME = 15.0f;

    scr_multiplayer multiplayer;
    bool haveRegisteredMessages = false;
    bool receivedLobbyStart = false;
    /// <summary>
    /// Keeps ResetGame from requesting a scene reload more than once when several failure paths
    /// fire.
    /// </summary>
    bool haveResetGame = false;

    bool waitingForAlive = false;
    /// <summary>
    /// Set when the timeout fires, which stops Update from counting or resetting again.
    /// </summary>
    bool gameIsDead = false;


    float waitTime = 0.0f;
    
    void Start()
    {
        multiplayer = FindObjectOfType<scr_multiplayer>();
        scr_puppetFeverNetwork.Instance.eventClientConnectionResult += OnClientConnected;
        scr_puppetFeverNetwork.Instance.eventClientDisconnect += OnClientDisconnected;
    }

    void Update()
    {
        // Counting runs only between StartWaitingForAlive and the next alive response. With no
        // response, about 15 seconds of summed deltaTime trigger the reset.
        if(waitingForAlive && !gameIsDead)
        {
            waitTime += Time.deltaTime;
            if(waitTime >= ALIVE_RESPONSE_WAIT_TIME)
            {
                Debug.Log("Game is dead");
                // The error flag goes into PlayerPrefs, so it outlives the scene reload that
                // follows.
                PlayerPrefs.SetInt("PuppetFever-server-error", 1);
                ResetGame();
                gameIsDead = true;
            }
        }
    }

    /// <summary>
    /// waitTime is cleared only by an alive response. Calling this again before one arrives keeps
    /// the earlier count running.
    /// </summary>
    public void StartWaitingForAlive()
    {
        Debug.Log("Start waiting for alive");
        waitingForAlive = true;
    }

    /// <summary>
    /// Registers the handlers on the first connection result whatever it reports, then unsubscribes
    /// so later results are ignored here.
    /// </summary>
    void OnClientConnected(scr_puppetFeverNetwork.ConnectionResult result)
    {
        RegisterMessages();
        scr_puppetFeverNetwork.Instance.eventClientConnectionResult -= OnClientConnected;
    }

    void OnClientDisconnected()
    {
        ResetGame();
    }

    void ResetGame()
    {
        // No reload happens while the multiplayer is returning to the menu, or after the first
        // request.
        if(!haveResetGame && !multiplayer.IsReturningToMenu())
        {
            haveResetGame = true;
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }

    void RegisterMessages()
    {
        // Repeat calls return here, so each handler is registered once.
        if (haveRegisteredMessages)
            return;

        //Lobby
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.LOBBY_CHANGE_MASK, OnMsgLobbyChangeMask);
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.LOBBY_START_GAME, OnMsgLobbyStartGame);

        //Word
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.WORD_SHOW_SCREEN_CLIENT, OnMsgWordClientOK);

        //Switch state
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.SWITCH_SHOW_TRANSITION_MOB, OnMsgSwitchClientOK);

        //Intermission
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.INTERMISSION_SHOW_SCREEN_CLIENT, OnMsgIntermissionClientOK);

        //Victory
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.PUPPET_FEVER_VICTORY, OnVictoryClientOK);

        //Hangman
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.HANGMAN_ACT_DONE, OnHangmanActDone);
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.HANGMAN_UPDATE_WORD, OnHangmanWordUpdate);
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.HANGMAN_CLIENT_SKIPPED, OnHangmanClientSkip);


        //Generic
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.CLIENT_DISCONNECT, OnMsgGameDisconnected);
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.ACT_DONE, OnMsgActClientReady);
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.TIME_OUT_SHOW_SCREEN, OnMsgTimeClientReady);
        NetworkServer.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.ALIVE_RESPONSE, OnMsgAliveResponse);


        // The local client gets the same handlers, so a message reaches the same method on either
        // side.
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.LOBBY_CHANGE_MASK, OnMsgLobbyChangeMask);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.LOBBY_START_GAME, OnMsgLobbyStartGame);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.WORD_SHOW_SCREEN_CLIENT, OnMsgWordClientOK);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.SWITCH_SHOW_TRANSITION_MOB, OnMsgSwitchClientOK);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.INTERMISSION_SHOW_SCREEN_CLIENT, OnMsgIntermissionClientOK);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.PUPPET_FEVER_VICTORY, OnVictoryClientOK);

        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.HANGMAN_ACT_DONE, OnHangmanActDone);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.HANGMAN_UPDATE_WORD, OnHangmanWordUpdate);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.HANGMAN_CLIENT_SKIPPED, OnHangmanClientSkip);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.CLIENT_DISCONNECT, OnMsgGameDisconnected);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.ACT_DONE, OnMsgActClientReady);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.TIME_OUT_SHOW_SCREEN, OnMsgTimeClientReady);
        NetworkManager.singleton.client.RegisterHandler((short)scr_puppetFeverMsgTypes.MsgTypes.ALIVE_RESPONSE, OnMsgAliveResponse);


        haveRegisteredMessages = true;
    }

    /// <summary>
    /// An alive message ends the current wait and sets the counter back to zero.
    /// </summary>
    void OnMsgAliveResponse(NetworkMessage msg)
    {
        Debug.Log("Got alive tick");
        waitingForAlive = false;
        waitTime = 0.0f;
    }

    void OnMsgGameDisconnected(NetworkMessage msg)
    {
        Debug.Log("Got disconnect message, kill game");
        ResetGame();
    }

    /// <summary>
    /// Registered for this message type, but does nothing with it.
    /// </summary>
    void OnMsgLobbyChangeMask(NetworkMessage msg)
    {

    }

    void OnMsgLobbyStartGame(NetworkMessage msg)
    {
        // Only the first start request is relayed and later ones are dropped.
        // HaveReceivedLobbyStart reports this flag.
        if (receivedLobbyStart) return;

        receivedLobbyStart = true;
        // Tells all connected clients to start, using the separate mobile message type and a new
        // MsgFlag.
        NetworkServer.SendToAll((short)scr_puppetFeverMsgTypes.MsgTypes.LOBBY_START_GAME_MOB, new MsgFlag());
    }

    void OnMsgWordClientOK(NetworkMessage msg)
    {
        scr_multiplayer.MultiplayerStates state = multiplayer.GetCurrentState();

        // The same message type is routed by mode. In Puppet Fever mode it confirms the pick-word
        // screen; otherwise it confirms the hangman word screen. In any other state it is ignored.
        if(multiplayer.IsPuppetFever())
        {
            if (state != scr_multiplayer.MultiplayerStates.PICK_WORD) return;

            scr_mp_state_pickWord pickWord = multiplayer.GetCurrentStateMachineState<scr_mp_state_pickWord>();
            pickWord.ReceivedOkFromClient();
        }
        else
        {
            if (state != scr_multiplayer.MultiplayerStates.HANGMAN_WORD) return;

            scr_mp_state_hangmanWord hangmanWord = multiplayer.GetCurrentStateMachineState<scr_mp_state_hangmanWord>();
            hangmanWord.ReceivedOkFromClient();
        }
    }

    /// <summary>
    /// The message object is passed to the acting state as it is, only while the state is ACTING.
    /// </summary>
    void OnMsgActClientReady(NetworkMessage msg)
    {
        scr_multiplayer.MultiplayerStates state = multiplayer.GetCurrentState();

        if (state != scr_multiplayer.MultiplayerStates.ACTING) return;

        scr_mp_state_act actState = multiplayer.GetCurrentStateMachineState<scr_mp_state_act>();
        actState.OnMsgClientReady(msg);
    }

    /// <summary>
    /// Time-out, switch and intermission messages follow the same pattern, each tied to one state.
    /// </summary>
    void OnMsgTimeClientReady(NetworkMessage msg)
    {
        scr_multiplayer.MultiplayerStates state = multiplayer.GetCurrentState();

        if (state != scr_multiplayer.MultiplayerStates.TIME_OUT) return;

        scr_mp_state_timeOut timestate = multiplayer.GetCurrentStateMachineState<scr_mp_state_timeOut>();
        timestate.OnMsgClientIsReady(msg);
    }

    void OnMsgSwitchClientOK(NetworkMessage msg)
    {
        scr_multiplayer.MultiplayerStates state = multiplayer.GetCurrentState();

        if (state != scr_multiplayer.MultiplayerStates.SWITCH_STATE) return;

        scr_mp_state_switchStateMobile switchState = multiplayer.GetCurrentStateMachineState<scr_mp_state_switchStateMobile>();
        switchState.GotClientResponse();
    }

    void OnMsgIntermissionClientOK(NetworkMessage msg)
    {
        scr_multiplayer.MultiplayerStates state = multiplayer.GetCurrentState();

        if (state != scr_multiplayer.MultiplayerStates.INTERMISSION) return;

        scr_mp_state_intermissionMobile intermissionState = multiplayer.GetCurrentStateMachineState<scr_mp_state_intermissionMobile>();
        intermissionState.OnMsgIntermissionClientReady(msg);
    }

    /// <summary>
    /// Victory confirmation also branches on mode, going to either the game-over state or the
    /// hangman victory state.
    /// </summary>
    void OnVictoryClientOK(NetworkMessage msg)
    {
        scr_multiplayer.MultiplayerStates state = multiplayer.GetCurrentState();

        if(multiplayer.IsPuppetFever())
        {
            if (state != scr_multiplayer.MultiplayerStates.GAME_OVER) return;

            scr_mp_state_victory victoryState = multiplayer.GetCurrentStateMachineState<scr_mp_state_victory>();
            victoryState.OnVictoryClientOK(msg);
        }
        else
        {
            if (state != scr_multiplayer.MultiplayerStates.HANGMAN_VICTORY) return;

            Scr_mp_state_hangmanVictory victoryState = multiplayer.GetCurrentStateMachineState<Scr_mp_state_hangmanVictory>();
            victoryState.OnVictoryClientOK(msg);
        }
    }

    /// <summary>
    /// All three hangman handlers act only in HANGMAN_ACT, and each calls a different method on the
    /// hangman state.
    /// </summary>
    void OnHangmanActDone(NetworkMessage msg)
    {
        scr_multiplayer.MultiplayerStates state = multiplayer.GetCurrentState();

        if (state != scr_multiplayer.MultiplayerStates.HANGMAN_ACT) return;

        scr_mp_state_hangman hangmanState = multiplayer.GetCurrentStateMachineState<scr_mp_state_hangman>();
        hangmanState.OnClientSolvedWord(msg);
    }

    void OnHangmanWordUpdate(NetworkMessage msg)
    {
        scr_multiplayer.MultiplayerStates state = multiplayer.GetCurrentState();

        if (state != scr_multiplayer.MultiplayerStates.HANGMAN_ACT) return;

        scr_mp_state_hangman hangmanState = multiplayer.GetCurrentStateMachineState<scr_mp_state_hangman>();
        hangmanState.OnClientUpdateWord(msg);
    }

    void OnHangmanClientSkip(NetworkMessage msg)
    {
        scr_multiplayer.MultiplayerStates state = multiplayer.GetCurrentState();

        if (state != scr_multiplayer.MultiplayerStates.HANGMAN_ACT) return;

        scr_mp_state_hangman hangmanState = multiplayer.GetCurrentStateMachineState<scr_mp_state_hangman>();
        hangmanState.OnClientSkipped(msg);
    }

    /// <summary>
    /// Reports whether a lobby start has already been relayed to the clients.
    /// </summary>
    public bool HaveReceivedLobbyStart()
    {
        return receivedLobbyStart;
    }
}
