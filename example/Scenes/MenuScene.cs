/*
 * Builds the whole main menu scene in code. It wires the platform, the player's rig and its
 * loading sphere, the recenter area, the store manager, an inventory and two controllers, then the
 * info panels, the menu with four main buttons and its panels, the store's prefabs and the
 * credits. Every pointable element goes through Clickable, which gives it a box collider and a
 * fresh pressedEvent; Button, Toggle, MainButton and Range are built on it. Objects are created
 * first and then wired by field assignment, so a field is filled only after what it points to
 * exists.
 */
using System.Collections.Generic;
using Oculus.Platform;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The main menu (s_menu): the player's rig and controllers, the menu with its panels and their buttons
// (a world button: a named box in front of the player), the info panel shown the first time, the store.
public static class MenuScene
{
    public const string NAME = "s_menu";

    public static void Build()
    {
        Core.AsyncInitialize(); // the start scene has initialised the platform before it loads the menu
        // first: the headset instructions' own tween elements are the first the loader finds for them
        new GameObject("HeadsetInstructions", typeof(scr_menuHeadsetInstructions), typeof(scr_tweenCanvasElement));
        scr_menuSceneHandler handler = new GameObject("MenuSceneHandler").AddComponent<scr_menuSceneHandler>();
        scr_puppetMasterRig rig = new GameObject("PuppetMasterRig").AddComponent<scr_puppetMasterRig>();
        rig.screenFade = rig.gameObject.AddComponent<OVRScreenFade>();
        // The sphere is set on the handler before CreatedPlayerRig is called, because that call
        // uses both the rig and the sphere.
        handler.loadingSphere = new GameObject("LoadingSphere").AddComponent<scr_loadingSphere>();
        handler.CreatedPlayerRig(); // the rig is there: the loading sphere follows it
        // the recenter area around the player's place: on the layer that pointing passes through
        scr_recenter recenter = new GameObject("Recenter").AddComponent<scr_recenter>();
        // The box collider keeps Unity's default unit size, centred on the Recenter object at the
        // world origin.
        recenter.recenterArea = Child("recenterArea", recenter.transform, 0f, 0f, 0f).AddComponent<BoxCollider>();
        recenter.recenterArea.gameObject.layer = LayerMask.NameToLayer("Ignore Pointing");
        new GameObject("IAPManager", typeof(scr_IAPManager));
        // the controllers' puppet state asks the inventory what they aim at
        scr_inventory inventory = new GameObject("Inventory").AddComponent<scr_inventory>();
        // Both sides get one and the same empty list, so adding a group to either side adds it to
        // both.
        inventory.inventoryGroupsLeft = inventory.inventoryGroupsRight = new List<scr_inventoryGroup>();
        inventory.masterPuppet = Resources.Load<scr_puppetGroup>("MasterPuppet"); // a prefab, not a puppet on the menu's stage
        // Left at x = -0.3 and right at x = 0.3, both 1.2 up and 1 unit behind the origin (see
        // Controller).
        new GameObject("ControlHandler").AddComponent<scr_controlHandler>().controllers = new[] { Controller(Hand.LEFT, -0.3f), Controller(Hand.RIGHT, 0.3f) };
        // after the handler, before the menu: it joins the menu that the handler shows, then the menu opens it
        Button("WelcomeOk", Child("InfoWelcome", null, 0f, 0f, 3f).AddComponent<scr_menuInfoPanel>().transform, 0f, 1.5f, null);
        // Each mode's info panel stands at the scene root, 3 units forward, with its OK button 1.5
        // above it and no listener added here.
        InfoPanel("InfoPanelFever", "FeverOk", scr_menuInfoPanel.InfoPanelType.PUPPET_FEVER);
        InfoPanel("InfoPanelStudio", "StudioOk", scr_menuInfoPanel.InfoPanelType.STUDIO);
        InfoPanel("InfoPanelTimeAttack", "TimeAttackOk", scr_menuInfoPanel.InfoPanelType.TIME_ATTACK);

        scr_menu menu = SceneTable.Inactive("Menu").AddComponent<scr_menu>();
        // The main buttons hang under this object, so showing or hiding it affects all four
        // together.
        menu.mainMenuObject = Child("MainMenu", menu.transform, 0f, 0f, 3f);
        // Main buttons are 2 units apart (x = -3, -1, 1, 3) on a row 3 units up.
        menu.buttonPlay = MainButton("Play", menu, -3f);
        menu.buttonStore = MainButton("Store", menu, -1f);
        menu.buttonOptions = MainButton("Options", menu, 1f);
        menu.buttonCredits = MainButton("Credits", menu, 3f);
        menu.popUpTwitter = Panel<scr_menuTwitterPopUp>(menu, "PopUpTwitter");
        menu.popUpStore = Panel<scr_menuStorePopUp>(menu, "PopUpStore");

        scr_panelPlay play = Panel<scr_panelPlay>(menu, "PanelPlay");
        menu.panelPlay = play;
        // The three mode buttons get no listener here; only the info buttons below call methods of
        // the play panel.
        play.buttonMultiplayer = Button("PuppetFever", play.transform, -2f, 1f, null);
        play.buttonStudio = Button("Studio", play.transform, 0f, 1f, null);
        play.buttonTimeAttack = Button("TimeAttack", play.transform, 2f, 1f, null);
        play.buttonInfoFever = Button("InfoFever", play.transform, -2f, -0.5f, play.DoPuppetFeverInfo);
        play.buttonInfoStudio = Button("InfoStudio", play.transform, 0f, -0.5f, play.DoStudioInfo);
        play.buttonInfoTimeAttack = Button("InfoTimeAttack", play.transform, 2f, -0.5f, play.DoTimeAttackInfo);

        scr_panelSetUp setUp = Panel<scr_panelSetUp>(menu, "PanelSetUp");
        menu.panelSetUp = setUp;
        scr_setupPanelPuppetFever fever = Child("SetUpPuppetFever", setUp.transform, 0f, 0f, 0f).AddComponent<scr_setupPanelPuppetFever>();
        // The set-up panel holds only the Puppet Fever sub-panel.
        setUp.panels = new scr_baseSetUpPanel[] { fever };
        // Each pair steps a setting by -1 or +1; the lambdas capture the fever panel, not a copy
        // of its values.
        Button("TurnsLess", fever.transform, -3f, 2f, () => fever.ChangeTurns(-1));
        Button("TurnsMore", fever.transform, -2f, 2f, () => fever.ChangeTurns(1));
        Button("RoundsLess", fever.transform, -1f, 2f, () => fever.ChangeRounds(-1));
        Button("RoundsMore", fever.transform, 0f, 2f, () => fever.ChangeRounds(1));
        Button("TimeLess", fever.transform, 1f, 2f, () => fever.ChangeTime(-1));
        Button("TimeMore", fever.transform, 2f, 2f, () => fever.ChangeTime(1));
        // A null callback leaves the toggle's new onValueChanged empty.
        fever.toggleMaster = Toggle("DedicatedMaster", fever.transform, -3f, 1f, null);
        fever.toggleIntermission = Toggle("SkipIntermission", fever.transform, -1f, 1f, null);
        setUp.defaultButton = Button("Default", setUp.transform, 1f, 1f, setUp.SetDefaultPressed).gameObject;
        setUp.startButton = Button("Start", setUp.transform, 0f, 0f, setUp.StartGame).gameObject;
        Button("Back", setUp.transform, 3f, 1f, setUp.Back);

        scr_panelTimeAttack timeAttack = Panel<scr_panelTimeAttack>(menu, "PanelTimeAttack");
        menu.panelTimeAttack = timeAttack;
        // These names repeat ones under the set-up panel, which is allowed because they sit under
        // a different parent.
        Button("TimeLess", timeAttack.transform, -3f, 2f, () => timeAttack.ChangeTime(-1));
        Button("TimeMore", timeAttack.transform, -2f, 2f, () => timeAttack.ChangeTime(1));
        Button("Voice", timeAttack.transform, 0f, 2f, timeAttack.SelectVoice);
        Button("Keyboard", timeAttack.transform, 2f, 2f, timeAttack.SelectKeyboard);
        timeAttack.toggleGoldWords = Toggle("GoldWords", timeAttack.transform, -3f, 1f, null);
        timeAttack.toggleTimePenalty = Toggle("TimePenalty", timeAttack.transform, -1f, 1f, null);
        Button("Start", timeAttack.transform, 0f, 0f, timeAttack.StartGame);
        Button("Back", timeAttack.transform, 3f, 1f, timeAttack.GoBack);

        scr_panelStudio studio = Panel<scr_panelStudio>(menu, "PanelStudio");
        menu.panelStudio = studio;
        Button("Singleplayer", studio.transform, -2f, 1f, studio.StartSingleplayer);
        Button("WithAudience", studio.transform, 0f, 1f, studio.StartWithAudience);
        Button("Back", studio.transform, 2f, 1f, studio.GoBack);

        scr_panelOptions options = Panel<scr_panelOptions>(menu, "PanelOptions");
        menu.panelOptions = options;
        // The dropdown sits 3 units below the options panel's centre. The listener drops the
        // selected index and calls ChangeQualitySettings with no argument.
        options.graphicsDropdown = Child("Graphics", options.transform, 0f, -3f, 0f).AddComponent<Dropdown>();
        options.graphicsDropdown.captionText = Child("Caption", options.graphicsDropdown.transform, 0f, 0f, 0f).AddComponent<Text>();
        options.graphicsDropdown.onValueChanged.AddListener(value => options.ChangeQualitySettings());
        options.explicitToggle = Toggle("Explicit", options.transform, -3f, 2f, options.SetExplicitCheckMark);
        // Music range on the row 1 unit up, sound range on the panel's centre row.
        options.musicRange = Range("Music", options.transform, 1f);
        options.effectRange = Range("Sound", options.transform, 0f);
        Button("English", options.transform, -1f, 2f, options.ChangeLanguageToEnglish);
        Button("Swedish", options.transform, 1f, 2f, options.ChangeLanguageToSwedish);
        Button("Chinese", options.transform, 3f, 2f, options.ChangeLanguageToChinese);
        Button("Default", options.transform, 0f, -1f, options.SetDefault);

        scr_panelStore store = Panel<scr_panelStore>(menu, "PanelStore");
        menu.panelStore = store;
        // Previous and Next page by -1 and +1 and are kept on the store so it can reach them.
        store.pagePrevious = Button("Previous", store.transform, -4f, -1f, () => store.SwitchPage(-1));
        store.pageNext = Button("Next", store.transform, 4f, -1f, () => store.SwitchPage(1));
        // The store's prefabs: an item is a button that opens its pack's panel; the panel is the button that buys the pack, its child Back leaves it.
        foreach (string sku in scr_IAPManager.ProductSkus)
        {
            // For a sku S, the item is loaded from "Store Items/S-item" and the panel from "Store
            // Panels/S-panel". Both are loaded prefabs, not scene objects.
            Clickable(Resources.Load<scr_storeItem>("Store Items/" + sku + "-item").gameObject);
            scr_storePanel panel = Resources.Load<scr_storePanel>("Store Panels/" + sku + "-panel");
            // The listener ignores the loop's panel. At press time FindObjectOfType returns an
            // active scr_storePanel in the scene, so the buy goes to whichever panel is showing.
            Clickable(panel.gameObject).pressedEvent.AddListener(() => Object.FindObjectOfType<scr_storePanel>().BuyPressed());
            // Back is loaded as its own resource, then parented to the panel prefab at (3, 1, 0)
            // in the panel's space.
            scr_button back = Clickable(Resources.Load<GameObject>("Store Panels/" + sku + "-panel/Back"));
            back.transform.SetParent(panel.transform, false);
            back.transform.localPosition = new Vector3(3f, 1f, 0f);
            back.pressedEvent.AddListener(() => Object.FindObjectOfType<scr_storePanel>().BackPressed());
        }

        scr_panelCredits credits = Panel<scr_panelCredits>(menu, "PanelCredits");
        menu.panelCredits = credits;
        // A single credits screen, centred on the credits panel.
        credits.creditsScreens = new[] { Child("CreditsScreen", credits.transform, 0f, 0f, 0f) };
    }

