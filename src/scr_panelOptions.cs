/*
 * Options panel that loads the saved graphics quality, music and effects volume steps, explicit
 * toggle and language from PlayerPrefs, and saves each one back when the player changes it. Volume
 * steps index tables in scr_soundSettings, and those values set the exposed mixer parameters. Each
 * language button switches the localization library's current language, stores it, moves the
 * marker and retranslates the quality dropdown, whose labels are built once in Initialize.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class scr_panelOptions : scr_baseMenuPanel {
	#region VARIABLES
	// Dropdown to change the graphics
	public Dropdown graphicsDropdown;

	// Check box for explecit version
	public scr_toggle explicitToggle;

	// Slider for the music
	public scr_rangeSelection musicRange;

	// Slider for sound effects
	public scr_rangeSelection effectRange;

	// Marker to indicate the seclected language
	public RectTransform marker;

	// To change the volumes
	public AudioMixer musicMixer;
	public AudioMixer soundMixer;

	// Version text
	public Text version;

	// For dropdown
	private string[] qualitySettings;
	#endregion
	#region START CALLS
	protected override void Initialize() {
		base.Initialize();

		version.text = Application.version;

		// Set up quality settings
		qualitySettings = new string[2] {LocalizationManager.GetTermTranslation("menuOptionsStandard"), LocalizationManager.GetTermTranslation("menuOptionsHigh") };
		graphicsDropdown.AddOptions(new List<string>(qualitySettings));
		// Defaults used when nothing is saved: quality 0, volume step 10 for both sliders, and
		// explicit on.
		int graphicsOption = PlayerPrefs.GetInt("PuppetFever-Quality", 0);
		graphicsDropdown.value = graphicsOption;
		int musicValue = PlayerPrefs.GetInt("PuppetFever-Music", 10);
		int soundValue = PlayerPrefs.GetInt("PuppetFever-Sound", 10);
		// The explicit flag is stored as 1 or 0 because PlayerPrefs has no bool type.
		explicitToggle.Value = PlayerPrefs.GetInt("PuppetFever-Explicit", 1) == 1 ? true : false;
		// Set up sound preferences
		musicRange.Initialize(musicValue);
		effectRange.Initialize(soundValue);

		// Set up listeners
		musicRange.onValueChanged += MusicVolumeChanged;
		effectRange.onValueChanged += SoundEffectVolumeChanged;

		// Only these three languages have marker positions; any other current language leaves the
		// marker where the scene placed it.
		switch (LocalizationManager.CurrentLanguage) {
			case "English":
				SetMarkerToEnglish();
				break;
			case "Chinese":
				SetMarkerToChinese();
				break;
			case "Swedish":
				SetMarkerToSwedish();
				break;
		}
	}
	
	private void MusicVolumeChanged(int value) {
		// value is an index into the volume table, so it must lie within the table's bounds. Step
		// 10 is the default used by SetDefault and the PlayerPrefs fallback.
		musicMixer.SetFloat("masterMusic", scr_soundSettings.MusicVolume[value]);
		PlayerPrefs.SetInt("PuppetFever-Music", value);

		menuHandler.PlaySoundClick();
	}

	private void SoundEffectVolumeChanged(int value) {
		soundMixer.SetFloat("masterSound", scr_soundSettings.SfxVolume[value]);
		PlayerPrefs.SetInt("PuppetFever-Sound", value);

		menuHandler.PlaySoundClick();
	}

	public void SetExplicitCheckMark() {
		// Called after the toggle changes and saves its current state; there is no subscription to
		// the toggle here.
		PlayerPrefs.SetInt("PuppetFever-Explicit", explicitToggle.Value ? 1 : 0);
	}


	public override void Activate() {
		base.Activate();
	}

	public override void Deactivate() {
		base.Deactivate();
	}
	#endregion
	#region BUTTONS
	public void SetDefault() {
		// Restores step 10 on both mixers and saves it, then turns the explicit flag back on.
		musicMixer.SetFloat("masterMusic", scr_soundSettings.MusicVolume[10]);
		soundMixer.SetFloat("masterSound", scr_soundSettings.SfxVolume[10]);

		musicRange.Initialize(1f);
		effectRange.Initialize(1f);

		PlayerPrefs.SetInt("PuppetFever-Music", 10);
		PlayerPrefs.SetInt("PuppetFever-Sound", 10);

		explicitToggle.Value = true;
		PlayerPrefs.SetInt("PuppetFever-Explicit", 1);

		menuHandler.PlaySoundClick();
	}


	public void ChangeQualitySettings() {
		// Passing true also applies the expensive quality changes right away.
		QualitySettings.SetQualityLevel(graphicsDropdown.value, true);
		PlayerPrefs.SetInt("PuppetFever-Quality", graphicsDropdown.value);
		menuHandler.PlaySoundClick();
	}


	public void ChangeLanguageToEnglish() {
		SetMarkerToEnglish();
		LocalizationManager.CurrentLanguage = "English";
		PlayerPrefs.SetString("PuppetFever-Language", LocalizationManager.CurrentLanguage);
		// The option texts are rewritten in the new language, and the caption is copied from the
		// selected option so the visible label matches too.
		graphicsDropdown.options[0].text = LocalizationManager.GetTermTranslation("menuOptionsStandard");
		graphicsDropdown.options[1].text = LocalizationManager.GetTermTranslation("menuOptionsHigh");
		graphicsDropdown.captionText.text = graphicsDropdown.options[graphicsDropdown.value].text;
		menuHandler.PlaySoundClick();
	}


	public void ChangeLanguageToChinese() {
		SetMarkerToChinese();
		LocalizationManager.CurrentLanguage = "Chinese";
		PlayerPrefs.SetString("PuppetFever-Language", LocalizationManager.CurrentLanguage);
		graphicsDropdown.options[0].text = LocalizationManager.GetTermTranslation("menuOptionsStandard");
		graphicsDropdown.options[1].text = LocalizationManager.GetTermTranslation("menuOptionsHigh");
		graphicsDropdown.captionText.text = graphicsDropdown.options[graphicsDropdown.value].text;
		menuHandler.PlaySoundClick();
	}

	public void ChangeLanguageToSwedish() {
		SetMarkerToSwedish();
		LocalizationManager.CurrentLanguage = "Swedish";
		PlayerPrefs.SetString("PuppetFever-Language", LocalizationManager.CurrentLanguage);
		graphicsDropdown.options[0].text = LocalizationManager.GetTermTranslation("menuOptionsStandard");
		graphicsDropdown.options[1].text = LocalizationManager.GetTermTranslation("menuOptionsHigh");
		graphicsDropdown.captionText.text = graphicsDropdown.options[graphicsDropdown.value].text;
		menuHandler.PlaySoundClick();
	}
	#endregion

	/// <summary>
	/// Each language has a fixed marker x: English -31.7, Swedish -19.2, Chinese -6.08. Only x
	/// changes, so y and z keep their set values.
	/// </summary>
	private void SetMarkerToEnglish() {
		Vector3 newPos = marker.anchoredPosition;
		newPos.x = -31.7f;
		marker.anchoredPosition = newPos;
	}

	private void SetMarkerToChinese() {
		Vector3 newPos = marker.anchoredPosition;
		newPos.x = -6.08f;
		marker.anchoredPosition = newPos;
	}

	private void SetMarkerToSwedish() {
		Vector3 newPos = marker.anchoredPosition;
		newPos.x = -19.2f;
		marker.anchoredPosition = newPos;
	}
}
