/*
 * PuppetFever sub-panel of the setup menu. It holds turns, rounds, a turn-time choice and two
 * toggles, shows them as text, and writes them to PlayerPrefs when its owner starts the game. The
 * change methods check owner.PanelIsActive() before doing anything and play the owner's click
 * sound on success. Activating it makes the owner show its Start and Default buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scr_setupPanelPuppetFever : scr_baseSetUpPanel
{
    public Text textTurns, textRounds, textTime;
    public scr_toggle toggleMaster, toggleIntermission;
    /// <summary>
    /// Defaults and upper limits for the counters. Turns and rounds have a lower bound of 1.
    /// </summary>
    public int defaultTurns = 2, defaultRounds = 2, maxTurns = 3, maxRounds = 3;
    
    private int turns, rounds, selectedTime;
    /// <summary>
    /// Turn times, read through selectedTime and stored as-is by GameStarted, for example index 1
    /// stores 90.
    /// </summary>
    int[] timeDuration = new int[3] { 60, 90, 120 };

    public override void Activate(bool animate)
    {
        base.Activate(animate);

        owner.ShowStartAndDefault();
    }

    public override void Deactivate()
    {
        base.Deactivate();
    }

    public override void SetDefault()
    {
        base.SetDefault();

        // No active check here, unlike the change methods, so the owner's Initialize can reset the
        // values while the menu is hidden.
        turns = defaultTurns;
        rounds = defaultRounds;
        selectedTime = 1;

        toggleMaster.Value = false;
        toggleIntermission.Value = false;

        UpdateTexts();
    }

    public override void GameStarted()
    {
        base.GameStarted();
        
        // Mode 0 marks this setup, and the mixer flag is always written as 0 from here.
        PlayerPrefs.SetInt("PuppetFever-mode", 0);
        PlayerPrefs.SetInt("PuppetFever-turns", turns);
        PlayerPrefs.SetInt("PuppetFever-rounds", rounds);
        PlayerPrefs.SetFloat("PuppetFever-time", timeDuration[selectedTime]);
        PlayerPrefs.SetInt("PuppetFever-dedicatedMaster", toggleMaster.Value ? 1 : 0);
        PlayerPrefs.SetInt("PuppetFever-skipIntermission", toggleIntermission.Value ? 1 : 0);
        PlayerPrefs.SetInt("PuppetFever-mixerGame", 0);
        PlayerPrefs.SetInt("PuppetFever-server-error", 0);
    }

    public void ChangeTime(int by)
    {
        if(!owner.PanelIsActive())
        {
            return;
        }

        selectedTime = Mathf.Clamp(selectedTime + by, 0, timeDuration.Length - 1);
        UpdateTexts();
        owner.PlaySoundClick();
    }

    public void ChangeTurns(int by)
    {
        if(!owner.PanelIsActive())
        {
            return;
        }

        // Stays between 1 and maxTurns. With maxTurns 3, a +1 at 3 keeps 3 but still redraws and
        // clicks.
        turns = Mathf.Clamp(turns + by, 1, maxTurns);
        UpdateTexts();
        owner.PlaySoundClick();
    }

    public void ChangeRounds(int by)
    {
        if (!owner.PanelIsActive())
        {
            return;
        }

        rounds = Mathf.Clamp(rounds + by, 1, maxRounds);
        UpdateTexts();
        owner.PlaySoundClick();
    }

    void UpdateTexts()
    {
        textTurns.text = turns.ToString();
        textRounds.text = rounds.ToString();
        textTime.text = timeDuration[selectedTime].ToString();
    }
}
