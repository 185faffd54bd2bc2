/*
 * Studio menu panel with two entry points that differ only in the studio-type preference: 1 for
 * "with audience" and 0 for singleplayer. Both then write the shared mode (2) and clear the
 * server-error preference before loading the network scene. Each public action does nothing unless
 * this panel and its menu handler are active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class scr_panelStudio : scr_baseMenuPanel
{
    protected override void Initialize()
    {
        base.Initialize();
    }

    private void OnDestroy()
    {

    }

    public void StartWithAudience()
    {
        if(!isActive || !menuHandler.IsActive())
        {
            return;
        }

        PlayerPrefs.SetInt("PuppetFever-studio-type", 1);

        StartStudio();
    }

    public void StartSingleplayer()
    {
        if (!isActive || !menuHandler.IsActive())
        {
            return;
        }

        PlayerPrefs.SetInt("PuppetFever-studio-type", 0);

        StartStudio();
    }

    private void StartStudio()
    {
        menuHandler.PlaySoundClick();

        // Mode 2 here, next to the time-attack panel's 1 and the PuppetFever setup panel's 0, for
        // the network scene to read.
        PlayerPrefs.SetInt("PuppetFever-mode", 2);
        PlayerPrefs.SetInt("PuppetFever-server-error", 0);

        menuHandler.ChangeScene("s_multiplayer_network");
    }

    public void GoBack()
    {
        if (!isActive || !menuHandler.IsActive())
        {
            return;
        }

        menuHandler.SetState(scr_menu.MenuStates.PLAY);
        menuHandler.PlaySoundClick();
    }
}
