using System;
using System.Diagnostics;
using System.Linq;
using Cyrobex.Multiplayer;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using States = scr_multiplayer.MultiplayerStates;

// The VR game's Puppet Fever (s_multiplayer_network) hosted in this process; the phone, where a test needs one, in another.
public class HostTests
{
    // The puppet master takes John's name card from the pile and puts it on the first seat.
    static readonly string[] SeatJohn = { "aim right John", "press trigger", "wait 0.5", "hold trigger", "wait 0.2", "aim right Seat1", "wait 0.2", "release trigger", "wait 0.5" };
    // The puppet master takes the headset off, gives it on, and holds the trigger to take over the stage.
    static readonly string[] HandOverHeadset = { "headset off", "wait 1", "headset on", "wait 0.5", "hold trigger", "wait 1.5", "release trigger" };
    // The puppet master takes a word card and puts it into the card machine.
    static readonly string[] PickWord = { "aim right WordCard(Clone)", "wait 0.2", "hold trigger", "wait 0.3", "aim right CardMachineAnchor", "wait 0.5", "release trigger" };

    // The puppet master takes the first puppet of the word's quick slots and lets it go on the stage.
    static readonly string[] PuppetOnStage = { "aim right Icon(Clone)", "hold trigger", "wait 0.3", "aim right BackdropPinForest", "wait 0.3", "release trigger", "wait 0.3" };

    /// <summary>
    /// Looked up anew on each use, so after a scene restart (as "play again" does) it finds the new
    /// instance, not one from the unloaded scene.
    /// </summary>
    static scr_multiplayer Multiplayer { get { return UnityEngine.Object.FindObjectOfType<scr_multiplayer>(); } }

    // The host broadcasts its game; a new name card is typed, John is seated, his mask changed, bots take the
    // empty seats and the game starts.
    [Fact]
    public void LobbySeatsPlayersAndBotsAndStartsTheGame()
    {
        Game.Run(HostScene.NAME, new[] { "wait 1", "click NewName", "wait 0.5", "type Ann", "type ENTER", "wait 1" }
            .Concat(SeatJohn).Concat(new[] { "aim right Character0(Clone)", "press trigger", "wait 0.5", "click StartGame", "wait 1" }).ToArray());

        Assert.True(NetworkServer.active);
        // Compared as one whole string, so any change to its fields, their order or the separators
        // fails here.
        Assert.Equal("027Puppet Fever,0,Oculus Quest", UnityEngine.Object.FindObjectOfType<NetworkDiscovery>().broadcastData);
        Assert.Equal("Ann", PlayerPrefs.GetString(scr_nameCardHandler.SAVE_NAME + "03"));
        scr_audiencePlayer[] seats = Multiplayer.GetPlayerHandler().GetAllPlayers();
        Assert.Equal("John", seats[0].GetPlayerName());
        Assert.Equal(1, seats[0].GetMaskIndex());
        Assert.True(seats[0].IsPuppetMaster());
        // Only John was seated and no phone joined, so every later seat must have been filled by a
        // bot.
        Assert.All(seats.Skip(1), seat => Assert.True(seat.IsBot()));
        Assert.Equal(States.SWITCH_STATE, Multiplayer.GetCurrentState());
    }

