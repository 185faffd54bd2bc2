/*
 * Builds the phone scene in a fixed order. Build first sets up the sound handler, then the network
 * object, whose puppet, manager and background fields come from Resources prefabs and are
 * registered as spawn prefabs together with the word card and NetworkRig.Phone's list. Game then
 * creates the services, theatre, sofa, cameras and overlay UI. CompanionUI creates the exit and
 * server-error prompts, and Menu wires the menu screens; Menu takes the companion UI because the
 * server-error OK button calls into both. Buttons are wired in code through Clicks. Thing builds
 * world objects and Child builds RectTransform UI elements, each parented without keeping world
 * position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// The companion app (s_companion): its menu (welcome, server list, pop-ups) and its game (scr_multiplayerClient,
// scr_clientCompanionUI) in one scene: the menu disables itself once the phone has joined a room.
public static class CompanionScene
{
    /// <summary>
    /// The name the scene table registers Build under.
    /// </summary>
    public const string NAME = "s_companion";

    public static void Build()
    {
        Sound();
        scr_puppetFeverNetwork network = new GameObject("Network").AddComponent<scr_puppetFeverNetwork>();
        network.puppet = Resources.Load<scr_networkPuppetTest2>("NetworkPuppet");
        network.puppetManager = Resources.Load<scr_networkPuppetManager>("NetworkPuppetManager");
        network.theaterBackground = Resources.Load<scr_theaterBackground>("TheaterBackground");
        Stage.PuppetArt();
        // What the host spawns is made from the same prefabs on the phone.
        network.spawnPrefabs.AddRange(new GameObject[] { network.puppet.gameObject, network.puppetManager.gameObject, network.theaterBackground.gameObject,
            Resources.Load<GameObject>("WordCardNetwork_NST") });
        // Appended after the four prefabs added just above, so those keep their places ahead of
        // the rig's prefabs in spawnPrefabs.
        network.spawnPrefabs.AddRange(NetworkRig.Phone());
        Game();
        // Runs before Menu, which wires a button under companion.promptServer and so needs the
        // prompt to exist.
        scr_clientCompanionUI companion = CompanionUI();
        Menu(companion);
    }

    // The theatre the phone shows: services first (the client's Start asks for them), the sofa with its
    // avatars, the intermission and gallery spots, the cameras, the overlay UI and the touch keyboard.
    static void Game()
    {
        new GameObject("Curtains").AddComponent<scr_curtains>();
        new GameObject("PuppetPool").AddComponent<scr_puppetPool>();
        new GameObject("AiClient").AddComponent<scr_aiClient>();
        new GameObject("CategoryClient").AddComponent<scr_categoryClient>();
        new GameObject("Players").AddComponent<scr_players>();
        new GameObject("ScreenshotHandler").AddComponent<scr_screenshotHandler>();
        scr_theaterFrontClient theater = new GameObject("TheaterFront").AddComponent<scr_theaterFrontClient>();
        // Five front slots, each an empty child of TheaterFront that starts inactive.
        theater.fronts = new GameObject[5];
        for (int i = 0; i < theater.fronts.Length; i++)
        {
            theater.fronts[i] = Thing("Front " + i, theater.transform);
            theater.fronts[i].SetActive(false);
        }
        scr_lightFrameMobile lights = new GameObject("LightFrame").AddComponent<scr_lightFrameMobile>();
        // Ten light groups, each holding a single MeshFilter bulb under LightFrame.
        lights.lightGroups = new System.Collections.Generic.List<scr_lightFrameMobile.LightGroup>();
        for (int i = 0; i < 10; i++)
        {
            lights.lightGroups.Add(new scr_lightFrameMobile.LightGroup { lights = new MeshFilter[] { Thing("Bulb " + i, lights.transform, typeof(MeshFilter)).GetComponent<MeshFilter>() } });
        }

        GameObject prefabs = new GameObject("Prefabs");
        // Inactive holder: the name cards and the letter tile parented under it are inactive in
        // the hierarchy and serve as templates.
        prefabs.SetActive(false);
        scr_nameCard card = NameCard("NameCard", prefabs.transform);
        scr_nameCard botCard = NameCard("NameCardBot", prefabs.transform);
        foreach (string avatar in new string[] { "PlayerWizard", "PlayerWitch", "PlayerSkeleton", "PlayerBird", "PlayerTiger", "PlayerComputerWizard", "PlayerComputerSorcerer", "PlayerComputerBird", "PlayerComputerTiger", "PlayerComputerSkeleton" })
        {
            scr_animatedAvatar prefab = Resources.Load<scr_animatedAvatar>(avatar);
            // Each of the ten avatar prefabs gets two empty material slots on its sign renderer.
            prefab.cardSignRenderer.sharedMaterials = new Material[2];
            // Only the "PlayerComputer…" names get a bot: "PlayerComputerBird" matches,
            // "PlayerBird" does not. The null check adds scr_botPlayer only when the prefab lacks
            // one, so it is never doubled.
            if (avatar.StartsWith("PlayerComputer") && prefab.GetComponent<scr_botPlayer>() == null)
            {
                prefab.gameObject.AddComponent<scr_botPlayer>();
            }
        }

        GameObject sofa = new GameObject("Sofa");
        Transform[] positions = new Transform[4];
        for (int i = 0; i < positions.Length; i++)
        {
            positions[i] = new GameObject("PlayerPosition " + (i + 1)).transform;
            // x = -0.9 + 0.6·i puts the four seats at -0.9, -0.3, 0.3 and 0.9, all at y -1.2 and z
            // 1.5.
            positions[i].position = new Vector3(-0.9f + 0.6f * i, -1.2f, 1.5f);
            // Each seat gets a network player that shares the same two card templates; the names
            // count from 1.
            scr_networkPlayer player = new GameObject("NetworkPlayer " + (i + 1)).AddComponent<scr_networkPlayer>();
            player.cardObject = card;
            player.cardBotObject = botCard;
            new GameObject("IP " + (i + 1)).AddComponent<ParticleSystem>();
        }
        // Six empty objects, Photo 1 to Photo 6, numbered from 1 like the seats.
        for (int i = 1; i <= 6; i++)
        {
            new GameObject("Photo " + i);
        }

        scr_multiplayerClient client = new GameObject("MultiplayerClient").AddComponent<scr_multiplayerClient>();
        client.playerPositions = positions;
        client.objectSofa = sofa;
        // An empty array rather than null.
        client.fullscreenUI = new GameObject[0];
        client.cameraAction = new GameObject("CameraAction").AddComponent<Camera>();
        client.cameraAction.gameObject.AddComponent<scr_actionCam>();
        client.cameraIntermission = FadingCamera("CameraIntermission");
        client.cameraVictory = FadingCamera("CameraVictory");
        // The two victory sound sources are children of the victory camera.
        Thing("VictoryFanfare", client.cameraVictory.transform, typeof(AudioSource));
        Thing("VictoryLoop", client.cameraVictory.transform, typeof(AudioSource));
        client.cameraGallery = FadingCamera("CameraGallery");

        // The RectTransform is passed to the constructor, so the UI root is a UI element before
        // Child parents elements under it.
        scr_multiplayerUI ui = new GameObject("MultiplayerUI", typeof(RectTransform)).AddComponent<scr_multiplayerUI>();
        ui.textCategory = Label("Category", ui.transform, "");
        // The cast holds because Label goes through Child, which gives every label a
        // RectTransform.
        ui.categoryBanner = (RectTransform)ui.textCategory.transform;
        ui.correctWords = Child("CorrectWords", ui.transform);
        ui.textCorrectWords = Label("CorrectWordsText", ui.correctWords.transform, "");
        ui.textCorrectCategory = Label("CorrectCategory", ui.correctWords.transform, "");
        ui.textPlayerName = Label("CorrectPlayer", ui.correctWords.transform, "");
        ui.guessBubble = Child("GuessBubble", ui.transform);
        ui.textGuess = Label("Guess", ui.guessBubble.transform, "");
        ui.textGuessName = Label("GuessName", ui.guessBubble.transform, "");
        // The Time Attack UI hangs under this UI root; its letter tile template goes under the
        // inactive Prefabs holder.
        HangmanUI(ui.transform, prefabs.transform);
    }

    // Time Attack: the word's letter tiles, the skip button and the phone's letter keyboard.
    static void HangmanUI(Transform parent, Transform prefabs)
    {
        // Child puts RectTransform first, then Canvas and scr_hangmanUI; the canvas is disabled,
        // so the Time Attack UI stays hidden until something enables it.
        scr_hangmanUI hangman = Child("HangmanUI", parent, typeof(Canvas), typeof(scr_hangmanUI)).GetComponent<scr_hangmanUI>();
        hangman.GetComponent<Canvas>().enabled = false;
        ((RectTransform)hangman.transform).sizeDelta = new Vector2(1080f, 1920f);
        // Two digit images, ones and tens.
        hangman.scoreNumberOne = Child("Score", hangman.transform, typeof(Image)).GetComponent<Image>();
        hangman.scoreNumberTwo = Child("ScoreTens", hangman.transform, typeof(Image)).GetComponent<Image>();
        Child("KeyboardAudio", hangman.transform, typeof(scr_hangmanKeyboardAudio));
        hangman.letterParent = (RectTransform)Child("Letters", hangman.transform).transform;
        hangman.animationParent = (RectTransform)Child("LetterAnimation", hangman.transform).transform;
        hangman.correctParticles = new ParticleSystem[0];
        // Ten blank sprites.
        hangman.numberSprites = new Sprite[10];
        for (int i = 0; i < 10; i++)
        {
            hangman.numberSprites[i] = new Sprite();
        }
        // Time Attack's final score (prefab): its digits are UI images with the same sprites.
        scr_hangmanFinalScore finalScore = Resources.Load<scr_hangmanFinalScore>("Hangman Score");
        // The same array instance, not a copy, so the final score and the hangman UI share one set
        // of sprites.
        finalScore.numbers = hangman.numberSprites;
        // Gives the final score's ones digit a RectTransform, so it is laid out as a UI element.
        finalScore.scoreOne.gameObject.AddComponent<RectTransform>();
        hangman.skipButton = Child("ButtonSkip", hangman.transform, typeof(Button)).GetComponent<Button>();
        // The letter tile template goes under the inactive holder, with its Text label as a child.
        GameObject tile = Child("LetterTile", prefabs, typeof(Image), typeof(scr_tweenCanvasElement), typeof(scr_hangmanLetterTile));
        Label("Letter", tile.transform, "");
        hangman.letterTile = tile.GetComponent<scr_hangmanLetterTile>();

        GameObject keyboard = Child("Keyboard", parent);
        // One Button per letter, 26 in QWERTY order, each named by its letter; BACK makes 27.
        foreach (char key in "QWERTYUIOPASDFGHJKLZXCVBNM")
        {
            Child(key.ToString(), keyboard.transform, typeof(Button));
        }
        Child("BACK", keyboard.transform, typeof(Button));
        // Added after all 27 key buttons, so they are already its children when it is attached.
        keyboard.AddComponent<scr_touchKeyboard>();
    }

    static Camera FadingCamera(string name)
    {
        // OVRScreenFade is passed to the constructor, so it is on the object before the Camera is
        // added.
        return new GameObject(name, typeof(OVRScreenFade)).AddComponent<Camera>();
    }

    // A name card as the avatars' signs show it: one colour a mask, the carrier's second material is the colour.
    static scr_nameCard NameCard(string name, Transform parent)
    {
        // The Highlighter sits on the card object itself; the carrier renderer is a child.
        scr_nameCard card = Thing(name, parent, typeof(HighlightingSystem.Highlighter)).AddComponent<scr_nameCard>();
        card.cardColors = new System.Collections.Generic.List<Material>();
        // Five colour materials, NameCardColors/0 to NameCardColors/4, in index order.
        for (int i = 0; i < 5; i++)
        {
            card.cardColors.Add(Resources.Load<Material>("NameCardColors/" + i));
        }
        card.cardCarrierRenderer = Thing("CardCarrier", card.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        // Two empty slots on the carrier.
        card.cardCarrierRenderer.sharedMaterials = new Material[2];
        return card;
    }

    // The sounds that the phone plays; the filler gives each single source its own placeholder.
    static void Sound()
    {
        scr_soundhandlerMP sound = new GameObject("SoundHandler").AddComponent<scr_soundhandlerMP>();
        // One source each; the act music also carries a high-pass filter.
        sound.musicAct = new AudioSource[] { Thing("MusicAct", sound.transform, typeof(AudioSource), typeof(AudioHighPassFilter)).GetComponent<AudioSource>() };
        sound.musicBreaktime = new AudioSource[] { Thing("MusicBreaktime", sound.transform, typeof(AudioSource)).GetComponent<AudioSource>() };
    }

    // The exit button and the two prompts (leave the game, the connection to the game was lost).
    static scr_clientCompanionUI CompanionUI()
    {
        scr_clientCompanionUI ui = new GameObject("CompanionUI", typeof(RectTransform)).AddComponent<scr_clientCompanionUI>();
        ui.exitButtonTween = Child("ExitButton", ui.transform, typeof(scr_tweenCanvasElement)).GetComponent<scr_tweenCanvasElement>();
        // ExitButton has no Button of its own, so Clicks adds one.
        Clicks(ui.exitButtonTween.gameObject, ui.ExitButtonPressed);

        ui.promptExit = Prompt("ExitPrompt", ui.transform, "Leave the game?");
        Clicks(Child("ButtonLeave", ui.promptExit.transform), ui.OnExitConfirmed);
        // Stay calls DeactivatePrompt and then ShowExitButton, the listeners running in the order
        // they were added.
        Clicks(Child("ButtonStay", ui.promptExit.transform), ui.DeactivatePrompt, ui.ShowExitButton);

        // No button is wired here; its OK button is wired in Menu because it also calls the menu
        // handler.
        ui.promptServer = Prompt("ServerErrorPrompt", ui.transform, "The connection to the game was lost.");
        return ui;
    }

    // Welcome (the first time) then the server list, with its help pop-up and the prompt while connecting.
    static void Menu(scr_clientCompanionUI companion)
    {
        scr_clientMenuHandler menu = new GameObject("ClientMenu", typeof(RectTransform)).AddComponent<scr_clientMenuHandler>();
        // One click closes the prompt and then tells the menu handler that the server error is
        // done.
        Clicks(Child("ButtonServerErrorOK", companion.promptServer.transform), companion.DeactivatePrompt, menu.FinishedServerErrorPrompt);

        scr_clientMenuWelcome welcome = Child("Welcome", menu.transform, typeof(scr_clientMenuWelcome)).GetComponent<scr_clientMenuWelcome>();
        // Each screen carries its own ClientMenuType: WELCOME here, SERVER_LIST below.
        welcome.menuType = ClientMenuType.WELCOME;
        Label("WelcomeText", welcome.transform, "Welcome to Puppet Fever! Join the puppet master's game on this network.");
        Clicks(Child("ButtonContinue", welcome.transform), menu.ChangeToServerList);

        scr_clientMenuServer server = Child("ServerMenu", menu.transform, typeof(scr_clientMenuServer)).GetComponent<scr_clientMenuServer>();
        server.menuType = ClientMenuType.SERVER_LIST;
        server.serverListObject = Child("ServerList", server.transform);
        server.serverList = server.serverListObject.AddComponent<scr_clientServerList>();
        server.serverList.roomList = (RectTransform)Child("RoomList", server.serverListObject.transform).transform;
        // The room button template: Image, Button and scr_serverListRoomButton, kept inactive.
        GameObject room = Child("Room", server.serverListObject.transform, typeof(Image), typeof(Button), typeof(scr_serverListRoomButton));
        room.SetActive(false);
        scr_serverListRoomButton roomButton = room.GetComponent<scr_serverListRoomButton>();
        Label("RoomName", room.transform, "");
        // Two extra texts, game mode and device name, both hidden on the template.
        roomButton.childTexts = new Text[] { Label("GameMode", room.transform, ""), Label("DeviceName", room.transform, "") };
        roomButton.childTexts[0].gameObject.SetActive(false);
        roomButton.childTexts[1].gameObject.SetActive(false);
        // The server list receives the template's component, not its GameObject.
        server.serverList.roomButtonPrefab = roomButton;

        server.serverConnectButton = Child("ButtonConnect", server.transform);
        Clicks(server.serverConnectButton, server.DoConnection);
        server.helpObject = Child("ButtonHelp", server.transform);
        Clicks(server.helpObject, server.ActivateTroubleshootPopUp);

        // The help pop-up gets a fade image, a text and a close button, then is deactivated once
        // it is complete.
        GameObject help = Child("TroubleshootingPopUp", server.transform, typeof(scr_clientMenuPopUp));
        server.troubleshootingPopUp = help.GetComponent<scr_clientMenuPopUp>();
        server.troubleshootingPopUp.fade = Child("Fade", help.transform, typeof(Image)).GetComponent<Image>();
        server.troubleshootingPopUp.popUpObject = Label("HelpText", help.transform, "Can't find the game? The phone and the headset must be on the same Wi-Fi, and the puppet master must have started a game.").gameObject;
        Clicks(Child("ButtonCloseHelp", help.transform), server.DeactivatePopUp);
        help.SetActive(false);

        // The connecting prompt is built the same way and handed to the server list.
        GameObject connecting = Child("ConnectingPrompt", server.transform, typeof(scr_serverListPrompt));
        scr_serverListPrompt prompt = connecting.GetComponent<scr_serverListPrompt>();
        prompt.fade = Child("Fade", connecting.transform, typeof(Image)).GetComponent<Image>();
        prompt.prompt = (RectTransform)Label("ConnectingText", connecting.transform, "Connecting...").transform;
        connecting.SetActive(false);
        server.serverList.connectingPrompt = prompt;

        // Welcome is both in the list and the first-time screen; the server menu is the normal
        // start screen.
        menu.menuScreens = new scr_clientBaseMenu[] { welcome, server };
        menu.firstTimeScreen = welcome;
        menu.startScreen = server;
        menu.companionPopUp = companion;
    }

    static scr_tweenCanvasElement Prompt(string name, Transform parent, string text)
    {
        // The label is a child named after the prompt, e.g. "ExitPrompt" gives "ExitPromptText";
        // the prompt starts inactive.
        GameObject prompt = Child(name, parent, typeof(scr_tweenCanvasElement));
        Label(name + "Text", prompt.transform, text);
        prompt.SetActive(false);
        return prompt.GetComponent<scr_tweenCanvasElement>();
    }

    // An object of the world under its parent.
    static GameObject Thing(string name, Transform parent, params Type[] components)
    {
        // With no component types the object has only a Transform.
        GameObject go = new GameObject(name, components);
        // worldPositionStays false keeps the default local values, so the object sits at its
        // parent's origin.
        go.transform.SetParent(parent, false);
        return go;
    }

    // A UI element (a RectTransform) under its parent.
    static GameObject Child(string name, Transform parent, params Type[] components)
    {
        // RectTransform goes at index 0 and the given types from index 1: Child("Score", t,
        // typeof(Image)) creates {RectTransform, Image}.
        Type[] types = new Type[components.Length + 1];
        types[0] = typeof(RectTransform);
        components.CopyTo(types, 1);
        GameObject go = new GameObject(name, types);
        go.transform.SetParent(parent, false);
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Child(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    // A UI button whose onClick calls the methods (what the scene's persistent listeners did).
    static void Clicks(GameObject go, params UnityEngine.Events.UnityAction[] calls)
    {
        // An existing Button is reused, such as one passed as a type to Child; otherwise one is
        // added.
        Button button = go.GetComponent<Button>();
        if (button == null)
        {
            button = go.AddComponent<Button>();
        }
        foreach (UnityEngine.Events.UnityAction call in calls)
        {
            // Listeners are appended, so calling Clicks twice on one object adds calls rather than
            // replacing them.
            button.onClick.AddListener(call);
        }
    }
}
