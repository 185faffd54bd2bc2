using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Closes the welcome panel and waits until the main menu is shown.
    /// </summary>
    static readonly string[] OpenMenu = { "wait 1", "click WelcomeOk", "wait 1.5" };

    static string Menu(params string[] commands)
    {
        Game.Run(MenuScene.NAME, OpenMenu);
        return Game.Continue(commands);
    }

    // The first time, the welcome panel comes up alone; once it is closed the main buttons switch the panels,
    // and the modes' info buttons open their info panels. A name not found is only reported.
    [Fact]
    public void WelcomeFirstThenTheMainButtonsSwitchPanels()
    {
        // Names are matched with the two-space indent of the show listing.
        string welcome = Game.Run(MenuScene.NAME, "wait 1", "show");
        Assert.Contains("  WelcomeOk", welcome);
        Assert.DoesNotContain("  MainMenu", welcome);

        scr_menu menu = Object.FindObjectOfType<scr_menu>();
        Game.Continue("click WelcomeOk", "wait 1.5", "click Options", "wait 0.5");
        // Closing the welcome panel saves the flag, so it comes up only the first time.
        Assert.Equal(1, PlayerPrefs.GetInt("PuppetFever-WelcomePrompt", 0));
        Assert.True(menu.panelOptions.IsActive() && !menu.panelPlay.IsActive());
        Game.Continue("click Store", "wait 0.5");
        Assert.True(menu.panelStore.IsActive() && !menu.panelOptions.IsActive());
        Game.Continue("click Credits", "wait 0.5", "click Play", "wait 0.5");
        Assert.True(menu.panelPlay.IsActive() && !menu.panelCredits.IsActive());
        Game.Continue("click InfoStudio", "wait 1");
        Assert.True(menu.infoStudio.gameObject.activeSelf && !menu.mainMenuObject.activeSelf);
        // Clicking a missing name is logged and nothing else changes.
        Assert.Contains("No active object named Nope", Game.Continue("click StudioOk", "wait 1", "click Nope"));
        Assert.True(!menu.infoStudio.gameObject.activeSelf && menu.panelPlay.IsActive());
    }

    // The menu makes the headset handler from its prefab (which does not pause by itself): the live handler pauses while the headset is off.
    [Fact]
    public void MenuMakesTheHeadsetHandlerPauseWhileTheHeadsetIsOff()
    {
        Game.Start(MenuScene.NAME);
        // The prefab is changed before the menu makes the handler from it, so any pausing seen
        // must come from the menu's setting.
        Resources.Load<scr_oculusHandler>("OculusHandler").shouldPauseFromHeadset = false;

        Game.Continue("wait 1", "headset off", "wait 0.5");
        // Read while the headset is off; the headset is put back on before the assertion, so a
        // failure does not leave it off.
        bool paused = scr_oculusHandler.Instance.IsPaused();
        Game.Continue("headset on");
        Assert.True(paused);
    }

    // A headset without a proximity sensor reports an unknown presence: it counts as on, once.
    [Fact]
    public void UnknownHeadsetPresenceCountsAsOn()
    {
        Game.Start(MenuScene.NAME);
        new GameObject("HeadsetPresence").AddComponent<scr_headsetPresenceTest>();
        // Set after the presence test object exists, so it sees the unknown state.
        UnityEngine.XR.XRDevice.SetUserPresence(UnityEngine.XR.UserPresenceState.Unknown);

        string log = Game.Continue("wait 0.5", "headset on");
        Assert.Contains("Headset added", log);
        // An unknown state must count as on, and must be reported only once.
        Assert.DoesNotContain("Headset removed", log);
    }

    // Closing the twitter pop-up shows the panel it covered again.
    [Fact]
    public void ClosingTheTwitterPopUpShowsThePanelAgain()
    {
        Menu();
        scr_menu menu = Object.FindObjectOfType<scr_menu>();

        menu.ActivateTwitterPopUp("https://twitter.com");
        Game.Continue("wait 0.5");
        menu.DeactivateTwitterPopUp();
        Game.Continue("wait 0.5");
        Assert.True(menu.panelPlay.IsActive() && menu.mainMenuObject.activeSelf);
    }

    // A button hidden during its press animation takes the next press, back in its place.
    [Fact]
    public void ButtonHiddenDuringItsPressTakesTheNextPress()
    {
        Menu();
        scr_menu menu = Object.FindObjectOfType<scr_menu>();
        // With the press animation on, hiding the menu can stop the animation midway.
        menu.buttonPlay.animatePress = true;
        Vector3 place = menu.buttonPlay.transform.localPosition;

        Game.Continue("click Options", "wait 0.5", "click Play", "wait 0.1");
        menu.mainMenuObject.SetActive(false);
        Game.Continue("wait 0.5");
        menu.mainMenuObject.SetActive(true);
        Game.Continue("click Options", "wait 0.5", "click Play", "wait 0.5");
        Assert.True(menu.panelPlay.IsActive());
        // The button must be back in its place after the interrupted press.
        Assert.Equal(place, menu.buttonPlay.transform.localPosition);
    }

    // The Puppet Fever set-up is saved and the menu loads the game scene through the loading sphere.
    [Fact]
    public void PuppetFeverSetUpIsSavedAndTheGameSceneLoaded()
    {
        // From the defaults these clicks give 3 turns, 1 round and 120 s, as the assertions below
        // expect.
        Menu("click PuppetFever", "wait 0.5", "click TurnsMore", "click RoundsLess", "click TimeMore", "click DedicatedMaster", "click SkipIntermission", "click Start", "wait 2.5");

        Assert.Equal(HostScene.NAME, SceneManager.GetActiveScene().name);
        Assert.Equal(0, PlayerPrefs.GetInt("PuppetFever-mode", -1));
        Assert.Equal(3, PlayerPrefs.GetInt("PuppetFever-turns", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("PuppetFever-rounds", 0));
        Assert.Equal(120f, PlayerPrefs.GetFloat("PuppetFever-time", 0f));
        Assert.Equal(1, PlayerPrefs.GetInt("PuppetFever-dedicatedMaster", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("PuppetFever-skipIntermission", 0));
    }

    // The other modes: Time Attack and Studio save their mode the same way.
    [Theory]
    [InlineData("TimeAttack", "Start", 1)]
    [InlineData("Studio", "WithAudience", 2)]
    public void OtherModesSaveTheirModeAndLoadTheGameScene(string mode, string start, int expected)
    {
        Menu("click " + mode, "wait 0.5", "click " + start, "wait 2.5");

        Assert.Equal(HostScene.NAME, SceneManager.GetActiveScene().name);
        Assert.Equal(expected, PlayerPrefs.GetInt("PuppetFever-mode", -1));
    }

    // Volumes, the explicit words, the graphics and the language are saved and applied (mixers, quality,
    // localisation); Default sets the volumes and the explicit words back; the language is kept for the next start.
    [Fact]
    public void OptionsAreSavedAndApplied()
    {
        // Music starts at 10, so two MusicLess clicks give 8. Explicit words start on (1) and the
        // click turns them off (0).
        Menu("click Options", "wait 0.5", "click MusicLess", "click MusicLess", "click Sound4", "click Explicit", "click Swedish", "choose Graphics 1");

        scr_panelOptions options = Object.FindObjectOfType<scr_panelOptions>();
        float music, sound;
        Assert.True(options.musicMixer.GetFloat("masterMusic", out music));
        Assert.True(options.soundMixer.GetFloat("masterSound", out sound));
        Assert.Equal(scr_soundSettings.MusicVolume[8], music);
        Assert.Equal(scr_soundSettings.SfxVolume[4], sound);
        Assert.Equal(8, PlayerPrefs.GetInt("PuppetFever-Music", -1));
        Assert.Equal(4, PlayerPrefs.GetInt("PuppetFever-Sound", -1));
        Assert.Equal(0, PlayerPrefs.GetInt("PuppetFever-Explicit", -1));
        Assert.Equal("Swedish", LocalizationManager.CurrentLanguage);
        Assert.Equal(1, PlayerPrefs.GetInt("PuppetFever-Quality", 0));

        // Default puts the music back to 10 and the explicit words back on, but keeps the
        // language.
        Game.Continue("click Default");
        Assert.True(options.musicMixer.GetFloat("masterMusic", out music));
        Assert.Equal(scr_soundSettings.MusicVolume[10], music);
        Assert.Equal(10, PlayerPrefs.GetInt("PuppetFever-Music", -1));
        Assert.Equal(1, PlayerPrefs.GetInt("PuppetFever-Explicit", -1));

        // the game quits as the player does, and starts again with the same data folder
        Game.Continue("quit");
        // Saved before the reset so that the language read at the next start comes from disk.
        PlayerPrefs.Save();
        EngineLoop.Reset();
        Assert.Equal("Swedish", LocalizationManager.CurrentLanguage);
    }

    // The store lists the products of the SKUs; each pack's panel buys its own pack, buying is refused
    // (unpaid) and every pack stays locked; Back leaves the pack's panel.
    [Fact]
    public void StoreListsThePacksAndRefusesTheUnpaidPurchase()
    {
        // The panel's buy button is clicked; the checkout is refused, since nothing is paid.
        string log = Game.Run(MenuScene.NAME, OpenMenu) + Game.Continue("click Store", "wait 1", "click pack_everything-item(Clone)", "wait 0.5", "click pack_everything-panel(Clone)", "wait 1.5",
            "click Back", "wait 0.5", "click pack_famousPerson-item(Clone)", "wait 0.5", "click pack_famousPerson-panel(Clone)", "wait 1.5");

        Assert.Contains("SKU: pack_internetCulture", log);
        Assert.Contains("Checkout of pack_everything failed", log);
        Assert.Contains("Checkout of pack_famousPerson failed", log);
        Assert.DoesNotContain("Bought:", log);
        scr_IAPManager iap = Object.FindObjectOfType<scr_IAPManager>();
        // No product may be owned after a refused checkout.
        Assert.All(scr_IAPManager.ProductSkus, sku => Assert.False(iap.OwnsItems(sku)));
    }
}
