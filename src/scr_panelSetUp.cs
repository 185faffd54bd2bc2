/*
 * Hosts one set of setup sub-panels and shows one of them at a time, tracked by an index into
 * panels. Activate always reopens the first sub-panel without animation and restores its defaults,
 * and SetActivePanel switches to the sub-panel whose ID matches. On each switch it copies that
 * sub-panel's background and button art onto the shared images. StartGame lets the current
 * sub-panel write its settings before the network scene loads, and sub-panels call back here for
 * sounds, the active check and the Start/Default button visibility.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scr_panelSetUp : scr_baseMenuPanel
{
    /// <summary>
    /// Each entry gets Initialize(this) and SetDefault once in Initialize, so the sub-panels can
    /// reach back to this owner.
    /// </summary>
    public scr_baseSetUpPanel[] panels;
    /// <summary>
    /// Index of the shown sub-panel; -1 means none. Activate sets it to 0 and Deactivate resets it
    /// to -1.
    /// </summary>
    private int currentPanel = -1;

    public GameObject defaultButton, startButton;

    public Image background, buttonBackGraphics, buttonDefaultGraphics;

    public scr_menu_buttonSetActive puppetFeverButton;

    protected override void Initialize()
    {
        base.Initialize();

        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].Initialize(this);
            panels[i].SetDefault();
        }
    }

	private void OnDestroy()
    {
        
    }

    public override void Activate()
    {
        base.Activate();
        currentPanel = 0;
        SetDefault();
        // The false argument opens the first sub-panel without animation.
        panels[currentPanel].Activate(false);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // Runs before currentPanel is reset, so it has to be called after Activate has set a valid
        // index.
        panels[currentPanel].Deactivate();
        currentPanel = -1;
    }

    public void ActivatePuppetFever()
    {
        SetActivePanel(SetUpPanels.PUPPET_FEVER);
    }

    public void SetActivePanel(SetUpPanels panel)
    {
        // Kept so the old sub-panel can be hidden and so a switch with no change can return early.
        int lastPanel = currentPanel;

        // Linear search by ID. If no entry matches, currentPanel keeps its old value and the early
        // return below fires.
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i].ID == panel)
            {
                currentPanel = i;
                break;
            }
        }

        if(lastPanel == currentPanel)
        {
            return;
        }

        if (lastPanel >= 0 && lastPanel < panels.Length)
        {
            panels[lastPanel].Deactivate();
        }

        // Animates only when switching from a shown sub-panel, not when nothing was shown before
        // (lastPanel is -1).
        panels[currentPanel].Activate(lastPanel != -1);
        background.sprite = panels[currentPanel].background;
        // The back and default button graphics both take the same buttonArt sprite.
        buttonBackGraphics.sprite = panels[currentPanel].buttonArt;
        buttonDefaultGraphics.sprite = panels[currentPanel].buttonArt;
    }

    public void SetDefaultPressed()
    {
        SetDefault();
        menuHandler.PlaySoundClick();
    }

    public void SetDefault()
    {
        // Resets only the current sub-panel, so currentPanel has to be a valid index when this is
        // called.
        panels[currentPanel].SetDefault();
    }

    public void StartGame()
    {
        if (!isActive || !menuHandler.IsActive())
        {
            return;
        }

        // The sub-panel stores its settings before ChangeScene runs, so the next scene can read
        // them.
        panels[currentPanel].GameStarted();
        menuHandler.ChangeScene("s_multiplayer_network");
        menuHandler.PlaySoundClick();
    }

    public void Back()
    {
        if (!isActive || !menuHandler.IsActive())
        {
            return;
        }

        menuHandler.SetState(scr_menu.MenuStates.PLAY);
        menuHandler.PlaySoundClick();
    }

    public bool PanelIsActive()
    {
        return isActive && menuHandler.IsActive();
    }

    public void PlaySoundClick()
    {
        menuHandler.PlaySoundClick();
    }

    public void HideStartAndDefault()
    {
        startButton.SetActive(false);
        defaultButton.SetActive(false);
    }

    public void ShowStartAndDefault()
    {
        startButton.SetActive(true);
        defaultButton.SetActive(true);
    }
}
