/*
 * Owns the client's menu screens and switches between them by ClientMenuType. On Start every
 * screen is initialized and hidden. Then either a stored server-error flag shows the companion's
 * error prompt, or the first screen opens at once; FinishedServerErrorPrompt opens it after the
 * prompt. ChangeScreen deactivates the current screen and activates the one of the requested type.
 * ConnectedToGame raises OnMenuSuccessfullyConnected and hides the whole menu.
 */
using Cyrobex.Multiplayer;
using System;
using UnityEngine;

public class scr_clientMenuHandler : MonoBehaviour
{
    public event Action OnMenuSuccessfullyConnected;

    public scr_clientBaseMenu[] menuScreens;

    public scr_clientBaseMenu firstTimeScreen;

    public scr_clientBaseMenu startScreen;
    public scr_clientCompanionUI companionPopUp;

    private scr_clientBaseMenu currentScreen;

    private bool haveServerError = false;

    private void Start()
    {
        foreach (var menu in menuScreens)
        {
            menu.Initialize(this);
            menu.gameObject.SetActive(false);
        }

        // The flag is read from PlayerPrefs as an int. Only a stored 1 counts as an error, and a
        // missing key falls back to 0.
        haveServerError = PlayerPrefs.GetInt("PuppetFever-server-error", 0) == 1;

        if (haveServerError)
        {
            companionPopUp.ShowServerErrorPrompt();
        }
        else
        {
            SetStartMenu();
        }
    }

    public void FinishedServerErrorPrompt()
    {
        SetStartMenu();
    }

    private void SetStartMenu()
    {
        // The first-time screen is used only when the client is flagged as first time and a screen
        // is assigned; otherwise startScreen is opened. The repeated Initialize call is ignored by
        // the base class guard.
        if (ClientGame.FirstTimeInMenu && firstTimeScreen != null)
        {
            firstTimeScreen.gameObject.SetActive(true);
            firstTimeScreen.Initialize(this);
            firstTimeScreen.ActivatePanel();
            currentScreen = firstTimeScreen;
        }
        else
        {
            startScreen.gameObject.SetActive(true);
            startScreen.Initialize(this);
            startScreen.ActivatePanel();
            currentScreen = startScreen;
        }
    }

    public void ChangeToWelcome()
    {
        ChangeScreen(ClientMenuType.WELCOME);
    }

    public void ChangeToServerList()
    {
        ChangeScreen(ClientMenuType.SERVER_LIST);
    }

    public void ChangeToTroubleshooting()
    {
        ChangeScreen(ClientMenuType.TROUBLESHOOTING);
    }

    /// <summary>
    /// Relies on currentScreen having been set by SetStartMenu. If no entry in menuScreens has the
    /// requested type, nothing changes.
    /// </summary>
    public void ChangeScreen(ClientMenuType to)
    {
        if (currentScreen.menuType == to)
        {
            return;
        }

        foreach (var screen in menuScreens)
        {
            if (screen.menuType == to)
            {
                // The old panel hides itself in DeactivatePanel. The new panel's GameObject is
                // enabled before ActivatePanel animates its children.
                currentScreen.DeactivatePanel();
                currentScreen = screen;
                currentScreen.gameObject.SetActive(true);
                currentScreen.ActivatePanel();
                break;
            }
        }
    }

    public void ConnectedToGame()
    {
        if (OnMenuSuccessfullyConnected != null)
        {
            OnMenuSuccessfullyConnected();
        }

        DisableMenu();
    }

    public void DisableMenu()
    {
        gameObject.SetActive(false);
    }
}
