using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The phone's program runs in this process through Game; each VR host is a second process whose
/// typed commands are all sent at its start and run on its own clock, whatever the phone is doing.
/// </summary>
public class CompanionTests
{
    // The VR game's commands: the puppet master seats John and starts (and, in Puppet Fever, gives him the next mask
    // first), hands the headset over (holding the trigger to take the stage), puts a word card into the machine, lets
    // the word's first puppet go on the stage (the acting time starts) and, a little later, hands the card to the first bot.
    static readonly string[] SeatJohn = { "aim right John", "press trigger", "wait 0.5", "hold trigger", "wait 0.2", "aim right Seat1", "wait 0.2", "release trigger", "wait 0.5" };
    /// <summary>
    /// Clicking Character0(Clone) gives John the next mask; the lobby test below then expects mask
    /// 1 and the witch avatar for him.
    /// </summary>
    static readonly string[] ChangeMaskAndStart = { "aim right Character0(Clone)", "press trigger", "wait 0.5", "click StartGame", "wait 2" };
    /// <summary>
    /// The waits are the host's only timing: it does not wait for the phone, so shortening them can
    /// end the acting before the phone sees it.
    /// </summary>
    static readonly string[] ActAWord = { "headset off", "wait 1", "headset on", "wait 0.5", "hold trigger", "wait 1.5", "release trigger", "wait 8",
        "aim right WordCard(Clone)", "wait 0.2", "hold trigger", "wait 0.3", "aim right CardMachineAnchor", "wait 0.5", "release trigger", "wait 4",
        "aim right Icon(Clone)", "hold trigger", "wait 0.3", "aim right BackdropPinForest", "wait 0.3", "release trigger", "wait 16" };
    /// <summary>
    /// The first puppet is on the stage when ActAWord ends, so handing the card to Bot0 afterwards
    /// gives the word to a bot.
    /// </summary>
    static readonly string[] PlayAWord = ActAWord.Concat(new[] { "aim right CardMachine", "wait 0.2", "hold trigger", "wait 0.5", "aim right Bot0(Clone)", "wait 0.5", "release trigger" }).ToArray();

    // A failed join: a room is still announced but no game takes the phone's connection; the phone lists it,
    // tries it, and shows the server list again with its help, whose pop-up says what to check.
    [Fact]
    public void JoiningARoomThatRefusesShowsTheListAndItsHelpAgain()
    {
        Game.Start(CompanionScene.NAME);
        NetworkDiscovery staleRoom = new GameObject("StaleRoom").AddComponent<NetworkDiscovery>();
        staleRoom.broadcastInterval = 100;
        // Only the room name is read back here: "Gone Room" is what the list must show below.
        staleRoom.broadcastData = "021Gone Room,0,Old Quest";
        staleRoom.StartAsServer();

        string log = Game.Continue("wait 1", "click ButtonContinue", "wait 3", "show", "click Room(Clone)", "wait 1", "click ButtonConnect", "wait 2");
        staleRoom.StopBroadcast();
        // The failed join must not leave the connecting pop-up open over the list.
        Assert.Null(GameObject.Find("ConnectingPrompt"));
        log += Game.Continue("click ButtonHelp", "wait 1", "show");

        Assert.Contains("RoomName: Gone Room", log);
        Assert.Contains("Client disconnected", log);
        // Game.Start wipes the data folder, so this 1 can only come from the failed join in this
        // run.
        Assert.Equal(1, PlayerPrefs.GetInt("PuppetFever-server-error", 0));
        Assert.Contains("HelpText: Can't find the game?", log);
    }