    // With the phone in the game, the card machine hands out two word cards; the puppet master puts one into
    // the machine; once the phone has been told the word and answers, the acting begins with it.
    [Fact]
    public void PuppetMasterPicksAWordCard()
    {
        Process phone = StartGameWithPhone();
        try
        {
            Until(States.PICK_WORD);
            // The card machine needs time to deal. Counting by the name "WordCard(Clone)" counts
            // only the dealt copies, not the template card.
            Game.Continue("wait 3");
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<scr_wordCard>().Count(card => card.name == "WordCard(Clone)"));

            Game.Continue(PickWord);
            // ACTING is reached only once the phone has answered, so a phone that never answers
            // ends this in the 60 s time-out.
            Until(States.ACTING);

            scr_wordCard picked = Multiplayer.GetCurrentWordCard().GetComponent<scr_wordCard>();
            Assert.Equal(Multiplayer.cardMachineAnchor, picked.transform.parent);
            // The same twelve words in Swedish are listed in BotsGuessWhileThePuppetMasterActs;
            // keep the two lists in step.
            Assert.Contains(picked.GetWords()[0], new[] { "Elephant", "Penguin", "Giraffe", "Octopus", "Doctor", "Pirate", "Chef", "Astronaut", "Jaws", "Titanic", "Frozen", "Star Wars" });
        }
        finally
        {
            phone.Kill();
        }
    }

    // A bot calls out the word; the puppet master takes the card out of the machine and hands it to that bot:
    // the guesser and the puppet master each get a point, and the photo of the word is taken through its camera.
    [Fact]
    public void HandingTheCardToTheGuesserScoresForBoth()
    {
        Process phone = StartGameWithPhone();
        try
        {
            PlayAWordForBot0();
            // Leaves time for the guess to be judged and the photo to be taken before the scores
            // are read.
            Game.Continue("wait 6");

            scr_audiencePlayer[] seats = Multiplayer.GetPlayerHandler().GetAllPlayers();
            Assert.Equal(1, seats[0].Score);
            Assert.Equal(1, seats[1].Score);
            Assert.Equal(0, seats[2].Score);
            // Players are numbered by seat from 1 (GetPlayer(2) is the second seat), so guesser 2
            // is seats[1], Bot0.
            Assert.Single(Multiplayer.screenshotHandler.GetAllPhotos(), photo => photo.wasCorrect && photo.guesser == 2);
            // The corner pixel shows the camera's background, which proves the photo was rendered
            // through the screenshot camera.
            Assert.Equal(Multiplayer.screenshotHandler.GetComponent<Camera>().backgroundColor, Multiplayer.screenshotHandler.GetAllPhotos()[0].texture.GetPixels()[0]);
        }
        finally
        {
            phone.Kill();
        }
    }

    // After the first round the players take off the headset for the intermission: the photo of the round's
    // word and each player's scores are shown, the phone is told the scores, and the second round begins.
    [Fact]
    public void IntermissionShowsTheRoundsPhotosAndScores()
    {
        // Two rounds, so an intermission comes between them instead of the game ending.
        Process phone = StartGameWithPhone(2);
        try
        {
            PlayAWordForBot0();
            Until(States.INTERMISSION);
            // The word is read before the intermission runs, while the round's photo is still the
            // first in the list.
            string word = Multiplayer.screenshotHandler.GetAllPhotos()[0].word;
            Game.Continue("wait 3");
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<scr_polaroidPhoto>(), photo => photo.GetWord() == word && photo.IsCorrect());
            Game.Continue("wait 4");
            scr_scoreDisplayHandler[] scores = UnityEngine.Object.FindObjectsOfType<scr_scoreDisplayHandler>();
            // One score display for each seat: John and the three bots.
            Assert.Equal(4, scores.Length);
            Until(States.SWITCH_STATE);
            // The intermission's photos are cleared once the next round begins; the game's photos
            // are kept for the gallery.
            Assert.Empty(Multiplayer.screenshotHandler.GetIntermissionPhotos());
            Assert.Equal(TurnTypes.PLAYER_ONE, Multiplayer.GetCurrentTurnType());
        }
        finally
        {
            phone.Kill();
        }
    }

    // The last word played, the winners cheer on the victory stage; the gallery lays out the game's photos;
    // a photo zoomed in is saved as a file in the data folder; sharing it is refused (no Twitter), the failure shows;
    // then the game is played again.
    [Fact]
    public void VictoryThenGallerySavesAPhotoAndSharingFails()
    {
        Process phone = StartGameWithPhone();
        try
        {
            PlayAWordForBot0();
            Until(States.GAME_OVER);
            // With false the puppet master is counted too. John and Bot0 both have one point, so
            // this relies on tied leaders coming in seat order.
            scr_audiencePlayer[] winners = Multiplayer.GetPlayerHandler().GetLeadingPlayers(false);
            Assert.Equal("John", winners[0].GetPlayerName());
            // The log is gathered from here on so that a failed assertion shows what the game
            // logged.
            string log = Until(States.GALLERY);
            log += Game.Continue("wait 2", "click GalleryPhoto(Clone)", "wait 1.5", "click GallerySave", "wait 0.5");
            Assert.True(GameObjectActive("NotificationImageSaved"), log);
            string word = Multiplayer.screenshotHandler.GetAllPhotos()[0].word;
            // The file name holds the word followed by a space; exactly one such file must exist.
            Assert.Single(System.IO.Directory.GetFiles(Application.persistentDataPath, "*" + word + " *.jpg", System.IO.SearchOption.AllDirectories));
            log += Game.Continue("wait 2", "click GalleryShare", "wait 0.5");
            Assert.True(GameObjectActive("NotificationFailure"));
            log += Game.Continue("wait 3");
            // The share result is logged only after the failure notice, so it is checked after the
            // extra wait.
            Assert.Contains("Shared to twitter done: False", log);

            // Restart: back from the photo, "play again" starts the scene anew, hosting a new lobby.
            Game.Continue("click GalleryBack", "wait 1.5", "click GalleryPlayAgain", "wait 3");
            Assert.Equal(States.LOBBY, Multiplayer.GetCurrentState());
            Assert.Empty(Multiplayer.screenshotHandler.GetAllPhotos());
            Assert.True(NetworkServer.active);
        }
        finally
        {
            phone.Kill();
        }
    }

    // The lobby with a dedicated puppet master: John and Sara sit on the second and third seats, the first stays empty.
    // John, the first puppet master, stays it; with Sara's score tied, she alone leads the guessers.
    [Fact]
    public void DedicatedPuppetMasterOffTheFirstSeatStaysAndIsNoLeadingGuesser()
    {
        Game.Start(HostScene.NAME);
        // Set after the scene starts but before StartGame is clicked.
        PlayerPrefs.SetInt("PuppetFever-dedicatedMaster", 1);
        // Replace rewrites every command, so the seat target and the name card are changed
        // together.
        Game.Continue(new[] { "wait 1" }.Concat(SeatJohn.Select(c => c.Replace("Seat1", "Seat2")))
            .Concat(SeatJohn.Select(c => c.Replace("John", "Sara").Replace("Seat1", "Seat3"))).Concat(new[] { "click StartGame", "wait 1" }).ToArray());
        scr_players players = Multiplayer.GetPlayerHandler();
        // Numbered by seat: John sits on the second seat and Sara on the third.
        scr_audiencePlayer john = players.GetPlayer(2), sara = players.GetPlayer(3);
        // The first seat is empty, so the first puppet master is the first seated player, not seat
        // 1.
        Assert.Same(john, players.GetNextPuppetMaster());
        players.ChangePuppetMaster();
        Assert.True(john.IsPuppetMaster());

        john.IncreaseScore(false, true);
        // Both get the same kind of point, so their scores tie.
        sara.IncreaseScore(false, true);
        // With true only guessers count, so the puppet master John is left out despite the tie.
        Assert.Equal(new[] { sara }, players.GetLeadingPlayers(true));
    }

    // The host's own client keeps, as a phone's does, the attaching of puppet copies it has not got yet: the knight
    // (1008) holds the sword (1007) and the crown (1009); the knight comes: the sword goes on, the crown is still to come.
    [Fact]
    public void AComingPuppetCopyTakesWhatWaitsForItWhileAnotherStillWaits()
    {
        Game.Run(HostScene.NAME, "wait 1");
        // The sword exists before the parenting messages, but the knight does not.
        PuppetCopy(1007);
        NetworkServer.SendToAll(scr_networkPuppetManager.MSG_PUPPET_PARENT, new MsgPuppetParenting { parentID = 1008, childID = 1007 });
        NetworkServer.SendToAll(scr_networkPuppetManager.MSG_PUPPET_PARENT, new MsgPuppetParenting { parentID = 1008, childID = 1009 });
        // Lets the host's own client handle both messages while 1008 is still missing, so both are
        // queued.
        Game.Continue("wait 0.1");
        PuppetCopy(1008);
        // The knight's arrival settles the sword; the crown waits for its own copy to come.
        Assert.Equal(1, scr_networkPuppetManager.Instance.GetNrPuppetsInParentingQueue());
    }

    // The menu button asks first: "no" keeps the game; "yes" stops hosting and goes back to the menu.
    [Fact]
    public void ExitPromptReturnsToTheMenu()
    {
        Game.Run(HostScene.NAME, "wait 1", "click Menu", "wait 1", "click buttonNo", "wait 1");
        Assert.False(Multiplayer.IsExitPromptActive());
        Assert.True(NetworkServer.active);

        // Loading the menu scene takes longer than one second.
        Game.Continue("click Menu", "wait 1", "click buttonOK", "wait 3");
        Assert.Equal(MenuScene.NAME, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(NetworkServer.active);
    }

    // The phone in the lobby stops answering (its program is held) without closing its connection: the alive
    // ping goes unanswered, so within the ping time the game says it lost the connection and goes back to the menu.
    [Fact]
    public void ASilentPhoneIsAServerErrorThatGoesBackToTheMenu()
    {
        Game.Start(HostScene.NAME);
        Process phone = Game.StartProgram(CompanionScene.NAME, "wait 1", "click ButtonContinue", "wait 8", "click Room(Clone)", "wait 1", "click ButtonConnect", "wait 600", "quit");
        try
        {
            // The host's own client holds one connection, so more than one means the phone has
            // joined.
            Until(() => NetworkServer.connections.Count > 1, 60);
            // SIGSTOP freezes the phone's process without closing its socket. This needs a Unix
            // kill command.
            Process.Start("kill", "-STOP " + phone.Id).WaitForExit();
            // at most a ping's interval and the wait for its answer (10 s and 15 s)
            string log = Game.Continue("wait 26");
            Assert.Contains("Game is dead", log);
            Assert.Contains("Puppet Fever lost the connection to the game", log);
            // After the error has been logged, the return to the menu takes a few more seconds.
            Game.Continue("wait 9");
            Assert.Equal(MenuScene.NAME, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        finally
        {
            phone.Kill();
        }
    }

    // Hosting fails when another program holds the game's port: the server error follows.
    [Fact]
    public void HostingOnATakenPortIsAServerError()
    {
        Game.Start(HostScene.NAME);
        // The port is bound before the game is advanced, so the host finds it taken.
        System.Net.Sockets.TcpListener other = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, UnityEngine.Object.FindObjectOfType<scr_puppetFeverNetwork>().networkPort);
        other.Start();
        try
        {
            string log = Game.Continue("wait 1");
            Assert.Contains("scr_mp_state_start could not start hosting the game", log);
            Assert.Equal(States.SERVER_ERROR, Multiplayer.GetCurrentState());
        }
        finally
        {
            // Frees the port so that later tests can host.
            other.Stop();
        }
    }

    // John and Sara play; John's time runs out with a puppet on the stage: the time-out prompt shows and the
    // photo is taken unguessed; his turn is over, so the headset goes to Sara, who takes over the stage.
    [Fact]
    public void TimeOutEndsTheTurnAndTheNextPuppetMasterTakesOver()
    {
        // A 10 s turn times out during the test; the extra commands seat Sara on the second seat
        // so that seats[1] is a person.
        Process phone = StartGameWithPhone(1, 10f, "English", "aim right Sara", "press trigger", "wait 0.5", "hold trigger", "wait 0.2", "aim right Seat2", "wait 0.2", "release trigger", "wait 0.5");
        try
        {
            scr_audiencePlayer[] seats = Multiplayer.GetPlayerHandler().GetAllPlayers();
            Assert.False(seats[1].IsBot());
            Until(States.PICK_WORD);
            Game.Continue("wait 3");
            Game.Continue(PickWord);
            Until(States.ACTING);
            Game.Continue(PuppetOnStage);
            Until(States.TIME_OUT);
            Game.Continue("wait 0.5");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<scr_timeoutPrompt>());
            // A photo taken at time-out is stored as not guessed.
            Assert.False(Multiplayer.screenshotHandler.GetAllPhotos()[0].wasCorrect);

            Until(States.SWITCH_STATE);
            Game.Continue("wait 2");
            Assert.True(seats[1].IsPuppetMaster());
            Assert.False(seats[0].IsPuppetMaster());
            // An exact English text: the language defaults to English here.
            Assert.Equal("Give the headset to Sara", UnityEngine.Object.FindObjectOfType<scr_recenter>().switchNameText.text);
            Game.Continue(HandOverHeadset);
            Until(States.PICK_WORD);
        }
        finally
        {
            phone.Kill();
        }
    }

    // The start-up recenter shows the welcome screen: its controllers' triggers are coloured and it waits for the trigger.
    [Fact]
    public void StartUpRecenterShowsTheWelcome()
    {
        Game.Run(HostScene.NAME, "wait 1");
        scr_recenter recenter = UnityEngine.Object.FindObjectOfType<scr_recenter>();
        scr_puppetMasterRig rig = UnityEngine.Object.FindObjectOfType<scr_puppetMasterRig>();

        recenter.Initialize(rig.transform, rig.screenFade, true, string.Empty, false, null);
        Assert.True(recenter.welcomeInstructions.activeSelf);
    }

    // With bots on the sofa and a puppet on the stage, the bots call out guesses, which the phones are sent.
    // Swedish was chosen: the word cards and the bots' guesses come from the Swedish lists.
    [Fact]
    public void BotsGuessWhileThePuppetMasterActs()
    {
        // Swedish is set before the phone joins and before any word card is dealt.
        Process phone = StartGameWithPhone(1, 60f, "Swedish");
        try
        {
            Until(States.PICK_WORD);
            Game.Continue("wait 3");
            Game.Continue(PickWord);
            Until(States.ACTING);
            Assert.Contains(Multiplayer.GetCurrentWord().GetFirstSynonym(), new[] { "Elefant", "Pingvin", "Giraff", "Bläckfisk", "Läkare", "Pirat", "Kock", "Astronaut", "Hajen", "Titanic", "Frost", "Stjärnornas krig" });
            System.Collections.Generic.List<MsgBotGuess> guesses = new System.Collections.Generic.List<MsgBotGuess>();
            // The host's own client gets the bot guesses as a phone does; each one is recorded
            // here.
            NetworkManager.singleton.client.RegisterHandler(11005, msg => guesses.Add(msg.ReadMessage<MsgBotGuess>()));
            Game.Continue("wait 2");
            Game.Continue(PuppetOnStage);
            // The log gathered while waiting must contain no exception.
            Assert.DoesNotContain("Exception", Until(() => guesses.Count > 0, 30));

            // John sits on seat 1 and the bots on seats 2 to 4, so any guess must come from one of
            // those.
            Assert.Contains(guesses[0].playerIndex, new byte[] { 2, 3, 4 });
            Assert.NotEmpty(UnityEngine.Object.FindObjectOfType<scr_inventory>().GetActivePuppets());
            Assert.Equal(States.ACTING, Multiplayer.GetCurrentState());
        }
        finally
        {
            phone.Kill();
        }
    }

    // A puppet copy made from the state a phone is spawned with (position, rotation, scale, object id, puppet, skin).
    static void PuppetCopy(uint id)
    {
        // The write order must match what OnDeserialize reads: position, rotation, scale, packed
        // id, puppet, colour.
        NetworkWriter state = new NetworkWriter();
        state.Write(Vector3.zero);
        state.Write(Quaternion.identity);
        state.Write(Vector3.one);
        state.WritePackedUInt32(id);
        state.Write(-1);
        state.Write(Color.white);
        // true reads the full spawn state, as when a phone is spawned.
        new GameObject("Copy").AddComponent<scr_networkPuppetTest2>().OnDeserialize(new NetworkReader(state.ToArray()), true);
        Game.Continue("wait 0.1");
    }

    // An intermission board started a second time (the final one after an earlier one) places the players as
    // the first time did, and is done again.
    [Fact]
    public void ASecondIntermissionPlacesThePlayersAgain()
    {
        Game.Run(HostScene.NAME, new[] { "wait 1" }.Concat(SeatJohn).Concat(new[] { "click StartGame", "wait 1" }).ToArray());
        scr_intermission board = new GameObject("Board").AddComponent<scr_intermission>();
        board.container = new GameObject("Container", typeof(RectTransform)).GetComponent<RectTransform>();
        for (int i = 0; i < 5; i++)
        {
            // Five icons, one for each seat.
            board.playerIcons.Add(new GameObject("Icon" + i, typeof(RectTransform)).GetComponent<RectTransform>());
        }
        int done = 0;
        // Counts the completion events; two starts must give two.
        board.onIntermissionDone += b => done++;
        System.Collections.Generic.List<scr_audiencePlayer> players = Multiplayer.GetPlayerHandler().GetAllPlayers().ToList();
        Game.Continue("wait 0.1");
        board.StartIntermission(players);
        string log = Game.Continue("wait 15");
        // Starting the board a second time on the same object must not index past its earlier
        // placement.
        board.StartIntermission(players);
        log += Game.Continue("wait 15");
        Assert.DoesNotContain("IndexOutOfRange", log);
        Assert.Equal(2, done);
    }

    // The guessers' gamepad input of a word, once disposed, no longer answers a guesser's buzz.
    [Fact]
    public void ADisposedGamepadInputIgnoresBuzzes()
    {
        Game.Run(HostScene.NAME, new[] { "wait 1" }.Concat(SeatJohn).Concat(new[] { "aim right Sara", "press trigger", "wait 0.5", "hold trigger", "wait 0.2", "aim right Seat2", "wait 0.2", "release trigger", "wait 0.5" }).ToArray());
        scr_audiencePlayer sara = Multiplayer.GetPlayerHandler().GetAllPlayers()[1];
        // Disposed right after it is made, so no buzz may reach it.
        new scr_guessInputGamepad(Multiplayer).Dispose();
        Rewired.ReInput.players.GetPlayer(sara.index).PressButton(sara.buzzAction);
        Game.Continue("wait 0.5");
        // Judgement buttons appear as clones; none may appear after the buzz.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<scr_judgementButton>(), button => button.name.EndsWith("(Clone)"));
    }

    // The words saved as used take every standard word of a category: the card machine still hands out the cards.
    [Fact]
    public void SavedUsedWordsOfAWholeCategoryStillGiveWordCards()
    {
        Game.Start(HostScene.NAME);
        // The key is spelled "Catergories" as the game reads it; a corrected spelling would leave
        // the saved words unseen.
        PlayerPrefs.SetString("PuppetFever-Save_Catergories_categories_English", "1,0,2");
        // These ids mark the category's standard words as used, so the dealer must still find
        // cards.
        PlayerPrefs.SetString("PuppetFever-Save_Catergories_standard_English", "1001,1002,1003");
        Process phone = Game.StartProgram(CompanionScene.NAME, "wait 1", "click ButtonContinue", "wait 8", "click Room(Clone)", "wait 1", "click ButtonConnect", "wait 600", "quit");
        try
        {
            Until(() => NetworkServer.connections.Count > 1, 60);
            Game.Continue(new[] { "wait 1" }.Concat(SeatJohn).Concat(new[] { "click StartGame", "wait 2" }).Concat(HandOverHeadset).ToArray());
            Until(States.PICK_WORD);
            Game.Continue("wait 3");
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<scr_wordCard>().Count(card => card.name == "WordCard(Clone)"));
        }
        finally
        {
            phone.Kill();
        }
    }

    static bool GameObjectActive(string name)
    {
        // FindObjectsOfType returns only active objects, so this tells whether an object with that
        // name is active.
        return UnityEngine.Object.FindObjectsOfType<GameObject>().Any(go => go.name == name);
    }

    // The puppet master picks a word; the first bot calls it out and gets the card from the machine.
    static void PlayAWordForBot0()
    {
        Until(States.PICK_WORD);
        Game.Continue("wait 3");
        Game.Continue(PickWord);
        Until(States.ACTING);
        // Takes the card from the machine and drops it on Bot0, which hands him the word.
        Game.Continue("wait 2", "aim right CardMachine", "wait 0.2", "hold trigger", "wait 0.5", "aim right Bot0(Clone)", "wait 0.5", "release trigger");
    }

    // The host with the settings of a short game; the phone joins its room; John and three bots sit down, the game
    // starts and John takes the headset.
    static Process StartGameWithPhone(int rounds = 1, float time = 10f, string language = "English", params string[] seatMore)
    {
        Game.Start(HostScene.NAME);
        I2.Loc.LocalizationManager.CurrentLanguage = language;
        // One turn and a 10 s timer keep the game short.
        PlayerPrefs.SetInt("PuppetFever-turns", 1);
        PlayerPrefs.SetInt("PuppetFever-rounds", rounds);
        PlayerPrefs.SetFloat("PuppetFever-time", time);
        // The phone waits 600 s so it stays connected for the whole test.
        Process phone = Game.StartProgram(CompanionScene.NAME, "wait 1", "click ButtonContinue", "wait 8", "click Room(Clone)", "wait 1", "click ButtonConnect", "wait 600", "quit");
        try
        {
            Until(() => NetworkServer.connections.Count > 1, 60);
            Game.Continue("wait 1");
            Game.Continue(SeatJohn);
            Game.Continue(seatMore);
            Game.Continue("click StartGame", "wait 2");
            Game.Continue(HandOverHeadset);
            return phone;
        }
        catch
        {
            // Kills the phone if setting up fails, so it does not linger into later tests; then
            // rethrows.
            phone.Kill();
            throw;
        }
    }

    static string Until(States state)
    {
        return Until(() => Multiplayer.GetCurrentState() == state, 60);
    }

    // The game plays on until the condition holds, for at most the given seconds of real time.
    static string Until(Func<bool> condition, float seconds)
    {
        string log = string.Empty;
        Stopwatch time = Stopwatch.StartNew();
        while (!condition())
        {
            // Checked only while the condition still fails, before the next advance, so the
            // failure message carries all the log so far.
            Assert.True(time.Elapsed.TotalSeconds < seconds, "Timed out; the game logged:\n" + log);
            log += Game.Continue("wait 0.1");
        }
        return log;
    }
}