    /// <summary>
    /// SetParent with worldPositionStays false followed by localPosition places the object relative
    /// to its parent. With a null parent it sits at the scene root, so the position is the world
    /// position.
    /// </summary>
    static GameObject Child(string name, Transform parent, float x, float y, float z)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    // A mode's info panel: it joins the menu when it starts, and its button closes it.
    static void InfoPanel(string name, string ok, scr_menuInfoPanel.InfoPanelType type)
    {
        scr_menuInfoPanel panel = Child(name, null, 0f, 0f, 3f).AddComponent<scr_menuInfoPanel>();
        panel.panelType = type;
        Button(ok, panel.transform, 0f, 1.5f, null);
    }

    // A hand's controller at the player's side; its Oculus mesh has the handle it colours.
    static scr_controller Controller(Hand hand, float x)
    {
        scr_controller controller = Child(hand + "Controller", null, x, 1.2f, -1f).AddComponent<scr_controller>();
        controller.handIndex = hand;
        controller.meshOculus = Child("meshOculus", controller.transform, 0f, 0f, 0f);
        Child("controller_ply", controller.meshOculus.transform, 0f, 0f, 0f).AddComponent<MeshRenderer>();
        return controller;
    }

    /// <summary>
    /// Every panel stands 3 units in front of the menu and starts inactive. T is added after
    /// SetActive(false), so T's Awake does not run until the menu activates the panel.
    /// </summary>
    static T Panel<T>(scr_menu menu, string name) where T : Component
    {
        GameObject go = Child(name, menu.transform, 0f, 0f, 3f);
        go.AddComponent<RectTransform>();
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The 0.8 x 0.5 x 0.01 box is what pointing hits. A new UnityEvent is assigned so the caller
    /// can add listeners to it straight away.
    /// </summary>
    static scr_button Clickable(GameObject go)
    {
        go.AddComponent<RectTransform>();
        go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.5f, 0.01f);
        scr_button button = go.AddComponent<scr_button>();
        button.pressedEvent = new UnityEvent();
        return button;
    }

