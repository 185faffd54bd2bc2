/*
 * Drives the client side of a networked party game scene. Start gathers shared services, builds a
 * finite state machine from thirteen client states that begins in START, and hides the sofa until
 * settings arrive. After the network reports a successful connection, a handler is registered for
 * each server message id. Each handler either updates shared fields (settings, current word,
 * puppet master index, pause flag, hangman results) or forwards the message to the matching state
 * object, usually only while that state is current. States call back here for settings, players,
 * the current word and camera changes, and Update ticks the machine every frame until ResetGame
 * reloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Cyrobex.Multiplayer;
using System;

public class scr_multiplayerClient : MonoBehaviour
{
    /// <summary>
    /// Holds the options from the last settings message; until that message arrives every field
    /// keeps its default (false, zero or the enum's zero value), so getters such as GetWordsPerTurn
    /// return 0.
    /// </summary>
    private struct GameSettings
    {
        /// <summary>
        /// When true, TimeForIntermission counts words across every player and round instead of
        /// against a single turn's quota.
        /// </summary>
        public bool isDedicatedPuppetMaster;
        public float wordDuration;
        public int numberOfRounds;
        public int wordsPerTurn;
        /// <summary>
        /// Read by IsPuppetFever, IsHangman and IsStudio; the settings handler also uses it to
        /// choose the stage camera's field of view and whether the sofa is shown.
        /// </summary>
        public GameModes gameMode;
        /// <summary>
        /// Exposed through GetHangmanInputType and HangmanInputIsVoice; the penalty flag below is
        /// exposed through HangmanGotTimePenalty.
        /// </summary>
        public InputType timeAttackInput;
        public bool timeAttackPenalty;
    }

    [Header("Cameras")]
    public Camera cameraLobby;
    public Camera cameraSwitchTurn;
    public Camera cameraIntermission;
    public Camera cameraAction;
    public Camera cameraStage;
    public Camera cameraVictory;
    public Camera cameraGallery;
    public Transform actionCameraDefaultLook;

    public Transform[] cameraPlayerActionPoints;

    /// <summary>
    /// The camera most recently enabled by SetCamera, or null before any call or when the requested
    /// value matched no case; ResetGame uses it to choose between a faded reload and a direct one.
    /// </summary>
    private Camera currentCamera;

    [Header("Players")]
    public Transform[] playerPositions;

    [Header("UI")]
    public GameObject[] fullscreenUI;

    [Header("Scene Objects")]
    public GameObject objectSofa;

    /// <summary>
    /// Used by ResetGame only when the current camera carries an OVRScreenFade component.
    /// </summary>
    public scr_loadingSphere loadingSphere;

    private scr_categoryClient categoryClient;
    private scr_players playerHandler;
    private scr_multiplayerUI ui;
    private scr_aiClient aiClient;

    private scr_finiteStateMachine stateMachine;

    private GameSettings gameSettings;

    /// <summary>
    /// Looked up from the word id and category id in the word-ready message; null until the first
    /// such message, which GetCategory and the show-category handler check for.
    /// </summary>
    private Word currentWord;

    /// <summary>
    /// Incremented by the acting state's OnActingFinished event and set back to zero when the
    /// switch state starts; TimeForIntermission compares it with the limit.
    /// </summary>
    private int wordsActedThisTurn;
    /// <summary>
    /// Index taken from the server's puppet master message; stays 0 until that message arrives.
    /// </summary>
    private int currentPuppetMaster;

    /// <summary>
    /// Set at the end of RegisterNetworkMessages, so a later call returns at once without
    /// registering the handlers a second time.
    /// </summary>
    private bool haveRegisteredMessages = false;
    private const float RESET_PAUSED_GAME_DURATION = 150f;
    private const float PAUSE_DISCONNECT_TIME = 30f;
    private const float PAUSE_RECONNECT_INTERVALS = 1f;

    /// <summary>
    /// Set on the first ResetGame call, so later calls in the same scene, for example the
    /// disconnect event and the host disconnect message together, do nothing.
    /// </summary>
    private bool haveRestarted = false;
    /// <summary>
    /// Changed only by the pause and resume messages and read through GameIsPaused.
    /// </summary>
    private bool gameIsPaused = false;
    /// <summary>
    /// Set when the host announces its own disconnect, so ResetGame does not send a disconnect
    /// message back.
    /// </summary>
    private bool gotDisconnect = false;

    // Temporarily sending results from state to client hangman script.
    private int hangmanScore = 0;
    /// <summary>
    /// These fields are filled by the hangman time-out handler and packed by
    /// GetHangmanScorePackage; they keep their zero and empty values if that message never arrives
    /// while hangman acting is current.
    /// </summary>
    private float hangmanAvgTime = 0f;
    private float hangmanFastTime = 0f;
    private float hangmanSlowTime = 0f;
    private string hangmanFastWord = string.Empty;
    private string hangmanSlowWord = string.Empty;

    /// <summary>
    /// Raised at the end of every SetCamera call with the enabled camera, which may be null, and
    /// the requested enum value.
    /// </summary>
    public event System.Action<Camera, ClientCameras> OnChangeCamera;
    /// <summary>
    /// Raised after the settings struct is replaced and the stage setup is applied, so listeners
    /// can read the new values through the getters.
    /// </summary>
    public event System.Action OnReceivedGameSettings;

    /// <summary>
    /// Resolves dependencies and registers this component and its helpers with the service provider
    /// so states and other scripts can look them up, then builds the state machine; network
    /// handlers are registered only after a successful connection, not here.
    /// </summary>
    private void Start()
    {
        aiClient = ServiceProvider.Instance.GetService<scr_aiClient>();
        categoryClient = ServiceProvider.Instance.GetService<scr_categoryClient>();
        // FindObjectOfType returns null when the scene holds no active object of the type.
        scr_screenshotHandler screenshotTaker = FindObjectOfType<scr_screenshotHandler>();
        playerHandler = FindObjectOfType<scr_players>();

        ServiceProvider.Instance.RegisterService<scr_multiplayerClient>(this);
        ServiceProvider.Instance.RegisterService<scr_players>(playerHandler);
        ServiceProvider.Instance.RegisterService<scr_screenshotHandler>(screenshotTaker);

        // Searched including inactive objects because the UI object can be disabled in the scene;
        // InitializeUI activates it later.
        GameObject uiObject = scr_cbUtility.FindIncludingInactive("MultiplayerUI");
        if (uiObject != null)
        {
            ui = uiObject.GetComponent<scr_multiplayerUI>();
            ServiceProvider.Instance.RegisterService<scr_multiplayerUI>(ui);
        }
        else
            Debug.LogError("Client could not find the UI object");

        // Categories are set up before any word message can arrive, since the word handlers,
        // GetCategory and ShowCurrentCategory look words and category names up through
        // categoryClient.
        categoryClient.SetUpCategories("English");

        // Each state gets this component and the integer value of its ClientMultiplayerStates
        // entry as its id, which is why the AsEnum getters can cast state ids straight back to the
        // enum.
        scr_state_client_start state_start = new scr_state_client_start(this, (int)ClientMultiplayerStates.START);
        scr_state_client_lobby state_lobby = new scr_state_client_lobby(this, (int)ClientMultiplayerStates.LOBBY);
        scr_state_client_pickWord state_pickWord = new scr_state_client_pickWord(this, (int)ClientMultiplayerStates.PICK_WORD);
        scr_state_client_acting state_acting = new scr_state_client_acting(this, (int)ClientMultiplayerStates.ACTING);
        scr_state_client_switchState state_switchState = new scr_state_client_switchState(this, (int)ClientMultiplayerStates.SWITCH_STATE);
        scr_state_client_timeOut state_timeOut = new scr_state_client_timeOut(this, (int)ClientMultiplayerStates.TIME_OUT);
        scr_state_client_intermission state_intermission = new scr_state_client_intermission(this, (int)ClientMultiplayerStates.INTERMISSION);
        scr_state_client_victory state_victory = new scr_state_client_victory(this, (int)ClientMultiplayerStates.GAME_OVER);
        scr_state_client_gallery state_gallery = new scr_state_client_gallery(this, (int)ClientMultiplayerStates.GALLERY);
        scr_state_client_hangmanWord state_hangmanPickWord = new scr_state_client_hangmanWord(this, (int)ClientMultiplayerStates.HANGMAN_WORD);
        scr_state_client_hangmanAct state_hangmanActing = new scr_state_client_hangmanAct(this, (int)ClientMultiplayerStates.HANGMAN_ACT);
        scr_state_client_hangmanVictory state_hangmanVictory = new scr_state_client_hangmanVictory(this, (int)ClientMultiplayerStates.HANGMAN_VICTORY);
        scr_state_client_studio state_studio = new scr_state_client_studio(this, (int)ClientMultiplayerStates.STUDIO);

        // The first argument is the initial state; the array lists every state the machine can
        // hold, keyed by the ids given above.
        stateMachine = new scr_finiteStateMachine(state_start, new scr_fsmBaseState[]
        {
            state_start,
            state_lobby,
            state_pickWord,
            state_acting,
            state_switchState,
            state_timeOut,
            state_intermission,
            state_victory,
            state_gallery,
            state_hangmanPickWord,
            state_hangmanActing,
            state_hangmanVictory,
            state_studio

        });

        // Message handlers depend on this subscription, since they are registered only from the
        // success branch of the connection callback.
        scr_puppetFeverNetwork.Instance.eventClientConnectionResult += OnClientHaveConnected;
        // The acting and switch-state events maintain wordsActedThisTurn, and the lobby event
        // initializes the AI client once the lobby finishes.
        state_acting.OnActingFinished += OnActingFinished;
        state_switchState.OnSwitchStateStarted += OnSwitchStateStarted;
        state_lobby.OnLobbyFinished += OnLobbyHaveFinished;

        // Kept hidden until the settings message decides whether the current mode shows it.
        objectSofa.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // Resets the shared service provider when this component is destroyed, for example by the
        // scene reload that ResetGame starts.
        ServiceProvider.Reset();
    }

    private void OnLobbyHaveFinished()
    {
        // This is to get the bots names and profiles.
        aiClient.Initialize();
    }

    private void OnActingFinished()
    {
        // Counts one finished word; with wordsPerTurn 3 and no dedicated puppet master,
        // TimeForIntermission turns true after the third increment.
        wordsActedThisTurn++;
    }

    private void OnSwitchStateStarted()
    {
        // Each new turn counts its words from zero.
        wordsActedThisTurn = 0;
    }

    /// <summary>
    /// Only a SUCCESS result registers handlers and subscribes to disconnects; any other result
    /// leaves this method subscribed, so a later successful attempt is still handled.
    /// </summary>
    private void OnClientHaveConnected(scr_puppetFeverNetwork.ConnectionResult result)
    {
        if (result == scr_puppetFeverNetwork.ConnectionResult.SUCCESS)
        {
            RegisterNetworkMessages();

            scr_puppetFeverNetwork.Instance.eventClientDisconnect += OnClientDisconnected;
            // Unsubscribes itself, so a repeated success event cannot subscribe
            // OnClientDisconnected a second time.
            scr_puppetFeverNetwork.Instance.eventClientConnectionResult -= OnClientHaveConnected;
        }
    }

    private void OnClientDisconnected()
    {
        // A lost connection resets the whole client by reloading the active scene.
        ResetGame();
    }

    /// <summary>
    /// Also callable from outside this class. It tells the server the client is leaving when it
    /// can, hides fullscreen UI, then reloads the active scene, either immediately or through the
    /// loading sphere with a screen fade.
    /// </summary>
    public void ResetGame()
    {
        // Guards against running twice, since both the disconnect event and the host disconnect
        // message call this method.
        if (!haveRestarted)
        {
            haveRestarted = true;

            // Skipped when there is no client, or when the host itself announced the disconnect
            // and so needs no reply.
            if (scr_puppetFeverNetwork.Instance.client != null && !gotDisconnect)
            {
                // Let the server know the client has quit the game.
                // Sending empty message so if it fails hopefuly client has already disconnected.
                NetworkManager.singleton.client.Send((short)MsgTypes.CLIENT_DISCONNECT, new MsgEmpty());

                // Sending all of the data that is in the channels.
                foreach (var con in NetworkServer.connections)
                {
                    // Null entries in the connection list are skipped before flushing.
                    if (con == null)
                        continue;
                    con.FlushChannels();
                }
            }

            // Hiding fullscreen UI, in case we want to reset from fullscreen VR camera
            // for image capture.
            for (int i = 0; i < fullscreenUI.Length; i++)
            {
                // Unassigned slots in the inspector array are skipped.
                if (fullscreenUI[i] == null)
                    continue;
                fullscreenUI[i].gameObject.SetActive(false);
            }

            // fade stays null when no camera is current, which sends the reset down the direct
            // reload path.
            OVRScreenFade fade = null;
            if (currentCamera != null)
                fade = currentCamera.GetComponent<OVRScreenFade>();

            // Safety if reset is called before any camera has been set.
            // Call directly if no OVRScreenFade component is recieved.
            if (currentCamera == null || fade == null)
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            else
            {
                // Set up the loading sphere.
                loadingSphere.SetUp(currentCamera.transform, fade);
                // The loading sphere is attached to the current camera and given the active
                // scene's name, while the direct path reloads by build index; both reload the
                // scene that is currently active.
                loadingSphere.Initialize(SceneManager.GetActiveScene().name);
            }
        }
    }

    /// <summary>
    /// Maps each server message id to one handler on the singleton NetworkManager client. The
    /// handlers are grouped by the game phase whose state they serve, followed by bot guesses and
    /// hangman messages.
    /// </summary>
    private void RegisterNetworkMessages()
    {
        if (haveRegisteredMessages)
            return;

        // Game-wide messages come first: settings, puppet master, stage, curtains, pause,
        // disconnect and alive ping. Their handlers run without checking the current state.
        NetworkManager.singleton.client.RegisterHandler((short)MsgTypes.GameSettings, OnMsgGameSettings);
        NetworkManager.singleton.client.RegisterHandler((short)1010, OnMsgGameSetPuppetMaster);
        NetworkManager.singleton.client.RegisterHandler((short)MsgTypes.ChangeBackground, OnMsgGameChangeStage);
        NetworkManager.singleton.client.RegisterHandler((short)1020, OnMsgGameCurtainClose);
        NetworkManager.singleton.client.RegisterHandler((short)1025, OnMsgGameCurtainOpen);
        NetworkManager.singleton.client.RegisterHandler((short)1030, OnMsgGamePaused);
        NetworkManager.singleton.client.RegisterHandler((short)1035, OnMsgGameResumed);
        NetworkManager.singleton.client.RegisterHandler((short)MsgTypes.CLIENT_DISCONNECT, OnMsgGameDisconnected);
        NetworkManager.singleton.client.RegisterHandler((short)1045, OnMsgGameAlivePing);

        // Lobby messages, each forwarded to the lobby state only while it is current.
        NetworkManager.singleton.client.RegisterHandler((short)2005, OnMsgLobbyEnterName);
        NetworkManager.singleton.client.RegisterHandler((short)2010, OnMsgLobbyUpdateName);
        NetworkManager.singleton.client.RegisterHandler((short)2015, OnMsgLobbyCreatedName);
        NetworkManager.singleton.client.RegisterHandler((short)2020, OnMsgLobbyAddedPlayer);
        NetworkManager.singleton.client.RegisterHandler((short)2025, OnMsgLobbyRemovedPlayer);
        NetworkManager.singleton.client.RegisterHandler((short)2030, OnMsgLobbyChangeMask);
        NetworkManager.singleton.client.RegisterHandler((short)MsgTypes.LOBBY_START_GAME_MOB, OnMsgLobbyGameStarted);
        NetworkManager.singleton.client.RegisterHandler((short)2040, OnMsgLobbyOK);

        // The word-ready message is routed by game mode rather than to a single state.
        NetworkManager.singleton.client.RegisterHandler((short)3005, OnMsgWordHostReady);

        // Acting messages; the gap between each id and its place in the list does not matter,
        // because each id maps to its own handler.
        NetworkManager.singleton.client.RegisterHandler((short)4005, OnMsgActingInitTimer);
        NetworkManager.singleton.client.RegisterHandler((short)4020, OnMsgActingOpenCurtains);
        NetworkManager.singleton.client.RegisterHandler((short)4015, OnMsgActingCloseCurtains);
        NetworkManager.singleton.client.RegisterHandler((short)4010, OnMsgActingShowCategory);
        NetworkManager.singleton.client.RegisterHandler((short)4025, OnMsgActingStartScoring);
        NetworkManager.singleton.client.RegisterHandler((short)4030, OnMsgActingScoringAborted);
        NetworkManager.singleton.client.RegisterHandler((short)4040, OnMsgActingSetScoringTarget);
        NetworkManager.singleton.client.RegisterHandler((short)4035, OnMsgActingScoringPointGiven);
        NetworkManager.singleton.client.RegisterHandler((short)4045, OnMsgActingTimeOut);
        NetworkManager.singleton.client.RegisterHandler((short)4050, OnMsgActingGoToIntermission);
        NetworkManager.singleton.client.RegisterHandler((short)4055, OnMsgActingGoToPickWord);
        NetworkManager.singleton.client.RegisterHandler((short)4065, OnMsgActingHostReady);

        NetworkManager.singleton.client.RegisterHandler((short)5005, OnMsgTimeGoToIntermission);
        NetworkManager.singleton.client.RegisterHandler((short)5010, OnMsgTimeGoToPickWord);
        NetworkManager.singleton.client.RegisterHandler((short)5015, OnMsgTimeHostReady);

        // Switch-state messages mix unfiltered handlers (initialize, host ready) with ones
        // filtered on SWITCH_STATE (headset on and off).
        NetworkManager.singleton.client.RegisterHandler((short)6005, OnMsgSwitchInitialize);
        NetworkManager.singleton.client.RegisterHandler((short)6010, OnMsgSwitchHeadsetRemoved);
        NetworkManager.singleton.client.RegisterHandler((short)6015, OnMsgSwitchHeadsetOn);
        NetworkManager.singleton.client.RegisterHandler((short)6020, OnMsgSwitchHostReady);

        NetworkManager.singleton.client.RegisterHandler((short)7005, OnMsgIntermissionInitialize);
        NetworkManager.singleton.client.RegisterHandler((short)7010, OnMsgIntermissionHostReady);

        NetworkManager.singleton.client.RegisterHandler((short)8010, OnMsgVictoryFinished);

        NetworkManager.singleton.client.RegisterHandler((short)9005, OnMsgGalleryPageChange);
        NetworkManager.singleton.client.RegisterHandler((short)9010, OnMsgGalleryZoomIn);
        NetworkManager.singleton.client.RegisterHandler((short)9015, OnMsgGalleryZoomOut);
        NetworkManager.singleton.client.RegisterHandler((short)9020, OnMsgGalleryHostExit);

        NetworkManager.singleton.client.RegisterHandler((short)11005, OnMsgBotMakeGuess);

        // Hangman messages, all filtered on HANGMAN_ACT being current.
        NetworkManager.singleton.client.RegisterHandler((short)12015, OnMsgHangmanPickWord);
        NetworkManager.singleton.client.RegisterHandler((short)12020, OnMsgHangmanTimeOut);
        NetworkManager.singleton.client.RegisterHandler((short)12025, OnMsgHangmanHostCorrected);
        NetworkManager.singleton.client.RegisterHandler((short)12030, OnMsgHangmanHostSkippedWord);

        // Reached only after every registration has returned, so an exception partway through
        // leaves the flag false.
        haveRegisteredMessages = true;
    }

    private void Update()
    {
        // Every frame, the state machine's update runs for whatever state is current.
        stateMachine.Update();
    }

    /// <summary>
    /// These getters expose the last received settings and return defaults before OnMsgGameSettings
    /// has run.
    /// </summary>
    public bool IsDedicatedPuppetMaster()
    {
        return gameSettings.isDedicatedPuppetMaster;
    }

    public int GetNumberOfRounds()
    {
        return gameSettings.numberOfRounds;
    }

    public int GetWordsPerTurn()
    {
        return gameSettings.wordsPerTurn;
    }

    public float GetActingDuration()
    {
        return gameSettings.wordDuration;
    }

    public GameModes GetGameMode()
    {
        return gameSettings.gameMode;
    }

    /// <summary>
    /// At most one of IsPuppetFever, IsHangman and IsStudio is true, and all three are false for
    /// any other mode value.
    /// </summary>
    public bool IsPuppetFever()
    {
        return gameSettings.gameMode == GameModes.PUPPET_FEVER;
    }

    public bool IsHangman()
    {
        return gameSettings.gameMode == GameModes.HANGMAN;
    }

    public bool IsStudio()
    {
        return gameSettings.gameMode == GameModes.STUDIO;
    }

    public int GetWordsActedThisTurn()
    {
        return wordsActedThisTurn;
    }

    /// <summary>
    /// With a dedicated puppet master the limit covers the whole game: wordsPerTurn 2, 3 network
    /// players and 4 rounds give 2 * 3 * 4 = 24 words. Otherwise the limit is just wordsPerTurn,
    /// checked against the count that is reset when each switch state starts. Using &gt;= keeps the
    /// result true if the count overshoots the limit.
    /// </summary>
    public bool TimeForIntermission()
    {
        if (gameSettings.isDedicatedPuppetMaster)
        {
            // The log recomputes the same limit as the return below; the player count is read from
            // the player handler on every call, so the limit follows its current count.
            Debug.Log("Words: " + wordsActedThisTurn + " / Limit: " + ((gameSettings.wordsPerTurn * playerHandler.GetNumberOfNetworkPlayers() * gameSettings.numberOfRounds).ToString()));
            return wordsActedThisTurn >= gameSettings.wordsPerTurn * playerHandler.GetNumberOfNetworkPlayers() * gameSettings.numberOfRounds;
        }
        else
            return wordsActedThisTurn >= gameSettings.wordsPerTurn;
    }

    public InputType GetHangmanInputType()
    {
        return gameSettings.timeAttackInput;
    }

    public bool HangmanInputIsVoice()
    {
        return gameSettings.timeAttackInput == InputType.VOICE;
    }

    public bool HangmanGotTimePenalty()
    {
        return gameSettings.timeAttackPenalty;
    }

    public int GetCurrentPuppetMasterIndex()
    {
        return currentPuppetMaster;
    }

    /// <summary>
    /// State machine ids equal the ClientMultiplayerStates values given in Start, so the enum
    /// versions are direct casts of the same ids.
    /// </summary>
    public int GetPreviousGameStateID()
    {
        return stateMachine.GetPreviousStateID();
    }

    public ClientMultiplayerStates GetPreviousGameStateIDAsEnum()
    {
        return (ClientMultiplayerStates)stateMachine.GetPreviousStateID();
    }

    public int GetCurrentGameState()
    {
        return stateMachine.GetCurrentStateID();
    }

    public ClientMultiplayerStates GetCurrentGameStateAsEnum()
    {
        return (ClientMultiplayerStates)stateMachine.GetCurrentStateID();
    }

    /// <summary>
    /// Disables all seven cameras first so at most one stays enabled afterwards; a value matching
    /// no case leaves every camera off and currentCamera null, which ResetGame then treats as
    /// having no camera to fade.
    /// </summary>
    public void SetCamera(ClientCameras camera)
    {
        cameraLobby.enabled = false;
        cameraIntermission.enabled = false;
        cameraAction.enabled = false;
        cameraStage.enabled = false;
        cameraSwitchTurn.enabled = false;
        cameraVictory.enabled = false;
        cameraGallery.enabled = false;
        currentCamera = null;

        switch (camera)
        {
            case ClientCameras.ACTION:
                cameraAction.enabled = true;
                currentCamera = cameraAction;
                break;
            case ClientCameras.INTERMSSION:
                cameraIntermission.enabled = true;
                currentCamera = cameraIntermission;
                break;
            case ClientCameras.LOBBY:
                cameraLobby.enabled = true;
                currentCamera = cameraLobby;
                break;
            case ClientCameras.STAGE:
                cameraStage.enabled = true;
                currentCamera = cameraStage;
                break;
            case ClientCameras.SWITCH_TURNS:
                cameraSwitchTurn.enabled = true;
                currentCamera = cameraSwitchTurn;
                break;
            case ClientCameras.VICTORY:
                cameraVictory.enabled = true;
                currentCamera = cameraVictory;
                break;
            case ClientCameras.GALLERY:
                cameraGallery.enabled = true;
                currentCamera = cameraGallery;
                break;
        }

        // Listeners receive the enabled camera and the requested value; the camera is null when no
        // case matched.
        if(OnChangeCamera != null)
        {
            OnChangeCamera(currentCamera, camera);
        }
    }

    /// <summary>
    /// Player access is delegated to the player handler found and registered in Start.
    /// </summary>
    public void AddPlayers(scr_networkPlayer[] players)
    {
        playerHandler.AddNetworkPlayers(players);
    }

    public scr_networkPlayer GetPlayer(int playerIndex)
    {
        return playerHandler.GetNetworkPlayer(playerIndex);
    }

    public scr_networkPlayer[] GetPlayers()
    {
        return playerHandler.GetNetworkPlayers();
    }

    public Word GetCurrentWord()
    {
        return currentWord;
    }

    /// <summary>
    /// Returns an empty string before any word has arrived instead of looking up a category.
    /// </summary>
    public string GetCategory()
    {
        if (currentWord == null)
            return string.Empty;
        return categoryClient.GetCategory(currentWord.GetCategoryID());
    }

    public bool GameIsPaused()
    {
        return gameIsPaused;
    }

    /// <summary>
    /// Activates the UI object before calling Initialize, since Start may have found it inactive.
    /// </summary>
    public void InitializeUI()
    {
        ui.gameObject.SetActive(true);
        ui.Initialize(false);
    }

    /// <summary>
    /// Searches the scene for every scr_rigBodyParts on each call and hides it through its
    /// scr_networkedFollow_nst component. Each object found must carry that component, otherwise
    /// GetComponent returns null and the call throws; ShowPuppetMasterRig has the same requirement.
    /// </summary>
    public void HidePuppetMasterRig()
    {
        scr_rigBodyParts[] rigBodyParts = FindObjectsOfType<scr_rigBodyParts>();

        for (int i = 0; i < rigBodyParts.Length; i++)
        {
            rigBodyParts[i].GetComponent<scr_networkedFollow_nst>().Hide();
        }
    }

    public void ShowPuppetMasterRig()
    {
        scr_rigBodyParts[] rigBodyParts = FindObjectsOfType<scr_rigBodyParts>();

        for (int i = 0; i < rigBodyParts.Length; i++)
        {
            rigBodyParts[i].GetComponent<scr_networkedFollow_nst>().Show();
        }
    }

    /// <summary>
    /// Unlike GetCategory, this does not check currentWord, so callers must make sure a word has
    /// arrived; the acting show-category handler checks before calling.
    /// </summary>
    public void ShowCurrentCategory()
    {
        ui.SetCategory(categoryClient.GetCategory(currentWord.GetCategoryID()));
        ui.MoveInCategory();
    }

    public void HideCurrentCategory()
    {
        ui.MoveOutCategory();
    }

    public int GetHangmanScore()
    {
        return hangmanScore;
    }

    /// <summary>
    /// Builds a fresh package from the stored hangman fields on each call. The values come from the
    /// last handled hangman time-out, or are zeros and empty strings if none was handled.
    /// </summary>
    public scr_mp_state_hangman.HangmanScore GetHangmanScorePackage()
    {
        scr_mp_state_hangman.HangmanScore package = new scr_mp_state_hangman.HangmanScore()
        {
            score = hangmanScore,
            avgTime = hangmanAvgTime,
            fastestTime = hangmanFastTime,
            slowestTime = hangmanSlowTime,
            fastestWord = hangmanFastWord,
            slowestWord = hangmanSlowWord
        };

        return package;
    }

    #region Network Messages

    /// <summary>
    /// Replaces the whole settings struct, so no value from an earlier settings message survives.
    /// The raw gameMode and inputType integers are cast to their enums without range checks.
    /// </summary>
    private void OnMsgGameSettings(NetworkMessage msg)
    {
        MsgGameSettings sms = msg.ReadMessage<MsgGameSettings>();
        gameSettings = new GameSettings();
        gameSettings.isDedicatedPuppetMaster = sms.dedicatedPuppetMaster;
        gameSettings.wordDuration = sms.wordDuration;
        gameSettings.wordsPerTurn = sms.wordsPerTurn;
        gameSettings.numberOfRounds = sms.numberOfRounds;
        gameSettings.gameMode = (GameModes)sms.gameMode;
        gameSettings.timeAttackInput = (InputType)sms.inputType;
        gameSettings.timeAttackPenalty = sms.timeAttackPenalty;

        if (IsHangman())
        {
            // Hangman gets a field of view of 25 and a fixed y position for the stage camera, and
            // other modes get 22. The hangman branch also enables the hangman canvas found under
            // the UI, which requires ui to be set.
            cameraStage.fieldOfView = 25;
            Vector3 cameraPos = cameraStage.transform.position;
            cameraPos.y = -0.55f;
            cameraStage.transform.position = cameraPos;

            scr_hangmanUI hangmanUI = ui.GetComponentInChildren<scr_hangmanUI>();
            hangmanUI.GetComponent<Canvas>().enabled = true;
        }
        else
            cameraStage.fieldOfView = 22;

        // Sofa visibility follows the mode, undoing the deactivation from Start for every mode
        // except studio.
        if (IsStudio())
        {
            objectSofa.gameObject.SetActive(false);
        }
        else
        {
            objectSofa.gameObject.SetActive(true);
        }

        // Raised after all of the above, so listeners already see the updated camera and sofa
        // state.
        if(OnReceivedGameSettings != null)
        {
            OnReceivedGameSettings();
        }
    }

    /// <summary>
    /// Only stores the index; consumers read it through GetCurrentPuppetMasterIndex.
    /// </summary>
    private void OnMsgGameSetPuppetMaster(NetworkMessage msg)
    {
        MsgIndex sms = msg.ReadMessage<MsgIndex>();
        currentPuppetMaster = sms.index;
    }

    /// <summary>
    /// The theater front client is looked up when the message arrives rather than cached, so it
    /// must already be registered with the service provider by then.
    /// </summary>
    private void OnMsgGameChangeStage(NetworkMessage msg)
    {
        MsgIndex sms = msg.ReadMessage<MsgIndex>();

        scr_theaterFrontClient theater = ServiceProvider.Instance.GetService<scr_theaterFrontClient>();
        theater.ChangeTheatre(sms.index);
    }

    /// <summary>
    /// Nothing happens when no curtain service is registered, and the sound plays only together
    /// with the curtain movement; the open handler below follows the same rule.
    /// </summary>
    private void OnMsgGameCurtainClose(NetworkMessage msg)
    {
        scr_curtains curtains = ServiceProvider.Instance.GetService<scr_curtains>();
        if (curtains != null)
        {
            curtains.Close();
            scr_soundhandlerMP.Instance.sndCurtainDown.Play();
        }
    }

    private void OnMsgGameCurtainOpen(NetworkMessage msg)
    {
        scr_curtains curtains = ServiceProvider.Instance.GetService<scr_curtains>();
        if (curtains != null)
        {
            curtains.Open();
            scr_soundhandlerMP.Instance.sndCurtainUp.Play();
        }
    }

    /// <summary>
    /// Only the flag changes here; anything that reacts to a pause reads GameIsPaused.
    /// </summary>
    private void OnMsgGamePaused(NetworkMessage msg)
    {
        gameIsPaused = true;
    }

    private void OnMsgGameResumed(NetworkMessage msg)
    {
        gameIsPaused = false;
    }

    /// <summary>
    /// Setting gotDisconnect before calling ResetGame makes it skip sending a disconnect message
    /// back to the host.
    /// </summary>
    private void OnMsgGameDisconnected(NetworkMessage msg)
    {
        Debug.Log("host disconnected");
        gotDisconnect = true;
        ResetGame();
    }

    /// <summary>
    /// Replies to each ping at once with an empty message of the alive-response type.
    /// </summary>
    private void OnMsgGameAlivePing(NetworkMessage msg)
    {
        NetworkManager.singleton.client.Send((short)MsgTypes.ALIVE_RESPONSE, new MsgEmpty());
    }

    /// <summary>
    /// Lobby handlers share one pattern: drop the message unless LOBBY is the current state, then
    /// pass it to the current state object, skipping the call when no lobby state comes back.
    /// </summary>
    private void OnMsgLobbyEnterName(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.LOBBY)
            return;
        scr_state_client_lobby state = stateMachine.GetCurrentState<scr_state_client_lobby>();
        if (state != null)
            state.OnMsgHostStartEnteringName(msg);
    }

    private void OnMsgLobbyUpdateName(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.LOBBY)
            return;
        scr_state_client_lobby state = stateMachine.GetCurrentState<scr_state_client_lobby>();
        if (state != null)
            state.OnMsgHostUpdateName(msg);
    }

    private void OnMsgLobbyCreatedName(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.LOBBY)
            return;
        scr_state_client_lobby state = stateMachine.GetCurrentState<scr_state_client_lobby>();
        if (state != null)
            state.OnMsgHostCreatedName(msg);
    }

    private void OnMsgLobbyAddedPlayer(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.LOBBY)
            return;
        scr_state_client_lobby state = stateMachine.GetCurrentState<scr_state_client_lobby>();
        if (state != null)
            state.OnMsgHostAddedPlayer(msg);
    }

    private void OnMsgLobbyRemovedPlayer(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.LOBBY)
            return;
        scr_state_client_lobby state = stateMachine.GetCurrentState<scr_state_client_lobby>();
        if (state != null)
            state.OnMsgHostRemovedPlayer(msg);
    }

    private void OnMsgLobbyChangeMask(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.LOBBY)
            return;
        scr_state_client_lobby state = stateMachine.GetCurrentState<scr_state_client_lobby>();
        if (state != null)
            state.OnMsgHostChangeMask(msg);
    }

    /// <summary>
    /// The game-start message follows the lobby filter too, so it is dropped once the client has
    /// left the lobby.
    /// </summary>
    private void OnMsgLobbyGameStarted(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.LOBBY)
            return;
        scr_state_client_lobby state = stateMachine.GetCurrentState<scr_state_client_lobby>();
        if (state != null)
            state.OnMsgGameStarted(msg);
    }

    private void OnMsgLobbyOK(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.LOBBY)
            return;
        scr_state_client_lobby state = stateMachine.GetCurrentState<scr_state_client_lobby>();
        if (state != null)
            state.OnMsgOK(msg);
    }

    /// <summary>
    /// In puppet fever mode the word is accepted only while PICK_WORD is current. In hangman mode
    /// it goes to the hangman word state through GetState, so it is delivered even when that state
    /// is not current, and in any other mode the message is ignored.
    /// </summary>
    private void OnMsgWordHostReady(NetworkMessage msg)
    {
        if (IsPuppetFever())
        {
            if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.PICK_WORD)
                return;
            scr_state_client_pickWord state = stateMachine.GetCurrentState<scr_state_client_pickWord>();
            if (state != null)
            {
                // The word is looked up and stored before the state is notified, so the state can
                // read it through GetCurrentWord.
                MsgWord sms = msg.ReadMessage<MsgWord>();
                Debug.Log("To get word: " + sms.wordID + " " + sms.categoryID);
                currentWord = categoryClient.GetWord(sms.wordID, sms.categoryID);
                // GetWord must return a word with at least one entry, because this log line reads
                // the first one.
                Debug.Log("Current word is: " + currentWord.GetWords()[0]);
                state.OnMsgWordHostReady(msg);
            }
        }
        else if (IsHangman())
        {
            Debug.Log("Recieved ready from server word");
            // GetState is used instead of GetCurrentState, so this branch does no current-state
            // check.
            scr_state_client_hangmanWord state = stateMachine.GetState<scr_state_client_hangmanWord>();
            if (state != null)
            {
                Debug.Log("Pass on to state");
                MsgWord sms = msg.ReadMessage<MsgWord>();
                Debug.Log("To get word: " + sms.wordID + " " + sms.categoryID);
                currentWord = categoryClient.GetWord(sms.wordID, sms.categoryID);
                Debug.Log("Current word is: " + currentWord.GetWords()[0]);
                state.OnMsgWordHostReady(msg);
            }
        }
    }

    /// <summary>
    /// Acting messages are forwarded only while ACTING is current; any that arrive after the state
    /// has changed are dropped.
    /// </summary>
    private void OnMsgActingInitTimer(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgActingInitTimer(msg);
    }

    private void OnMsgActingOpenCurtains(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgActingOpenCurtains(msg);
    }

    private void OnMsgActingCloseCurtains(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgActingCloseCurtains(msg);
    }

    /// <summary>
    /// Handled here rather than in the acting state: it shows the category of the stored word and
    /// does nothing if no word has arrived yet.
    /// </summary>
    private void OnMsgActingShowCategory(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;

        if (currentWord != null)
        {
            ShowCurrentCategory();
        }
    }

    private void OnMsgActingStartScoring(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgScoringStarted(msg);
    }

    private void OnMsgActingScoringAborted(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgScoringAborted(msg);
    }

    private void OnMsgActingSetScoringTarget(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgScoringSetTarget(msg);
    }

    private void OnMsgActingScoringPointGiven(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgScoringPointGiven(msg);
    }

    /// <summary>
    /// The time-out is passed to the acting state, which decides what follows; the same ACTING
    /// filter applies.
    /// </summary>
    private void OnMsgActingTimeOut(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgTimesOut(msg);
    }

    private void OnMsgActingGoToIntermission(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgGoToIntermission(msg);
    }

    private void OnMsgActingGoToPickWord(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgGoToPickWord(msg);
    }

    private void OnMsgActingHostReady(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;
        scr_state_client_acting state = stateMachine.GetCurrentState<scr_state_client_acting>();
        if (state != null)
            state.OnMsgActingHostReady(msg);
    }

    /// <summary>
    /// Time-out state messages use the same current-state filter, keyed on TIME_OUT.
    /// </summary>
    private void OnMsgTimeGoToIntermission(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.TIME_OUT)
            return;
        scr_state_client_timeOut state = stateMachine.GetCurrentState<scr_state_client_timeOut>();
        if (state != null)
            state.OnMsgGoToIntermission(msg);
    }

    private void OnMsgTimeGoToPickWord(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.TIME_OUT)
            return;
        scr_state_client_timeOut state = stateMachine.GetCurrentState<scr_state_client_timeOut>();
        if (state != null)
            state.OnMsgGoToPickWord(msg);
    }

    private void OnMsgTimeHostReady(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.TIME_OUT)
            return;
        scr_state_client_timeOut state = stateMachine.GetCurrentState<scr_state_client_timeOut>();
        if (state != null)
            state.OnMsgHostReady(msg);
    }

    /// <summary>
    /// Fetched with GetState, so the initialize message reaches the switch state even while another
    /// state is current.
    /// </summary>
    private void OnMsgSwitchInitialize(NetworkMessage msg)
    {
        scr_state_client_switchState state = stateMachine.GetState<scr_state_client_switchState>();
        if (state != null)
            state.OnMsgSwitchInitialize(msg);
    }

    /// <summary>
    /// Headset messages, by contrast, are dropped unless SWITCH_STATE is current.
    /// </summary>
    private void OnMsgSwitchHeadsetRemoved(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.SWITCH_STATE)
            return;
        scr_state_client_switchState state = stateMachine.GetCurrentState<scr_state_client_switchState>();
        if (state != null)
            state.OnMsgSwitchHeadsetRemoved(msg);
    }

    private void OnMsgSwitchHeadsetOn(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.SWITCH_STATE)
            return;
        scr_state_client_switchState state = stateMachine.GetCurrentState<scr_state_client_switchState>();
        if (state != null)
            state.OnMsgSwitchHeadsetOn(msg);
    }

    /// <summary>
    /// Host ready also uses GetState, with no current-state check.
    /// </summary>
    private void OnMsgSwitchHostReady(NetworkMessage msg)
    {
        scr_state_client_switchState state = stateMachine.GetState<scr_state_client_switchState>();
        if (state != null)
            state.OnMsgSwitchHostReady(msg);
    }

    /// <summary>
    /// Intermission initialize uses GetState without a state check, while the intermission
    /// host-ready handler below requires INTERMISSION to be current.
    /// </summary>
    private void OnMsgIntermissionInitialize(NetworkMessage msg)
    {
        scr_state_client_intermission state = stateMachine.GetState<scr_state_client_intermission>();
        if (state != null)
            state.OnMsgIntermissionInitialize(msg);
    }

    private void OnMsgIntermissionHostReady(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.INTERMISSION)
            return;
        scr_state_client_intermission state = stateMachine.GetCurrentState<scr_state_client_intermission>();
        if (state != null)
            state.OnMsgIntermissionHostReady(msg);
    }

    /// <summary>
    /// One message id finishes either victory state: puppet fever requires GAME_OVER to be current,
    /// and every other mode requires HANGMAN_VICTORY to be current.
    /// </summary>
    private void OnMsgVictoryFinished(NetworkMessage msg)
    {
        if (IsPuppetFever())
        {
            if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.GAME_OVER)
                return;
            scr_state_client_victory state = stateMachine.GetCurrentState<scr_state_client_victory>();
            if (state != null)
                state.OnMsgVictoryFinished(msg);
        }
        else
        {
            if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.HANGMAN_VICTORY)
                return;
            scr_state_client_hangmanVictory state = stateMachine.GetCurrentState<scr_state_client_hangmanVictory>();
            if (state != null)
                state.OnMsgVictoryFinished(msg);
        }
    }

    /// <summary>
    /// Gallery messages pass only while GALLERY is current; zoom and exit below follow the same
    /// filter.
    /// </summary>
    private void OnMsgGalleryPageChange(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.GALLERY)
            return;
        scr_state_client_gallery state = stateMachine.GetCurrentState<scr_state_client_gallery>();
        if (state != null)
            state.OnMsgGalleryPageChange(msg);
    }

    private void OnMsgGalleryZoomIn(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.GALLERY)
            return;
        scr_state_client_gallery state = stateMachine.GetCurrentState<scr_state_client_gallery>();
        if (state != null)
            state.OnMsgGalleryZoomIn(msg);
    }

    private void OnMsgGalleryZoomOut(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.GALLERY)
            return;
        scr_state_client_gallery state = stateMachine.GetCurrentState<scr_state_client_gallery>();
        if (state != null)
            state.OnMsgGalleryZoomOut(msg);
    }

    private void OnMsgGalleryHostExit(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.GALLERY)
            return;
        scr_state_client_gallery state = stateMachine.GetCurrentState<scr_state_client_gallery>();
        if (state != null)
            state.OnMsgGalleryHostExit(msg);
    }

    /// <summary>
    /// Bot guesses are shown only during ACTING. A correct guess shows success for that player
    /// index, and any other guess passes its index to the AI client as an int.
    /// </summary>
    private void OnMsgBotMakeGuess(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.ACTING)
            return;

        MsgBotGuess sms = msg.ReadMessage<MsgBotGuess>();
        if (sms.guessCorrect)
        {
            aiClient.ShowBotCorrectGuess(sms.playerIndex);
        }
        else
        {
            aiClient.ShowBotGuess(sms.playerIndex, (int)sms.guessIndex);
        }
    }

    /// <summary>
    /// Forwarded to the hangman acting state's OnHostFinishedActing only while HANGMAN_ACT is
    /// current.
    /// </summary>
    private void OnMsgHangmanPickWord(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.HANGMAN_ACT)
            return;
        scr_state_client_hangmanAct state = stateMachine.GetCurrentState<scr_state_client_hangmanAct>();
        if (state != null)
            state.OnHostFinishedActing(msg);
    }

    /// <summary>
    /// Results are copied into the hangman fields only when HANGMAN_ACT is current and its state
    /// exists. They are stored before the state is told about the time-out, so anything that runs
    /// next can read them through GetHangmanScore or GetHangmanScorePackage.
    /// </summary>
    private void OnMsgHangmanTimeOut(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.HANGMAN_ACT)
            return;
        scr_state_client_hangmanAct state = stateMachine.GetCurrentState<scr_state_client_hangmanAct>();
        if (state != null)
        {
            MsgHangmanScore sms = msg.ReadMessage<MsgHangmanScore>();
            hangmanScore = sms.score;
            hangmanAvgTime = sms.avgTime;
            hangmanFastTime = sms.fastestTime;
            hangmanSlowTime = sms.slowestTime;
            hangmanFastWord = sms.fastWord;
            hangmanSlowWord = sms.slowWord;
            state.OnHostTimeOut(msg);
        }
    }

    /// <summary>
    /// Corrections reach the acting state only while HANGMAN_ACT is current.
    /// </summary>
    private void OnMsgHangmanHostCorrected(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.HANGMAN_ACT)
            return;
        scr_state_client_hangmanAct state = stateMachine.GetCurrentState<scr_state_client_hangmanAct>();
        if (state != null)
            state.OnHostCorrectedWord(msg);
    }

    /// <summary>
    /// Skipped-word messages use the same HANGMAN_ACT filter and are dropped in any other state.
    /// </summary>
    private void OnMsgHangmanHostSkippedWord(NetworkMessage msg)
    {
        if (GetCurrentGameStateAsEnum() != ClientMultiplayerStates.HANGMAN_ACT)
            return;
        scr_state_client_hangmanAct state = stateMachine.GetCurrentState<scr_state_client_hangmanAct>();
        if (state != null)
            state.OnHostSkippedWord(msg);
    }
    #endregion
}
