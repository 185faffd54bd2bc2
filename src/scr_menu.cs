/*
 * Drives the main menu. Four tab buttons switch between content panels through SetState, while
 * info panels, a Twitter pop-up and a store pop-up hide the menu in place of the active panel. On
 * start it shows the welcome info panel if a PlayerPrefs flag says it was never dismissed, or a
 * network panel when offline. Otherwise ActivateMenu animates the tab buttons in. Button presses
 * are ignored until ActivateMenu sets menuIsActive, and popUpIsActive allows one overlay at a
 * time. Mixer snapshots switch between the main mix and the credits mix as tabs change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

using DG.Tweening;

public class scr_menu : MonoBehaviour
{
    /// <summary>
    /// Start maps only PLAY, OPTIONS, STORE and CREDITS to a panel, so the starting value must be
    /// one of those four for activePanel to be set.
    /// </summary>
    public MenuStates currentState = MenuStates.PLAY;

    public scr_button buttonPlay;

    public scr_button buttonOptions;
    public scr_button buttonStore;
    public scr_button buttonCredits;

    public scr_baseMenuPanel panelPlay;

    public scr_baseMenuPanel panelOptions;
    public scr_baseMenuPanel panelStore;
    public scr_baseMenuPanel panelCredits;
    public scr_baseMenuPanel panelSetUp;
    public scr_baseMenuPanel panelStudio;
    public scr_baseMenuPanel panelTimeAttack;

    public GameObject mainMenuObject;
    public scr_menuTwitterPopUp popUpTwitter;
    public scr_menuStorePopUp popUpStore;

    public scr_loadingSphere loadingSphere;
    public OVRScreenFade outsideCamera;

    public AudioMixerSnapshot snapMenuMain;
    public AudioMixerSnapshot snapMenuCredits;
    public AudioSource musicCredits;

    /// <summary>
    /// The panel currently shown; SetState swaps it, and the pop-ups hide and restore it.
    /// </summary>
    private scr_baseMenuPanel activePanel;

    /// <summary>
    /// The panel brought back after an ordinary info panel closes, through DoInfoDeactivate.
    /// </summary>
    private scr_baseMenuPanel infoLastActivePanel;

    public scr_menuInfoPanel infoWelcome;
    public scr_menuInfoPanel infoPuppetFever;
    public scr_menuInfoPanel infoStudio;
    public scr_menuInfoPanel infoTimeAttack;
    public scr_menuInfoPanel infoNetwork;

    [Header("SFX")]
    public AudioSource sndPress;
    public AudioSource sndCancel;
    public AudioSource sndClose;
    public AudioSource sndOpen;
    public AudioSource sndTwitter;

    /// <summary>
    /// isChangingScene blocks tab changes and further scene loads once loading starts. menuIsActive
    /// gates the tab presses, firstTimePanel marks the welcome flow, and delayMenu adds 0.3 s to
    /// the next ActivateMenu.
    /// </summary>
    private bool isChangingScene, popUpIsActive, menuIsActive, firstTimePanel, delayMenu;

    public enum InfoPanel
    {
        NONE,
        SET_UP,
        PUPPET_FEVER,
        STUDIO,
        MIXER,
        TIME_ATTACK,
        WIFI_ERROR
    }

    public enum MenuStates
    {
        PLAY,
        OPTIONS,
        STORE,
        CREDITS,
        SET_UP,
        STUDIO,
        TIME_ATTACK
    }

    private InfoPanel activeInfoPanel;

    /// <summary>
    /// Highlight controllers, found in Start on each tab button or its parents.
    /// </summary>
    private scr_menu_buttonSetActive buttonPlayActive, buttonOptionsActive, buttonStoreActive, buttonCreditsActive;

    // Use this for initialization
    private void Start()
    {
        buttonPlay.pressedEvent.AddListener(PressedPlay);
        buttonOptions.pressedEvent.AddListener(PressedOptions);
        buttonStore.pressedEvent.AddListener(PressedStore);
        buttonCredits.pressedEvent.AddListener(PressedCredits);

        buttonPlayActive = buttonPlay.GetComponentInParent<scr_menu_buttonSetActive>();
        buttonOptionsActive = buttonOptions.GetComponentInParent<scr_menu_buttonSetActive>();
        buttonStoreActive = buttonStore.GetComponentInParent<scr_menu_buttonSetActive>();
        buttonCreditsActive = buttonCredits.GetComponentInParent<scr_menu_buttonSetActive>();

        switch (currentState)
        {
            case MenuStates.PLAY:
                activePanel = panelPlay;
                break;

            case MenuStates.OPTIONS:
                activePanel = panelOptions;
                break;

            case MenuStates.STORE:
                activePanel = panelStore;
                break;

            case MenuStates.CREDITS:
                activePanel = panelCredits;
                break;
        }

        // 0 means the welcome prompt has never been dismissed; DeactivateInfoPanel writes 1 the
        // first time it is closed.
        int welcomePromptShown = PlayerPrefs.GetInt("PuppetFever-WelcomePrompt", 0);

        if (welcomePromptShown == 0)
        {
            // Set before ActivateInfoPanel so that it skips deactivating activePanel, which has
            // not been shown yet.
            firstTimePanel = true;
            ActivateInfoPanel(InfoPanel.SET_UP);
        }
        else
        {
            // Offline users get the network panel instead of the menu; closing it runs
            // ActivateMenu.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ActivateInfoPanel(InfoPanel.WIFI_ERROR);
            }
            else
            {
                StartCoroutine(ActivateMenu());
            }
        }

        snapMenuMain.TransitionTo(0.5f);
    }

    /// <summary>
    /// Pops the four tab buttons in, 0.1 s apart, then shows the active panel, highlights Play and
    /// only afterwards accepts input.
    /// </summary>
    private IEnumerator ActivateMenu()
    {
        float extraDelay = 0.0f;

        // delayMenu is a one-shot flag set when the menu returns from an info panel, which leaves
        // 0.3 s for that panel to close. For example, Play then starts at 0.4 s and Credits at 0.7
        // s.
        if (delayMenu)
        {
            delayMenu = false;
            extraDelay = 0.3f;
        }

        scr_tweenCanvasElement playTween = buttonPlay.GetComponentInParent<scr_tweenCanvasElement>();
        scr_tweenCanvasElement optionsTween = buttonOptions.GetComponentInParent<scr_tweenCanvasElement>();
        scr_tweenCanvasElement storeTween = buttonStore.GetComponentInParent<scr_tweenCanvasElement>();
        scr_tweenCanvasElement creditsTween = buttonCredits.GetComponentInParent<scr_tweenCanvasElement>();

        // Scales from zero width and height with z kept at 1, in the order Play, Store, Options,
        // Credits.
        playTween.ScaleFrom(new Vector3(0, 0, 1), 0.3f, 0.1f + extraDelay, iTween.EaseType.easeOutBack);
        storeTween.ScaleFrom(new Vector3(0, 0, 1), 0.3f, 0.2f + extraDelay, iTween.EaseType.easeOutBack);
        optionsTween.ScaleFrom(new Vector3(0, 0, 1), 0.3f, 0.3f + extraDelay, iTween.EaseType.easeOutBack);
        creditsTween.ScaleFrom(new Vector3(0, 0, 1), 0.3f, 0.4f + extraDelay, iTween.EaseType.easeOutBack);

        yield return new WaitForSeconds(extraDelay);

        activePanel.Activate();
        yield return new WaitForSeconds(0.4f);
        buttonPlayActive.SetActive(true);

        // Input unlocks at extraDelay + 0.7 s, when the last pop-in (delay 0.4 + duration 0.3) has
        // ended.
        yield return new WaitForSeconds(0.3f);
        menuIsActive = true;
    }

    /// <summary>
    /// Each tab handler ignores presses until the menu is active, restores the main mix and stops
    /// the credits music. Credits instead starts its music and its own mix.
    /// </summary>
    private void PressedPlay()
    {
        if (!menuIsActive) return;
        snapMenuMain.TransitionTo(0.5f);
        musicCredits.Stop();
        SetState(MenuStates.PLAY);
    }

    private void PressedOptions()
    {
        if (!menuIsActive) return;
        snapMenuMain.TransitionTo(0.5f);
        musicCredits.Stop();
        SetState(MenuStates.OPTIONS);
    }

    private void PressedStore()
    {
        if (!menuIsActive) return;
        snapMenuMain.TransitionTo(0.5f);
        musicCredits.Stop();
        SetState(MenuStates.STORE);
    }

    private void PressedCredits()
    {
        if (!menuIsActive) return;
        musicCredits.Play();
        snapMenuCredits.TransitionTo(0.5f);
        SetState(MenuStates.CREDITS);
    }

    public void SetState(MenuStates state)
    {
        // Picking the current state again, or any change during scene loading, is ignored.
        if (state == currentState || isChangingScene) return;
        currentState = state;

        if (activePanel != null)
        {
            sndClose.Play();
            activePanel.Deactivate();
        }

        // Only the four tab states move the highlight; SET_UP, STUDIO and TIME_ATTACK leave the
        // tab highlights as they were.
        switch (currentState)
        {
            case MenuStates.PLAY:
                buttonPlayActive.SetActive(true);
                buttonOptionsActive.SetActive(false);
                buttonStoreActive.SetActive(false);
                buttonCreditsActive.SetActive(false);
                break;

            case MenuStates.OPTIONS:
                buttonPlayActive.SetActive(false);
                buttonOptionsActive.SetActive(true);
                buttonStoreActive.SetActive(false);
                buttonCreditsActive.SetActive(false);
                break;

            case MenuStates.STORE:
                buttonPlayActive.SetActive(false);
                buttonOptionsActive.SetActive(false);
                buttonStoreActive.SetActive(true);
                buttonCreditsActive.SetActive(false);
                break;

            case MenuStates.CREDITS:
                buttonPlayActive.SetActive(false);
                buttonOptionsActive.SetActive(false);
                buttonStoreActive.SetActive(false);
                buttonCreditsActive.SetActive(true);
                break;
        }

        // Maps every state to its panel, including the three that have no tab.
        switch (currentState)
        {
            case MenuStates.PLAY:
                activePanel = panelPlay;
                break;

            case MenuStates.OPTIONS:
                activePanel = panelOptions;
                break;

            case MenuStates.STORE:
                activePanel = panelStore;
                break;

            case MenuStates.CREDITS:
                activePanel = panelCredits;
                break;

            case MenuStates.SET_UP:
                activePanel = panelSetUp;
                break;

            case MenuStates.STUDIO:
                activePanel = panelStudio;
                break;

            case MenuStates.TIME_ATTACK:
                activePanel = panelTimeAttack;
                break;
        }

        sndOpen.Play();

        activePanel.Activate();
    }

    public void ActivateInfoSetUp()
    {
        ActivateInfoPanel(InfoPanel.SET_UP);
    }

    public void ActivateInfoNetwork()
    {
        ActivateInfoPanel(InfoPanel.WIFI_ERROR);
    }

    public void ActivateInfoPuppetFever()
    {
        ActivateInfoPanel(InfoPanel.PUPPET_FEVER);
    }

    public void ActivateInfoStudio()
    {
        ActivateInfoPanel(InfoPanel.STUDIO);
    }

    public void ActivateInfoTimeAttack()
    {
        ActivateInfoPanel(InfoPanel.TIME_ATTACK);
    }

    public void ActivateInfoPanel(InfoPanel panel)
    {
        // Only one overlay at a time; NONE is rejected.
        if (popUpIsActive || panel == InfoPanel.NONE) return;
        popUpIsActive = true;
        sndOpen.Play();

        // On first launch no panel has been shown yet, so nothing is deactivated or remembered.
        if (!firstTimePanel)
        {
            infoLastActivePanel = activePanel;
            activePanel.Deactivate();
        }

        popUpIsActive = true;
        // Hides the whole tab menu while the info panel is up.
        mainMenuObject.SetActive(false);

        activeInfoPanel = panel;

        switch (panel)
        {
            case InfoPanel.SET_UP:
                infoWelcome.gameObject.SetActive(true);
                infoWelcome.Activate();
                break;

            case InfoPanel.PUPPET_FEVER:
                infoPuppetFever.gameObject.SetActive(true);
                infoPuppetFever.Activate();
                break;

            case InfoPanel.STUDIO:
                infoStudio.gameObject.SetActive(true);
                infoStudio.Activate();
                break;

            case InfoPanel.TIME_ATTACK:
                infoTimeAttack.gameObject.SetActive(true);
                infoTimeAttack.Activate();
                break;

            case InfoPanel.WIFI_ERROR:
                infoNetwork.gameObject.SetActive(true);
                infoNetwork.Activate();
                break;
        }
    }

    public void DeactivateInfoPanel()
    {
        // Ignored when no info panel is open.
        if (!popUpIsActive || activeInfoPanel == InfoPanel.NONE) return;

        PlaySoundClick();

        popUpIsActive = false;
        bool invokeNetworks = false;

        // The first close of the welcome panel is stored in PlayerPrefs. It then builds the menu,
        // or queues the network panel when offline.
        if (firstTimePanel)
        {
            PlayerPrefs.SetInt("PuppetFever-WelcomePrompt", 1);

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                invokeNetworks = true;
            }
            else
            {
                delayMenu = true;
                mainMenuObject.SetActive(true);
                StartCoroutine(ActivateMenu());
            }

            firstTimePanel = false;
        }
        else if (activeInfoPanel == InfoPanel.WIFI_ERROR)
        {
            delayMenu = true;
            mainMenuObject.SetActive(true);
            StartCoroutine(ActivateMenu());
        }
        else
        {
            // Other info panels bring back the remembered panel after 0.3 s.
            StartCoroutine(DoInfoDeactivate());
        }

        switch (activeInfoPanel)
        {
            case InfoPanel.SET_UP:
                infoWelcome.Deactivate();
                break;

            case InfoPanel.PUPPET_FEVER:
                infoPuppetFever.Deactivate();
                break;

            case InfoPanel.STUDIO:
                infoStudio.Deactivate();
                break;

            case InfoPanel.TIME_ATTACK:
                infoTimeAttack.Deactivate();
                break;

            case InfoPanel.WIFI_ERROR:
                infoNetwork.Deactivate();
                break;
        }

        activeInfoPanel = InfoPanel.NONE;

        // Queued only after popUpIsActive and activeInfoPanel are cleared, so that
        // ActivateInfoPanel accepts the network panel 0.5 s later.
        if (invokeNetworks)
        {
            // Invoke finds ActivateInfoNetwork by its name string, so renaming that method breaks
            // this call.
            Invoke("ActivateInfoNetwork", 0.5f);
        }
    }

    private IEnumerator DoInfoDeactivate()
    {
        yield return new WaitForSeconds(0.3f);
        mainMenuObject.SetActive(true);
        sndOpen.Play();
        infoLastActivePanel.Activate();
    }

    /// <summary>
    /// Hides the active panel and the menu, then shows the pop-up; DeactivateTwitterPopUp shows
    /// that same panel again.
    /// </summary>
    public void ActivateTwitterPopUp(string twitterUrl)
    {
        if (popUpIsActive) return;
        activePanel.Deactivate();
        sndOpen.Play();

        popUpIsActive = true;
        mainMenuObject.SetActive(false);

        popUpTwitter.Activate();
        popUpTwitter.SetTwitterUrl(twitterUrl);
    }

    public void DeactivateTwitterPopUp()
    {
        if (!popUpIsActive) return;
        activePanel.Activate();
        sndOpen.Play();

        popUpIsActive = false;
        popUpTwitter.Deactivate();

        mainMenuObject.SetActive(true);
    }

    public void ActivateStorePopUp(string sku)
    {
        if (popUpIsActive) return;
        activePanel.Deactivate();
        sndOpen.Play();

        popUpIsActive = true;
        mainMenuObject.SetActive(false);

        popUpStore.Activate();
        popUpStore.MakePurchase(sku);
    }

    /// <summary>
    /// The menu returns to panelStore, since the pop-up is opened from the store.
    /// </summary>
    public void DeactivateStorePopUp()
    {
        if (!popUpIsActive) return;
        activePanel.Deactivate();
        sndOpen.Play();

        popUpIsActive = false;
        popUpStore.Deactivate();

        mainMenuObject.SetActive(true);

        panelStore.Activate();
    }

    /// <summary>
    /// Only the first call starts loading, and the loading sphere receives the scene name.
    /// </summary>
    public void ChangeScene(string scene)
    {
        if (isChangingScene) return;
        isChangingScene = true;
        loadingSphere.Initialize(scene);
    }

    private void OutsideCameraFaded()
    {
    }

    /// <summary>
    /// True once ActivateMenu has finished its entrance.
    /// </summary>
    public bool IsActive()
    {
        return menuIsActive;
    }

    public void PlaySoundClick()
    {
        sndPress.Play();
    }

    public void PlaySoundCancel()
    {
        sndCancel.Play();
    }

    public void PlaySoundTwitter()
    {
        sndTwitter.Play();
    }

    /// <summary>
    /// Lets an info panel register itself by its panelType, replacing the assigned reference of
    /// that kind; null is ignored.
    /// </summary>
    public void SetInfoPanel(scr_menuInfoPanel panel)
    {
        if (panel == null) return;

        switch (panel.panelType)
        {
            case scr_menuInfoPanel.InfoPanelType.WELCOME:
                infoWelcome = panel;
                break;

            case scr_menuInfoPanel.InfoPanelType.PUPPET_FEVER:
                infoPuppetFever = panel;
                break;

            case scr_menuInfoPanel.InfoPanelType.STUDIO:
                infoStudio = panel;
                break;

            case scr_menuInfoPanel.InfoPanelType.TIME_ATTACK:
                infoTimeAttack = panel;
                break;

            case scr_menuInfoPanel.InfoPanelType.WIFI_ERROR:
                infoNetwork = panel;
                break;
        }
    }
}
