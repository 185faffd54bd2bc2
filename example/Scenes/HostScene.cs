/*
 * Builds the VR host scene. It creates the network object first, then the sounds, the
 * scr_multiplayer controller (mp) and its services, the puppet master's rig and two controllers,
 * the sofa seats, the avatars, the lobby, the card machine, the gallery and the stage, and ends
 * with the Time Attack and studio parts. Most of mp's fields are filled directly here. Many
 * objects are Resources prefabs patched through Need, which adds a component only when it is
 * absent. Point, Clickable and Button make unparented world objects at absolute positions, and
 * Clickable sizes a BoxCollider for pointing.
 */
using System.Collections.Generic;
using Cyrobex.Multiplayer;
using UnityEngine;
using UnityEngine.Networking;

// The game scene of the VR game (s_multiplayer_network): the host of every mode; its mode comes from PlayerPrefs.
// The puppet master looks along +z at the stage (Stage.Z); the sofa with the guessers is behind him.
public static class HostScene
{
    public const string NAME = "s_multiplayer_network";
    /// <summary>
    /// Seats are numbered 1 to 4.
    /// </summary>
    const int SEATS = 4;
    /// <summary>
    /// Five characters, five bots and five card colours.
    /// </summary>
    const int MASKS = 5;
    const int PICK_LAYER = 14;   // what the puppet master points at to hand over the word card