    // The VR game hosts in another process; the phone hears its room, lists it, selects it and joins its
    // lobby. The puppet master opens the headset's dashboard: the phone's game pauses until the game has focus again.
    // Then the host is gone without a word: the phone goes back to its menu with the lost-connection pop-up.
    [Fact]
    public void PhoneJoinsTheHostsRoomPausesWithItAndShowsThePopUpWhenTheHostIsLost()
    {
        Game.Start(CompanionScene.NAME);
        // The phone must find and join the room within the host's first 60 s, or it misses the
        // focus loss that pauses it.
        Process host = Game.StartProgram(HostScene.NAME, "wait 60", "focus off", "wait 5", "focus on", "wait 300");
        // A redirected output that is never read can fill its pipe and block the host's writes; it
        // is read and dropped.
        host.OutputDataReceived += delegate { };
        host.BeginOutputReadLine();
        try
        {
            string log = Game.Continue("wait 1", "click ButtonContinue");
            log += RunUntil(_ => GameObject.Find("Room(Clone)") != null);
            log += Game.Continue("show", "click Room(Clone)", "wait 0.5", "click ButtonConnect");
            scr_multiplayerClient client = Object.FindObjectOfType<scr_multiplayerClient>();
            // The condition sees only what was logged since this call, which is why each log is
            // added to the running one.
            log += RunUntil(joining => joining.Contains("Joined the lobby"));
            Assert.Contains("RoomName: Puppet Fever", log);
            Assert.Contains("Joined the lobby with 0 players seated", log);
            Assert.Equal(ClientMultiplayerStates.LOBBY, client.GetCurrentGameStateAsEnum());
            Assert.Null(GameObject.Find("ClientMenu"));
            // The pause and the resume come from the host's "focus off" and, 5 s later, "focus
            // on".
            RunUntil(_ => client.GameIsPaused());
            RunUntil(_ => !client.GameIsPaused());

            host.Kill();
            // Waiting for the exit makes sure the host is gone before the phone is watched for the
            // lost connection.
            host.WaitForExit();
            log += RunUntil(_ => GameObject.Find("ServerErrorPrompt") != null);
            log += Game.Continue("show", "click ButtonServerErrorOK", "wait 1");

            Assert.Contains("ServerErrorPromptText: The connection to the game was lost.", log);
            Assert.Equal(1, PlayerPrefs.GetInt("PuppetFever-server-error", 0));
            Assert.NotNull(GameObject.Find("ServerMenu"));
            Assert.Null(GameObject.Find("ServerErrorPrompt"));
        }
        finally
        {
            // After a run to the end the host is already killed and has exited.
            if (!host.HasExited)
            {
                host.Kill();
            }
        }
    }

