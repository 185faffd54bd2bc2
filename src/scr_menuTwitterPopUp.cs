/*
 * Popup that takes a seven-digit PIN from the clipboard and sends it through scr_accounts, with
 * buttons to paste, confirm, cancel and open the URL set by SetTwitterUrl. From the send until the
 * callback arrives, doingConfirm locks the paste, confirm and cancel buttons. The callback closes
 * the popup through the menu handler whether or not the send succeeded.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class scr_menuTwitterPopUp : scr_baseMenuPanel {
    #region VARIABLES
    public scr_button buttonPaste;
    public scr_button buttonConfirm;
    public scr_button buttonCancel;
    public scr_button buttonWebsite;
    public Text pinText;

    private bool doingConfirm;
    private string pin = string.Empty;
    private string url = string.Empty;
    #endregion
    #region START CALLS
    public void SetTwitterUrl(string twitterUrl) {
        url = twitterUrl;
    }

    protected override void Initialize() {
        base.Initialize();
        buttonPaste.pressedEvent.AddListener(OnButtonPastePressed);
        buttonConfirm.pressedEvent.AddListener(OnButtonConfirmPressed);
        buttonCancel.pressedEvent.AddListener(OnButtonCancelPressed);
        buttonWebsite.pressedEvent.AddListener(OpenWebsite);
    }

    public override void Activate() {
        base.Activate();
        // Seven dashes fill the display until a PIN is pasted.
        pinText.text = "- - - - - - -";
        doingConfirm = false;
    }

    public override void Deactivate() {
        base.Deactivate();
    }

    private void OpenWebsite() {
        menuHandler.PlaySoundClick();
        Application.OpenURL(url);
    }
    #endregion
    #region BUTTONS
    private void OnButtonPastePressed() {
        if (!isActive || doingConfirm) { return; }
        // get pin from clipboard
        pin = Regex.Replace(GUIUtility.systemCopyBuffer, "[^\\d]", string.Empty);
        string filler = string.Empty;
        if (pin.Length > 7) {
            pin = pin.Remove(7);
        } else if (pin.Length <= 7) {
            for (int i = pin.Length; i < 7; i++) {
                filler += " -";
            }
        }
        // Set Display pin
        pinText.text = pin + filler;
        menuHandler.PlaySoundClick();
    }

    private void OnButtonConfirmPressed() {
        if (!isActive || doingConfirm) { return; }
        doingConfirm = true;
        // The stored digits are sent, not the padded display text.
        scr_accounts.Instance.DoSendPinToTwitter(pin, ConfirmCallBack);
        menuHandler.PlaySoundClick();
    }

    private void ConfirmCallBack(bool success, string error) {
        // The lock is released before closing, so the popup works again when it is next opened.
        doingConfirm = false;
        menuHandler.DeactivateTwitterPopUp();
    }

    private void OnButtonCancelPressed() {
        if (!isActive || doingConfirm) { return; }
        menuHandler.PlaySoundCancel();
        menuHandler.DeactivateTwitterPopUp();
    }
    #endregion
}