    public static void Build()
    {
        new GameObject("OculusHandler").AddComponent<scr_oculusHandler>();

        // The network first: the other scripts find its instance when they start. Spawned objects are prefabs named
        // as the phone's spawn prefabs: NetworkPuppetManager, TheaterBackground, NetworkPuppet, WordCardNetwork_NST.
        scr_puppetFeverNetwork network = new GameObject("Network").AddComponent<scr_puppetFeverNetwork>();
        // Discovery lives on the same object as the network.
        network.discovery = network.gameObject.AddComponent<NetworkDiscovery>();
        network.puppet = Resources.Load<scr_networkPuppetTest2>("NetworkPuppet");
        network.puppetManager = Resources.Load<scr_networkPuppetManager>("NetworkPuppetManager");
        network.theaterBackground = Resources.Load<scr_theaterBackground>("TheaterBackground");
        GameObject wordCardNetwork = Resources.Load<GameObject>("WordCardNetwork_NST");
        // The word card prefab gets these two components only if it lacks them.
        Need<scr_networkedFollow_nst>(wordCardNetwork);
        Need<scr_networkWordCard>(wordCardNetwork);

        scr_soundhandlerMP sounds = new GameObject("SoundHandler").AddComponent<scr_soundhandlerMP>();
        // Each public field of scr_soundhandlerMP typed AudioSource[] gets eight child sources
        // named after the field, e.g. musicAct0 to musicAct7; fields of other types are left
        // alone.
        foreach (System.Reflection.FieldInfo field in typeof(scr_soundhandlerMP).GetFields())
        {
            if (field.FieldType == typeof(AudioSource[]))
            {
                field.SetValue(sounds, Sounds(sounds, field.Name, 8));
            }
        }
        // Reads musicAct as the reflection loop filled it; each of its eight sources gets a
        // high-pass filter.
        foreach (AudioSource music in sounds.musicAct)
        {
            music.gameObject.AddComponent<AudioHighPassFilter>();
        }

        scr_multiplayer mp = new GameObject("Multiplayer").AddComponent<scr_multiplayer>();
        mp.isNetwork = true;
        mp.guessInput = GuessInputType.NO_INPUT;
        // The host component sits on the multiplayer object itself.
        mp.multiplayerHost = mp.gameObject.AddComponent<scr_multiplayerHost>();
        // The alive pings to the phones, and the headset's dashboard detection that tells them when the game loses or gets back focus.
        new GameObject("LifePings").AddComponent<scr_hostLifePings>();
        new GameObject("DashboardDetection").AddComponent<scr_gameDashboardDetection>();
        scr_fever_effect fever = new GameObject("FeverEffect").AddComponent<scr_fever_effect>();
        // One empty array is shared by all three fields.
        fever.firstStepSmoke = fever.secondStepSmoke = fever.cardBurnUpParticles = new ParticleSystem[0];
        scr_lightFrameMobile lights = new GameObject("LightFrame").AddComponent<scr_lightFrameMobile>();
        // A single light group with no mesh filters.
        lights.lightGroups = new List<scr_lightFrameMobile.LightGroup> { new scr_lightFrameMobile.LightGroup { lights = new MeshFilter[0] } };
        new GameObject("AiBrain").AddComponent<scr_aiBrain>();
        // Assembly.GetType with the bare name finds the type because it has no namespace; the
        // lookup goes through the assembly that defines scr_multiplayer.
        new GameObject("Categories").AddComponent(typeof(scr_multiplayer).Assembly.GetType("scr_categories"));   // an internal class of the game
        new GameObject("VirtualKeyboard").AddComponent<scr_VirtualKeyboard>().keyboardPrefab = Resources.Load<VRKeyboardPuppetFever>("Keyboard");
        new GameObject("ShareScreenshot").AddComponent<scr_shareScreenshotHandler>();

        // The puppet master's rig and hands: the right hand aims at what the typed commands name.
        mp.cameraRigPosition = Point("CameraRigPosition", Vector3.zero);
        new GameObject("RigCreator").AddComponent<scr_createRig>();
        // The rig prefab's centre eye gets a Camera if it has none, and is tagged MainCamera.
        GameObject eye = Resources.Load<scr_puppetMasterRig>("PuppetMasterRig").centerEye.gameObject;
        mp.puppetMasterRig = Resources.Load<scr_puppetMasterRig>("PuppetMasterRig");   // made from its prefab at the start: no rig stands in the scene
        Need<Camera>(eye).tag = "MainCamera";
        scr_recenter recenter = new GameObject("Recenter").AddComponent<scr_recenter>();
        // Chained assignments: one empty array per line is shared by the three fields.
        recenter.switchTriggerOculus = recenter.switchTriggerVive = recenter.switchTriggerMR = new MeshRenderer[0];
        recenter.welcomeTriggerOculus = recenter.welcomeTriggerVive = recenter.welcomeTriggerMR = new MeshRenderer[0];
        recenter.controllerAnimators = new Animator[0];
        mp.controlHandler = new GameObject("ControlHandler").AddComponent<scr_controlHandler>();
        // Index 0 is the left hand at x -0.2 and index 1 the right at x 0.2; NetworkRig.Host
        // receives them in that order.
        mp.controlHandler.controllers = new scr_controller[] { Controller(Hand.LEFT, -0.2f), Controller(Hand.RIGHT, 0.2f) };
        network.playerPrefab = NetworkRig.Host(mp.controlHandler.controllers[0], mp.controlHandler.controllers[1]);
        mp.tutorial = new SpriteRenderer[0];
        mp.inventoryButtons = new scr_buttonGroup[0];
        // The HUD: back to the menu (asks first) and clear the stage.
        mp.hudButtons = new scr_button[] { HudButton("Menu", -0.6f, mp.ReturnToMenuPrompt), HudButton("Clear", 0.6f, mp.ButtonClear) };
        scr_exitPrompt exitPrompt = Resources.Load<scr_exitPrompt>("ExitPrompt");
        // Both prompt buttons get the same collider size; OK sits right at +0.2 and No left at
        // -0.2.
        Need<BoxCollider>(exitPrompt.buttonOK).size = Need<BoxCollider>(exitPrompt.buttonNo).size = new Vector3(0.2f, 0.1f, 0.02f);
        exitPrompt.buttonOK.transform.localPosition = new Vector3(0.2f, 0f, 0f);
        exitPrompt.buttonNo.transform.localPosition = new Vector3(-0.2f, 0f, 0f);

        // The sofa: the guessers' seats, index 1 is the first guesser.
        scr_players players = new GameObject("Players").AddComponent<scr_players>();
        mp.sofa = players.gameObject;
        mp.intermissionPositions = new List<Transform>();
        mp.victoryPositions = new List<Transform>();
        for (int i = 1; i <= SEATS; i++)
        {
            // x = -1.5 + (i-1) gives -1.5, -0.5, 0.5 and 1.5 at z -2, behind the puppet master.
            scr_audiencePlayer seat = Clickable("Seat" + i, new Vector3(-1.5f + (i - 1), 0f, -2f), new Vector3(0.8f, 1f, 0.1f)).AddComponent<scr_audiencePlayer>();
            seat.index = i;
            // Assigning parent keeps the world position.
            seat.transform.parent = players.transform;
            // The intermission and victory spots share each seat's x, at z 3 and z 4.
            mp.intermissionPositions.Add(Point("IntermissionPosition" + i, new Vector3(-1.5f + (i - 1), 0f, 3f)));
            mp.victoryPositions.Add(Point("VictoryPosition" + i, new Vector3(-1.5f + (i - 1), 0f, 4f)));
        }

        // Avatars of the masks (a name card's mask) and of the bots: the avatar's head is above its seat.
        mp.characters = new List<scr_animatedAvatar>();
        mp.botCharacters = new List<scr_animatedAvatar>();
        for (int i = 0; i < MASKS; i++)
        {
            // Characters/Character0..4 and Characters/Bot0..4, in index order.
            mp.characters.Add(Avatar("Character" + i));
            mp.botCharacters.Add(Avatar("Bot" + i));
        }

        // The lobby: name card piles, the bot pile, the new name button and the start button.
        scr_nameCardHandler cards = new GameObject("NameCards").AddComponent<scr_nameCardHandler>();
        cards.gameObject.AddComponent<scr_lobbyInstructions>();
        // Two name card piles at x -0.5 and 0 and the bot pile at 0.5, all at z 1.5.
        cards.stackPositions = new Transform[] { Point("Stack0", new Vector3(-0.5f, 0f, 1.5f)), Point("Stack1", new Vector3(0f, 0f, 1.5f)) };
        cards.botStackPositions = Point("BotStack", new Vector3(0.5f, 0f, 1.5f));
        cards.buttonNewName = Clickable("NewName", new Vector3(0f, -0.6f, 1.5f), new Vector3(0.2f, 0.1f, 0.05f)).AddComponent<scr_button>();
        cards.buttonNewName.gameObject.AddComponent<Animator>();
        cards.nameCardObject = NameCard("NameCard");
        cards.nameCardObjectBot = NameCard("NameCardBot");
        cards.stackObject = Resources.Load<scr_nameCardStack>("NameCardStack");
        cards.botCharacters = new List<BotNameCard>();
        // One BotNameCard per BotCharacter value, in enum order.
        foreach (BotCharacter bot in System.Enum.GetValues(typeof(BotCharacter)))
        {
            cards.botCharacters.Add(new BotNameCard { character = bot });
        }
        mp.nameCardHandler = cards;
        GameObject start = Clickable("StartGame", new Vector3(0f, 0.6f, 1.5f), new Vector3(0.3f, 0.1f, 0.05f));
        start.AddComponent<scr_button>();
        start.AddComponent<AudioSource>();
        mp.lobbyStartButton = start.AddComponent<scr_lobbyStartButton>();

        // The card machine: the picked word card goes into its slot (anchor), the puppet master takes it out to hand it over.
        mp.cardMachine = new GameObject("CardMachine").AddComponent<Animator>();
        // The machine sits at (0, -0.4, Stage.Z), and the slot at its origin.
        mp.cardMachine.transform.position = new Vector3(0f, -0.4f, Stage.Z);
        GameObject slot = new GameObject("CardSlot");
        slot.transform.SetParent(mp.cardMachine.transform, false);
        mp.cardMachineAnchor = Point("CardMachineAnchor", new Vector3(0f, 0f, Stage.Z));
        // Reparented keeping its world position (0, 0, Stage.Z), so it ends 0.4 above the
        // machine's origin in local space.
        mp.cardMachineAnchor.SetParent(slot.transform, true);
        Need<BoxCollider>(Resources.Load<scr_button>("Reroll Button").gameObject).size = new Vector3(0.15f, 0.1f, 0.02f);
        // The word card that the new cards are copied from, out of sight.
        mp.wordCardInside = mp.wordCardOutside = Clickable("WordCard", new Vector3(0f, -100f, 0f), new Vector3(0.2f, 0.12f, 0.01f));
        mp.wordCardInside.AddComponent<scr_wordCard>();

        // The gallery: where the photos lie and its buttons.
        mp.polaroidPhotoPosition = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            // A 3×2 grid: i%3 picks x -0.5, 0 or 0.5, and i/3 picks y 0.3 or -0.2; i = 4 gives (0,
            // -0.2, 1.5).
            mp.polaroidPhotoPosition[i] = Point("PhotoPosition" + i, new Vector3(-0.5f + (i % 3) * 0.5f, 0.3f - (i / 3) * 0.5f, 1.5f));
        }
        mp.galleryCamera = new GameObject("GalleryCamera", typeof(OVRScreenFade)).AddComponent<Camera>();
        mp.galleryPhoto = Resources.Load<scr_polaroidPhoto>("GalleryPhoto");
        // The gallery photo prefab gets a button and a collider only where it lacks them.
        Need<scr_button>(mp.galleryPhoto.gameObject);
        Need<BoxCollider>(mp.galleryPhoto.gameObject).size = new Vector3(0.3f, 0.3f, 0.01f);
        mp.galleryPhotoZoom = Resources.Load<scr_polaroidPhoto>("GalleryPhotoZoom");
        mp.wordCardPhoto = Resources.Load<scr_polaroidPhoto>("WordCardPhoto");
        // A row at y 0.7 and z 1, x from -0.6 to 0.6 in steps of 0.3; next and previous sit at
        // ±0.8.
        mp.galleryButtonBack = Button("GalleryBack", new Vector3(-0.6f, 0.7f, 1f));
        mp.galleryButtonSave = Button("GallerySave", new Vector3(-0.3f, 0.7f, 1f));
        mp.galleryButtonShare = Button("GalleryShare", new Vector3(0f, 0.7f, 1f));
        mp.galleryButtonMenu = Button("GalleryMenu", new Vector3(0.3f, 0.7f, 1f));
        mp.galleryButtonPlayAgain = Button("GalleryPlayAgain", new Vector3(0.6f, 0.7f, 1f));
        mp.galleryNextButton = Button("GalleryNext", new Vector3(0.8f, 0f, 1.5f));
        mp.galleryPreviousButton = Button("GalleryPrevious", new Vector3(-0.8f, 0f, 1.5f));
        mp.galleryNotificationPosting = Notification("NotificationPosting");
        mp.galleryNotificationSuccess = Notification("NotificationSuccess");
        mp.galleryNotificationFailure = Notification("NotificationFailure");
        mp.galleryNotificationImageSaved = Notification("NotificationImageSaved");
        mp.galleryNotificationImageFailed = Notification("NotificationImageFailed");
        mp.scoreDisplayHandler = Resources.Load<scr_scoreDisplayHandler>("ScoreDisplay");
        mp.promptTimeOut = Resources.Load<scr_timeoutPrompt>("TimeOutPrompt");
        mp.rightButton = Resources.Load<scr_judgementButton>("JudgementRight");
        mp.wrongButton = Resources.Load<scr_judgementButton>("JudgementWrong");

