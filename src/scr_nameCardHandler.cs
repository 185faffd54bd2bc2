/*
 * Manages the lobby's player name cards. On Start it spawns MAX_STACKS player stacks and one
 * hidden bot stack, builds bot cards with localized names, and restores saved player cards from
 * PlayerPrefs, adding three starter cards if none were saved. Pressing the new-name button opens a
 * virtual keyboard. Its key events, routed through ProccessKeyboard, type into a freshly spawned
 * card until ENTER stores it in the first stack with room and saves, or CANCEL discards it.
 * Picking up a card hides the stacks until it is dropped or returned. The flags isActive,
 * isTypingName and holdingCard gate which actions run, and allNameCards drives save slots,
 * capacity checks and stack placement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Weelco.VRKeyboard;

public class scr_nameCardHandler : MonoBehaviour 
{
    /// <summary>
    /// Maximum length ProccessKeyboard allows for a typed name; once it is reached, further letter
    /// keys are ignored.
    /// </summary>
    public const int NAME_SIZE_LIMIT = 12;

    /// <summary>
    /// Together with CARDS_PER_STACK this sets capacity: 2 stacks × 5 cards gives 10 player cards,
    /// which is also the number of save slots (00 to 09) that SaveNameCards and LoadNameCards scan.
    /// </summary>
    public const int MAX_STACKS = 2;
    public const int CARDS_PER_STACK = 5;

    /// <summary>
    /// PlayerPrefs key prefixes. Each card slot appends a two-digit index, so slot 3 reads and
    /// writes the prefix followed by "03".
    /// </summary>
    public const string SAVE_NAME = "PupperFever_Save_NameCard_Name";
    public const string SAVE_MASK = "PupperFever_Save_NameCard_Mask";
    public const string SAVE_PLAY = "PupperFever_Save_NameCard_Rounds";
    public const string SAVE_GOLD = "PupperFever_Save_NameCard_Gold";
    /// <summary>
    /// A single key with no slot suffix. It keeps the index of the last character given to a new
    /// card, so the rotation carries over into the next session.
    /// </summary>
    public const string SAVE_CHARACTER_ORDER = "PupperFever_Save_NameCard_character";

    /// <summary>
    /// One spawn point per player stack. Start indexes it from 0 to MAX_STACKS-1, so it needs at
    /// least MAX_STACKS entries.
    /// </summary>
    public Transform[] stackPositions = null;
    public Transform botStackPositions = null;
    public scr_nameCard nameCardObject = null;
    public scr_nameCard nameCardObjectBot = null;
    public scr_nameCardStack stackObject = null;
    public scr_button buttonNewName = null;
    public ParticleSystem nameButtonEffect = null;

    [Header("Audio")]
    public AudioSource sfxHover = null;
    public AudioSource sfxPress = null;
    public AudioSource sfxOpenCardStack = null;
    public AudioSource sfxCloseCardStack = null;
    public AudioSource sfxPickupCard = null;
    public AudioSource sfxFull = null;

    [Header("Bot Names")]
    public List<BotNameCard> botCharacters = null;

    private scr_VirtualKeyboard keyboard = null;
    /// <summary>
    /// Player cards only; bot cards never enter this list. The card at position i is written to
    /// save slot i by the next SaveNameCards.
    /// </summary>
    private List<scr_nameCard> allNameCards = null;
    public event Action<scr_nameCard, scr_controller> onNameCardPickedUp;
    private List<scr_nameCardStack> stacks = null;
    private scr_nameCardStack stackBots = null;
    private scr_multiplayer multiplayer = null;
    private VRKeyboardPuppetFever currentKeyboard = null;
    /// <summary>
    /// The card being named while the keyboard is open; it is null at every other time.
    /// </summary>
    private scr_nameCard creatingCard = null;
    /// <summary>
    /// The card currently in the player's hand. PlayerPickedUpCard sets it and PlayerDroppedCard
    /// clears it.
    /// </summary>
    private scr_nameCard heldCard = null;
    private scr_lobbyInstructions instructions = null;
    private Animator newNameAnimator = null;

    /// <summary>
    /// True from StartCreatingNewCard until ENTER or CANCEL. It suppresses hover effects and blocks
    /// a second creation.
    /// </summary>
    private bool isTypingName = false;
    private bool holdingCard = false;
    /// <summary>
    /// Set by ShowBotDeck. RevealCards re-enables the bot stack only once this is true.
    /// </summary>
    private bool shownBotCards = false;
    /// <summary>
    /// Becomes true once any letter key is pressed during the current naming. If ENTER arrives
    /// while it is still false, the default text is used as the name.
    /// </summary>
    private bool keyboardHitKey = false;

    private string currentName = string.Empty;
    /// <summary>
    /// Increasing counter that gives every bot, loaded or new card a distinct runtime ID, which the
    /// stacks use for lookups. The counter is not saved.
    /// </summary>
    private int cardID = 0;
    private int currentCharacter = 0;
    private bool isActive = true;
    /// <summary>
    /// Current 0 to 1 blend of the new-name button's hover animation, driven by iTween through
    /// SetHoverValue.
    /// </summary>
    private float hoverValue = 0f;

    public event Action onStartedCreatingNewCard;
    public event Action<scr_nameCard> onFinishedCreatingNewCard;
    public event Action<string> onEnteringNameUpdate;

    /// <summary>
    /// Start replaces this with a localized term. It is shown on a new card and becomes the card's
    /// name when nothing was typed.
    /// </summary>
    private string defaultNameCardText = "Name";

    private void Start()
    {
        this.keyboard = FindObjectOfType<scr_VirtualKeyboard>();
        this.multiplayer = FindObjectOfType<scr_multiplayer>();
        this.instructions = GetComponent<scr_lobbyInstructions>();
        this.defaultNameCardText = I2.Loc.LocalizationManager.GetTermTranslation("lobbyNewNameDefault");

        this.currentCharacter = PlayerPrefs.GetInt(SAVE_CHARACTER_ORDER, 0);
        // Guards against a saved index beyond the current character list; for example, a saved 7
        // with five characters becomes 4.
        this.currentCharacter = Mathf.Clamp(currentCharacter, 0, multiplayer.characters.Count - 1);

        this.allNameCards = new List<scr_nameCard>(10);
        this.stacks = new List<scr_nameCardStack>(MAX_STACKS);

        for (int i = 0; i < MAX_STACKS; i++)
        {
            // The stacks must exist before LoadNameCards runs, because it places cards by stack
            // index.
            this.stacks.Add(GameObject.Instantiate<scr_nameCardStack>(stackObject, stackPositions[i].position, stackPositions[i].rotation));
            this.stacks[i].Initialize(this);
        }

        this.stackBots = GameObject.Instantiate<scr_nameCardStack>(stackObject, botStackPositions.position, botStackPositions.rotation);
        this.stackBots.Initialize(this);

        // This check only logs; the extra bot cards are still added to the bot stack.
        if (botCharacters.Count > CARDS_PER_STACK)
        {
            Debug.LogError("Too many bot characters doesn't fit in a stack of " + CARDS_PER_STACK);
        }

        for (int i = 0; i < botCharacters.Count; i++)
        {
            scr_nameCard botCard = GameObject.Instantiate<scr_nameCard>(nameCardObjectBot);

            string botName = "DefaultBot";

            // A character with no matching case keeps the placeholder name. The chosen name is
            // also written back onto the BotNameCard entry.
            switch (botCharacters[i].character)
            {
                case BotCharacter.BIRD: botName = I2.Loc.LocalizationManager.GetTermTranslation("aiBird"); break;
                case BotCharacter.SKELETON: botName = I2.Loc.LocalizationManager.GetTermTranslation("aiSkeleton"); break;
                case BotCharacter.TIGER: botName = I2.Loc.LocalizationManager.GetTermTranslation("aiTiger"); break;
                case BotCharacter.WITCH: botName = I2.Loc.LocalizationManager.GetTermTranslation("aiWitch"); break;
                case BotCharacter.WIZARD: botName = I2.Loc.LocalizationManager.GetTermTranslation("aiMage"); break;
            }
            botCharacters[i].name = botName;

            // Bots draw IDs from the same counter as player cards, so ID lookups never confuse a
            // bot card with a player card.
            botCard.SetUpAsBot(
                botName,
            (int)botCharacters[i].character, cardID++);
            stackBots.AddCard(botCard);
        }

        // The bot stack starts hidden and is shown only by a RevealCards call after ShowBotDeck.
        this.stackBots.gameObject.SetActive(false);

        LoadNameCards();

        newNameAnimator = buttonNewName.GetComponentInChildren<Animator>();
        this.buttonNewName.onPressed += OnPressedNewName;
        this.buttonNewName.onHoverEnter += OnHoverEnterNewName;
        this.buttonNewName.onHoverLeave += OnHoverLeaveNewName;
    }


    private void OnHoverLeaveNewName(scr_button button)
    {
        if (isTypingName) return;
        
        // Stops any running hover tween first so two ValueTo tweens don't fight. The new tween
        // starts from the current hoverValue, so reversing mid-animation stays smooth.
        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", hoverValue, "to", 0f, "time", 0.1f, "onupdate", "SetHoverValue"));
    }

    private void OnHoverEnterNewName(scr_button button)
    {
        if (isTypingName || !isActive) return;

        PlaySoundEffect(sfxHover, 0.9f, 1.1f);

        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", hoverValue, "to", 1f, "time", 0.1f, "onupdate", "SetHoverValue"));
    }

    /// <summary>
    /// iTween calls this by name as its onupdate callback each frame with the interpolated value,
    /// so the method name must keep matching the "SetHoverValue" string.
    /// </summary>
    private void SetHoverValue(float to)
    {
        this.hoverValue = to;
        this.newNameAnimator.SetFloat("Blend", hoverValue);
    }

    private void OnPressedNewName(scr_button button)
    {
        if (!isActive) return;

        // Clears the hover blend before the press animation plays on layer 1.
        this.newNameAnimator.SetFloat("Blend", 0f);
        this.newNameAnimator.Play("press", 1);
        StartCreatingNewCard();
    }

    /// <summary>
    /// Destroys a name card, removes it from all stacks and sorts the stack again
    /// </summary>
    public void DeleteNameCard(scr_nameCard card)
    {
        // Bot cards are never deleted here.
        if (card.IsBot()) return;

        // Finds the first player stack holding the card's ID, removes that stack's instance from
        // allNameCards and from the stack, then re-sorts only that stack.
        for (int i = 0; i < stacks.Count; i++)
        {
            if (stacks[i].HaveCardWithID(card.GetID()))
            {
                scr_nameCard toRemoveCard = stacks[i].GetCardWithID(card.GetID());

                if (toRemoveCard != null)
                {
                    this.allNameCards.Remove(toRemoveCard);
                    stacks[i].DestroyCard(toRemoveCard);
                }

                this.stacks[i].Sort();
                break;
            }
        }

        Destroy(card.gameObject);

        // Rewrites every slot, so the remaining cards shift down. For example, deleting slot 2 of
        // four cards moves the card from slot 3 into slot 2 and clears slot 3's keys.
        SaveNameCards();
    }

    /// <summary>
    /// Walks all 10 slots. Slot i mirrors allNameCards[i], and slots past the end of the list have
    /// their keys deleted so old cards don't reload. Each stored card is told its slot through
    /// SetSaveID.
    /// </summary>
    public void SaveNameCards()
    {
        string id = string.Empty;
        for (int i = 0; i < (CARDS_PER_STACK * MAX_STACKS); i++)
        {
            id = i.ToString("00");

            if (i >= allNameCards.Count || allNameCards[i] == null)
            {
                if (PlayerPrefs.HasKey(SAVE_NAME + id)) PlayerPrefs.DeleteKey(SAVE_NAME + id);
                if (PlayerPrefs.HasKey(SAVE_MASK + id)) PlayerPrefs.DeleteKey(SAVE_MASK + id);
                if (PlayerPrefs.HasKey(SAVE_PLAY + id)) PlayerPrefs.DeleteKey(SAVE_PLAY + id);
                if (PlayerPrefs.HasKey(SAVE_GOLD + id)) PlayerPrefs.DeleteKey(SAVE_GOLD + id);
            }
            else
            {
                this.allNameCards[i].SetSaveID(i);

                PlayerPrefs.SetString(SAVE_NAME + id, this.allNameCards[i].GetPlayerName());
                PlayerPrefs.SetInt(SAVE_MASK + id, this.allNameCards[i].GetLastUsedMask());
                PlayerPrefs.SetInt(SAVE_PLAY + id, this.allNameCards[i].GetTimesPlayed());
                // PlayerPrefs has no bool type, so the gold flag is stored as 1 or 0.
                PlayerPrefs.SetInt(SAVE_GOLD + id, this.allNameCards[i].HavePickedGold() ? 1 : 0);
            }
        }
    }

    /// <summary>
    /// A slot is loaded only if its name key exists. Empty slots are skipped, so allNameCards is
    /// compacted and the next save renumbers the cards from 0.
    /// </summary>
    private void LoadNameCards()
    {
        string id = string.Empty;
        int position = 0;
        string playerName = string.Empty;
        int mask = 0;
        int playCount = 0;
        bool isGold = false;

        for (int i = 0; i < (CARDS_PER_STACK * MAX_STACKS); i++)
        {
            id = i.ToString("00");
            if (PlayerPrefs.HasKey(SAVE_NAME + id))
            {
                playerName = PlayerPrefs.GetString(SAVE_NAME + id, "NO_NAME");
                mask = PlayerPrefs.GetInt(SAVE_MASK + id, 0);
                playCount = PlayerPrefs.GetInt(SAVE_PLAY + id, 0);
                isGold = PlayerPrefs.GetInt(SAVE_GOLD + id, 0) == 1;
                // Integer division decides the stack: slots 0 to 4 go to stack 0 and slots 5 to 9
                // to stack 1.
                position = Mathf.FloorToInt(i / CARDS_PER_STACK);
                this.allNameCards.Add(GameObject.Instantiate<scr_nameCard>(this.nameCardObject));
                this.allNameCards[this.allNameCards.Count - 1].SetUp(playerName, mask, position, playCount, cardID++, isGold);
                this.stacks[position].AddCard(this.allNameCards[this.allNameCards.Count - 1]);
            }
        }

        // On a first run, three starter cards go into stack 0 with masks 0, 1 and 2. They are
        // written to PlayerPrefs only when SaveNameCards is next called.
        if (allNameCards.Count == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                id = i.ToString("00");

                switch (i)
                {
                    case 0: playerName = "John"; break;
                    case 1: playerName = "Sara"; break;
                    case 2: playerName = "Bucks"; break;
                    default: playerName = "Player " + i.ToString(); break;
                }

                mask = i;
                playCount = 0;
                isGold = false;
                position = Mathf.FloorToInt(i / CARDS_PER_STACK);
                this.allNameCards.Add(GameObject.Instantiate<scr_nameCard>(this.nameCardObject));
                this.allNameCards[this.allNameCards.Count - 1].SetUp(playerName, mask, position, playCount, cardID++, isGold);
                this.stacks[position].AddCard(this.allNameCards[this.allNameCards.Count - 1]);
            }
        }
    }

    /// <summary>
    /// When 10 cards already exist, the card is silently ignored. StartCreatingNewCard checks
    /// NameCardsAreFull before a card is ever made.
    /// </summary>
    private void AddNewCardToStack(scr_nameCard card)
    {
        int maxCards = MAX_STACKS * CARDS_PER_STACK;

        if (this.allNameCards.Count < maxCards)
        {
            this.allNameCards.Add(card);
            int stackIndex = GetNextStackIndex();
            this.stacks[stackIndex].AddCard(card);
            card.SetStackIndex(stackIndex);
        }
    }

    /// <summary>
    /// Counts cards per stack using each card's stored stack index and returns the first stack
    /// below CARDS_PER_STACK. For example, counts [5,2] return 1. If every stack is full, it
    /// returns 0.
    /// </summary>
    private int GetNextStackIndex()
    {
        int[] currentCount = new int[MAX_STACKS];
        for (int i = 0; i < allNameCards.Count; i++)
        {
            if (allNameCards == null) continue;
            currentCount[allNameCards[i].GetStackIndex()]++;
        }

        for (int i = 0; i < currentCount.Length; i++)
        {
            if (currentCount[i] < CARDS_PER_STACK)
            {
                return i;
            }
        }



        return 0;
    }

    /// <summary>
    /// Refuses, playing the full sound, while typing, holding a card, at 10 cards, or while another
    /// keyboard is open. Otherwise it hides the stacks, opens the keyboard at spawnPos, and spawns
    /// the card 0.3 above and 0.05 beyond the keyboard, turned 180°.
    /// </summary>
    private void StartCreatingNewCard()
    {
        if (isTypingName || holdingCard || NameCardsAreFull() || keyboard.HaveKeyboard()) 
        {
            if (!this.sfxFull.isPlaying) this.sfxFull.Play();
            return;
        }

        instructions.OnCreateNameCardPressed();

        this.nameButtonEffect.Play();

        PlaySoundEffect(sfxPress, 1f, 1f);

        HideCards();
        Vector3 spawnPos = new Vector3(0f, -1.05f, 1.8f);
        this.currentKeyboard = keyboard.ActivateKeyboard(spawnPos, Vector3.zero, true);
        this.currentKeyboard.OnVRKeyboardBtnClick += ProccessKeyboard;
        this.creatingCard = GameObject.Instantiate<scr_nameCard>(this.nameCardObject, new Vector3(spawnPos.x, spawnPos.y + 0.3f, spawnPos.z + 0.05f), Quaternion.Euler(0f, 180f, 0f));
        this.creatingCard.SetID(this.cardID++);
        // MoveFrom and RotateFrom animate from the given values to the card's spawn transform, so
        // the card appears to fly out of the button.
        iTween.MoveFrom(this.creatingCard.gameObject, iTween.Hash("position", this.buttonNewName.transform.position, "time", 0.4f, "easetype", iTween.EaseType.easeInSine));
        iTween.RotateFrom(this.creatingCard.gameObject, iTween.Hash("rotation", new Vector3(0f, 33f, -90f), "time", 0.4f, "delay", 0.1f, "easetype", iTween.EaseType.easeInSine));

        int mask = UnityEngine.Random.Range(0, 5);

        // Each new mask will be a different mask  
        currentCharacter++;
        // Wraps around; with five characters, index 4 goes back to 0. The index is saved right
        // away, so a cancelled card still advances the rotation.
        if (currentCharacter >= multiplayer.characters.Count) currentCharacter = 0;
        this.creatingCard.SetMaskIndex(currentCharacter);

        PlayerPrefs.SetInt(SAVE_CHARACTER_ORDER, this.currentCharacter);

        currentName = string.Empty;
        this.creatingCard.SetName(defaultNameCardText);
        this.isTypingName = true;
        this.keyboardHitKey = false;
        if (onStartedCreatingNewCard != null)
        {
            this.currentKeyboard.canType = true;
            onStartedCreatingNewCard();
        }

        
    }

    /// <summary>
    /// Matches on the runtime ID, not the save slot. An unknown ID changes nothing but still
    /// triggers a full save.
    /// </summary>
    public void UpdateCardsMask(int mask, int id)
    {
        for (int i = 0; i < allNameCards.Count; i++)
        {
            if (allNameCards[i].GetID() == id)
            {
                allNameCards[i].SetMaskIndex(mask);
                break;
            }
        }

        this.SaveNameCards();
    }

    /// <summary>
    /// Stacks are hidden through their own Hide method, while RevealCards re-enables their
    /// GameObjects directly.
    /// </summary>
    public void HideCards()
    {
        for (int i = 0; i < stacks.Count; i++)
        {
            stacks[i].Hide();
        }

        this.stackBots.Hide();

        buttonNewName.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called with Invoke by its string name after short delays, so renaming it would silently
    /// break those calls.
    /// </summary>
    public void RevealCards()
    {
        for (int i = 0; i < this.stacks.Count; i++)
        {
            this.stacks[i].gameObject.SetActive(true);
        }

        if (this.shownBotCards) this.stackBots.gameObject.SetActive(true);

        buttonNewName.gameObject.SetActive(true);
    }

    /// <summary>
    /// Handles one key string. BACK, ENTER and CANCEL are commands; anything else is appended as
    /// text. onEnteringNameUpdate fires only when the name actually changed, so BACK on an empty
    /// name fires nothing.
    /// </summary>
    private void ProccessKeyboard(string value)
    {
        string beforeInputName = this.currentName;

        if (value == "BACK")
        {
            if (this.currentName.Length > 0)
            {
                this.currentName = this.currentName.Remove(this.currentName.Length - 1, 1);
                this.creatingCard.SetName(currentName);
            }
        }
        else if (value == "ENTER")
        {
            // Whether ENTER comes with no keys typed or after everything was deleted, the card
            // gets the localized default name.
            if (!this.keyboardHitKey || this.currentName.Length == 0)
            {
                this.currentName = this.defaultNameCardText;
                this.creatingCard.SetName(currentName);
            }

            // Listeners see the card before it joins a stack. The keyboard is then removed and the
            // handler unsubscribed, so later events from that keyboard no longer reach here.
            if (onFinishedCreatingNewCard != null) onFinishedCreatingNewCard(this.creatingCard);
            AddNewCardToStack(this.creatingCard);
            this.creatingCard = null;
            this.keyboard.RemoveCurrentKeyboard(true);
            this.isTypingName = false;
            this.currentKeyboard.OnVRKeyboardBtnClick -= ProccessKeyboard;
            this.currentKeyboard = null;

            this.SaveNameCards();
            // The stacks reappear after 0.4 s, once the keyboard is gone.
            Invoke("RevealCards", 0.4f);
        }
        else if (value == "CANCEL")
        {
            // The card shrinks over 0.3 s and is destroyed at 0.4 s, after the tween finishes.
            // Listeners receive null to signal cancellation.
            iTween.ScaleTo(this.creatingCard.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
            Destroy(this.creatingCard.gameObject, 0.4f);
            this.creatingCard = null;
            this.keyboard.RemoveCurrentKeyboard(true);
            this.isTypingName = false;
            this.currentKeyboard.OnVRKeyboardBtnClick -= ProccessKeyboard;
            this.currentKeyboard = null;
            if (onFinishedCreatingNewCard != null) onFinishedCreatingNewCard(null);

            Invoke("RevealCards", 0.4f);
        }
        else
        {
            // Set even when the length limit blocks the letter; at 12 characters, letters change
            // nothing.
            this.keyboardHitKey = true;
            if (this.currentName.Length < NAME_SIZE_LIMIT)
            {
                this.currentName = this.currentName + value;
                this.creatingCard.SetName(currentName);
            }
        }

        if (onEnteringNameUpdate != null && currentName != beforeInputName)
        {
            onEnteringNameUpdate(currentName);
        }
    }

    /// <summary>
    /// Only one card can be held at a time, and nothing happens while inactive. The card is
    /// attached to the controller, the stacks close at once and are hidden 0.15 s later.
    /// </summary>
    public void PlayerPickedUpCard(scr_nameCard card, scr_controller controller)
    {
        if (holdingCard || !isActive) return;

        if (!card.IsBot())
            instructions.OnPickedUpCard();

        PlaySoundEffect(sfxPickupCard, 0.9f, 1.1f);
        controller.ChangeToCardPickUp(card.transform, false);
        this.heldCard = card;
        this.holdingCard = true;
        ForceCloseAllStacks();
        Invoke("HideCards", 0.15f);

        if (this.onNameCardPickedUp != null) onNameCardPickedUp(card, controller);
    }

    /// <summary>
    /// The stack card with the same ID is cloned, the card passed in is destroyed, and the clone
    /// goes through the normal pickup path. If no stack holds that ID, the card is still destroyed
    /// and nothing is held.
    /// </summary>
    public void PlayerPickedUpCardFromCharacter(scr_nameCard card, scr_controller controller)
    {
        if (holdingCard || !isActive) return;

        scr_nameCard clone = null;
        if (card.IsBot())
        {
            if (this.stackBots.HaveCardWithID(card.GetID()))
            {
                scr_nameCard realCard = stackBots.GetCardWithID(card.GetID());

                if (realCard != null)
                {
                    clone = realCard.GetClone();
                    clone.MarkAsIdle();
                }
            }
        }
        else
        {
            instructions.OnPickedUpCard();

            for (int i = 0; i < stacks.Count; i++)
            {
                if (stacks[i].HaveCardWithID(card.GetID()))
                {
                    scr_nameCard realCard = stacks[i].GetCardWithID(card.GetID());

                    if (realCard != null)
                    {
                        clone = realCard.GetClone();
                        clone.MarkAsIdle();
                    }
                    break;

                }
            }
        }

        Destroy(card.gameObject);

        if (clone == null) return;

        PlayerPickedUpCard(clone, controller);
    }

    /// <summary>
    /// Only sets the flag, and only when multiplayer.IsPuppetFever is true. The bot stack then
    /// appears on the next RevealCards.
    /// </summary>
    public void ShowBotDeck()
    {
        if (shownBotCards) return;

        if (multiplayer.IsPuppetFever())
        {
            this.shownBotCards = true;
        }
    }

    public void PlayerDroppedCard()
    {
        // Clearing holdingCard allows a new pickup, and the stacks come back 0.15 s later.
        if (!holdingCard) return;

        this.holdingCard = false;
        heldCard = null;
        Invoke("RevealCards", 0.15f);
    }

    public bool NameCardsAreFull()
    {
        return allNameCards.Count >= (MAX_STACKS * CARDS_PER_STACK);
    }

    public bool CanExtend()
    {
        // True only when no name is being typed, no card is held and the handler is active.
        return !this.isTypingName && !this.holdingCard && this.isActive;
    }

    public bool PlayerIsHoldingCard()
    {
        return this.holdingCard;
    }

    public void ForceCloseAllStacks()
    {
        for (int i = 0; i < stacks.Count; i++)
        {
            stacks[i].ForceClose();
        }
    }

    /// <summary>
    /// Marks the stack copy with the held card's ID as idle, destroys the held object, then clears
    /// the holding state through PlayerDroppedCard.
    /// </summary>
    public void ReturnHeldCard()
    {
        if (this.heldCard == null) return;

        instructions.OnNameCardDropped();

        if (heldCard.IsBot())
        {
            if (stackBots.HaveCardWithID(heldCard.GetID()))
            {
                scr_nameCard realCard = stackBots.GetCardWithID(heldCard.GetID());

                if (realCard != null)
                {
                    realCard.MarkAsIdle();
                }
            }
        }
        else
        {
            for (int i = 0; i < stacks.Count; i++)
            {
                if (stacks[i].HaveCardWithID(heldCard.GetID()))
                {
                    scr_nameCard realCard = stacks[i].GetCardWithID(heldCard.GetID());

                    if (realCard != null)
                    {
                        realCard.MarkAsIdle();
                    }
                    break;

                }
            }
        }

        Destroy(this.heldCard.gameObject);
        PlayerDroppedCard();
    }

    /// <summary>
    /// Uses the same ID lookup as ReturnHeldCard but takes any card object. It leaves holdingCard
    /// and stack visibility untouched.
    /// </summary>
    public void ReturnCard(scr_nameCard card)
    {
        if (!isActive) return;

        if (card.IsBot())
        {
            if (stackBots.HaveCardWithID(card.GetID()))
            {
                scr_nameCard realCard = stackBots.GetCardWithID(card.GetID());

                if (realCard != null)
                {
                    realCard.MarkAsIdle();
                }
            }
        }
        else
        {

            for (int i = 0; i < stacks.Count; i++)
            {
                if (stacks[i].HaveCardWithID(card.GetID()))
                {
                    scr_nameCard realCard = stacks[i].GetCardWithID(card.GetID());

                    if (realCard != null)
                    {
                        realCard.MarkAsIdle();
                    }
                    break;

                }
            }
        }

        Destroy(card.gameObject);
    }

    public void Deactivate()
    {
        this.isActive = false;
    }

    public void Activate()
    {
        this.isActive = true;
    }

    /// <summary>
    /// Saves first so each card in allNameCards carries its current slot, then copies that slot
    /// onto each passed card with a matching runtime ID. Null entries are skipped.
    /// </summary>
    public void SetUpSaveIDs(params scr_nameCard[] cards)
    {
        this.SaveNameCards();

        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i] == null) continue;

            for (int j = 0; j < allNameCards.Count; j++)
            {
                if (cards[i].GetID() == allNameCards[j].GetID())
                {
                    cards[i].SetSaveID(allNameCards[j].GetSaveID());
                }
            }
        }
    }

    /// <summary>
    /// Deactivates first so the button and pickup handlers stop acting. Stacks shrink over 0.5 s
    /// and are destroyed at 0.6 s, and this object is destroyed last at 0.65 s.
    /// </summary>
    public void CleanUp()
    {
        Deactivate();

        for (int i = 0; i < stacks.Count; i++)
        {
            if (stacks[i] != null)
            {
                iTween.ScaleTo(stacks[i].gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
                Destroy(stacks[i].gameObject, 0.6f);
            }
        }

        if (stackBots != null)
        {
            iTween.ScaleTo(stackBots.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
            Destroy(stackBots.gameObject, 0.6f);
        }

        if (buttonNewName != null)
        {
            iTween.ScaleTo(buttonNewName.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f));
            Destroy(buttonNewName.gameObject, 0.35f);
        }

        Destroy(this.gameObject, 0.65f);
    }

    public void PlaySoundEffect(AudioSource sfx, float min, float max)
    {
        // Pitch is picked in [min, max]; equal bounds give a fixed pitch.
        sfx.pitch = UnityEngine.Random.Range(min, max);
        sfx.Play();
    }

    #region getters
    public scr_lobbyInstructions GetInstructions() { return this.instructions; }
    public bool IsCreatingNameCard() { return this.isTypingName; }
    #endregion
}
