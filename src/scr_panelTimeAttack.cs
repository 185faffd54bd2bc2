/*
 * Time-attack setup panel. It holds a duration choice, voice or keyboard input, and two toggles,
 * and StartGame writes them to PlayerPrefs before loading the network scene. Every public action,
 * including SetDefault, returns early unless this panel and its menu handler report active, and
 * each accepted action plays the click sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class scr_panelTimeAttack : scr_baseMenuPanel
{
    /// <summary>
    /// Swapped between imageVoice and imageKeyboard by SetSelectedInput to mark the chosen input.
    /// </summary>
    public Sprite spriteSelectedInput, spriteDeselectedInput;
    public scr_toggle toggleGoldWords, toggleTimePenalty;
    public Text timeText;
    public Image imageVoice, imageKeyboard;
    
    /// <summary>
    /// Index into timeDuration, not a number of minutes.
    /// </summary>
    private int selectedTime;
    /// <summary>
    /// Durations in minutes: StartGame stores them as seconds, so index 1 becomes 6 * 60 = 360.
    /// </summary>
    int[] timeDuration = new int[3] { 3, 6, 10 };
    private bool voiceIsInput = true;

    protected override void Initialize()
    {
        base.Initialize();
    }

    private void OnDestroy()
    {
        
    }

    public override void Activate()
    {
        base.Activate();
        // Called after base.Activate. SetDefault does nothing unless isActive and
        // menuHandler.IsActive() are both true.
        SetDefault();
    }
    
    public void ChangeTime(int by)
    {
        if(!isActive || !menuHandler.IsActive())
        {
            return;
        }

        // Clamped to indices 0..2, so a step past either end keeps the last duration but still
        // plays the click.
        selectedTime = Mathf.Clamp(selectedTime + by, 0, timeDuration.Length - 1);
        timeText.text = timeDuration[selectedTime] + "";
        menuHandler.PlaySoundClick();
    }

    public void SelectVoice()
    {
        if (!isActive || !menuHandler.IsActive())
        {
            return;
        }

        voiceIsInput = true;
        SetSelectedInput();
        menuHandler.PlaySoundClick();
    }

    public void SelectKeyboard()
    {
        if (!isActive || !menuHandler.IsActive())
        {
            return;
        }

        voiceIsInput = false;
        SetSelectedInput();
        menuHandler.PlaySoundClick();
    }

    public void SetDefault()
    {
        if(!isActive || !menuHandler.IsActive())
        {
            return;
        }

        voiceIsInput = true;
        toggleGoldWords.Value = true;
        toggleTimePenalty.Value = true;
        // The default duration is index 1, which is 6 minutes.
        selectedTime = 1;
        timeText.text = timeDuration[selectedTime] + "";
        SetSelectedInput();
        menuHandler.PlaySoundClick();
    }

    public void StartGame()
    {
        if (!isActive || !menuHandler.IsActive())
        {
            return;
        }

        menuHandler.PlaySoundClick();
        PlayerPrefs.SetInt("PuppetFever-mode", 1);
        PlayerPrefs.SetFloat("PuppetFever-time", timeDuration[selectedTime] * 60.0f);
        // Input is stored as 0 for voice and 1 for keyboard.
        PlayerPrefs.SetInt("Puppetfever-timeAttackInput", voiceIsInput ? 0 : 1);
        PlayerPrefs.SetInt("Puppetfever-timeAttackGold", toggleGoldWords.Value ? 1 : 0);
        PlayerPrefs.SetInt("Puppetfever-timeAttackPenalty", toggleTimePenalty.Value ? 1 : 0);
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

	void SetSelectedInput()
    {
        if(voiceIsInput)
        {
            imageVoice.sprite = spriteSelectedInput;
            imageKeyboard.sprite = spriteDeselectedInput;
        }
        else
        {
            imageVoice.sprite = spriteDeselectedInput;
            imageKeyboard.sprite = spriteSelectedInput;
        }
    }
}