    /// <summary>
    /// The button sits on its parent's plane (z = 0). A null press leaves pressedEvent without a
    /// listener.
    /// </summary>
    static scr_button Button(string name, Transform parent, float x, float y, UnityAction press)
    {
        scr_button button = Clickable(Child(name, parent, x, y, 0f));
        if (press != null)
            button.pressedEvent.AddListener(press);
        return button;
    }

    /// <summary>
    /// A toggle is a plain Button with no press listener, plus a scr_toggle on the same object with
    /// its own new onValueChanged.
    /// </summary>
    static scr_toggle Toggle(string name, Transform parent, float x, float y, UnityAction changed)
    {
        scr_toggle toggle = Button(name, parent, x, y, null).gameObject.AddComponent<scr_toggle>();
        toggle.onValueChanged = new UnityEvent();
        if (changed != null)
            toggle.onValueChanged.AddListener(changed);
        return toggle;
    }

    // A main menu button: it scales in with the menu, and its graphic slides when its panel is the active one.
    static scr_button MainButton(string name, scr_menu menu, float x)
    {
        // Every main button is created with no listener here.
        scr_button button = Button(name, menu.mainMenuObject.transform, x, 3f, null);
        button.gameObject.AddComponent<scr_tweenCanvasElement>();
        // The graphic is a RectTransform child at the button's centre and is set as buttonParent
        // of scr_menu_buttonSetActive.
        button.gameObject.AddComponent<scr_menu_buttonSetActive>().buttonParent = Child(name + "Graphic", button.transform, 0f, 0f, 0f).AddComponent<RectTransform>().gameObject;
        return button;
    }

    // A volume slider: eleven steps between its less and more buttons.
    static scr_rangeSelection Range(string name, Transform parent, float y)
    {
        // Eleven step buttons at x = i - 5 run from -5 to 5, with Less at -6 and More at 6, so the
        // row spans 13 slots one unit apart.
        scr_rangeSelection range = Child(name, parent, 0f, y, 0f).AddComponent<scr_rangeSelection>();
        range.decrease = Button(name + "Less", range.transform, -6f, 0f, range.DecreaseRange);
        range.increase = Button(name + "More", range.transform, 6f, 0f, range.IncreaseRange);
        range.range = new scr_button[11];
        for (int i = 0; i < range.range.Length; i++)
        {
            // step copies i because a for loop shares one variable across iterations; without the
            // copy every lambda would read 11 when pressed. With it, button 0 (x = -5) calls
            // SetRange(0) and button 10 (x = 5) calls SetRange(10).
            int step = i;
            range.range[i] = Button(name + i, range.transform, i - 5f, 0f, () => range.SetRange(step));
            // Each step also gets an Image.
            range.range[i].gameObject.AddComponent<Image>();
        }
        return range;
    }
}