        // The stage is built here; the collider of its PuppetPlane child becomes mp.puppetPlane.
        mp.puppetPlane = Stage.Build().Find("PuppetPlane").GetComponent<Collider>();
        // The Time Attack and studio parts come after everything above.
        HostSceneTimeAttack.Build();
        HostSceneStudio.Build();
    }

    static T Need<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        // Unity's overloaded != treats a destroyed component as null, so one is then added.
        return component != null ? component : go.AddComponent<T>();
    }

    static scr_controller Controller(Hand hand, float x)
    {
        scr_controller controller = new GameObject(hand == Hand.LEFT ? "ControllerLeft" : "ControllerRight").AddComponent<scr_controller>();
        controller.handIndex = hand;
        controller.transform.position = new Vector3(x, -0.3f, 0.3f);
        // The aim point is a child at the controller's origin.
        controller.aimPoint = new GameObject("AimPoint").transform;
        controller.aimPoint.SetParent(controller.transform, false);
        controller.meshOculus = new GameObject("MeshOculus");
        controller.meshOculus.transform.SetParent(controller.transform, false);
        new GameObject("controller_ply").AddComponent<MeshRenderer>().transform.SetParent(controller.meshOculus.transform, false);
        // Five sources, sndSize0 to sndSize4, children of the controller.
        controller.sndSize = Sounds(controller, "sndSize", 5);
        controller.characterMaterial = new Material[0];
        return controller;
    }

    // An avatar prefab: pointed at (layer 14) to hand it the word card; its name sign shows the card's colour.
    static scr_animatedAvatar Avatar(string name)
    {
        scr_animatedAvatar avatar = Resources.Load<scr_animatedAvatar>("Characters/" + name);
        BoxCollider box = Need<BoxCollider>(avatar.gameObject);
        // With its centre 0.8 up and height 0.6, the box spans y 0.5 to 1.1 above the avatar's
        // origin.
        box.size = new Vector3(0.5f, 0.6f, 0.5f);
        box.center = new Vector3(0f, 0.8f, 0f);
        avatar.gameObject.layer = PICK_LAYER;
        // Two empty slots on the sign renderer.
        avatar.cardSignRenderer.materials = new Material[2];
        return avatar;
    }

    // A name card (prefab): its colour per mask; the card carrier's second material is the colour.
    static scr_nameCard NameCard(string name)
    {
        scr_nameCard card = Resources.Load<scr_nameCard>(name);
        Need<BoxCollider>(card.gameObject).size = new Vector3(0.25f, 0.08f, 0.01f);
        Need<HighlightingSystem.Highlighter>(card.gameObject);
        card.cardColors = new List<Material>();
        for (int i = 0; i < MASKS; i++)
        {
            card.cardColors.Add(Resources.Load<Material>("NameCardColors/" + i));
        }
        // Two empty slots on the carrier, set through materials.
        card.cardCarrierRenderer.materials = new Material[2];
        return card;
    }

    static scr_button Button(string name, Vector3 position)
    {
        // Every gallery button gets the same 0.15 × 0.1 × 0.02 collider.
        return Clickable(name, position, new Vector3(0.15f, 0.1f, 0.02f)).AddComponent<scr_button>();
    }

    static scr_button HudButton(string name, float x, UnityEngine.Events.UnityAction pressed)
    {
        Transform holder = Point(name + "Holder", new Vector3(x, 0.9f, 2f));
        // Created at the holder's world position and then reparented keeping it, so its local
        // position is zero.
        scr_button button = Button(name, holder.position);
        button.transform.SetParent(holder, true);
        // A fresh event, so the given call is its only listener.
        button.pressedEvent = new UnityEngine.Events.UnityEvent();
        button.pressedEvent.AddListener(pressed);
        return button;
    }

    static scr_tweenCanvasElement Notification(string name)
    {
        GameObject go = new GameObject(name);
        // Deactivated before the tween is added, so the object starts hidden.
        go.SetActive(false);
        return go.AddComponent<scr_tweenCanvasElement>();
    }

    static AudioSource[] Sounds(Component holder, string name, int count)
    {
        AudioSource[] sounds = new AudioSource[count];
        for (int i = 0; i < count; i++)
        {
            // Named by name plus index, e.g. "sndSize0"; each is parented to the holder without
            // keeping world position.
            sounds[i] = new GameObject(name + i).AddComponent<AudioSource>();
            sounds[i].transform.SetParent(holder.transform, false);
        }
        return sounds;
    }

    static Transform Point(string name, Vector3 position)
    {
        Transform point = new GameObject(name).transform;
        // A world position with no parent.
        point.position = position;
        return point;
    }

    static GameObject Clickable(string name, Vector3 position, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        // The collider is the object's only component; callers add buttons or behaviours to it.
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }
}
