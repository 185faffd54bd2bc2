/*
 * Runs the word-picking phase of a multiplayer round: after a staged intro it spawns word cards in
 * front of the card machine, lets a controller grab one and drop it into the machine, then hands
 * over to the acting state. Enter resets the round's flags, subscribes to controller pick-up and
 * release events and starts TransitionInSelection, which builds the cards and makes them pickable
 * only at its end. While a card is held, Update and the release handler both test its distance to
 * the machine anchor; a hit locks the choice, and Update then runs two timed phases, InsertCard
 * and a one-second delay, before CheckTransitions moves on. DoReroll replaces the cards on
 * request, and in networked matches each card gets a server-spawned twin and the switch waits for
 * a client acknowledgement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class scr_mp_state_pickWord : scr_multiplayerState {
    /// <summary>
    /// Z depth of the front card; the second card sits at 4.098 (CARD_START_Z - 0.002), so the two
    /// cards never share a depth.
    /// </summary>
    private const float CARD_START_Z = 4.1f;
    /// <summary>
    /// Message type sent to all clients with the chosen category and word ID once the post-insert
    /// delay ends.
    /// </summary>
    private const short WORD_MSG_TYPE = 3005;

    private scr_categories categories;
    private scr_tutorialCategories tutorialCategories;

    private scr_controlHandler controlHandler;

    /// <summary>
    /// Words offered this round, index-aligned with selectionCards, startPositions and
    /// networkedCards.
    /// </summary>
    private Word[] wordSelection;
    private scr_wordCard[] selectionCards;

    private Transform cardContainer;
    private scr_cardFrame[] cardLookAtObjects;

    /// <summary>
    /// Index into selectionCards of the card in hand, or -1 when none is held; pick-up is refused
    /// while it is 0 or more.
    /// </summary>
    private int heldIndex = -1;
    private scr_button rerollButton, loadedReroll;
    
    /// <summary>
    /// Makes the card machine's "Raise" trigger fire only on the first pick-up of a round.
    /// </summary>
    private bool firstPickUp = true;

    /// <summary>
    /// Hand holding the card; Hand.NONE turns off the per-frame insert check in Update.
    /// </summary>
    private Hand activeHand;

    private scr_instructionPanel instructionPickWordCard;
    private scr_instructionPanel instructionGoldCardOne;
    private scr_instructionPanel instructionGoldCardTwo;

    private bool isFinished;
    private bool isTransitioning;
    private bool isDelayingSwitch;
    private bool isRerolling;
    /// <summary>
    /// Cleared only at the start of a new turn in TransitionInSelection, so a gold pick keeps being
    /// passed to GetWordSelection for the rest of that turn.
    /// </summary>
    private bool havePickedGoldCard;

    /// <summary>
    /// Index of the card that went into the machine; valid only once insertedCard is true.
    /// </summary>
    private int usedIndex;   
    /// <summary>
    /// Rerolls done this round; at 2 the reroll button is shrunk away and not re-enabled.
    /// </summary>
    private int rerollAmount = 0;
    /// <summary>
    /// Not reset in Enter, so it carries across rounds and cycles 0, 1, 2, 0 to show the three
    /// guessing instructions in turn.
    /// </summary>
    private int nextGuessInstruction;

    private bool insertedCard;
    /// <summary>
    /// Shared by both timed phases in Update: 0.05 s before InsertCard, then, after InsertCard sets
    /// it back to 0, one second before finishing.
    /// </summary>
    private float timer;

    private GameObject networkCardObject;
    private GameObject[] networkedCards;
    
    /// <summary>
    /// Holds CheckTransitions back in networked matches until ReceivedOkFromClient clears it.
    /// </summary>
    private bool waitForNetworkResponse;

    /// <summary>
    /// Looks up scene objects and loads prefabs once, so the scene objects must already exist when
    /// the state is built.
    /// </summary>
    public scr_mp_state_pickWord(scr_multiplayer multiplayer, int stateID) : base(multiplayer, stateID) {
        categories = GameObject.FindObjectOfType<scr_categories>();
        tutorialCategories = GameObject.FindObjectOfType<scr_tutorialCategories>();
        controlHandler = GameObject.FindObjectOfType<scr_controlHandler>();

        loadedReroll = Resources.Load<scr_button>("Reroll Button");

        // The networked card prefab is needed only in networked matches; networkedCards code below
        // runs under the same isNetwork check.
        if(multiplayer.isNetwork) {
            networkCardObject = Resources.Load<GameObject>("WordCardNetwork_NST");
            if(networkCardObject == null) Debug.LogError("scr_mp_state_pickWord failed to load the network word card object");
        }
    }

    public override void Enter() {
        base.Enter();

        scr_oculusHandler.Instance.SetShouldPauseFromHeadset(true);

        cardContainer = multiplayer.cardMachineAnchor.parent.parent;
        cardLookAtObjects = multiplayer.cardMachine.gameObject.GetComponentsInChildren<scr_cardFrame>();   
        foreach (scr_cardFrame cardLookAt in cardLookAtObjects) {
            cardLookAt.NewRound();
        }

        scr_soundhandlerMP.Instance.ChangeTrack();

        // Flags are reset here rather than in the constructor, so each Enter starts the round from
        // a clean slate.
        isFinished = false;
        insertedCard = false;
        isTransitioning = false;
        isDelayingSwitch = false;
        isRerolling = false;
        firstPickUp = true;
        waitForNetworkResponse = false;

        timer = 0;

        heldIndex = -1;
        activeHand = Hand.NONE;
        rerollAmount = 0;

        multiplayer.DisableInventory(true);

        multiplayer.SetTutorialToTrigger();
        
        // Pick-up stays blocked until this coroutine clears isTransitioning.
        StartCoroutine(TransitionInSelection());

        // Exit removes these same handlers, keeping one subscription per Enter.
        controlHandler.onControllerPickedUp += OnControllerPickedUp;
        controlHandler.onControllerRelease += OnControllerReleased;
    }

    /// <summary>
    /// Decides on release whether the held card goes into the machine or returns to its slot with
    /// the other cards restored.
    /// </summary>
    private void OnControllerReleased(scr_controller controller) {
        // Releases by the other hand, or after a card is already inserted, change nothing.
        if(controller.handIndex != activeHand || insertedCard) return;

        foreach(scr_cardFrame cardLookAt in cardLookAtObjects) {
            cardLookAt.HeldCard = null;
        }

        // During a reroll the cards are being replaced, so only the held state is cleared and no
        // card is restored.
        if(isRerolling) {
            heldIndex = -1;
            activeHand = Hand.NONE;
            return;
        }

        if(instructionGoldCardOne != null) instructionGoldCardOne.Hide();
        if(instructionGoldCardTwo != null) instructionGoldCardTwo.Hide();

        // Release uses a wider tolerance (0.08) than the per-frame check in Update (0.05), so a
        // card let go slightly off the slot still counts as inserted.
        if(!DoInsertCheck(heldIndex, 0.08f)) {
            for(int i = 0; i < selectionCards.Length; i++) {
                if(i != heldIndex) {
                    Vector3 startPosition = selectionCards[i].transform.position;
                    // Unheld cards are placed 0.002 in front of CARD_START_Z and scaled back from
                    // their flattened (0,0,1) pick-up scale.
                    startPosition.z = CARD_START_Z - 0.002f;
                    selectionCards[i].transform.position = startPosition;

                    iTween.ScaleTo(selectionCards[i].gameObject, iTween.Hash(
                        "scale", new Vector3(1, 1, 1),
                        "time", 0.2f
                    ));

                    if(selectionCards[i].IsDifficult()) {
                        selectionCards[i].PlayHardCardParticles();
                    }
                } else {
                    // The dropped card jumps back to its saved slot and grows in from zero instead
                    // of sliding back.
                    Vector3 startPosition = startPositions[heldIndex];
                    startPosition.z = CARD_START_Z;
                    selectionCards[i].transform.position = startPosition;

                    iTween.ScaleFrom(selectionCards[i].gameObject, iTween.Hash(
                        "scale", new Vector3(0, 0, 0),
                        "time", 0.2f
                    ));
                }
            }

            // The button comes back only if fewer than two rerolls have happened, matching
            // DoReroll.
            if(rerollAmount < 2) {
                iTween.ScaleTo(rerollButton.gameObject, iTween.Hash(
                    "scale", new Vector3(1, 1, 1),
                    "time", 0.2f
                ));
            }

            heldIndex = -1;
            activeHand = Hand.NONE;
        }

        scr_soundhandlerMP.Instance.HighLightCard();
    }

    private void OnControllerPickedUp(scr_controller controller, GameObject pickedUpObject) {
        // One card at a time; pick-up is also ignored after insertion and during the intro.
        if(heldIndex >= 0 || insertedCard || isTransitioning) return;

        foreach(scr_cardFrame cardLookAt in cardLookAtObjects) {
            cardLookAt.HeldCard = pickedUpObject.transform;
        }

        for(int i = 0; i < selectionCards.Length; i++) {
            if(selectionCards[i].gameObject == pickedUpObject) {
                heldIndex = i;

                // The two gold-card hints appear when a card with difficulty above 1 is lifted and
                // no gold card has been picked yet; each is created once and reused until hidden.
                if(!multiplayer.HavePickedGoldCard() && wordSelection[i].GetDifficulty() > 1) {
                    if(instructionGoldCardOne == null) instructionGoldCardOne = scr_instructionsHandler.ShowInstruction(InstructionID.GOLD_CARD_PART_1, new Vector3(0, -0.2031f, 4.213f), new Vector3(-10, -180, -0), 0);
                    if(instructionGoldCardTwo == null) instructionGoldCardTwo = scr_instructionsHandler.ShowInstruction(InstructionID.GOLD_CARD_PART_2, new Vector3(0, -1.175f, 4.178f), new Vector3(22.51f, -180, -0), 0.4f);
                }
            }
            else {
                // Scaling x and y to 0 while keeping z at 1 hides the other cards for as long as
                // one is held.
                iTween.ScaleTo(selectionCards[i].gameObject, iTween.Hash(
                    "scale", new Vector3(0, 0, 1),
                    "time", 0.2f
                ));

                if(selectionCards[i].IsDifficult()) {
                    selectionCards[i].StopHardCardParticles();
                }
            }
        }

        iTween.ScaleTo(rerollButton.gameObject, iTween.Hash(
            "scale", new Vector3(0, 0, 1),
            "time", 0.2f
        ));

        if(firstPickUp) {
            firstPickUp = false;
            multiplayer.cardMachine.SetTrigger("Raise");
        }

        // Setting activeHand starts the per-frame insert check in Update.
        activeHand = controller.handIndex;

        if(instructionPickWordCard != null) instructionPickWordCard.Hide();
        scr_soundhandlerMP.Instance.HighLightCard();
    }

    /// <summary>
    /// Builds the card selection for the round, first running the stage intro when a new turn
    /// begins.
    /// </summary>
    IEnumerator TransitionInSelection() {
        isTransitioning = true;

        // A new turn is detected as no words acted yet on any turn but the first.
        if(multiplayer.GetNumberOfWordsActed() == 0 && multiplayer.GetCurrentTurn() != 0) {
            // With a dedicated puppet master the stage intro runs only after a PLAYER_ONE turn;
            // otherwise only the gold flag is cleared.
            if(!multiplayer.IsDedicatedPuppetMaster() || (multiplayer.IsDedicatedPuppetMaster() && multiplayer.GetPreviousTurnType() == TurnTypes.PLAYER_ONE)) {
                multiplayer.GetPlayerHandler().GetPuppetMaster().ChangeMaskStage();

                havePickedGoldCard = false;
                multiplayer.OpenStageDoors();

                // Intro timeline: doors, 1.25 s, curtains, 1 s, inventory and HUD, 0.25 s, HUD
                // enabled, about 2.5 s in all.
                yield return new WaitForSeconds(1.25f);

                multiplayer.OpenCurtains();

                yield return new WaitForSeconds(1f);

                scr_inventory.Instance.ShowInventoryGroups(0, 0);
                multiplayer.ShowHudButtons();
                multiplayer.ResetInventoryButtons();

                yield return new WaitForSeconds(0.25f);
                multiplayer.EnableHudButtons();
            } else {
                havePickedGoldCard = false;
                multiplayer.EnableHudButtons();
            }
        } else { 
            multiplayer.ResetInventory();
            multiplayer.EnableHudButtons();
        }

        // The pick-word hint appears only for the first word of the first name-card round.
        if(multiplayer.GetNumberOfWordsActed() == 0 && multiplayer.GetNameCardRoundsPlayed() == 0) {
            instructionPickWordCard = scr_instructionsHandler.ShowInstruction(InstructionID.PICK_WORD, new Vector3(-0.043f, -0.159f, 4.059f), new Vector3(-15, -180, -0), 0);
        }

        if(!multiplayer.IsBotsOnlyMatch()) {
            switch(nextGuessInstruction) {
                case 0:
                    scr_instructionsHandler.ShowInstruction(InstructionID.GUESSING_PART_1, Vector3.zero, Vector3.zero, 0f);
                    break;
                case 1:
                    scr_instructionsHandler.ShowInstruction(InstructionID.GUESSING_PART_2, Vector3.zero, Vector3.zero, 0f);
                    break;
                case 2:
                    scr_instructionsHandler.ShowInstruction(InstructionID.GUESSING_PART_3, Vector3.zero, Vector3.zero, 0f);
                    break;
            }
            nextGuessInstruction++;

            if(nextGuessInstruction > 2) {
                nextGuessInstruction = 0;
            }
        }

        // The code below indexes cards 0 and 1 directly, so this selection has to hold at least
        // two words.
        wordSelection = categories.GetWordSelection(havePickedGoldCard, 2);
        selectionCards = new scr_wordCard[wordSelection.Length];
        startPositions = new Vector3[wordSelection.Length];

        scr_soundhandlerMP.Instance.sndRaiseWordCardMachine.Play();

        // The previous round's inserted card is shrunk over 0.2 s and then destroyed before the
        // new cards appear.
        GameObject currentWord = multiplayer.GetCurrentWordCard();
        if(currentWord != null) {
            iTween.ScaleTo(currentWord, iTween.Hash(
                "scale", Vector3.zero,
                "time", 0.2f,
                "easetype", iTween.EaseType.easeOutBack
            ));

            yield return new WaitForSeconds(0.2f);

            Destroy(currentWord);
        }

        scr_soundhandlerMP.Instance.sndNewCards.Play();

        Vector3 startPosition;

        //Left
        startPosition = new Vector3(0.3f, -0.45f, CARD_START_Z);
        // Start positions are kept so a released card can snap back in OnControllerReleased.
        startPositions[0] = startPosition;
        selectionCards[0] = Instantiate(multiplayer.wordCardsPuppetMaster, startPosition, Quaternion.identity);

        selectionCards[0].SetPickUp(false);

        //Right
        startPosition = new Vector3(-0.3f, -0.45f, 4.098f);
        startPositions[1] = startPosition;

        // Cards are created with pick-up off; it is enabled only at the end of the coroutine.
        selectionCards[1] = Instantiate(multiplayer.wordCardsPuppetMaster, startPosition, Quaternion.identity);
        selectionCards[1].SetPickUp(false);

        // Each local card gets a server-spawned twin that follows its transform; index i in
        // networkedCards matches selectionCards[i].
        if(multiplayer.isNetwork) {
            networkedCards = new GameObject[selectionCards.Length];
            for(int i = 0; i < selectionCards.Length; i++) {
                GameObject cardNetwork = GameObject.Instantiate(networkCardObject, selectionCards[i].transform.position, selectionCards[i].transform.rotation);
                
                scr_networkedFollow_nst networkFollow = cardNetwork.GetComponent<scr_networkedFollow_nst>();
                networkFollow.SetUp(selectionCards[i].transform);

                scr_networkWordCard networkWordCard = cardNetwork.GetComponent<scr_networkWordCard>();
                networkWordCard.SetUp(selectionCards[i].transform);

                networkedCards[i] = cardNetwork;

                NetworkServer.Spawn(cardNetwork);
            }
        }

        // select 0 == left, select 1 == right
        selectionCards[0].SetWord(wordSelection[0], GetCategoryName(wordSelection[0].GetCategoryID()));
        selectionCards[1].SetWord(wordSelection[1], GetCategoryName(wordSelection[1].GetCategoryID()));

        iTween.ScaleFrom(selectionCards[0].gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "delay", 0f,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutBack
        ));

        // The 0.1 s delay staggers the second card's pop-in behind the first.
        iTween.ScaleFrom(selectionCards[1].gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "delay", 0.1f,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeOutBack
        ));

        if(selectionCards[0].IsDifficult()) {
            selectionCards[0].PlayHardCardParticles();
        }
        if(selectionCards[1].IsDifficult()) {
            selectionCards[1].PlayHardCardParticles();
        }

        // A fresh reroll button is created each round and stays disabled until the cards have
        // started floating.
        rerollButton = GameObject.Instantiate(loadedReroll, new Vector3(0, -0.65f, 4.16f), Quaternion.identity);
        rerollButton.enabled = false;

        rerollButton.onHoverEnter += OnHoverRerollEnter;
        rerollButton.onHoverLeave += OnHoverRerollLeave;

        rerollButton.onPressed += OnPressedReroll;

        iTween.ScaleFrom(rerollButton.gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "time", 0.3f,
            "delay", 0.3f,
            "easetype", iTween.EaseType.easeOutBack
        ));

        // Float animations start 0.25 s apart; with two cards plus the wait below, about 0.8 s
        // passes before cards become pickable.
        for(int i = 0; i < selectionCards.Length; i++) {
            selectionCards[i].GetComponentInChildren<Animator>().SetTrigger("startFloat");
            yield return new WaitForSeconds(0.25f);
        }
        
        yield return new WaitForSeconds(0.3f);
        controlHandler.SetControllerStateToMisc(true);
        rerollButton.enabled = true;

        selectionCards[0].SetPickUp(true);
        selectionCards[1].SetPickUp(true);

        isTransitioning = false;
    }

    /// <summary>
    /// Replaces the offered cards with a new draw, first shrinking and destroying the current ones
    /// and their network twins.
    /// </summary>
    IEnumerator DoReroll() {
        isRerolling = true;
        rerollAmount++;

        rerollButton.enabled = false;

        AudioSource rerollSound = scr_soundhandlerMP.Instance.sndReRollWord;

        iTween.Stop(rerollButton.gameObject);

        // The second reroll hides the button for the rest of the round and plays the sound at a
        // higher pitch; the first only shrinks it to 0.8.
        if(rerollAmount >= 2) {
            iTween.ScaleTo(rerollButton.gameObject, iTween.Hash(
                "scale", new Vector3(0, 0, 1),
                "time", 0.2f
            ));

            rerollSound.pitch = 1.2f;
            rerollSound.Play();
        }
        else {
            iTween.ScaleTo(rerollButton.gameObject, iTween.Hash(
                "scale", new Vector3(0.8f, 0.8f, 1),
                "time", 0.2f
            ));

            rerollSound.pitch = 1f;
            rerollSound.Play();
        }

        // Drops anything in hand before the cards it could hold are destroyed.
        controlHandler.ForceReleaseAllControllers();

        for(int i = 0; i < selectionCards.Length; i++) {
            selectionCards[i].SetPickUp(false);

            iTween.ScaleTo(selectionCards[i].gameObject, iTween.Hash(
                "scale", new Vector3(0, 0, 1),
                "time", 0.3f,
                "easetype", iTween.EaseType.easeInBack
            ));
        }

        // 0.31 s lets the 0.3 s shrink finish before destruction.
        yield return new WaitForSeconds(0.31f);

        for(int i = 0; i < selectionCards.Length; i++) {
            Destroy(selectionCards[i].gameObject);
            if(multiplayer.isNetwork) {
                NetworkServer.Destroy(networkedCards[i].gameObject);
                Destroy(networkedCards[i].gameObject);
            }
        }

        yield return null;

        // The first reroll asks GetWordSelection for 2 words, the second for 1; both pass true for
        // the gold argument.
        if(rerollAmount == 1) {
            wordSelection = categories.GetWordSelection(true, 2);
        }
        else {
            wordSelection = categories.GetWordSelection(true, 1);
        }

        startPositions = new Vector3[wordSelection.Length];

        selectionCards = new scr_wordCard[wordSelection.Length];
        for(int i = 0; i < wordSelection.Length; i++) {
            // For two words, i = 0 gives (0.3, -0.45, 4.1) and i = 1 gives (-0.3, -0.45, 4.098); a
            // single word is centred at x = 0.
            Vector3 startPosition = new Vector3(0.3f * (i == 0 ? 1 : -1), -0.45f, CARD_START_Z - 0.002f * i);

            if(wordSelection.Length == 1) {
                startPosition.x = 0;
            }

            startPositions[i] = startPosition;

            selectionCards[i] = Instantiate(multiplayer.wordCardsPuppetMaster, startPosition, Quaternion.identity);
            selectionCards[i].SetWord(wordSelection[i], GetCategoryName(wordSelection[i].GetCategoryID()));
            selectionCards[i].SetPickUp(false);

            iTween.ScaleFrom(selectionCards[i].gameObject, iTween.Hash(
                "scale", Vector3.zero,
                "delay", i * 0.1f,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutBack
            ));

            if(selectionCards[i].IsDifficult()) {
                selectionCards[i].PlayHardCardParticles();
            }
        }

        if(multiplayer.isNetwork) {
            networkedCards = new GameObject[selectionCards.Length];
            for(int i = 0; i < selectionCards.Length; i++) {
                GameObject cardNetwork = GameObject.Instantiate(networkCardObject, selectionCards[i].transform.position, selectionCards[i].transform.rotation);
                
                scr_networkedFollow_nst networkFollow = cardNetwork.GetComponent<scr_networkedFollow_nst>();
                networkFollow.SetUp(selectionCards[i].transform);

                scr_networkWordCard networkWordCard = cardNetwork.GetComponent<scr_networkWordCard>();
                networkWordCard.SetUp(selectionCards[i].transform);

                networkedCards[i] = cardNetwork;

                NetworkServer.Spawn(cardNetwork);
            }
        }

        for(int i = 0; i < selectionCards.Length; i++) {
            selectionCards[i].GetComponentInChildren<Animator>().SetTrigger("startFloat");
            yield return new WaitForSeconds(0.25f);
        }

        if(rerollAmount < 2) {
            iTween.ScaleTo(rerollButton.gameObject, iTween.Hash(
                "scale", new Vector3(1, 1, 1),
                "time", 0.2f
            ));
        }
        
        // Waits just past the button's 0.2 s grow before re-enabling it.
        yield return new WaitForSeconds(0.21f);

        if(rerollAmount < 2) {
            rerollButton.enabled = true;
        }

        for(int i = 0; i < selectionCards.Length; i++) {
            selectionCards[i].SetPickUp(true);
        }

        isRerolling = false;
    }

    /// <summary>
    /// Hover scaling is skipped while a card is held, because the button is then scaled down out of
    /// view.
    /// </summary>
    private void OnHoverRerollEnter(scr_button button) {
        if(heldIndex >= 0) return;

        iTween.Stop(button.gameObject);
        iTween.ScaleTo(button.gameObject, iTween.Hash(
            "scale", new Vector3(1.1f, 1.1f, 1f),
            "time", 0.2f
        ));
    }

    private void OnHoverRerollLeave(scr_button button) {
        if(heldIndex >= 0) return;
        
        iTween.Stop(button.gameObject);
        iTween.ScaleTo(button.gameObject, iTween.Hash(
            "scale", new Vector3(1, 1, 1),
            "time", 0.2f
        ));
    }

    /// <summary>
    /// Rerolls are refused after insertion, while one is running, or while a card is held.
    /// </summary>
    private void OnPressedReroll(scr_button button) {
        if(insertedCard || isRerolling || heldIndex >= 0) return;

        StartCoroutine(DoReroll());
    }

    public override void Update() {
        base.Update();

        if(isTransitioning) return;

        // Phase one: 0.05 s after insertion InsertCard runs once, since it sets isDelayingSwitch
        // and stops this branch.
        if(insertedCard && !isDelayingSwitch) {
            timer += Time.deltaTime;
            if(timer >= 0.05f) InsertCard(selectionCards[usedIndex]);
        }

        // Phase two: after one more second the round is marked finished and, when networked, the
        // chosen word is broadcast.
        if(isDelayingSwitch && !isFinished) {
            timer += Time.deltaTime;
            if(timer >= 1f) {
                isFinished = true;
                       
                if(multiplayer.isNetwork) {
                    waitForNetworkResponse = true;
                    MsgWord msg = new MsgWord();
                    msg.categoryID = selectionCards[usedIndex].GetCategoryID();
                    msg.wordID = selectionCards[usedIndex].GetWordID();
                    NetworkServer.SendToAll(WORD_MSG_TYPE, msg);
                }
            }
        }

        if(activeHand != Hand.NONE) {
            DoInsertCheck(heldIndex, 0.05f);
        }
    }

    /// <summary>
    /// Tests whether the card at cardIndex lies within insertRange of the machine anchor and, if
    /// so, commits it as the chosen word.
    /// </summary>
    private bool DoInsertCheck(int cardIndex, float insertRange) {
        if(insertedCard || activeHand == Hand.NONE || isRerolling) return false;

        scr_wordCard card = selectionCards[cardIndex];
        Vector3 position = card.transform.position;
        Vector3 machinePosition = multiplayer.cardMachineAnchor.transform.position;
        // Copying the card's z makes the distance depend only on x and y, so a card counts at any
        // depth in front of the slot.
        machinePosition.z = position.z;

        if(Vector3.Distance(position, machinePosition) < insertRange) {
            rerollButton.enabled = false;

            iTween.ScaleTo(rerollButton.gameObject, iTween.Hash(
                "scale", new Vector3(0, 0, 0),
                "time", 0.3f,
                "easetype", iTween.EaseType.easeInBack
            ));
            
            insertedCard = true;
            // usedIndex is taken from heldIndex, not cardIndex; both callers pass heldIndex.
            usedIndex = heldIndex;

            controlHandler.ForceReleaseAllControllers();

            // Parenting with zero local pose seats the card in the machine; Exit keeps this card
            // while destroying the others.
            card.transform.parent = multiplayer.cardMachineAnchor;
            card.transform.localPosition = Vector3.zero;
            card.transform.localEulerAngles = Vector3.zero;

            foreach(scr_cardFrame cardLookAt in cardLookAtObjects) {
                cardLookAt.PickedCard();
            }

            categories.UseWord(wordSelection[usedIndex]);

            multiplayer.SetCurrentWordCard(card);

            // Controllers switch to puppet control once the word is locked in.
            controlHandler.SetControllersState(ControllerStates.PUPPETS);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays the insertion effects and prepares the acting phase for the chosen card.
    /// </summary>
    private void InsertCard(scr_wordCard card) {
        multiplayer.particleWordCard.Play();
        AudioSource soundInsert = scr_soundhandlerMP.Instance.sndInsertWordCard;

        card.StopFloat();

        // Clearing a pending "Raise" keeps it from firing after the insert animation.
        multiplayer.cardMachine.ResetTrigger("Raise");
        multiplayer.cardMachine.SetTrigger("InsertCard");

        GameObject.Destroy(card.GetComponent<scr_wordCardRotate>());

        // Pitch varies between 0.9 and 1.1 each time.
        soundInsert.pitch = Random.Range(0.9f, 1.1f);
        soundInsert.Play();

        StartCoroutine(scr_soundhandlerMP.Instance.RemoveAudioFilter());

        timer = 0;
        isDelayingSwitch = true;

        // Difficulty 2 or more counts as a gold card, both for this state and for the multiplayer
        // flag read by later pick-ups.
        if(card.GetDifficulty() >= 2) {
            havePickedGoldCard = true;
            multiplayer.FlagHavePickedGoldCard();
        }

        for(int i = 0; i < selectionCards.Length; i++) {
            if(i != usedIndex) iTween.ScaleTo(selectionCards[i].gameObject, Vector3.zero, 0.5f);
        }

        scr_soundhandlerMP.Instance.sndMoveSofaActing.PlayDelayed(0);
        scr_soundhandlerMP.Instance.sndMachineDown.PlayDelayed(0.45f);

        // The quick inventory is filled from the chosen word's puppet IDs.
        scr_inventory.Instance.SetUpQuickInventory(wordSelection[usedIndex].GetPuppetIDs());
    }

    public override int CheckTransitions() {
        // Networked rounds stay here after finishing until ReceivedOkFromClient arrives.
        if(isFinished && ! waitForNetworkResponse) {
            return (int) scr_multiplayer.MultiplayerStates.ACTING;
        }

        return base.CheckTransitions();
    }

    public override void Exit() {
        scr_soundhandlerMP.Instance.ResumeRound();

        base.Exit();

        multiplayer.EnableInventory();

        // The inserted card is kept as the current word card; the next TransitionInSelection
        // destroys it.
        for(int i = 0; i < selectionCards.Length; i++) {
            if(i != usedIndex) Destroy(selectionCards[i].gameObject);
        }

        // Every network twin is removed, including the one for the inserted card.
        if(multiplayer.isNetwork) {
            for(int i = 0; i < networkedCards.Length; i++) {
                NetworkServer.Destroy(networkedCards[i].gameObject);
                Destroy(networkedCards[i].gameObject);
            }
        }

        if(rerollButton != null) {
            Destroy(rerollButton.gameObject);
        }

        if(instructionPickWordCard != null) {
            instructionPickWordCard.Hide();
        }

        if(instructionGoldCardOne != null) instructionGoldCardOne.Hide();
        if(instructionGoldCardTwo != null) instructionGoldCardTwo.Hide();

        // Hint references are cleared so the next round creates new panels instead of reusing
        // hidden ones.
        instructionPickWordCard = null;
        instructionGoldCardOne = null;
        instructionGoldCardTwo = null;

        selectionCards = null;
        wordSelection = null;

        controlHandler.onControllerPickedUp -= OnControllerPickedUp;
        controlHandler.onControllerRelease -= OnControllerReleased;
    }

    private string GetCategoryName(int id) {
        return categories.GetCategoryName(id);
    }

    /// <summary>
    /// Releases the hold on CheckTransitions after a networked word broadcast.
    /// </summary>
    public void ReceivedOkFromClient() {
        waitForNetworkResponse = false;
    }
}