    // The VR game, in another process, sets up the shortest Puppet Fever in its menu; the phone joins, then
    // follows the host: John (his name sign kept after his mask change) and the bots (with the bot pile's names) take
    // their seats, the puppet master's word comes, a bot's guess and the word's category show up as the puppet master
    // acts, a bot gets the word (the phone shows the word and who got it), the intermission hands out the points, the
    // victory shows the winners, and the gallery the photo of the word
    // (taken through the phone's camera).
    [Fact]
    public void PhoneFollowsAPuppetFeverGameFromLobbyToGallery()
    {
        Game.Start(CompanionScene.NAME);
        // These menu clicks choose the fewest turns, rounds and time; the 20 s wait comes before
        // John is seated, whether or not the phone has joined yet.
        Process host = StartHost(new[] { "click PuppetFever", "wait 0.5", "click TurnsLess", "click RoundsLess", "click TimeLess", "click Start", "wait 3", "wait 20" }
            .Concat(SeatJohn).Concat(ChangeMaskAndStart).Concat(PlayAWord).Concat(new[] { "wait 120" }).ToArray());
        try
        {
            scr_multiplayerClient client = JoinTheRoom();
            RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.SWITCH_STATE);
            // Sorted by player index, so the seats are compared in seat order, whatever order the
            // client keeps them in.
            scr_networkPlayer[] seats = client.GetPlayers().OrderBy(player => player.GetPlayerIndex()).ToArray();
            Assert.Equal(new[] { "John", "aiMage", "aiWitch", "aiBird" }, seats.Select(player => player.GetName()));
            Assert.Equal(new[] { false, true, true, true }, seats.Select(player => player.IsBot()));
            Assert.Equal(new[] { 1, 0, 1, 2 }, seats.Select(player => player.GetMaskIndex()));
            Assert.Equal("PlayerWitch(Clone)", seats[0].GetAvatar().name);
            Assert.Equal("John", Assert.Single(seats[0].GetAvatar().nameSign.GetComponentsInChildren<scr_nameCard>()).GetPlayerName());
            Assert.Equal(GameObject.Find("PlayerPosition 1").transform, seats[0].transform.parent);

            string log = RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.ACTING);
            string word = client.GetCurrentWord().GetWords()[0];
            scr_multiplayerUI ui = Object.FindObjectOfType<scr_multiplayerUI>();
            RunUntil(_ => ui.guessBubble.activeSelf);
            string guess = ui.textGuess.text;
            RunUntil(_ => ui.textCategory.text != string.Empty);
            // The extra half second lets the category banner reach its in position, which the
            // exact comparison below needs.
            Game.Continue("wait 0.5");
            Assert.NotEqual(string.Empty, guess);
            Assert.NotEqual(word, guess);
            Assert.Equal(client.GetCategory(), ui.textCategory.text);
            Assert.Equal(ui.categoryInY, ui.categoryBanner.anchoredPosition.y);
            log += RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.INTERMISSION);
            Assert.Contains("Current word is: " + word, log);
            Assert.Equal(word, ui.textCorrectWords.text);
            Assert.Equal("aiMage", ui.textPlayerName.text);

            RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.GAME_OVER);
            Assert.Equal(new[] { 1, 1, 0, 0 }, seats.Select(player => player.GetTotalPoints()));
            Assert.NotNull(GameObject.Find("winners"));

            RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.GALLERY);
            scr_screenshotHandler photos = Object.FindObjectOfType<scr_screenshotHandler>();
            scr_screenshotHandler.Photo photo = Assert.Single(photos.GetAllPhotos());
            Assert.Equal(word, photo.word);
            Assert.Equal(2, photo.guesser);
            // The first pixel has the phone camera's background colour only if the photo was taken
            // through that camera.
            Assert.Equal(photos.GetComponent<Camera>().backgroundColor, photo.texture.GetPixels()[0]);
        }
        finally
        {
            host.Kill();
        }
    }

    // The phone seats a player whose mask is the bird (mask 2) with the bird's avatar, as it does a bot.
    [Fact]
    public void PhoneSeatsAPlayerWithTheAvatarOfHisMask()
    {
        Game.Run(CompanionScene.NAME, "wait 1");
        scr_networkPlayer player = GameObject.Find("NetworkPlayer 1").GetComponent<scr_networkPlayer>();
        player.SetUpPlayer(1, "John", 2, false, GameObject.Find("PlayerPosition 1").transform);
        Assert.Equal("PlayerBird(Clone)", player.GetAvatar().name);
    }

    // The phone's player handler has no seats and, before the lobby, no players: no puppet master, no name, no colour.
    [Fact]
    public void PhonesPlayerHandlerAnswersBeforeThePlayersAreKnown()
    {
        Game.Run(CompanionScene.NAME, "wait 1");
        scr_players players = Object.FindObjectOfType<scr_players>();
        Assert.Null(players.GetPuppetMaster());
        Assert.Equal(string.Empty, players.GetName(1));
        Assert.Null(players.GetColor(1));
        Assert.Equal(0, players.GetNumberOfNetworkPlayers());
    }

    // A time-out: the shortest Puppet Fever, in another process; nobody guesses John's word before the time is
    // up. The phone takes the same photo of it as the host (not guessed, no guesser) for its gallery.
    [Fact]
    public void PhoneGalleryKeepsTheWordNobodyGuessed()
    {
        Game.Start(CompanionScene.NAME);
        Process host = StartHost(new[] { "click PuppetFever", "wait 0.5", "click TurnsLess", "click RoundsLess", "click TimeLess", "click Start", "wait 3", "wait 20" }
            .Concat(SeatJohn).Concat(new[] { "click StartGame", "wait 2" }).Concat(ActAWord).Concat(new[] { "wait 200" }).ToArray());
        try
        {
            scr_multiplayerClient client = JoinTheRoom();
            RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.ACTING);
            string word = client.GetCurrentWord().GetWords()[0];
            // Up to 90 s, not the default 30: the whole acting time has to pass first.
            RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.TIME_OUT, 90);
            RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.GALLERY);

            scr_screenshotHandler.Photo photo = Assert.Single(Object.FindObjectOfType<scr_screenshotHandler>().GetAllPhotos());
            Assert.Equal(word, photo.word);
            Assert.False(photo.wasCorrect);
            // -1 stands for no guesser.
            Assert.Equal(-1, photo.guesser);
        }
        finally
        {
            host.Kill();
        }
    }

    // The VR game, in another process, starts Time Attack with the phones' keyboards from its menu and seats
    // John; the phone types the word it is given on its touch keyboard, the host takes it and hands the next word.
    [Fact]
    public void PhoneTypesTheTimeAttackWordOnItsKeyboard()
    {
        Game.Start(CompanionScene.NAME);
        Process host = StartHost(new[] { "click TimeAttack", "wait 0.5", "click Keyboard", "click Start", "wait 3", "wait 20" }
            .Concat(SeatJohn).Concat(new[] { "click StartGame", "wait 300" }).ToArray());
        try
        {
            scr_multiplayerClient client = JoinTheRoom();
            string log = RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.HANGMAN_ACT);
            string word = client.GetCurrentWord().GetFirstSynonym();
            Assert.Equal(client.GetCategory(), Object.FindObjectOfType<scr_multiplayerUI>().textCategory.text);
            // The expected score sprite: 3 points for a difficulty above 1, else 1.
            int points = client.GetCurrentWord().GetDifficulty() > 1 ? 3 : 1;
            // A wrong second letter is erased by the erase key.
            string wrong = "QXZJVKWY".First(c => !word.ToUpper().Contains(c)).ToString();
            log += Game.Continue("click " + word.ToUpper()[0], "click " + wrong, "click BACK");
            Assert.DoesNotContain(Object.FindObjectsOfType<scr_hangmanLetterTile>(), tile => tile.GetText(false) == wrong);
            // The first letter was typed above, so only the rest follow.
            foreach (char letter in word.ToUpper().Substring(1))
            {
                log += Game.Continue("click " + letter);
            }
            log += RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.HANGMAN_WORD);
            log += RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.HANGMAN_ACT);

            scr_hangmanUI hangman = Object.FindObjectOfType<scr_hangmanUI>();
            Assert.Contains("Current word is: " + word, log);
            // Split gives one piece more than there are matches: the typed word and the next one
            // give 3 pieces, so 2.
            Assert.Equal(2, log.Split("Current word is: ").Length - 1);
            Assert.Equal(hangman.numberSprites[points], hangman.scoreNumberOne.sprite);
        }
        finally
        {
            host.Kill();
        }
    }

    // The VR game, in another process, acts a word: the knight, the crown dropped on it and the anvil dropped on
    // it. The phone's copy of the knight has its look and is in the pool, wears the crown on one of its attachment points
    // and is dizzy; the puppet master's networked hands (his player object's parts) are where his controllers are.
    [Fact]
    public void PhoneShowsTheCrownedDizzyKnightAndThePuppetMastersHands()
    {
        Game.Start(CompanionScene.NAME);
        // Take(16) keeps ActAWord up to the card put into the machine and the 4 s wait after it;
        // the three quick-slot drags then take the place of the icon step.
        Process host = Game.StartProgram(HostScene.NAME, new[] { "wait 20" }.Concat(SeatJohn).Concat(new[] { "click StartGame", "wait 2" }).Concat(PlayAWord.Take(16))
            .Concat(new[] { "aim right QuickSlot1", "hold trigger", "wait 0.3", "aim right BackdropPinForest", "wait 0.3", "release trigger", "wait 0.3",
                "aim right QuickSlot2", "hold trigger", "wait 0.3", "aim right Knight", "wait 0.3", "release trigger", "wait 0.3",
                "aim right QuickSlot3", "hold trigger", "wait 0.3", "aim right Knight", "wait 0.3", "release trigger", "wait 300" }).ToArray());
        host.OutputDataReceived += delegate { };
        host.BeginOutputReadLine();
        try
        {
            scr_multiplayerClient client = JoinTheRoom();
            string log = RunUntil(_ => client.GetCurrentGameStateAsEnum() == ClientMultiplayerStates.ACTING);
            log += RunUntil(_ => Object.FindObjectsOfType<scr_puppetEmotions>().Any(e => e.GetCurrentEmotion() == scr_puppetEmotions.EmotionType.DIZZY));

            scr_networkPuppetTest2 knight = Object.FindObjectsOfType<scr_puppetEmotions>().Single(e => e.GetCurrentEmotion() == scr_puppetEmotions.EmotionType.DIZZY).GetComponent<scr_networkPuppetTest2>();
            // The crown is the only networked puppet with a parent; it hangs on an attachment
            // point, so its parent's parent is the knight.
            scr_networkPuppetTest2 crown = Object.FindObjectsOfType<scr_networkPuppetTest2>().Single(p => p.transform.parent != null);
            Assert.Equal(knight.transform, crown.transform.parent.parent);
            Assert.Equal(knight, scr_puppetPool.Instance.GetPuppet(knight.GetObjectID()));
            Assert.DoesNotContain("Exception", log);
            Assert.Equal(new Vector3(-0.2f, -0.3f, 0.3f), GameObject.Find("handLeft(Clone)").transform.position);
            Assert.Equal(new Vector3(0.2f, -0.3f, 0.3f), GameObject.Find("handRight(Clone)").transform.position);
        }
        finally
        {
            host.Kill();
        }
    }

    // The Studio with an audience: the phone that joins watches the puppet master's show (its studio state).
    [Fact]
    public void PhoneWatchesTheStudio()
    {
        Game.Start(CompanionScene.NAME);
        Process host = StartHost(new[] { "click Studio", "wait 0.5", "click WithAudience", "wait 60" });
        try
        {
            scr_multiplayerClient client = JoinTheRoom();

            Assert.True(client.IsStudio());
            Assert.Equal(ClientMultiplayerStates.STUDIO, client.GetCurrentGameStateAsEnum());
        }
        finally
        {
            host.Kill();
        }
    }

    // The phone joins the host's lobby, opens the leave prompt with Escape and closes it with Escape: the exit button is back.
    [Fact]
    public void EscapeClosesTheLeavePromptAndShowsTheExitButtonAgain()
    {
        Game.Start(CompanionScene.NAME);
        Process host = Game.StartProgram(HostScene.NAME, "wait 300");
        host.OutputDataReceived += delegate { };
        host.BeginOutputReadLine();
        try
        {
            JoinTheRoom();
            // The first Escape opens the leave prompt, the second closes it.
            Game.Continue("wait 1", "key Escape", "wait 1", "key Escape", "wait 1");
            GameObject exit = GameObject.Find("ExitButton");
            Assert.True(exit.GetComponent<Button>().enabled);
            // A scale of one means the exit button is shown at its full size again.
            Assert.Equal(Vector3.one, exit.transform.localScale);
        }
        finally
        {
            host.Kill();
        }
    }

    // The theatre's front of a mask, the default front (the victory), then the same mask's front again: it is shown.
    [Fact]
    public void TheaterShowsTheMasksFrontAgainAfterTheDefaultFront()
    {
        Game.Run(CompanionScene.NAME, "wait 0.1");
        scr_theaterFrontClient theater = Object.FindObjectOfType<scr_theaterFrontClient>();
        theater.ChangeTheatre(1);
        theater.ActivateDefaultTheater();
        theater.ChangeTheatre(1);
        Game.Continue("wait 1");

        Assert.True(theater.fronts[1].activeSelf);
    }

    // A light frame of thirteen groups at full time: every bulb is lit.
    [Fact]
    public void LightFrameOfThirteenGroupsLightsAllAtFullTime()
    {
        Game.Run(CompanionScene.NAME, "wait 0.1");
        scr_lightFrameMobile lights = new GameObject("Lights").AddComponent<scr_lightFrameMobile>();
        lights.bulbLit = new Mesh();
        // Thirteen groups of one bulb each; each group's filter is checked for the lit mesh.
        lights.lightGroups = Enumerable.Range(0, 13).Select(_ => new scr_lightFrameMobile.LightGroup { lights = new[] { new GameObject().AddComponent<MeshFilter>() } }).ToList();
        Game.Continue("wait 0.1");
        lights.UpdateLights(1f);

        Assert.All(lights.lightGroups, group => Assert.Equal(lights.bulbLit, group.lights[0].sharedMesh));
    }

    // The gallery of seven photos: the host zooms in on the first, turns to the second page while the phone still zooms
    // in, and zooms out; the phone shows the second page, its photo on the first spot.
    [Fact]
    public void GalleryShowsThePageTurnedToDuringTheZoom()
    {
        Game.Run(CompanionScene.NAME, "wait 0.1");
        scr_screenshotHandler photos = Object.FindObjectOfType<scr_screenshotHandler>();
        // With seven photos the seventh, Word6, is alone on the second page, so the first spot
        // there is expected to hold it.
        for (int i = 0; i < 7; i++)
        {
            photos.TakePhoto("Word" + i, 1, 2, true, false);
        }
        // The gallery state is built and entered directly, with no host; the messages below stand
        // in for the host's.
        scr_state_client_gallery gallery = new scr_state_client_gallery(Object.FindObjectOfType<scr_multiplayerClient>(), (int)ClientMultiplayerStates.GALLERY);
        gallery.Enter();
        Game.Continue("wait 2");
        // The single byte is read as the photo index for the zoom-in (0, the first photo) and as
        // the page for the page change (1, the second).
        gallery.OnMsgGalleryZoomIn(new NetworkMessage { reader = new NetworkReader(new byte[] { 0 }) });
        gallery.OnMsgGalleryPageChange(new NetworkMessage { reader = new NetworkReader(new byte[] { 1 }) });
        gallery.OnMsgGalleryZoomOut(new NetworkMessage());
        // Three seconds leave the zoom-out and the page turn time to end before the positions are
        // compared.
        Game.Continue("wait 3");

        scr_polaroidPhoto seventh = Object.FindObjectsOfType<scr_polaroidPhoto>().Single(photo => photo.GetWord() == "Word6");
        Assert.Equal(GameObject.Find("Photo 1").transform.position, seventh.transform.position);
    }

    // The VR game in another process, from its menu (its output is read as it comes, and dropped).
    static Process StartHost(string[] commands)
    {
        // The host starts in its menu; the welcome pop-up is closed before the given commands run.
        Process host = Game.StartProgram(MenuScene.NAME, new[] { "wait 1", "click WelcomeOk", "wait 1.5" }.Concat(commands).ToArray());
        host.OutputDataReceived += delegate { };
        // Its output is read asynchronously so its pipe never fills; Game.WaitForExit, which reads
        // it synchronously, cannot be used on it then.
        host.BeginOutputReadLine();
        return host;
    }

    // The phone's player finds the host's room in the list and joins it.
    static scr_multiplayerClient JoinTheRoom()
    {
        Game.Continue("wait 1", "click ButtonContinue");
        RunUntil(_ => GameObject.Find("Room(Clone)") != null);
        Game.Continue("click Room(Clone)", "wait 0.5", "click ButtonConnect");
        scr_multiplayerClient client = Object.FindObjectOfType<scr_multiplayerClient>();
        // Returns as soon as the client leaves START, which need not be the lobby: the studio goes
        // straight to its own state.
        RunUntil(_ => client.GetCurrentGameStateAsEnum() != ClientMultiplayerStates.START);
        return client;
    }

    // The program in this process runs on until the condition holds (of the game or of what it logs meanwhile), for
    // at most half a minute of real time, or the given seconds.
    static string RunUntil(System.Func<string, bool> condition, float seconds = 30)
    {
        string log = string.Empty;
        Stopwatch time = Stopwatch.StartNew();
        // The condition is checked before any step, so one that already holds returns at once with
        // an empty log.
        while (!condition(log))
        {
            // The limit is real time, not game time; the failure message carries what the phone
            // logged meanwhile.
            Assert.True(time.Elapsed.TotalSeconds < seconds, "Timed out; the phone logged:\n" + log);
            log += Game.Continue("wait 0.1");
        }
        return log;
    }
}
