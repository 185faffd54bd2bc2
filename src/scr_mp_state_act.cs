/*
 * Runs the acting phase of a multiplayer charades round. One player arranges puppets while the
 * audience waits to guess. Enter resets per-word flags and schedules SetUpGuessing, which later
 * creates the guess input and subscribes to its events. Update advances the acting timer, lights,
 * category reveal and fever effect only while nobody is guessing. The guess callbacks pause or
 * resume play and start the correct, wrong or skip coroutines. Those coroutines set finishedActing
 * and shouldSwitch, which CheckTransitions reads to choose between TIME_OUT, PICK_WORD and
 * SWITCH_STATE.
 */
using System;
using Cyrobex.Multiplayer;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class scr_mp_state_act : scr_multiplayerState
{
    /// <summary>
    /// Set in OnGuessOver and read afterwards by DoCorrectAnswer and DoWrongAnswer, which run as
    /// coroutines after the callback has returned.
    /// </summary>
    private scr_audiencePlayer guessingPlayer;
    private scr_judgementButton correctButton;
    private scr_judgementButton wrongButton;
    /// <summary>
    /// Seconds of acting time counted so far. It only grows while timerStarted is set and no guess,
    /// skip, exit prompt or tutorial is active. CheckTransitions compares it to wordDuration.
    /// </summary>
    private float actTimer;
    private float guessTimer;
    private bool timerStarted;
    /// <summary>
    /// Set while someone holds the word card. Update stops the acting timer while it is set, and
    /// OnTriggeredGuess and DoSkipWord(scr_button) ignore new requests.
    /// </summary>
    private bool playerIsGuessing;
    private bool isJudged;
    /// <summary>
    /// Set at the end of the skip or correct-answer coroutine. CheckTransitions leaves the state
    /// only after this is set.
    /// </summary>
    private bool finishedActing;
    /// <summary>
    /// Result of multiplayer.IncreaseWordsActed. When set, the word ends in SWITCH_STATE instead of
    /// PICK_WORD.
    /// </summary>
    private bool shouldSwitch;
    private bool skippedWord;
    private bool haveStopped;
    private bool pickedPlayer;
    private bool stoppedThisFrame;
    private bool shownCategory;
    private bool startedFeverEffect;
    private bool feverEffectSecondGear;
    private bool shouldShowInstructions;
    private bool haveShownGuessInstructions;
    private bool instructionsInputTimerStarted;
    /// <summary>
    /// Blocks every transition except TIME_OUT until OnMsgClientReady sets it. Offline games set it
    /// in Enter straight away.
    /// </summary>
    private bool clientIsReady;
    private float instructionInputTimer;
    /// <summary>
    /// Holds the running music-unpause coroutine so that OnGuessAborted can stop it before starting
    /// a new one.
    /// </summary>
    private IEnumerator unpauseMusic;
    private scr_baseGuessInput guessInput;
    private scr_lightFrameMobile lightFrame;
    private scr_fever_effect feverEffect;
    private scr_instructionPanel instructionInventory;
    private scr_instructionPanel instructionInput;
    private scr_instructionPanel instructionGuessingOne;
    private scr_instructionPanel instructionGuessingTwo;
    private Transform scorePointStandard;
    private Transform scorePointGold;

    /// <summary>
    /// Raised with the guesser's couch index and the result of each finished guess, whether correct
    /// or wrong.
    /// </summary>
    public event Action<int, GuessResult> onPlayerFinishedGuessing;

    public event Action onActingEnd;

    /// <summary>
    /// Raised at most once per word, when the acting timer reaches 22.5% of wordDuration.
    /// </summary>
    public event Action onCategoryRevealed;

    public event Action<scr_controller> onWordCardPickedUp;

    public event Action onWordCardAborted;

    /// <summary>
    /// Creates the gold and normal score point objects once and parks them at (-999, 999, 999), out
    /// of view. DoCorrectAnswer attaches one of them to the guesser's hand and parks it again
    /// afterwards.
    /// </summary>
    public scr_mp_state_act(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
        feverEffect = FindObjectOfType<scr_fever_effect>();
        var prefabScorePointNormal = Resources.Load<GameObject>("ScorePointNormal");
        var prefabScorePointGold = Resources.Load<GameObject>("ScorePointGold");
        scorePointStandard = Instantiate(prefabScorePointNormal, new Vector3(-999, 999, 999), Quaternion.identity)
            .transform;
        scorePointGold = Instantiate(prefabScorePointGold, new Vector3(-999, 999, 999), Quaternion.identity).transform;
        lightFrame = FindObjectOfType<scr_lightFrameMobile>();
        lightFrame.transform.eulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Resets every per-word flag so that a re-entered state starts clean. The tutorial panels show
    /// only in the first three name-card rounds, counted from 0 to 2.
    /// </summary>
    public override void Enter()
    {
        actTimer = 0f;
        timerStarted = false;
        playerIsGuessing = false;
        isJudged = false;
        finishedActing = false;
        shouldSwitch = false;
        skippedWord = false;
        haveStopped = false;
        pickedPlayer = false;
        stoppedThisFrame = false;
        shownCategory = false;
        startedFeverEffect = false;
        feverEffectSecondGear = false;
        haveShownGuessInstructions = false;
        instructionsInputTimerStarted = false;
        instructionInputTimer = 0f;

        // In network games the state waits for a client-ready message before it can move to
        // PICK_WORD or SWITCH_STATE.
        if (multiplayer.isNetwork)
        {
            clientIsReady = false;
        }
        else
        {
            clientIsReady = true;
        }


        shouldShowInstructions = multiplayer.GetNameCardRoundsPlayed() <= 2;
        multiplayer.SetTutorialToPuppets();

        lightFrame.ResetLights();

        // Guess input is built one to two seconds later. Until then guessInput is null and Update
        // skips it.
        StartCoroutine(SetUpGuessing());

        // Dropping the first puppet starts the acting timer. Exit removes this handler so that
        // repeated entries do not stack subscriptions.
        multiplayer.controlHandler.onDroppedPuppetOnPlane += OnDroppedPuppetOnPlane;
        if (multiplayer.IsFirstRound() && multiplayer.PlayersFirstWordOfTheRound() && !multiplayer.IsBotsOnlyMatch())
        {
        }

        base.Enter();
    }

    /// <summary>
    /// Waits one second, then shows at most one tutorial panel for the player's first word. Round 0
    /// shows the quick slot panel, round 1 the inventory panel and round 2 the input panel. After
    /// one more second it builds the gamepad or no-input guess handler and hooks its three events.
    /// </summary>
    private IEnumerator SetUpGuessing()
    {
        yield return new WaitForSeconds(1f);


        if (shouldShowInstructions && multiplayer.PlayersFirstWordOfTheRound())

        {
            if (multiplayer.GetNameCardRoundsPlayed() == 0)
            {
                // The inventory pickup handler hides this panel. In round 1 a panel change also
                // hides it.
                instructionInventory = scr_instructionsHandler.ShowInstruction(InstructionID.QUICK_SLOT,
                    new Vector3(-0.011f, -1.349f, 4.400f), new Vector3(38.7f, -180, 00), 0f);
                scr_inventory.Instance.onPickedUpPuppetFromInventory += OnPickedUpPuppetFromInventory;
            }
            else if (multiplayer.GetNameCardRoundsPlayed() == 1)
            {
                instructionInventory = scr_instructionsHandler.ShowInstruction(InstructionID.INVENTORY,
                    new Vector3(0.396f, -0.933f, 4.101f), new Vector3(0f, -180, 00), 0f);
                scr_inventory.Instance.onPickedUpPuppetFromInventory += OnPickedUpPuppetFromInventory;
                scr_inventory.Instance.onChangedPanel += OnChangedInventoryPanel;
            }
            else if (multiplayer.GetNameCardRoundsPlayed() == 2)
            {
                // This panel is hidden two seconds after the first puppet pickup, counted in
                // Update through instructionsInputTimerStarted.
                instructionInput = scr_instructionsHandler.ShowInstruction(InstructionID.INPUT,
                    new Vector3(0f, -0.363f, 4.018f), new Vector3(-5.5f, -180, 00), 0f);
                scr_inventory.Instance.onPickedUpPuppetFromInventory += OnPickedUpPuppetFromInventory;
            }
        }


        yield return new WaitForSeconds(1f);

        switch (multiplayer.guessInput)
        {
            case GuessInputType.GAMEPADS:
                guessInput = new scr_guessInputGamepad(multiplayer);
                break;
            case GuessInputType.NO_INPUT:
                guessInput = new scr_guessInputNoControls(multiplayer);
                break;
        }

        guessInput.onTriggeredGuess += OnTriggeredGuess;
        guessInput.onGuessingOver += OnGuessOver;
        guessInput.onGuessAborted += OnGuessAborted;
    }

    /// <summary>
    /// Fires once. It unsubscribes itself and the pickup handler, so a later pickup does not touch
    /// the panel again.
    /// </summary>
    private void OnChangedInventoryPanel()
    {
        if (instructionInventory != null)
        {
            instructionInventory.Hide();
        }

        scr_inventory.Instance.onPickedUpPuppetFromInventory -= OnPickedUpPuppetFromInventory;
        scr_inventory.Instance.onChangedPanel -= OnChangedInventoryPanel;
    }

    /// <summary>
    /// For the input panel it starts the two-second countdown instead of hiding the panel at once.
    /// Both inventory subscriptions are then removed.
    /// </summary>
    private void OnPickedUpPuppetFromInventory(int puppetID)
    {
        if (instructionInventory != null)
        {
            instructionInventory.Hide();
        }


        if (instructionInput != null)
        {
            instructionsInputTimerStarted = true;
        }

        scr_inventory.Instance.onPickedUpPuppetFromInventory -= OnPickedUpPuppetFromInventory;
        scr_inventory.Instance.onChangedPanel -= OnChangedInventoryPanel;
    }

    /// <summary>
    /// Undoes what OnTriggeredGuess disabled: inventory, controllers, HUD buttons, camera and
    /// music. Clearing playerIsGuessing lets the acting timer run again.
    /// </summary>
    private void OnGuessAborted()
    {
        playerIsGuessing = false;


        multiplayer.EnableInventory();
        multiplayer.controlHandler.EnableControllers();
        multiplayer.ChangeToStageCam();
        multiplayer.controlHandler.SetControllersState(ControllerStates.PUPPETS);
        multiplayer.EnableHudButtons();

        if (instructionGuessingTwo != null)
        {
            instructionGuessingTwo.Hide();
        }

        // Stops an earlier unpause coroutine that may still be running, so two of them never fade
        // the music at the same time.
        if (unpauseMusic != null)
            StopCoroutine(unpauseMusic);
        unpauseMusic = scr_soundhandlerMP.Instance.UnpauseCurrentActMusic();
        StartCoroutine(unpauseMusic);
        feverEffect.ResumeEffect();

        if (onWordCardAborted != null)
        {
            onWordCardAborted();
        }
    }

    /// <summary>
    /// Ignored unless a guess is in progress. A correct guess keeps playerIsGuessing set for the
    /// rest of the word, which freezes the timer and blocks further guesses. A wrong guess clears
    /// it: after DoWrongAnswer for gamepads, at once otherwise.
    /// </summary>
    private void OnGuessOver(bool correct, scr_audiencePlayer player)
    {
        if (!playerIsGuessing)
        {
            return;
        }

        if (multiplayer.isNetwork)
        {
            MsgIndex msgIndex = new MsgIndex();
            msgIndex.index = (byte)player.index;
            // Broadcasts message 4035 with the guesser's index. The cast to byte keeps only the
            // low 8 bits of the index.
            NetworkServer.SendToAll(4035, msgIndex);
        }

        guessingPlayer = player;
        if (instructionGuessingTwo != null)
            instructionGuessingTwo.Hide();

        if (correct)
        {

            StartCoroutine(DoCorrectAnswer());

            if (onPlayerFinishedGuessing != null)
            {
                onPlayerFinishedGuessing(player.GetCouchIndex(), GuessResult.CORRECT);
            }

            feverEffect.StopEffect();
        }
        else
        {
            // Gamepad guesses play the wrong-answer animation first. The no-input path restores
            // play in this same call.
            if (multiplayer.guessInput == GuessInputType.GAMEPADS)
            {
                StartCoroutine(DoWrongAnswer());
            }
            else
            {
                multiplayer.EnableInventory();
                multiplayer.controlHandler.EnableControllers();
                unpauseMusic = scr_soundhandlerMP.Instance.UnpauseCurrentActMusic();
                StartCoroutine(unpauseMusic);
                feverEffect.ResumeEffect();
                playerIsGuessing = false;
            }

            if (onPlayerFinishedGuessing != null)
            {
                onPlayerFinishedGuessing(player.GetCouchIndex(), GuessResult.WRONG);
            }
        }
    }


    /// <summary>
    /// Starts a guess when a controller picks up the word card. It pauses the fever effect and
    /// music, locks the inventory and controllers, and hides any tutorial panel tied to picking
    /// puppets. A second trigger during a guess returns early.
    /// </summary>
    private void OnTriggeredGuess(GuessInputType inputType, scr_controller activeController)
    {
        if (playerIsGuessing)
        {
            return;
        }

        feverEffect.PauseEffect();
        multiplayer.DisableHudButtons();

        if (instructionInventory != null)
        {
            instructionInventory.Hide();
            instructionInventory = null;
            scr_inventory.Instance.onPickedUpPuppetFromInventory -= OnPickedUpPuppetFromInventory;
            scr_inventory.Instance.onChangedPanel -= OnChangedInventoryPanel;
        }

        if (instructionInput != null)
        {
            instructionInput.Hide();
            instructionInput = null;
            scr_inventory.Instance.onPickedUpPuppetFromInventory -= OnPickedUpPuppetFromInventory;
        }

        if (instructionGuessingOne != null && instructionGuessingOne.IsActive())
        {
            instructionGuessingOne.Hide();
        }

        // The second scoring hint appears only on the very first word of name-card round 0, the
        // round in which Update shows the first hint after 15 seconds.
        if (multiplayer.GetNameCardRoundsPlayed() == 0 && multiplayer.PlayersFirstWordOfTheRound())
        {
            instructionGuessingTwo = scr_instructionsHandler.ShowInstruction(InstructionID.GIVE_SCORE_PART_2,
                new Vector3(0f, -0.888f, 4.02f), new Vector3(16.335f, -180f, 0f), 0.2f);
        }

        scr_soundhandlerMP.Instance.PauseCurrentActMusic();
        multiplayer.DisableInventory(false);
        multiplayer.controlHandler.DisableControllers(false);

        playerIsGuessing = true;
        if (onWordCardPickedUp != null)
        {
            onWordCardPickedUp(activeController);
        }
    }


    /// <summary>
    /// Ignored during a guess. Otherwise skippedWord stops the acting timer in Update, and the
    /// coroutine ends the word.
    /// </summary>
    private void DoSkipWord(scr_button button)
    {
        if (playerIsGuessing)
        {
            return;
        }

        skippedWord = true;
        StartCoroutine(DoSkipWord());
    }

    /// <summary>
    /// The first drop starts the timer and broadcasts message 4005 with the word duration. Later
    /// drops only set timerStarted again. The duration arrives intact only if it fits in a byte.
    /// </summary>
    private void OnDroppedPuppetOnPlane(scr_controller controller, scr_puppetGroup puppet)
    {
        if (!timerStarted && multiplayer.isNetwork)
        {
            MSgStartTimer startTimeMsg = new MSgStartTimer();
            startTimeMsg.time = (byte)multiplayer.wordDuration;
            NetworkServer.SendToAll(4005, startTimeMsg);
        }

        timerStarted = true;
    }

    public override void Update()
    {
        if (guessInput != null)
        {
            guessInput.Update();
        }

        // The counter runs only after the input tutorial's pickup. At 2 seconds or more the panel
        // is hidden and the counter stops.
        if (instructionsInputTimerStarted)
        {
            instructionInputTimer += Time.deltaTime;

            if (instructionInputTimer >= 2)
            {
                if (instructionInput != null)
                {
                    instructionInput.Hide();
                    instructionInput = null;
                    instructionsInputTimerStarted = false;
                }
            }
        }


        // Tutorial games never advance actTimer, so they cannot reach TIME_OUT.
        if (timerStarted && !playerIsGuessing && !skippedWord && !multiplayer.IsExitPromptActive() && !multiplayer.isTutorial)
        {
            actTimer += Time.deltaTime;
            // Fraction of the word time used. With wordDuration 90 and actTimer 20.25 it is 0.225,
            // the point at which the category is revealed.
            var normTimesComplete = actTimer / multiplayer.wordDuration;
            lightFrame.UpdateLights(normTimesComplete);

            if (!shownCategory && normTimesComplete >= 0.225f)
            {
                shownCategory = true;
                if (onCategoryRevealed != null)
                {
                    onCategoryRevealed.Invoke();
                }

                if (multiplayer.isNetwork)
                {
                    // Clients receive message 4010 so they can reveal the category at the same
                    // time.
                    NetworkServer.SendToAll(4010, new MsgFlag());
                }
            }

            if (!haveShownGuessInstructions && actTimer >= 15)
            {
                if (multiplayer.GetNameCardRoundsPlayed() == 0 && multiplayer.PlayersFirstWordOfTheRound())
                {
                    instructionGuessingOne = scr_instructionsHandler.ShowInstruction(InstructionID.GIVE_SCORE_PART_1,
                        new Vector3(0f, -0.879f, 4.08f), new Vector3(14.32f, -180, 0f), 0f);
                }

                haveShownGuessInstructions = true;
            }

            // Two fever stages. With wordDuration 90 the first starts at 60 s and the second at 82
            // s. The else-if is reached past wordDuration - 30 only once the first stage has
            // started, so the second stage never comes first and never in the same frame.
            if (!startedFeverEffect && actTimer >= multiplayer.wordDuration - 30)
            {
                if (!startedFeverEffect)
                {
                    feverEffect.ActivateEffect();
                    startedFeverEffect = true;
                }
            }
            else if (!feverEffectSecondGear && actTimer >= multiplayer.wordDuration - 8)
            {
                if (!feverEffectSecondGear)
                {
                    feverEffect.GoToSecondGear();
                    feverEffectSecondGear = true;
                }
            }
        }

        base.Update();
    }

    /// <summary>
    /// TIME_OUT is checked first, so it applies even before the client is ready. After that,
    /// finishedActing picks SWITCH_STATE when shouldSwitch is set and PICK_WORD otherwise. In the
    /// tutorial, a finished word list loads the menu scene instead of PICK_WORD.
    /// </summary>
    public override int CheckTransitions()
    {
        if (actTimer >= multiplayer.wordDuration)
        {
            return (int)scr_multiplayer.MultiplayerStates.TIME_OUT;
        }

        if (!clientIsReady)
        {
            return base.CheckTransitions();
        }


        if (finishedActing)
        {
            if (!shouldSwitch)
            {
                if (multiplayer.isTutorial)
                {
                    var tutorialWords = FindObjectOfType<scr_tutorialCategories>();
                    if (tutorialWords.IsOutOfWords())
                    {
                        SceneManager.LoadScene("s_menu");
                    }
                    else
                    {
                        return (int)scr_multiplayer.MultiplayerStates.PICK_WORD;
                    }
                }
                else
                {
                    return (int)scr_multiplayer.MultiplayerStates.PICK_WORD;
                }
            }
            else
            {
                return (int)scr_multiplayer.MultiplayerStates.SWITCH_STATE;
            }
        }


        return base.CheckTransitions();
    }

    /// <summary>
    /// Removes the handlers added in Enter and SetUpGuessing and hides all four tutorial panels.
    /// guessInput must exist by now, because it is disposed without a check.
    /// </summary>
    public override void Exit()
    {
        multiplayer.controlHandler.onDroppedPuppetOnPlane -= OnDroppedPuppetOnPlane;
        scr_inventory.Instance.onPickedUpPuppetFromInventory -= OnPickedUpPuppetFromInventory;


        if (instructionInventory != null)
        {
            instructionInventory.Hide();
            instructionInventory = null;
        }

        if (instructionInput != null)
        {
            instructionInput.Hide();
            instructionInput = null;
        }

        if (instructionGuessingOne != null)
        {
            instructionGuessingOne.Hide();
            instructionGuessingOne = null;
        }

        if (instructionGuessingTwo != null)
        {
            instructionGuessingTwo.Hide();
            instructionGuessingTwo = null;
        }

        guessInput.Dispose();

        base.Exit();
    }

    /// <summary>
    /// Ends the word without a score. The photo is taken with -1 as the guesser and false for
    /// correct. The word card is destroyed behind closed curtains, and after 1.5 s the puppets are
    /// cleared. IncreaseWordsActed then decides whether the curtains reopen for another word (1 s
    /// wait) or the state switches (0.25 s wait).
    /// </summary>
    private IEnumerator DoSkipWord()
    {
        scr_soundhandlerMP.Instance.sndDrumHit.Play();
        scr_soundhandlerMP.Instance.SkipWord(1.5f);
        scr_soundhandlerMP.Instance.sndTimeRunningOut.Stop();
        scr_soundhandlerMP.Instance.sndTimesRunningOutSteam.Stop();

        multiplayer.screenshotHandler.TakePhoto(multiplayer.GetCurrentWords()[0],
            multiplayer.GetPlayerHandler().GetPuppetMaster().index, -1, false,
            multiplayer.GetCurrentWordDifficulty() >= 2);


        multiplayer.CloseCurtains();

        Destroy(multiplayer.GetCurrentWordCard().gameObject);

        multiplayer.controlHandler.SetControllersState(ControllerStates.PICKING_WORD);
        yield return new WaitForSeconds(1.5f);


        multiplayer.ClearAllPuppets(false);

        shouldSwitch = multiplayer.IncreaseWordsActed();

        if (!shouldSwitch)
        {
            multiplayer.OpenCurtains();

            scr_soundhandlerMP.Instance.NewRound(1f);

            yield return new WaitForSeconds(1f);
        }
        else
        {
            yield return new WaitForSeconds(0.25f);
        }

        multiplayer.controlHandler.EnableControllers();

        finishedActing = true;
    }

    /// <summary>
    /// Plays the correct-answer sequence, scores it and finishes the word. Without a switch, the
    /// waits add up to about 6.6 s: 0.5 + 1.25 + 1.65 + 0.1 + 1.0 + 0.5 + 1.6. With a switch they
    /// add up to 6.2 s, plus one frame in either case.
    /// </summary>
    private IEnumerator DoCorrectAnswer()
    {
        lightFrame.GetPointAnimation();

        var players = multiplayer.GetPlayerHandler();
        scr_soundhandlerMP.Instance.sndTimeRunningOut.Stop();
        scr_soundhandlerMP.Instance.sndTimesRunningOutSteam.Stop();
        scr_soundhandlerMP.Instance.Correct(1.9f, 3f, 0f);

        guessingPlayer.avatar.GuessCorrect();

        var difficulty = multiplayer.GetCurrentWordDifficulty();

        multiplayer.GetCurrentWordCard().SetActive(false);


        // A difficulty of 2 or more counts as a gold word. It uses the gold score point here and
        // sets the gold flag for the photo and the score.
        if (difficulty >= 2)
        {
            scorePointGold.transform.parent = guessingPlayer.avatar.CardGrabPoint;
            scorePointGold.transform.localPosition = new Vector3(0.214f, -0.021f, -0.006f);
            scorePointGold.transform.localEulerAngles = new Vector3(-100f, -238f, -300f);
        }
        else
        {
            scorePointStandard.transform.parent = guessingPlayer.avatar.CardGrabPoint;
            scorePointStandard.transform.localPosition = new Vector3(0.214f, -0.021f, -0.006f);
            scorePointStandard.transform.localEulerAngles = new Vector3(-100f, -238f, -300f);
        }


        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(1.25f);


        // Both score points are parked, whichever one was shown, so neither stays attached to an
        // avatar.
        scorePointGold.parent = null;
        scorePointGold.position = new Vector3(-999, -999, 888);

        scorePointStandard.parent = null;
        scorePointStandard.position = new Vector3(-999, -999, 888);

        yield return new WaitForSeconds(1.65f);
        multiplayer.screenshotHandler.TakePhoto(multiplayer.GetCurrentWords()[0],
            players.GetPuppetMaster().index, guessingPlayer.index, true, difficulty >= 2);
        yield return new WaitForSeconds(0.1f);

        multiplayer.ClearAllPuppets(false);
        scr_soundhandlerMP.Instance.ClearScene();

        // With a regular puppet master, the puppet master receives the gold or normal point and
        // the guesser a normal point. With a dedicated puppet master, the guesser receives both
        // calls, each with the second flag set to true.
        if (!multiplayer.IsDedicatedPuppetMaster())
        {
            var isGold = multiplayer.GetCurrentWordDifficulty() >= 2;

            // Aumenta os pontos do puppeteer
            players.GetPuppetMaster().IncreaseScore(isGold, false);

            // Aumenta os pontos do audience
            guessingPlayer.IncreaseScore(false, false);
        }
        else
        {
            var isGold = multiplayer.GetCurrentWordDifficulty() >= 2;

            guessingPlayer.IncreaseScore(isGold, true);
            guessingPlayer.IncreaseScore(false, true);
        }

        multiplayer.ChangeToStageCam();
        multiplayer.CloseCurtains();

        yield return new WaitForSeconds(1.0f);

        // Every audience member except the guesser is set back to the watch animation.
        var audiences = players.GetAudiencePlayers();
        for (int i = 0; i < audiences.Length; i++)
        {
            if (audiences[i] != guessingPlayer)
            {
                audiences[i].avatar.characterAnimator.SetTrigger("watch");
            }
        }

        if (onActingEnd != null)
        {
            onActingEnd();
        }

        multiplayer.controlHandler.SetControllersState(ControllerStates.PICKING_WORD);

        // A true result means the name-card round is over. The stage doors then close and the
        // round counter increases, instead of the curtains reopening for a new word.
        shouldSwitch = multiplayer.IncreaseWordsActed();

        if (!shouldSwitch)
        {
            if (multiplayer.isNetwork)
            {
                NetworkServer.SendToAll(4055, new MsgEmpty());
            }

            yield return new WaitForSeconds(0.5f);
            multiplayer.SetDefaultBackground();
            multiplayer.OpenCurtains();

            scr_soundhandlerMP.Instance.NewRound(1f);

            yield return new WaitForSeconds(1.6f);
        }
        else
        {
            if (multiplayer.isNetwork)
            {
                NetworkServer.SendToAll(4050, new MsgEmpty());
            }

            multiplayer.IncreaseNameCardRoundsPlayed();
            multiplayer.SetDefaultBackground();
            scr_inventory.Instance.HideInventoryGroups();
            multiplayer.HideHudButtons(true);

            scr_soundhandlerMP.Instance.sndCloseDoorActing.Play();

            yield return new WaitForSeconds(0.2f);

            multiplayer.CloseStageDoors();
            yield return new WaitForSeconds(1.5f);
        }

        yield return null;

        multiplayer.controlHandler.EnableControllers();

        // Set only after the doors or curtains have finished, so CheckTransitions cannot leave in
        // the middle of the animation. Clients are told through message 4065.
        finishedActing = true;

        if (multiplayer.isNetwork)
        {
            NetworkServer.SendToAll(4065, new MsgEmpty());
        }
    }

    /// <summary>
    /// Plays the wrong-answer reaction, then after about 1.25 s restores music, fever effect,
    /// controllers, inventory and the stage camera. playerIsGuessing is cleared one frame later, so
    /// no new guess can start while the reaction is still playing.
    /// </summary>
    private IEnumerator DoWrongAnswer()
    {
        scr_soundhandlerMP.Instance.InCorrect();

        yield return new WaitForSeconds(0.25f);

        guessingPlayer.avatar.GuessInCorrect();

        var playerHandler = multiplayer.GetPlayerHandler();
        playerHandler.SetLookAtTarget(null);
        playerHandler.PlayMakeReadyToGuess(guessingPlayer.index, 0.15f);

        yield return new WaitForSeconds(1f);

        guessingPlayer.avatar.MakeReadyToGuess();

        scr_soundhandlerMP.Instance.ResumeRound();
        unpauseMusic = scr_soundhandlerMP.Instance.UnpauseCurrentActMusic();
        StartCoroutine(unpauseMusic);
        feverEffect.ResumeEffect();
        multiplayer.controlHandler.EnableControllers();
        multiplayer.EnableInventory();
        multiplayer.ChangeToStageCam();

        yield return null;

        isJudged = false;
        playerIsGuessing = false;
    }

    /// <summary>
    /// Turns off every puppet that the inventory reports as active. ShowAllActivePuppets below
    /// reverses this.
    /// </summary>
    private void HideAllActivePuppets()
    {
        var activePuppets = scr_inventory.Instance.GetActivePuppets();

        for (int i = 0; i < activePuppets.Length; i++)
        {
            activePuppets[i].gameObject.SetActive(false);
        }
    }

    private void ShowAllActivePuppets()
    {
        var activePuppets = scr_inventory.Instance.GetActivePuppets();

        for (int i = 0; i < activePuppets.Length; i++)
        {
            activePuppets[i].gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Network handler that unblocks the PICK_WORD and SWITCH_STATE transitions in
    /// CheckTransitions.
    /// </summary>
    public void OnMsgClientReady(NetworkMessage msg)
    {
        clientIsReady = true;
    }
}
