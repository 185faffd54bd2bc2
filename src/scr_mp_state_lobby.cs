/*
 * The multiplayer lobby state. In a studio game it only marks the game as started. Otherwise it
 * opens the lobby scene, hooks controller grips and releases and the name-card handler's events,
 * and listens for phones arriving. A player is seated by releasing a held name card while pointing
 * at an audience seat, and removed by gripping the seat to take the card back; gripping a human's
 * avatar cycles its mask instead. Every change is sent to the phones when networked and refreshes
 * the start button. Starting fills seats with bots if needed, picks the first puppet master and
 * sets up the game, then CheckTransitions leaves the lobby.
 */
using UnityEngine;
using UnityEngine.Networking;
using Cyrobex.Multiplayer;

public class scr_mp_state_lobby : scr_multiplayerState
{
    /// <summary>
    /// These are the message type numbers sent to and received from the phones. A message is told
    /// apart only by this number, so each one must stay distinct.
    /// </summary>
    private const short MSG_START_ENTERING_NAME = 2005;
    private const short MSG_UPDATE_NAME = 2010;
    private const short MSG_CREATED_NAME = 2015;
    private const short MSG_ADDED_PLAYER = 2020;
    private const short MSG_REMOVED_PLAYER = 2025;
    private const short MSG_CHANGE_MASK = 2030;
    private const short MSG_GAME_STARTED = 2035;
    private const short MSG_OK = 2040;
    private const short MSG_PHONE_IN_LOBBY = 2055;

    private scr_players players;
    private scr_nameCardHandler nameCardHandler;
    private scr_lobbyInstructions instructions;

    /// <summary>
    /// Parallel arrays by seat index: seatCards[i] is the card placed on seats[i], or null when the
    /// seat is empty.
    /// </summary>
    private scr_audiencePlayer[] seats;
    private scr_nameCard[] seatCards;

    /// <summary>
    /// Only the controller that picked up the card can drop it on a seat.
    /// </summary>
    private scr_nameCard heldCard;
    private scr_controller holdingController;

    /// <summary>
    /// isOpen is true only when Enter got past the studio check, and Exit undoes nothing without
    /// it. gameStarted both blocks further lobby input and triggers the transition.
    /// </summary>
    private bool isOpen;
    private bool gameStarted;

    public scr_mp_state_lobby(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
    }

    public override void Enter()
    {
        base.Enter();

        gameStarted = false;
        isOpen = false;

        //The studio on your own has nobody to seat.
        if (multiplayer.IsStudio())
        {
            // Setting this makes CheckTransitions go to STUDIO on the machine's first update.
            gameStarted = true;
            return;
        }

        isOpen = true;
        players = multiplayer.GetPlayerHandler();
        seats = players.GetAllPlayers();
        seatCards = new scr_nameCard[seats.Length];

        nameCardHandler = multiplayer.nameCardHandler;
        instructions = nameCardHandler.GetInstructions();

        multiplayer.lobbyCamera.gameObject.SetActive(true);
        multiplayer.lobbySceneObject.SetActive(true);

        multiplayer.controlHandler.SetControllerStateToMisc(false);
        multiplayer.controlHandler.EnableControllers();
        multiplayer.controlHandler.onControllerGripped += OnControllerGripped;
        multiplayer.controlHandler.onControllerRelease += OnControllerRelease;

        nameCardHandler.onNameCardPickedUp += OnNameCardPickedUp;
        nameCardHandler.onStartedCreatingNewCard += OnStartedCreatingNewCard;
        nameCardHandler.onEnteringNameUpdate += OnEnteringNameUpdate;
        nameCardHandler.onFinishedCreatingNewCard += OnFinishedCreatingNewCard;
        nameCardHandler.ShowBotDeck();

        if (instructions != null)
        {
            instructions.ActivateInstructions();
        }

        multiplayer.lobbyStartButton.onPressed += OnStartPressed;
        UpdateStartButton();

        if (multiplayer.isNetwork)
        {
            // This handler is unregistered in Exit, along with every event hooked above.
            NetworkServer.RegisterHandler(MSG_PHONE_IN_LOBBY, OnMsgPhoneInLobby);
        }

        scr_soundhandlerMP.Instance.musicLobby.Play();
    }

    public override void Update()
    {
        // A start request from the host runs the same path as the button. OnStartPressed itself
        // refuses while there are too few players.
        if (isOpen && !gameStarted && multiplayer.isNetwork && multiplayer.multiplayerHost.HaveReceivedLobbyStart())
        {
            OnStartPressed();
        }

        base.Update();
    }

