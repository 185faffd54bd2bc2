/*
 * Runs one multiplayer match scene. Start reads the saved match settings from PlayerPrefs, builds
 * a finite state machine whose states depend on the chosen game mode, and Update drives that
 * machine every frame. Each state gets this component and calls back into it to read settings,
 * track turns, toggle inventory and HUD, handle word cards and recentering. SetUpGame must run
 * before any turn query, because it builds the turn list that currentTurn indexes and GameIsOver
 * measures. State changes and relayed acting-state callbacks are re-raised as public events, and
 * leaving the match goes through a guarded coroutine that shuts the network server down before
 * loading the next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrobex.Multiplayer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scr_multiplayer : MonoBehaviour
{
    /// <summary>
    /// Values double as the integer state IDs given to each state and to the state machine, and
    /// OnStateChange and the state getters cast those IDs back. INVALID_STATE is -1 and LOBBY
    /// starts at 0, so the order of members fixes every ID after it.
    /// </summary>
    public enum MultiplayerStates
    {
        INVALID_STATE = -1,
        LOBBY,
        START,
        PICK_WORD,
        ACTING,
        TIME_OUT,
        INTERMISSION,
        CHANGE_PUPPETMASTER,
        GAME_OVER,
        SWITCH_STATE,
        GALLERY,
        HANGMAN_WORD,
        HANGMAN_ACT,
        HANGMAN_VICTORY,
        STUDIO,
        STUDIO_LOBBY,
        SERVER_ERROR
    }

    [Header("Misc")]
    public bool isTutorial;
    /// <summary>
    /// When false, the network sends, the hosting and the connection and stage-change subscriptions
    /// in Start are all skipped.
    /// </summary>
    public bool isNetwork;
    public GuessInputType guessInput;
    public Texture defaultBackground;
    public scr_multiplayerHost multiplayerHost;
    public scr_loadingSphere loadingSphere;

    [Header("WORDS")]
    public GameObject wordCardInside;
    public GameObject wordCardOutside;
    /// <summary>
    /// Filled in Start from the child scr_wordCard of wordCardInside and wordCardOutside.
    /// </summary>
    [HideInInspector] public scr_wordCard wordCardsPuppetMaster;
    [HideInInspector] public scr_wordCard wordCardsPlayer;

    [Header("EFFECTS")]
    public GameObject particleBurnCard;
    public GameObject particlePoofPuppetMaster;
    public GameObject particlePoofOutside;
    public GameObject particleController;
    public ParticleSystem particleNewPlayer;
    public ParticleSystem particleWordCard;
    public ParticleSystem[] intermissionConfetti;
    public scr_curtains curtains;
    public Animator stageDoor;

    [Header("CONTROLLERS")]
    public scr_controlHandler controlHandler;
    public scr_controller[] controllerPuppets;
    public scr_controllerJudgement[] controllerJudgment;
    public Animator[] hands;
    public scr_instructionsJudgement instructionsJudgementButtons;
    public Sprite tutorialPuppets;
    public Sprite tutorialTrigger;
    public SpriteRenderer[] tutorial;

    [Header("CHARACTERS")]
    public Transform cameraRigPosition;
    public List<Transform> playerChairs;
    public Transform[] playerActionPoints;
    public List<scr_animatedAvatar> characters;
    public List<scr_animatedAvatar> botCharacters;
    public List<Transform> playerPositions;
    public scr_puppetMasterRig puppetMasterRig;
    public Transform cameraRig;
    public List<Transform> intermissionPositions;
    public List<Transform> victoryPositions;

    [Header("UI")]
    public scr_buttonGroup[] inventoryButtons;
    public scr_tweenCanvasElement galleryNotificationPosting;
    public scr_tweenCanvasElement galleryNotificationSuccess;
    public scr_tweenCanvasElement galleryNotificationFailure;
    public scr_tweenCanvasElement galleryNotificationImageSaved;
    public scr_tweenCanvasElement galleryNotificationImageFailed;
    public scr_scoreDisplayHandler scoreDisplayHandler;
    public scr_polaroidPhoto wordCardPhoto;
    public scr_polaroidPhoto galleryPhoto;
    public scr_polaroidPhoto galleryPhotoZoom;
    public scr_button galleryButtonBack;
    public scr_button galleryButtonSave;
    public scr_button galleryButtonShare;
    public scr_button galleryButtonMenu;
    public scr_button galleryButtonPlayAgain;
    public Transform[] polaroidPhotoPosition;
    public scr_button galleryNextButton;
    public scr_button galleryPreviousButton;
    public scr_screenshotHandler screenshotHandler;
    public scr_nameCardHandler nameCardHandler;
    public scr_button stopButton;
    public scr_multiplayerUI ui;
    public scr_lobbyStartButton lobbyStartButton;
    public GameObject puppetMasterMirror;
    public GameObject sofa;
    public Animator cardMachine;
    public Transform cardMachineAnchor;
    public scr_judgementButton rightButton;
    public scr_judgementButton wrongButton;
    public scr_intermission intermission;
    public GameObject intermissionIntro;
    public scr_timeoutPrompt promptTimeOut;

    public scr_stageCam stageCamera;
    public scr_actionCam actionCamera;
    public Camera intermissionCamera;
    public Camera switchStateCamera;
    public Camera victoryCamera;
    public Camera galleryCamera;
    public Camera lobbyCamera;
    public Text outsideTimer;
    public Text insideTimer;
    public OVRScreenFade insideFade;
    public OVRScreenFade outsideFade;
    public GameObject lobbySceneObject;
    public ParticleSystem pfxSpawnPlayer;
    public Collider puppetPlane;

    public scr_button[] hudButtons;
    public scr_button curtainButton;

    [Header("STATS")]
    public float guessDuration = 8f;
    /// <summary>
    /// Inspector values are defaults only. Start overwrites wordsBeforeSwitch and
    /// numberOfActsPerPlayer from PlayerPrefs when those keys exist, and it always overwrites
    /// wordDuration, falling back to 90 rather than this 80.
    /// </summary>
    public float wordDuration = 80;
    public int wordsBeforeSwitch = 3;
    public int numberOfActsPerPlayer = 2;

    bool hangmanUseGoldWords = true;
    bool hangmanTimePenalty = true;
    GameModes gameMode;
    InputType hangmanInput;
    /// <summary>
    /// Sequence of turns built by SetUpGame. currentTurn indexes into it and runs from 0 up to
    /// Count, where Count means the match is over.
    /// </summary>
    List<TurnTypes> turnOrder;

    scr_recenter recenter;
    scr_finiteStateMachine stateMachine;
    /// <summary>
    /// Collected from the whole scene in Start. Studio mode replaces quickInventories with an empty
    /// array.
    /// </summary>
    scr_panelGroup[] inventoryPanelGroups;
    scr_quickInventoryPanel[] quickInventories;
    scr_wordCard currentWordCard;
    scr_players players;
    GameObject puppetMasterNameCard;
    scr_aiBrain aiBrain;
    scr_exitPrompt exitPrompt;
    /// <summary>
    /// Created only in hangman mode, so the hangman getters use null here to mean another mode.
    /// </summary>
    scr_mp_state_hangman hangmanState;

    int currentTurn;
    /// <summary>
    /// Words acted in the current turn. IncreaseWordsActed resets it to 0 when the turn advances,
    /// and OnStateChange treats 0 as the start of a new turn.
    /// </summary>
    int wordsActed;
    bool botsOnly;
    /// <summary>
    /// True unless the skip-intermission pref is 1. SetUpGame also clears it when only one round is
    /// played.
    /// </summary>
    bool doIntermission;
    bool isDedicatedPuppetMaster;
    /// <summary>
    /// Set when a menu return or restart coroutine starts and never cleared, so later calls to
    /// ReturnToMenu or RestartScene do nothing.
    /// </summary>
    bool returningToMenu;

    #region PUBLIC_METHODS
    void Start()
    {
        stageCamera.gameObject.SetActive(false);
        actionCamera.gameObject.SetActive(false);
        galleryCamera.gameObject.SetActive(false);
        intermissionCamera.gameObject.SetActive(false);
        victoryCamera.gameObject.SetActive(false);
        lobbyCamera.gameObject.SetActive(false);
        stageCamera.gameObject.SetActive(false);
        switchStateCamera.gameObject.SetActive(false);

        // A puppet master camera rig is created at cameraRigPosition. The inspector insideFade is
        // then replaced by the fade found on that rig, so recentering and the lobby fade-out use
        // the created rig's fade.
        scr_createRig rigCreator = FindObjectOfType<scr_createRig>();
        rigCreator.position = cameraRigPosition.position;
        rigCreator.euler = cameraRigPosition.eulerAngles;
        puppetMasterRig = rigCreator.CreateRig();
        cameraRig = puppetMasterRig.transform;
        insideFade = cameraRig.GetComponentInChildren<OVRScreenFade>();

        recenter = FindObjectOfType<scr_recenter>();
        wordCardsPuppetMaster = wordCardInside.GetComponentInChildren<scr_wordCard>();
        wordCardsPlayer = wordCardOutside.GetComponentInChildren<scr_wordCard>();
        inventoryPanelGroups = FindObjectsOfType<scr_panelGroup>();
        quickInventories = FindObjectsOfType<scr_quickInventoryPanel>();
        players = FindObjectOfType<scr_players>();
        aiBrain = FindObjectOfType<scr_aiBrain>();
        // Game mode and its options come from PlayerPrefs. Hangman options are read only in
        // hangman mode; otherwise they keep their field defaults of true, true and InputType value
        // 0.
        gameMode = (GameModes)PlayerPrefs.GetInt("PuppetFever-mode", 0);

        if (gameMode == GameModes.HANGMAN)
        {
            hangmanInput = (InputType)PlayerPrefs.GetInt("Puppetfever-timeAttackInput", 0);
            hangmanUseGoldWords = PlayerPrefs.GetInt("Puppetfever-timeAttackGold", 1) == 1;
            hangmanTimePenalty = PlayerPrefs.GetInt("Puppetfever-timeAttackPenalty", 1) == 1;
        }

        wordsBeforeSwitch = PlayerPrefs.GetInt("PuppetFever-turns", wordsBeforeSwitch);
        numberOfActsPerPlayer = PlayerPrefs.GetInt("PuppetFever-rounds", numberOfActsPerPlayer);
        isDedicatedPuppetMaster = PlayerPrefs.GetInt("PuppetFever-dedicatedMaster", 0) == 1;
        wordDuration = PlayerPrefs.GetFloat("PuppetFever-time", 90);
        // A stored 1 turns intermissions off; any other value, or no key, leaves them on.
        doIntermission = PlayerPrefs.GetInt("PuppetFever-skipIntermission", 0) != 1;

        // These four states exist in every mode. Each is built with this component and its enum
        // value as its ID.
        scr_mp_state_start startState = new scr_mp_state_start(this, (int)MultiplayerStates.START);
        scr_mp_state_serverError stateServerError = new scr_mp_state_serverError(this, (int)MultiplayerStates.SERVER_ERROR);
        scr_mp_state_lobby stateLobby = new scr_mp_state_lobby(this, (int)MultiplayerStates.LOBBY);
        scr_mp_state_intermissionMobile stateIntermission = new scr_mp_state_intermissionMobile(this, (int)MultiplayerStates.INTERMISSION);

        if (gameMode == GameModes.PUPPET_FEVER)
        {
            scr_mp_state_pickWord statePickWord = new scr_mp_state_pickWord(this, (int)MultiplayerStates.PICK_WORD);
            scr_mp_state_act stateAct = new scr_mp_state_act(this, (int)MultiplayerStates.ACTING);
            scr_mp_state_timeOut stateTimeOut = new scr_mp_state_timeOut(this, (int)MultiplayerStates.TIME_OUT);
            scr_mp_state_switchStateMobile stateSwitch = new scr_mp_state_switchStateMobile(this, (int)MultiplayerStates.SWITCH_STATE);
            scr_mp_state_victory stateVictory = new scr_mp_state_victory(this, (int)MultiplayerStates.GAME_OVER);
            scr_mp_state_postGameGallery stateGallery = new scr_mp_state_postGameGallery(this, (int)MultiplayerStates.GALLERY);

            stateMachine = new scr_finiteStateMachine(
                startState,
                stateServerError,
                startState,
                stateLobby,
                statePickWord,
                stateAct,
                stateTimeOut,
                stateIntermission,
                stateVictory,
                stateSwitch,
                stateGallery
             );

            // The acting-state callbacks are wired only in Puppet Fever mode, so the matching
            // public events are raised only there.
            stateAct.onPlayerFinishedGuessing += OnPlayerFinishedGuessing;
            stateAct.onCategoryRevealed += OnActRevealedCategory;
            stateAct.onActingEnd += OnActingEnd;
            stateAct.onWordCardPickedUp += OnHandingOutScoreStart;
            stateAct.onWordCardAborted += OnHandingOutScoreAborted;
        }
        else if (gameMode == GameModes.HANGMAN)
        {
            scr_mp_state_hangmanWord stateHangmanWord = new scr_mp_state_hangmanWord(this, (int)MultiplayerStates.HANGMAN_WORD);
            hangmanState = new scr_mp_state_hangman(this, (int)MultiplayerStates.HANGMAN_ACT);
            Scr_mp_state_hangmanVictory stateHangmanVictory = new Scr_mp_state_hangmanVictory(this, (int)MultiplayerStates.HANGMAN_VICTORY);

            stateMachine = new scr_finiteStateMachine(
                startState,
                stateServerError,
                startState,
                stateLobby,
                stateHangmanWord,
                hangmanState,
                stateIntermission,
                stateHangmanVictory
                );

            cardMachine.gameObject.SetActive(false);
        }
        else if (gameMode == GameModes.STUDIO)
        {
            StudioType studioMode = (StudioType)PlayerPrefs.GetInt("PuppetFever-studio-type", 0);
            scr_mp_state_studio studioState = new scr_mp_state_studio(this, (int)MultiplayerStates.STUDIO);

            // Theater studio keeps the normal lobby state, and any other studio type uses a studio
            // lobby state instead.
            if (studioMode == StudioType.THEATER)
            {
                stateMachine = new scr_finiteStateMachine(
                    startState,
                    stateServerError,
                    startState,
                    stateLobby,
                    studioState,
                    stateIntermission
                    );
            }
            else
            {
                scr_mp_state_studio_lobby stateStudioLobby = new scr_mp_state_studio_lobby(this, (int)MultiplayerStates.STUDIO_LOBBY);

                stateMachine = new scr_finiteStateMachine(
                   startState,
                   stateServerError,
                   startState,
                   stateStudioLobby,
                   studioState,
                   stateIntermission
                   );
            }

            // An empty array makes the quick-inventory loops in DisableInventory and
            // EnableInventory do nothing in studio mode.
            quickInventories = new scr_quickInventoryPanel[0];
            curtainButton.gameObject.SetActive(true);
        }

        // Every state change goes through OnStateChange, which turns it into the public events
        // declared at the end of the class.
        stateMachine.onChangeState += OnStateChange;

        // In network mode each newly connected client is sent the match settings, and each stage
        // change in the dressing locker is broadcast as a background change.
        if (isNetwork)
        {
            scr_puppetFeverNetwork.Instance.eventPlayerConnectedToServer += OnPlayerConnectedToServer;
            scr_dressingLocker locker = FindObjectOfType<scr_dressingLocker>();
            locker.OnChangeStage += OnStageChanged;
        }
    }

    void OnStageChanged(int stageIndex)
    {
        if (isNetwork)
        {
            MsgIndex msg = new MsgIndex();
            // Sent as a single byte, so only stage indexes 0 to 255 arrive unchanged.
            msg.index = (byte)stageIndex;
            NetworkServer.SendToAll((short)MsgTypes.ChangeBackground, msg);
        }
    }

    /// <summary>
    /// Builds turnOrder by walking each round and, inside it, each active player index, skipping
    /// bots. Example: 2 rounds and 3 active players, with player 2 a bot and intermissions on,
    /// gives PLAYER_ONE, PLAYER_TWO, INTERMISSION, PLAYER_ONE, PLAYER_TWO, END. With a dedicated
    /// puppet master every human entry becomes PLAYER_ONE, giving PLAYER_ONE, PLAYER_ONE,
    /// INTERMISSION, PLAYER_ONE, PLAYER_ONE, END.
    /// </summary>
    public void SetUpGame()
    {
        turnOrder = new List<TurnTypes>();

        int activePlayers = players.GetNumberOfActivePlayers();
        int maxTurns = numberOfActsPerPlayer * activePlayers;
        int[] botPlayers = players.GetIndexOfBotPlayers();

        // This clears the field for the rest of the scene, which also makes IsFirstRound return
        // true on every turn.
        if (doIntermission) doIntermission = numberOfActsPerPlayer > 1; //If we only play one round then don't do intermissions.

        for (int i = 0; i < numberOfActsPerPlayer; i++)
        {
            for (int p = 0; p < activePlayers; p++)
            {
                bool isBot = false;

                for (int bot = 0; bot < botPlayers.Length; bot++)
                {
                    if (botPlayers[bot] == p)
                    {
                        isBot = true;
                        break;
                    }
                }

                if (isBot) continue; //Ignore bot players, they will be treated separately through out the game.

                if (isDedicatedPuppetMaster)
                    turnOrder.Add(TurnTypes.PLAYER_ONE); //If we have a dedicated puppet master don't add couches as turns.
                else
                {
                    // Only player indexes 0 to 3 map to turns, so a higher index adds nothing.
                    switch (p)
                    {
                        case 0: turnOrder.Add(TurnTypes.PLAYER_ONE); break; //Add a turn to the list for each player (Unless it's a bot).
                        case 1: turnOrder.Add(TurnTypes.PLAYER_TWO); break;
                        case 2: turnOrder.Add(TurnTypes.PLAYER_THREE); break;
                        case 3: turnOrder.Add(TurnTypes.PLAYER_FOUR); break;
                    }
                }
            }

            // The index check keeps the last round from ending in an intermission, so END follows
            // the final player turn directly.
            if (doIntermission) //Add an intermission between each round.
                if (i < numberOfActsPerPlayer - 1)
                    turnOrder.Add(TurnTypes.INTERMISSION);
        }

        turnOrder.Add(TurnTypes.END); //Add END, which will trigger the victory screen.

        // Example: 4 active players with 3 bot indexes makes this true, while 4 active players
        // with 2 bots makes it false.
        botsOnly = (activePlayers - 1) == botPlayers.Length; //Basically an easter egg, all the players are bots and no human players.
        if (aiBrain != null)
            aiBrain.Initialize(this, players.GetAllBots(), botsOnly);
    }

    /// <summary>
    /// This relay and the three below forward acting-state callbacks to this component's public
    /// events, and each raises its event only when it has subscribers.
    /// </summary>
    void OnHandingOutScoreAborted()
    {
        if (onHandingOutScoreAborted != null)
            onHandingOutScoreAborted();
    }

    void OnHandingOutScoreStart(scr_controller activeController)
    {
        if (onHandingOutScoreStart != null)
            onHandingOutScoreStart(activeController);
    }

    void OnActRevealedCategory()
    {
        if (onCategoryRevealed != null)
            onCategoryRevealed();
    }

    void OnActingEnd()
    {
        if (onActingEnd != null)
            onActingEnd();
    }

    /// <summary>
    /// onSwitchState fires first, then the events for the state being left, then at most one event
    /// for the state being entered. For example, going from INTERMISSION to PICK_WORD with
    /// wordsActed at 0 raises onSwitchState, onNewRound and onNewTurn, in that order.
    /// </summary>
    void OnStateChange(int newStateID)
    {
        MultiplayerStates newState = (MultiplayerStates)newStateID;
        MultiplayerStates previousState = (MultiplayerStates)stateMachine.GetPreviousStateID();

        if (onSwitchState != null)
            onSwitchState(newState);

        if (previousState == MultiplayerStates.LOBBY)
            if (onLobbyDone != null)
                onLobbyDone();

        if (previousState == MultiplayerStates.INTERMISSION)
            if (onNewRound != null)
                onNewRound();

        if (newState == MultiplayerStates.INTERMISSION)
        {
            if (onIntermissionStart != null)
                onIntermissionStart();
        }
        else if (newState == MultiplayerStates.GAME_OVER)
        {
            if (onGameIsOver != null)
                onGameIsOver();
        }
        else if (newState == MultiplayerStates.ACTING)
        {
            if (onActingStart != null)
                onActingStart();
        }
        else if (newState == MultiplayerStates.TIME_OUT)
        {
            if (onTimeOut != null)
                onTimeOut();
        }
        else if (newState == MultiplayerStates.PICK_WORD)
        {
            // Only the first word of a turn counts as a new turn, so re-entering PICK_WORD
            // mid-turn raises nothing extra.
            if (wordsActed == 0)
                if (onNewTurn != null)
                    onNewTurn();
        }
    }

    void Update()
    {
        // Unity calls Start before the first Update, so the machine already exists by the time
        // this runs.
        stateMachine.Update();
    }
    void OnPlayerFinishedGuessing(int couchIndex, GuessResult result)
    {
        if (onPlayerFinishedGuessing != null)
            onPlayerFinishedGuessing(couchIndex, result);
    }

    public int GetNumberOfWordsActed()
    {
        return wordsActed;
    }

    public void ResetWordsActed()
    {
        wordsActed = 0;
    }

    /// <summary>
    /// Returns true when the turn has just advanced and the caller should switch state for a
    /// recenter. Example with wordsBeforeSwitch at 3: the first two calls return false, and the
    /// third resets the count to 0, advances currentTurn and returns true. In tutorial mode nothing
    /// is counted and the result is always false.
    /// </summary>
    public bool IncreaseWordsActed()
    {
        if (isTutorial) return false;

        wordsActed++;

        if (wordsActed >= wordsBeforeSwitch)
        {
            IncreaseTurnCounter();
            wordsActed = 0;

            // With a dedicated puppet master, true is returned only when the new turn is
            // PLAYER_ONE or END. For example, landing on INTERMISSION returns false.
            if (isDedicatedPuppetMaster)
            {
                if (turnOrder[currentTurn] == TurnTypes.PLAYER_ONE || turnOrder[currentTurn] == TurnTypes.END)
                    return true;

                return false; //We are acting towards a player not the dedicated puppet master, So no need to switch state to recenter. We can just instantly change the state and start a new turn.
            }

            return true;
        }

        return false; //We are still within the limits, lets do another round of guessing.
    }

    public void IncreaseTurnCounter()
    {
        // Clamped to Count rather than Count - 1 so that GameIsOver can see the past-the-end
        // value. For example, with 6 entries, 5 becomes 6 and later calls stay at 6.
        currentTurn = Mathf.Clamp(currentTurn + 1, 0, turnOrder.Count);
    }

    public bool GameIsOver()
    {
        // True only after currentTurn has moved past the last entry, that is past END. It is not
        // yet true while END is the current turn.
        return currentTurn >= turnOrder.Count;
    }

    /// <summary>
    /// hideQuickSlots goes only to the quick inventories. Panel groups and button groups are
    /// disabled the same way either way.
    /// </summary>
    public void DisableInventory(bool hideQuickSlots)
    {
        for (int i = 0; i < inventoryPanelGroups.Length; ++i)
            inventoryPanelGroups[i].DisablePuppetPickUp();

        for (int i = 0; i < quickInventories.Length; ++i)
            quickInventories[i].DisablePickUps(hideQuickSlots);

        for (int i = 0; i < inventoryButtons.Length; ++i)
            inventoryButtons[i].DisableGroup();
    }

    public void EnableInventory()
    {
        for (int i = 0; i < inventoryPanelGroups.Length; ++i)
            inventoryPanelGroups[i].EnablePuppetPickUp();

        for (int i = 0; i < quickInventories.Length; ++i)
            quickInventories[i].EnablePickUps();

        for (int i = 0; i < inventoryButtons.Length; ++i)
            inventoryButtons[i].EnableGroup();
    }

    /// <summary>
    /// Returns null when no card is set. The word getters below assume a card has been set and do
    /// not check.
    /// </summary>
    public GameObject GetCurrentWordCard()
    {
        if (currentWordCard == null)
            return null;

        return currentWordCard.gameObject;
    }

    public string[] GetCurrentWords()
    {
        return currentWordCard.GetWords();
    }

    public Word GetCurrentWord()
    {
        return currentWordCard.GetWord();
    }

    public string GetCurrentCategory()
    {
        return currentWordCard.GetCategory();
    }

    public int GetCurrentCategoryID()
    {
        return currentWordCard.GetCategoryID();
    }

    public void SetCurrentWordCard(scr_wordCard card)
    {
        currentWordCard = card;
    }

    /// <summary>
    /// The field keeps its reference after Destroy. Unity's null comparison reports a destroyed
    /// object as null, so GetCurrentWordCard returns null once the destroy takes effect.
    /// </summary>
    public void DestroyCurrentWordCard()
    {
        if (currentWordCard != null)
            Destroy(currentWordCard.gameObject);
    }

    public void ChangeToActionCam(int playerFocus)
    {
    }

    public void ChangeToActionCam(Transform focus)
    {
    }

    public void ChangeToStageCam()
    {
    }
    
    public void CloseCurtains()
    {
        curtains.Close();
    }

    public void OpenCurtains()
    {
        curtains.Open();
    }

    public void CloseStageDoors()
    {
        stageDoor.SetTrigger("Close");
    }

    public void OpenStageDoors()
    {
        scr_soundhandlerMP.Instance.sndOpenDoorActing.Play();
        stageDoor.SetTrigger("Open");
    }

    /// <summary>
    /// The curtain button is touched only while it is active in the hierarchy, which Start ensures
    /// in studio mode.
    /// </summary>
    public void DisableHudButtons()
    {
        for (int i = 0; i < hudButtons.Length; ++i)
            hudButtons[i].enabled = false;

        if (curtainButton.gameObject.activeInHierarchy)
            curtainButton.enabled = false;
    }

    public void EnableHudButtons()
    {
        for (int i = 0; i < hudButtons.Length; ++i)
            hudButtons[i].enabled = true;

        if (curtainButton.gameObject.activeInHierarchy)
            curtainButton.enabled = true;
    }

    /// <summary>
    /// Shrinks each button's parent to zero and disables the button. The shrink is a 0.3 second
    /// tween when animate is true, or immediate otherwise.
    /// </summary>
    public void HideHudButtons(bool animate = true)
    {
        for (int i = 0; i < hudButtons.Length; ++i)
        {
            hudButtons[i].enabled = false;

            if (animate)
                iTween.ScaleTo(hudButtons[i].transform.parent.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
            else
                hudButtons[i].transform.parent.localScale = Vector3.zero;
        }

        if (curtainButton.gameObject.activeInHierarchy)
        {
            curtainButton.enabled = false;

            if (animate)
                iTween.ScaleTo(curtainButton.transform.parent.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
            else
                curtainButton.transform.parent.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Only scales the parents back to full size. The buttons stay disabled until EnableHudButtons
    /// runs.
    /// </summary>
    public void ShowHudButtons()
    {
        for (int i = 0; i < hudButtons.Length; ++i)
            iTween.ScaleTo(hudButtons[i].transform.parent.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutSine));

        if (curtainButton.gameObject.activeInHierarchy)
            iTween.ScaleTo(curtainButton.transform.parent.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutSine));
    }

    /// <summary>
    /// Does nothing, not even the sound, when no puppets are active.
    /// </summary>
    public void ButtonClear()
    {
        if (scr_inventory.Instance.GetNumberOfActive() == 0)
            return;

        scr_soundhandlerMP.Instance.sndClearScene.Play();
        ClearAllPuppets();
    }

    /// <summary>
    /// Controllers are force-released before the puppets they may be holding are cleared.
    /// </summary>
    public void ClearAllPuppets(bool animate = true)
    {
        controlHandler.ForceReleaseAllControllers();
        scr_inventory.Instance.ClearAllPuppets(animate);
    }

    /// <summary>
    /// Ignored while the prompt is already showing. The prompt is loaded and instantiated once,
    /// then reused. The HUD stays disabled until the user answers: No re-enables it, and Yes
    /// returns to the menu.
    /// </summary>
    public void ReturnToMenuPrompt()
    {
        if (exitPrompt != null && exitPrompt.IsActive())
            return;

        scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
        DisableHudButtons();

        if (exitPrompt == null)
        {
            scr_exitPrompt resource = Resources.Load<scr_exitPrompt>("ExitPrompt");
            exitPrompt = Instantiate(resource, new Vector3(999, 999, 999), Quaternion.identity); //Spawn it out of view because we cant enable it before we position it due to the animation.
        }

        exitPrompt.Activate(new Vector3(0, -0.414f, 4.325f), new Vector3(0, -180, 0), ExitPromptYes, ExitPromptNo);
    }

    void ExitPromptYes()
    {
        ReturnToMenu();
    }

    void ExitPromptOutsideFaded()
    {
        outsideFade.transform.position = new Vector3(-888, -888, 888);
    }

    void ExitPromptNo()
    {
        EnableHudButtons();
    }


    public MultiplayerStates GetPreviousState()
    {
        return (MultiplayerStates)stateMachine.GetPreviousStateID();
    }

    public MultiplayerStates GetCurrentState()
    {
        return (MultiplayerStates)stateMachine.GetCurrentStateID();
    }

    public scr_players GetPlayerHandler()
    {
        return players;
    }

    public scr_audiencePlayer[] GetAudiencePlayers()
    {
        return players.GetAudiencePlayers();
    }

    /// <summary>
    /// Both fades start, but only the inside fade's completion callback goes on to ReturnToMenu.
    /// </summary>
    public void GoBackToLobby()
    {
        outsideFade.StartFadeOut();
        insideFade.StartFadeOut(FinishedLobbyFadeOut);
        scr_soundhandlerMP.Instance.snapNoMusic.TransitionTo(1f);
    }

    void FinishedLobbyFadeOut()
    {
        ReturnToMenu();
    }

    /// <summary>
    /// ReturnToMenu and RestartScene share the returningToMenu guard, so whichever starts first
    /// wins and the other call is ignored.
    /// </summary>
    public void ReturnToMenu()
    {
        if (!returningToMenu)
            StartCoroutine(DoReturnToMenu());
    }

    public void RestartScene()
    {
        if (!returningToMenu)
            StartCoroutine(DoRestartScene());
    }

    /// <summary>
    /// Sets the guard before yielding, so calls during the wait are ignored. In network mode it
    /// stops broadcasting, tells every client to disconnect, flushes each non-null connection,
    /// waits 0.1 seconds and only then shuts the server down. In every mode the menu scene is then
    /// loaded through the loading sphere on the created rig.
    /// </summary>
    IEnumerator DoReturnToMenu()
    {
        returningToMenu = true;

        if (isNetwork)
        {
            scr_puppetFeverNetwork.Instance.StopBroadcasting();
            NetworkServer.SendToAll((short)MsgTypes.CLIENT_DISCONNECT, new MsgEmpty());

            foreach (var conn in NetworkServer.connections)
            {
                if (conn == null)
                    continue;

                conn.FlushChannels();
            }

            yield return new WaitForSeconds(0.1f);
            NetworkServer.Shutdown();
        }

        loadingSphere.SetUp(puppetMasterRig.transform, puppetMasterRig.screenFade);
        loadingSphere.Initialize("s_menu");
    }

    /// <summary>
    /// Follows the same network sequence as DoReturnToMenu but without stopping the broadcast, then
    /// reloads the active scene by name.
    /// </summary>
    IEnumerator DoRestartScene()
    {
        returningToMenu = true;
        if (isNetwork)
        {
            NetworkServer.SendToAll((short)MsgTypes.CLIENT_DISCONNECT, new MsgEmpty());

            foreach (var conn in NetworkServer.connections)
            {
                if (conn == null)
                    continue;

                conn.FlushChannels();
            }

            yield return new WaitForSeconds(0.1f);
            NetworkServer.Shutdown();
        }

        string scene = SceneManager.GetActiveScene().name;
        loadingSphere.SetUp(puppetMasterRig.transform, puppetMasterRig.screenFade);
        loadingSphere.Initialize(scene);
    }

    /// <summary>
    /// -1 means no card is set.
    /// </summary>
    public int GetCurrentWordDifficulty()
    {
        if (currentWordCard == null)
            return -1;

        return currentWordCard.GetDifficulty();
    }

    public void SpawnEffect(Vector3 pos)
    {
        Instantiate(pfxSpawnPlayer, pos, Quaternion.Euler(-90, 0, 0));
    }

    public void SetTutorialToTrigger()
    {
        for (int i = 0; i < tutorial.Length; ++i)
        {
            tutorial[i].sprite = tutorialTrigger;
        }
    }

    public void SetTutorialToPuppets()
    {
        for (int i = 0; i < tutorial.Length; ++i)
        {
            tutorial[i].sprite = tutorialPuppets;
        }
    }

    public int GetCurrentTurn()
    {
        return currentTurn;
    }

    /// <summary>
    /// Valid only after SetUpGame and while GameIsOver is false, because at currentTurn equal to
    /// Count the index is out of range.
    /// </summary>
    public TurnTypes GetCurrentTurnType()
    {
        return turnOrder[currentTurn];
    }

    /// <summary>
    /// At turn 0 there is no earlier entry, so the first entry is returned instead.
    /// </summary>
    public TurnTypes GetPreviousTurnType()
    {
        if (currentTurn > 0)
            return turnOrder[currentTurn - 1];

        return turnOrder[0];
    }

    /// <summary>
    /// Returns a new array, so callers cannot change the turn order through it.
    /// </summary>
    public TurnTypes[] GetTurnList()
    {
        return turnOrder.ToArray();
    }

    /*
     * Tells the recenter to start. When it's done it will call the 'onRecenterDone' method.
     */
    public void DoRecenter(Action onRecenterDone, string nextPlayerName, bool shouldFade)
    {
        recenter.Initialize(cameraRig, insideFade, false, nextPlayerName, shouldFade, onRecenterDone, null);
    }

    public scr_recenter GetRecenter()
    {
        return recenter;
    }

    /*
     * Tells the recenter to stop doing it's job. The callback will not be called.
     */
    public void AbortRecenter()
    {
        recenter.AbortRecenter();
    }

    /**
     * Hack method due to the way the tutorial works. During the explanation of the puppet master we want to recenter the user..
     * ..However we don't want to enable the recenter control at this stage as it opens up new ways to progress in the game in ways the game can't handle.
     */
    public void EnableRecenterControls()
    {
        recenter.StartQuestRecenter(players.GetNextPuppetMaster());
    }

    public void RecenterHidePrompts()
    {
        recenter.HidePrompts();
    }

    public void DestroyPuppetMasterNameCard()
    {
        if (puppetMasterNameCard != null)
            Destroy(puppetMasterNameCard);
    }

    /// <summary>
    /// Any existing copy is destroyed first, so this field holds at most one card. If there is no
    /// puppet master, nothing replaces the old card. The copy is placed at a fixed spot, turned 180
    /// degrees, and moved with its children to layer 13.
    /// </summary>
    public void CreatePuppetMasterNameCard()
    {
        DestroyPuppetMasterNameCard();
        scr_audiencePlayer master = players.GetPuppetMaster();

        if (master != null)
        {
            Transform newNameCard = master.CreateCopyOfNameCard();
            newNameCard.position = new Vector3(0f, -0.9f, 3.8f);
            newNameCard.eulerAngles = new Vector3(0, 180, 0);
            scr_cbUtility.SetLayerRecursively(newNameCard.gameObject, 13);
            puppetMasterNameCard = newNameCard.gameObject;
        }
    }

    /// <summary>
    /// Sets background 0 through the network call when networked, and through the local call
    /// otherwise.
    /// </summary>
    public void SetDefaultBackground()
    {
        if(isNetwork)
        {
            scr_theaterBackground.Instance.SetNetworkBackground(0);
        }
        else
        {
            scr_theaterBackground.Instance.ChangeBackground(0);
        }
        
    }

    /// <summary>
    /// Resets the inventory buttons and sets both inventory sides to index 0.
    /// </summary>
    public void ResetInventory()
    {
        ResetInventoryButtons();
        scr_inventory.Instance.ChangeInventoryLeft(0);
        scr_inventory.Instance.ChangeInventoryRight(0);
    }

    public void ResetInventoryButtons()
    {
        for(int i = 0; i < inventoryButtons.Length; ++i)
        {
            inventoryButtons[i].ResetButton();
        }
    }

    /// <summary>
    /// Overwrites currentTurn without clamping and forces the state machine into the given state
    /// ID, skipping the normal transition.
    /// </summary>
    public void DEBUG_HACK_REMOVE_LATER(int state, int turn)
    {
        currentTurn = turn;
        stateMachine.ForceChangeState(state);
    }

    /// <summary>
    /// This helper and the three below it assume players.GetPuppetMaster returns a player, and none
    /// of them checks for null.
    /// </summary>
    public int GetNameCardRoundsPlayed()
    {
        scr_audiencePlayer puppetMaster = players.GetPuppetMaster();
        return puppetMaster.GetNameCardRoundsPlayed();
    }

    public void IncreaseNameCardRoundsPlayed()
    {
        scr_audiencePlayer puppetMaster = players.GetPuppetMaster();
        puppetMaster.IncreaseNameCardRoundsPlayed();
    }

    /// <summary>
    /// Returns whether the gold-card instructions have been shown to the current puppet master.
    /// </summary>
    public bool HavePickedGoldCard()
    {
        scr_audiencePlayer puppetMaster = players.GetPuppetMaster();
        return puppetMaster.HaveShownGoldCardInstructions();
    }

    public void FlagHavePickedGoldCard()
    {
        scr_audiencePlayer puppetMaster = players.GetPuppetMaster();
        puppetMaster.FlagInstructionGoldCard();
    }

    public bool PlayersFirstWordOfTheRound()
    {
        return wordsActed == 0;
    }

    /// <summary>
    /// Without intermissions the whole match counts as the first round. Otherwise turns before the
    /// first INTERMISSION entry are round one. With PLAYER_ONE, PLAYER_TWO, INTERMISSION and so on,
    /// turns 0 and 1 return true and turn 2 onward returns false.
    /// </summary>
    public bool IsFirstRound()
    {
        if (!doIntermission)
            return true;

        return currentTurn < turnOrder.IndexOf(TurnTypes.INTERMISSION);
    }

    public bool IsBotsOnlyMatch()
    {
        return botsOnly;
    }

    public bool IsExitPromptActive()
    {
        return exitPrompt != null && exitPrompt.IsActive();
    }

    public bool IsDedicatedPuppetMaster()
    {
        return isDedicatedPuppetMaster;
    }

    public bool IsReturningToMenu()
    {
        return returningToMenu;
    }

    public T GetCurrentStateMachineState<T>()
    {
        return stateMachine.GetCurrentState<T>();
    }

    /// <summary>
    /// Does nothing outside network mode. Theater studio hosts through StartHosting(1) without
    /// discovery, and every other mode hosts with discovery.
    /// </summary>
    public void StartBroadcastingGame()
    {
        if (!IsStudio())
        {
            if (isNetwork)
                scr_puppetFeverNetwork.Instance.StartHostingAndDiscovery();
        }
        else
        {
            StudioType studio = (StudioType)PlayerPrefs.GetInt("PuppetFever-studio-type", 0);

            if (studio == StudioType.THEATER)
            {
                if (isNetwork)
                    scr_puppetFeverNetwork.Instance.StartHosting(1);
            }
            else
            {
                if (isNetwork)
                    scr_puppetFeverNetwork.Instance.StartHostingAndDiscovery();
            }
        }
    }

    /// <summary>
    /// Built for one connection and sent only to it. Word and round counts are sent as bytes, so
    /// only 0 to 255 arrive unchanged. The hangman input and penalty values are sent in every mode
    /// and hold their defaults outside hangman.
    /// </summary>
    public void SendGameSettings(NetworkConnection connection)
    {
        if (!isNetwork)
            return;

        MsgGameSettings settings = new MsgGameSettings();
        settings.dedicatedPuppetMaster = isDedicatedPuppetMaster;
        settings.wordDuration = wordDuration;
        settings.wordsPerTurn = (byte)wordsBeforeSwitch;
        settings.numberOfRounds = (byte)numberOfActsPerPlayer;
        settings.gameMode = (byte)gameMode;
        settings.inputType = (byte)hangmanInput;
        settings.timeAttackPenalty = hangmanTimePenalty;

        NetworkServer.SendToClient(connection.connectionId, (short)MsgTypes.GameSettings, settings);
    }

    void OnPlayerConnectedToServer(NetworkConnection connection)
    {
        SendGameSettings(connection);
    }

    public bool IsPuppetFever()
    {
        return gameMode == GameModes.PUPPET_FEVER;
    }

    public bool IsHangman()
    {
        return gameMode == GameModes.HANGMAN;
    }

    public bool IsStudio()
    {
        return gameMode == GameModes.STUDIO;
    }

    public InputType GetHangmanInputType()
    {
        return hangmanInput;
    }

    public bool HangmanInputIsVoice()
    {
        return hangmanInput == InputType.VOICE;
    }

    public bool HangmanUseGoldWords()
    {
        return hangmanUseGoldWords;
    }

    public bool HangmanHaveTimePenalty()
    {
        return hangmanTimePenalty;
    }

    /// <summary>
    /// This getter and the two after it return 0 outside hangman mode, where hangmanState is never
    /// created. The two getters after those do not check and need hangman mode.
    /// </summary>
    public int GetHangmanScore()
    {
        if (hangmanState == null)
            return 0;

        return hangmanState.GetPoints();
    }

    public int GetHangmanWordsCompleted()
    {
        if (hangmanState == null)
            return 0;

        return hangmanState.GetWordsCompleted();
    }

    public int GetHangmanGoldWordsCompleted()
    {
        if (hangmanState == null)
            return 0;

        return hangmanState.GetGoldWordsCompleted();
    }

    public bool GetHangmanSkippedLastWord()
    {
        return hangmanState.DidSkipLastWord();
    }

    public scr_mp_state_hangman.HangmanScore GetHangmanScorePackage()
    {
        return hangmanState.GetHangmanScoring();
    }

    #endregion
    #region EVENTS_AND_DELEGATES

    /// <summary>
    /// Most of these events are raised by OnStateChange or by the relay methods, and only when they
    /// have subscribers.
    /// </summary>
    public event Action<int, GuessResult> onPlayerFinishedGuessing;

    public event Action onActingEnd;

    public event Action onCategoryRevealed;

    public event Action<Camera> onChangeCamera;

    public event Action onTimeOut;

    public event Action onGameIsOver;

    public event Action onIntermissionStart;

    public event Action onActingStart;

    /// <summary>
    /// Raised when the acting state reports that the word card was picked up, passing the
    /// controller that took it. onHandingOutScoreAborted is raised when that handoff is aborted.
    /// </summary>
    public event Action<scr_controller> onHandingOutScoreStart;
    public event Action onHandingOutScoreAborted;
    public event Action onNewTurn;
    public event Action onNewRound;
    public event Action onLobbyDone;
    public event Action<MultiplayerStates> onSwitchState;

    #endregion
}
