/*
 * Accounts panel that shows whether a Twitter user name is connected and starts the connect flow.
 * TwitterConnectPressed asks scr_accounts to connect and shows a connecting message. Its callback
 * either opens the PIN popup with the returned URL or shows a failure text. SelectedTwitter moves
 * the tab marker and swaps which connect menu is visible.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class scr_panelAccounts : scr_baseMenuPanel {
	#region VARIABLES
	// Twitter 
	public Text twitterAccountText;

	// Markers
	public RectTransform marker;

	// Connect menus
	public GameObject menuTwitter;

	// States
	private enum AccountState {
		TWITTER,
		MIXER
	}

	// Connect states
	private AccountState currentState;
	private GameObject currentMenu;
	private bool attemptingToGoInteractive;
	#endregion
	#region START CALLS
	protected override void Initialize() {
		base.Initialize();
		currentMenu = menuTwitter;
	}


	public override void Activate() {
		base.Activate();
		string twitterName = scr_accounts.Instance.GetTwitterUserName();
		if (string.IsNullOrEmpty(twitterName)) {
			// An empty or missing name is treated as not connected.
			twitterAccountText.text = LocalizationManager.GetTermTranslation("menuAccountsNoConnection");
		} else {
			twitterAccountText.text = LocalizationManager.GetTermTranslation("menuAccountTwitterConnected") + " " + twitterName;
		}

	}
	#endregion

	public void TwitterConnectPressed() {
		// Ignored unless both this panel and the menu handler are active.
		if (!isActive || !menuHandler.IsActive()) { return; }		
		scr_accounts.Instance.DoConnectTwitterAccount(TwitterConnectCallback);
		twitterAccountText.text = LocalizationManager.GetTermTranslation("menuPopUpTwitterConnecting");
		menuHandler.PlaySoundTwitter();
	}

	private void TwitterConnectCallback(scr_accounts.TwitterConnectCallback callback) {
		if (callback.success) {
			// The URL from the callback is handed to the PIN popup, and its website button opens
			// that URL.
			menuHandler.ActivateTwitterPopUp(callback.url);
		} else {
			twitterAccountText.text = LocalizationManager.GetTermTranslation("menuPopUpTwitterConnectingFailed");
		}
	}

    public void SelectedTwitter() {
		// currentState starts at TWITTER, the enum's first value, so this returns early while that
		// tab is already the current one.
		if (currentState == AccountState.TWITTER || !isActive || !menuHandler.IsActive()) { return; }

		Vector3 newPos = marker.anchoredPosition;
		newPos.x = -31.7f;
		marker.anchoredPosition = newPos;

		if (currentMenu != null) {
			currentMenu.SetActive(false);
		}

		currentMenu = menuTwitter;
		currentMenu.SetActive(true);

		currentState = AccountState.TWITTER;
		menuHandler.PlaySoundClick();
	}
}