    public override int CheckTransitions()
    {
        if (gameStarted)
        {
            // The checks run in order: studio first, then Time Attack's word state, and otherwise
            // the switch state.
            if (multiplayer.IsStudio())
            {
                return (int)scr_multiplayer.MultiplayerStates.STUDIO;
            }

            if (multiplayer.IsHangman())
            {
                return (int)scr_multiplayer.MultiplayerStates.HANGMAN_WORD;
            }

            return (int)scr_multiplayer.MultiplayerStates.SWITCH_STATE;
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {
        // In a studio game nothing was hooked and nameCardHandler was never set, so the whole
        // teardown is skipped.
        if (isOpen)
        {
            multiplayer.controlHandler.onControllerGripped -= OnControllerGripped;
            multiplayer.controlHandler.onControllerRelease -= OnControllerRelease;
            multiplayer.lobbyStartButton.onPressed -= OnStartPressed;
            nameCardHandler.onNameCardPickedUp -= OnNameCardPickedUp;
            nameCardHandler.onStartedCreatingNewCard -= OnStartedCreatingNewCard;
            nameCardHandler.onEnteringNameUpdate -= OnEnteringNameUpdate;
            nameCardHandler.onFinishedCreatingNewCard -= OnFinishedCreatingNewCard;

            if (multiplayer.isNetwork)
            {
                NetworkServer.UnregisterHandler(MSG_PHONE_IN_LOBBY);
            }

            if (instructions != null)
            {
                instructions.Reset();
            }

            nameCardHandler.CleanUp();
            multiplayer.lobbyStartButton.gameObject.SetActive(false);
            multiplayer.lobbySceneObject.SetActive(false);
            multiplayer.lobbyCamera.gameObject.SetActive(false);
            // Leaving the lobby hands the view over to the stage camera.
            multiplayer.stageCamera.gameObject.SetActive(true);

            scr_soundhandlerMP.Instance.musicLobby.Stop();
            isOpen = false;
        }

        base.Exit();
    }

    #region SEATS
    private void OnNameCardPickedUp(scr_nameCard card, scr_controller controller)
    {
        heldCard = card;
        holdingController = controller;
    }

    private void OnControllerRelease(scr_controller controller)
    {
        if (heldCard == null || controller != holdingController)
        {
            return;
        }

        // The held card is forgotten before it is either seated or returned, so a later release
        // does nothing.
        scr_nameCard card = heldCard;
        heldCard = null;
        holdingController = null;

        bool pointsAtAvatar;
        int seat = GetPointedSeat(controller, out pointsAtAvatar);

        if (seat >= 0)
        {
            SeatPlayer(seat, card);
            nameCardHandler.PlayerDroppedCard();
        }
        else
        {
            // A release that points at no seat sends the card back to the handler.
            nameCardHandler.ReturnHeldCard();
        }

        controller.ChangeStateToMisc(false);
    }

    private void OnControllerGripped(scr_controller controller)
    {
        // Grips are ignored while a card is carried or after the game has started.
        if (heldCard != null || gameStarted)
        {
            return;
        }

        bool pointsAtAvatar;
        int seat = GetPointedSeat(controller, out pointsAtAvatar);

        // A seat that is pointed at but has nobody on it gives nothing to pick up.
        if (seat < 0 || !seats[seat].HaveJoined())
        {
            return;
        }

        // Gripping a human's avatar changes the mask. Gripping anywhere else on the seat, or on a
        // bot's avatar, takes the card off instead.
        if (pointsAtAvatar && !seats[seat].IsBot())
        {
            ChangeMask(seat);
        }
        else
        {
            //Taking the card off the seat empties it.
            scr_nameCard card = seatCards[seat];
            // The card is read first because RemovePlayer clears seatCards[seat].
            RemovePlayer(seat);
            nameCardHandler.PlayerPickedUpCardFromCharacter(card, controller);
        }
    }

    //The seat the controller points at, through anything it holds.
    private int GetPointedSeat(scr_controller controller, out bool pointsAtAvatar)
    {
        pointsAtAvatar = false;
        // The ray reaches 9999 units and skips the two named layers.
        RaycastHit[] hits = Physics.RaycastAll(controller.GetRay(), 9999f, ~LayerMask.GetMask("Ignore Pointing", "Puppet Plane"));
        // RaycastAll returns hits in no set order, so they are sorted nearest first. The nearest
        // hit that belongs to one of this lobby's seats then wins.
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

        for (int i = 0; i < hits.Length; i++)
        {
            scr_audiencePlayer seat = hits[i].collider.GetComponentInParent<scr_audiencePlayer>();

            if (seat == null)
            {
                continue;
            }

            // A scr_audiencePlayer that is not in seats is skipped, and the search moves on to
            // farther hits.
            for (int s = 0; s < seats.Length; s++)
            {
                if (seats[s] == seat)
                {
                    // This is true only when the hit collider sits under the seat's own avatar,
                    // not merely under the seat.
                    pointsAtAvatar = seat.avatar != null && hits[i].collider.GetComponentInParent<scr_animatedAvatar>() == seat.avatar;
                    return s;
                }
            }
        }

        return -1;
    }

    private void SeatPlayer(int seat, scr_nameCard card)
    {
        // With a holder on the seat, the holder places the card. Without one, the seat's previous
        // card goes back to the handler and the new card is parented to the seat.
        scr_nameCardHolder holder = seats[seat].GetComponentInChildren<scr_nameCardHolder>();

        if (holder != null)
        {
            holder.PlaceNameCard(card);
        }
        else
        {
            if (seatCards[seat] != null)
            {
                nameCardHandler.ReturnCard(seatCards[seat]);
            }

            card.transform.parent = seats[seat].transform;
        }

        // This is recorded in both cases, overwriting any earlier card for this seat.
        seatCards[seat] = card;
        seats[seat].SetUpPlayer(card);

        if (seats[seat].avatar != null)
        {
            scr_soundhandlerMP.Instance.PlayerHasJoined(seats[seat].avatar);
            multiplayer.SpawnEffect(seats[seat].avatar.transform.position);
        }

        if (instructions != null)
        {
            instructions.OnPlacedNameCard(multiplayer.IsPuppetFever());
        }

        // Bots seated at start pass through here too, so the phones hear about them as well.
        SendToPhones(MSG_ADDED_PLAYER, seats[seat]);
        UpdateStartButton();
    }

    private void RemovePlayer(int seat)
    {
        if (multiplayer.isNetwork)
        {
            MsgIndex msg = new MsgIndex();
            msg.index = (byte)seats[seat].index;
            // A removal carries only the seat index.
            NetworkServer.SendToAll(MSG_REMOVED_PLAYER, msg);
        }

        seats[seat].ClearPlayer();
        seatCards[seat] = null;

        scr_soundhandlerMP.Instance.sndPlayerLeave.Play();
        UpdateStartButton();
    }

    private void ChangeMask(int seat)
    {
        scr_nameCard card = seatCards[seat];
        // The mask cycles through the characters. With 4 characters, mask 3 becomes (3+1)%4 = 0.
        int mask = (seats[seat].GetMaskIndex() + 1) % multiplayer.characters.Count;

        card.SetMaskIndex(mask);
        // The new mask is written to the card and passed to the handler with the card's id. The
        // seat is then rebuilt from the card.
        nameCardHandler.UpdateCardsMask(mask, card.GetID());
        seats[seat].SetUpPlayer(card);

        scr_soundhandlerMP.Instance.sndMaskEquip.Play();

        if (instructions != null)
        {
            instructions.OnMaskChange();
        }

        SendToPhones(MSG_CHANGE_MASK, seats[seat]);
    }

    //Enough to play: one person to act; bots take the empty seats when nobody else is there to guess.
    //Time Attack waits for a phone's reply to each word, so it needs a phone in the lobby.
    private bool HaveEnoughPlayers()
    {
        // At least one human must be seated. Only a networked Time Attack also needs two or more
        // server connections, so there a seated human with a single connection leaves the button
        // unready.
        return CountPlayers(true) > 0 && (!multiplayer.IsHangman() || !multiplayer.isNetwork || NetworkServer.connections.Count >= 2);
    }

    /// <summary>
    /// With humansOnly false, bots are counted as well.
    /// </summary>
    private int CountPlayers(bool humansOnly)
    {
        int count = 0;

        for (int i = 0; i < seats.Length; i++)
        {
            if (seats[i].HaveJoined() && (!humansOnly || !seats[i].IsBot()))
            {
                count++;
            }
        }

        return count;
    }

    private void UpdateStartButton()
    {
        if (HaveEnoughPlayers())
        {
            multiplayer.lobbyStartButton.MarkEnoughPlayers();
        }
        else
        {
            multiplayer.lobbyStartButton.MarkNotEnoughPlayers();
        }
    }
    #endregion

    #region START
    private void OnStartPressed()
    {
        if (gameStarted || !HaveEnoughPlayers())
        {
            return;
        }

        // A card still in hand goes back before the game starts.
        if (heldCard != null)
        {
            nameCardHandler.ReturnHeldCard();
            heldCard = null;
        }

        // Bots are counted here. For example, one human, five seats and three bot characters give
        // three bots, and one seat stays empty.
        if (multiplayer.IsPuppetFever() && CountPlayers(false) < 2)
        {
            FillEmptySeatsWithBots();
        }

        // Save ids are set up after the bots are seated, so their cards are included. The first
        // puppet master is chosen before the players are initialized.
        nameCardHandler.SetUpSaveIDs(seatCards);
        MakeFirstPuppetMaster();
        players.Initialize(multiplayer.IsDedicatedPuppetMaster());
        multiplayer.SetUpGame();

        if (multiplayer.isNetwork)
        {
            NetworkServer.SendToAll(MSG_GAME_STARTED, new MsgEmpty());
        }

        scr_soundhandlerMP.Instance.NewGame();
        // This is set last, so the state switches at the machine's next CheckTransitions.
        gameStarted = true;
    }

    private void FillEmptySeatsWithBots()
    {
        int bot = 0;

        // Bot characters are used in list order, and the loop stops when they run out.
        for (int i = 0; i < seats.Length && bot < nameCardHandler.botCharacters.Count; i++)
        {
            if (seats[i].HaveJoined())
            {
                continue;
            }

            BotNameCard botCharacter = nameCardHandler.botCharacters[bot++];
            scr_nameCard botCard = Instantiate(nameCardHandler.nameCardObjectBot, seats[i].transform.position, seats[i].transform.rotation);
            botCard.SetUpAsBot(botCharacter.name, (int)botCharacter.character, -1);

            SeatPlayer(i, botCard);
        }
    }

    //The first turn is the first guesser's (the seat of the dedicated puppet master when there is one).
    private void MakeFirstPuppetMaster()
    {
        // When there is no dedicated puppet master, or GetPlayer(1) returns null, the first seated
        // human in seat order is chosen.
        scr_audiencePlayer first = multiplayer.IsDedicatedPuppetMaster() ? players.GetPlayer(1) : null;

        for (int i = 0; i < seats.Length && first == null; i++)
        {
            if (seats[i].HaveJoined() && !seats[i].IsBot())
            {
                first = seats[i];
            }
        }

        // HaveEnoughPlayers, checked in OnStartPressed, guarantees a seated human, so first is set
        // by now.
        first.MakePuppetMaster();
    }
    #endregion

    #region PHONES
    private void OnStartedCreatingNewCard()
    {
        if (multiplayer.isNetwork)
        {
            NetworkServer.SendToAll(MSG_START_ENTERING_NAME, new MsgEmpty());
        }
    }

    private void OnEnteringNameUpdate(string typedName)
    {
        if (multiplayer.isNetwork)
        {
            MsgLobbyPlayer msg = new MsgLobbyPlayer();
            msg.playerName = typedName;
            NetworkServer.SendToAll(MSG_UPDATE_NAME, msg);
        }
    }

    private void OnFinishedCreatingNewCard(scr_nameCard card)
    {
        if (multiplayer.isNetwork)
        {
            MsgLobbyPlayer msg = new MsgLobbyPlayer();
            // A null card is sent as an empty name.
            msg.playerName = card != null ? card.GetPlayerName() : string.Empty;
            NetworkServer.SendToAll(MSG_CREATED_NAME, msg);
        }
    }

    //A phone that has come into the lobby gets the seats taken so far.
    private void OnMsgPhoneInLobby(NetworkMessage msg)
    {
        for (int i = 0; i < seats.Length; i++)
        {
            if (seats[i].HaveJoined())
            {
                // Each taken seat is sent only to the phone that asked, followed by MSG_OK.
                NetworkServer.SendToClient(msg.conn.connectionId, MSG_ADDED_PLAYER, CreatePlayerMessage(seats[i]));
            }
        }

        NetworkServer.SendToClient(msg.conn.connectionId, MSG_OK, new MsgEmpty());
        // A new connection can make a networked Time Attack ready to start, so the button is
        // refreshed.
        UpdateStartButton();
    }

    private void SendToPhones(short msgType, scr_audiencePlayer player)
    {
        if (multiplayer.isNetwork)
        {
            NetworkServer.SendToAll(msgType, CreatePlayerMessage(player));
        }
    }

    private MsgLobbyPlayer CreatePlayerMessage(scr_audiencePlayer player)
    {
        MsgLobbyPlayer msg = new MsgLobbyPlayer();
        msg.index = (byte)player.index;
        msg.playerName = player.GetPlayerName();
        msg.maskIndex = (byte)player.GetMaskIndex();
        msg.isBot = player.IsBot();
        return msg;
    }
    #endregion
}
