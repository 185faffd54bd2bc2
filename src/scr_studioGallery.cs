/*
 * Drives a photo-gallery panel that appears after a screenshot is taken: Activate stores the
 * texture, shows it on two polaroids and animates the panel in, and Deactivate animates it out and
 * hides the GameObject. While the panel is open, the player can edit a caption on a virtual
 * keyboard, save a captioned JPG to disk, post it as a tweet, or press Back, which only raises the
 * IsDone flag. The flags isActive, isTyping, isSharing, isDone and transitioning are shared by the
 * coroutines, and IsBusy reads them so that only one action runs at a time. Button enabled flags
 * are cleared during each animation or action and set again when it ends.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Weelco.VRKeyboard;

public class scr_studioGallery : MonoBehaviour
{
    /// <summary>
    /// Maximum caption length; further letter keys are dropped once photoText reaches it, though
    /// they still mark the caption as typed.
    /// </summary>
    public int textLimit = 55;
    public Text canvasText;
    public Text outsideText;
    public scr_polaroidPhoto photo;
    public scr_polaroidPhoto outsidePhoto;
    public scr_button buttonShare;
    public scr_button buttonSave;
    public scr_button buttonBack;
    public scr_button buttonEdit;
    public scr_tweenCanvasElement notificationPosting;
    public scr_tweenCanvasElement notificationSuccess;
    public scr_tweenCanvasElement notificationFailed;
    public scr_tweenCanvasElement notificationImageSaved;
    public scr_tweenCanvasElement notificationImageFailed;
    
    private scr_controlHandler controlHandler;
    private scr_VirtualKeyboard keyboard;
    private scr_shareScreenshotHandler shareCamera;
    /// <summary>
    /// Screenshot passed to Activate, reused by both the save and the tweet paths.
    /// </summary>
    private Texture2D photoTexture;
    /// <summary>
    /// startText and startingHaveType snapshot the caption state when the keyboard opens so that
    /// CANCEL can restore it.
    /// </summary>
    private string photoText = string.Empty;
    private string startText = string.Empty;
    private bool isSharing;
    private bool isTyping;
    private bool isDone;
    private bool isActive;
    /// <summary>
    /// True once any letter key is pressed; until then the default caption text is used for
    /// display, file names and tweets.
    /// </summary>
    private bool haveTyped;
    private bool startingHaveType;
    /// <summary>
    /// Set only while TransitionIn or TransitionOut is running; IsBusy checks it so presses during
    /// the animation are ignored.
    /// </summary>
    private bool transitioning;
    
    void Start()
    {
        // FindObjectOfType returns the first active instance, so the scene is expected to hold one
        // control handler and one keyboard.
        controlHandler = FindObjectOfType<scr_controlHandler>();
        keyboard = FindObjectOfType<scr_VirtualKeyboard>();
        
        buttonSave.onHoverEnter += OnButtonHoverEnter;
        buttonBack.onHoverEnter += OnButtonHoverEnter;
        buttonEdit.onHoverEnter += OnButtonHoverEnter;
        
        buttonSave.onHoverLeave += OnButtonHoverLeave;
        buttonBack.onHoverLeave += OnButtonHoverLeave;
        buttonEdit.onHoverLeave += OnButtonHoverLeave;
        
        buttonSave.onPressed += OnSavePressed;
        buttonBack.onPressed += OnBackPressed;
        buttonEdit.onPressed += OnEditPressed;

        // Share handlers are attached only when an account is logged in; otherwise the button is
        // tinted grey and pressing it does nothing, although the transitions still show and enable
        // it.
        bool twitterLoggedIn = scr_accounts.Instance.GotTwitter();
        if (twitterLoggedIn)
        {
            buttonShare.onPressed += OnSharePressed;
            buttonShare.onHoverEnter += OnButtonHoverEnter;
            buttonShare.onHoverLeave += OnButtonHoverLeave;
        }
        else
        {
            SpriteRenderer rend = buttonShare.GetComponent<SpriteRenderer>();
            if(rend != null)
            {
                rend.color = new Color(0.5f, 0.5f, 0.5f);
            }
        }
    }

    public void Activate(Texture2D screenshot, scr_shareScreenshotHandler shareCam)
    {
        // A second Activate while open is ignored, so the current screenshot and caption are not
        // replaced mid-session.
        if (isActive)
        {
            return;
        }
        
        // Pick-up stays disabled for as long as the panel is open; Deactivate enables it again.
        controlHandler.DisablePickUp();
        shareCamera = shareCam;
        // Clears the caption text, but not the text shown in canvasText and outsideText.
        photoText = string.Empty;
        photoTexture = screenshot;
        photo.SetUp("Puppet Fever", photoTexture, true, false);
        outsidePhoto.SetUp("Puppet Fever", photoTexture, true, false);
        isDone = false;
        isSharing = false;
        isTyping = false;
        haveTyped = false;
        transitioning = false;
        isActive = true;
        StartCoroutine(TransitionIn());
    }

    /// <summary>
    /// Hides and disables all four buttons, pops the photos in, then shows and pops in the buttons,
    /// about 0.7 seconds in total.
    /// </summary>
    IEnumerator TransitionIn()
    {
        transitioning = true;
        buttonBack.enabled = false;
        buttonSave.enabled = false;
        buttonEdit.enabled = false;
        buttonShare.enabled = false;
        buttonBack.gameObject.SetActive(false);
        buttonSave.gameObject.SetActive(false);
        buttonEdit.gameObject.SetActive(false);
        buttonShare.gameObject.SetActive(false);
        
        // iTween MoveFrom starts the object at the given value and animates it back to its current
        // position, so the photo rises 0.1 units into place.
        float y = photo.transform.position.y;
        y -= 0.1f;
        
        iTween.MoveFrom(photo.gameObject, iTween.Hash("y", y,"time", 0.2f, "delay", 0.1f, "easetype", iTween.EaseType.easeOutSine));
        iTween.ScaleFrom(photo.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));

        y = outsidePhoto.transform.position.y;
        y -= 0.1f;
        
        iTween.MoveFrom(outsidePhoto.gameObject, iTween.Hash("y", y,"time", 0.2f, "delay", 0.1f, "easetype", iTween.EaseType.easeOutSine));
        iTween.ScaleFrom(outsidePhoto.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        
        // The 0.4 seconds cover the longest photo tween: a 0.3-second scale, or a 0.1-second delay
        // plus a 0.2-second move.
        yield return new WaitForSeconds(0.4f);
        
        buttonBack.gameObject.SetActive(true);
        buttonSave.gameObject.SetActive(true);
        buttonEdit.gameObject.SetActive(true);
        buttonShare.gameObject.SetActive(true);

        // A random delay of 0 to 0.1 seconds per button staggers the pop-in.
        iTween.ScaleFrom(buttonBack.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.1f), "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleFrom(buttonSave.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.1f), "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleFrom(buttonEdit.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.1f), "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleFrom(buttonShare.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.1f), "easetype", iTween.EaseType.easeOutBack));

        yield return new WaitForSeconds(0.3f);
        
        transitioning = false;
        buttonBack.enabled = true;
        buttonSave.enabled = true;
        buttonEdit.enabled = true;
        buttonShare.enabled = true;
        
    }

    /// <summary>
    /// Shrinks the buttons, then the photos, to zero, then restores their resting scales before
    /// deactivating the GameObject.
    /// </summary>
    IEnumerator TransitionOut()
    {
        transitioning = true;
        buttonBack.enabled = false;
        buttonSave.enabled = false;
        buttonEdit.enabled = false;
        buttonShare.enabled = false;
        
        iTween.ScaleTo(buttonBack.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.1f), "easetype", iTween.EaseType.easeInBack));
        iTween.ScaleTo(buttonSave.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.1f), "easetype", iTween.EaseType.easeInBack));
        iTween.ScaleTo(buttonEdit.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.1f), "easetype", iTween.EaseType.easeInBack));
        iTween.ScaleTo(buttonShare.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "delay", UnityEngine.Random.Range(0f, 0.1f), "easetype", iTween.EaseType.easeInBack));
        
        yield return new WaitForSeconds(0.2f);
        
        iTween.ScaleTo(photo.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        iTween.ScaleTo(outsidePhoto.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        
        yield return new WaitForSeconds(0.3f);
        
        transitioning = false;
        // The resting scales must be put back because TransitionIn's ScaleFrom animates from zero
        // to the current scale; left at zero, the next opening would animate from zero to zero and
        // stay invisible.
        buttonBack.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        buttonSave.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        buttonEdit.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        buttonShare.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        photo.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        outsidePhoto.transform.localScale = new Vector3(2.5f, 2.5f, 1f);
        gameObject.SetActive(false);
    }

    public void Deactivate()
    {
        // Closing is refused while typing or sharing. This also keeps the GameObject active until
        // a pending tweet callback has started its coroutine.
        if (!isActive || isSharing || isTyping)
        {
            return;
        }
        
        isActive = false;
        controlHandler.EnablePickUp();
        StartCoroutine(TransitionOut());
    }

    /// <summary>
    /// Idle scale that HideKeyboard restores the buttons to. It matches the hard-coded 1.2 used by
    /// the hover and transition code.
    /// </summary>
    public Vector3 buttonIdleScale = new Vector3(1.2f, 1.2f, 1f);

    void OnButtonHoverEnter(scr_button button)
    {
        // Hover enlarges a button from 1.2 to 1.3 and leaving sets it back to 1.2, so a change to
        // buttonIdleScale is not picked up here.
        button.transform.localScale = new Vector3(1.3f, 1.3f, 1f);    
    }
    
    void OnButtonHoverLeave(scr_button button)
    {
        button.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
    }

    /// <summary>
    /// Each press handler first checks IsBusy, because the buttons' enabled flags alone do not
    /// cover every busy state.
    /// </summary>
    void OnSharePressed(scr_button button)
    {
        if (IsBusy())
            return;

        scr_soundhandlerMP.Instance.sndInterfaceTwitter.Play();
        TweetPhoto();
    }

    void OnSavePressed(scr_button button)
    {
        if (IsBusy())
            return;
        
        // Saving sets no busy flag, so disabling the buttons is what separates it from other
        // presses until DoSaveImageFeedback enables them again.
        DisableAllButtons();
        
        scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
        
        bool success = SavePhotoLocal();
        StartCoroutine(DoSaveImageFeedback(success));
    }

    void OnBackPressed(scr_button button)
    {
        if (IsBusy())
            return;
        
        scr_soundhandlerMP.Instance.sndInterfaceCancel.Play();
        // Back only raises the flag returned by IsDone; it does not call Deactivate itself.
        isDone = true;
    }
    
    void OnEditPressed(scr_button button)
    {
        if (IsBusy())
            return;
        
        scr_soundhandlerMP.Instance.sndInterfaceClick.Play();

        // isTyping is set before the coroutine starts and is cleared only at the end of
        // HideKeyboard, which blocks IsBusy and Deactivate for the whole keyboard session.
        isTyping = true;
        StartCoroutine(ShowKeyboard());
    }

    IEnumerator ShowKeyboard()
    {
        DisableAllButtons();

        startText = photoText;
        startingHaveType = haveTyped;
        
        iTween.ScaleTo(buttonShare.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "easetype", iTween.EaseType.easeInBack));
        iTween.ScaleTo(buttonSave.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "easetype", iTween.EaseType.easeInBack));
        iTween.ScaleTo(buttonEdit.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "easetype", iTween.EaseType.easeInBack));
        // After 0.2 seconds of shrinking the buttons, the keyboard opens, and after another 0.5
        // seconds it accepts input and sends key values to ProcessKeyboard.
        iTween.ScaleTo(buttonBack.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
        
        yield return new WaitForSeconds(0.2f);
        VRKeyboardPuppetFever currentKeyboard = keyboard.ActivateKeyboard(new Vector3(0f, -0.8f, 4.1f), Vector3.zero, true);

        yield return new WaitForSeconds(0.5f);
        currentKeyboard.canType = true;
        currentKeyboard.OnVRKeyboardBtnClick += ProcessKeyboard;
    }

    IEnumerator HideKeyboard()
    {
        VRKeyboardPuppetFever currentKeyboard = keyboard.GetCurrentKeyboard();
        if (currentKeyboard != null)
        {
            // The handler is removed before the keyboard goes away, so later key events no longer
            // edit this caption.
            currentKeyboard.OnVRKeyboardBtnClick -= ProcessKeyboard;
        }
        
        keyboard.RemoveCurrentKeyboard(true);
        
        // Waits 0.4 seconds for the keyboard to leave, then spends 0.2 seconds growing the buttons
        // back before enabling them.
        yield return new WaitForSeconds(0.4f);
        
        iTween.ScaleTo(buttonShare.gameObject, iTween.Hash("scale", buttonIdleScale, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleTo(buttonSave.gameObject, iTween.Hash("scale", buttonIdleScale, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleTo(buttonEdit.gameObject, iTween.Hash("scale", buttonIdleScale, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleTo(buttonBack.gameObject, iTween.Hash("scale", buttonIdleScale, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
        
        
        yield return new WaitForSeconds(0.2f);
        
        EnableAllButtons();
        isTyping = false;
    }

    /// <summary>
    /// Handles the special keys BACK, ENTER and CANCEL and treats any other value as text to
    /// append. Example: the caption is "Hi" when the keyboard opens, typing "!" makes it "Hi!", and
    /// CANCEL restores "Hi" because startingHaveType was true.
    /// </summary>
    void ProcessKeyboard(string value)
    {
        if (value == "BACK")
        {
            // BACK on an empty caption does nothing, and because it leaves haveTyped unchanged, an
            // untyped caption keeps showing the default text.
            if (photoText.Length > 0)
            {
                photoText = photoText.Remove(photoText.Length - 1, 1);
            }
        }
        else if (value == "ENTER")
        {
            StartCoroutine(HideKeyboard());
        }
        else if (value == "CANCEL")
        {
            // If nothing had been typed before this edit began, cancelling restores the default
            // caption text; otherwise the caption snapshot taken in ShowKeyboard is restored.
            haveTyped = startingHaveType;
            if (!haveTyped)
            {
                outsideText.text = canvasText.text = "Puppet Fever";
                photoText = string.Empty;
            }
            else
            {
                photoText = startText;
            }
            StartCoroutine(HideKeyboard());
        }
        else
        {
            if (photoText.Length < textLimit)
            {
                photoText += value;
            }
            haveTyped = true;
        }

        // Once anything has been typed, both text fields follow photoText exactly, even when it
        // has been erased down to nothing.
        if (haveTyped)
        {
            outsideText.text = canvasText.text = photoText;
        }
    }

    /// <summary>
    /// Returns false if any step throws, for example directory creation or the file write, and true
    /// only after the JPG has been written.
    /// </summary>
    bool SavePhotoLocal()
    {
        try
        {
            string photoName = photoText;
            // The default name is used only when nothing has been typed and the caption is empty.
            if (!haveTyped && string.IsNullOrEmpty(photoText))
            {
                photoName = "Puppet Fever";
            }
            
            var saveLocation = SaveGameLocation.getSaveGameDirectory() + "/Puppet Fever/Screenshots/";
            Texture2D writePhoto = shareCamera.GetSavePhoto(photoName, photoTexture, true, false);
            // The timestamp keeps repeated saves of the same caption from overwriting each other.
            // The combined name is then passed through MakeStringFilenameSafe.
            string fileName = photoName + " " + System.DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss");
            fileName = scr_cbUtility.MakeStringFilenameSafe(fileName);

            if (!Directory.Exists(saveLocation))
            {
                Directory.CreateDirectory(saveLocation);
            }
            
            File.WriteAllBytes(saveLocation + fileName + ".jpg", writePhoto.EncodeToJPG());
        }
        catch
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Success shows its notice for 0.5 seconds and failure for 1.5 seconds; each then takes 0.5
    /// seconds to shrink plus a 0.6-second wait before both notices are hidden and the buttons are
    /// enabled.
    /// </summary>
    IEnumerator DoSaveImageFeedback(bool success)
    {
        if (success)
        {
            scr_soundhandlerMP.Instance.sndInterfaceSuccess.Play();
            notificationImageSaved.transform.localScale = Vector3.one;
            notificationImageSaved.gameObject.SetActive(true);
            notificationImageSaved.ScaleFrom(Vector3.zero, 0.3f, 0f, iTween.EaseType.easeOutBack);
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            scr_soundhandlerMP.Instance.sndInterfaceError.Play();
            notificationImageFailed.transform.localScale = Vector3.one;
            notificationImageFailed.gameObject.SetActive(true);
            notificationImageFailed.ScaleFrom(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeOutBack);
            yield return new WaitForSeconds(1.5f);
        }

        if (success)
        {
            notificationImageSaved.ScaleTo(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeInBack);
        }
        else
        {
            notificationImageFailed.ScaleTo(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeInBack);
        }

        yield return new WaitForSeconds(0.6f);
        
        notificationImageSaved.gameObject.SetActive(false);
        notificationImageFailed.gameObject.SetActive(false);
        
        EnableAllButtons();
    }
    
    void TweetPhoto()
    {
        // isSharing is set before the post is requested and cleared only at the end of
        // DoTweetCallback, so repeated presses cannot queue a second post.
        if (isSharing) 
            return;
        
        DisableAllButtons();
        
        scr_soundhandlerMP.Instance.sndShowCard.Play();
        
        notificationPosting.transform.localScale = Vector3.one;
        notificationPosting.gameObject.SetActive(true);
        notificationPosting.ScaleFrom(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeOutBack);
        
        string photoName = photoText;
        
        if (!haveTyped && string.IsNullOrEmpty(photoText))
        {
            photoName = "Puppet Fever";
        }
        
        isSharing = true;
        Texture2D writePhoto = shareCamera.GetTweetPhoto(photoName, photoTexture, true, false);
        // TweetCallback receives the result; the posting notification stays on screen until then.
        scr_accounts.Instance.DoPostTweetWithMedia("#PuppetFever #PFStudio", writePhoto, TweetCallback);
    }

    void TweetCallback(bool success, string error)
    {
        StartCoroutine(DoTweetCallback(success));
        Debug.Log("Shared to twitter done: " + success + " " + error);
    }

    /// <summary>
    /// Stops and hides the posting notification, shows success or failure for 1.5 seconds, shrinks
    /// it for 0.5 seconds, waits 0.6 seconds, and then releases isSharing and the buttons.
    /// </summary>
    IEnumerator DoTweetCallback(bool success)
    {
        notificationPosting.Stop();
        notificationPosting.gameObject.SetActive(false);
        if (success)
        {
            scr_soundhandlerMP.Instance.sndInterfaceSuccess.Play();
            notificationSuccess.transform.localScale = Vector3.one;
            notificationSuccess.gameObject.SetActive(true);
            notificationSuccess.ScaleFrom(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeOutBack);
        }
        else
        {
            scr_soundhandlerMP.Instance.sndInterfaceError.Play();
            notificationFailed.transform.localScale = Vector3.one;
            notificationFailed.gameObject.SetActive(true);
            notificationFailed.ScaleFrom(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeOutBack);
        }
              
        yield return new WaitForSeconds(1.5f);
              
        if (success)
        {
            notificationSuccess.ScaleTo(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeInBack);
        }
        else
        {
            notificationFailed.ScaleTo(Vector3.zero, 0.5f, 0f, iTween.EaseType.easeInBack);
        }

        yield return new WaitForSeconds(0.6f);
        
        notificationSuccess.gameObject.SetActive(false);
        notificationFailed.gameObject.SetActive(false);
              
        isSharing = false;        
        EnableAllButtons();
    }

    /// <summary>
    /// Touches only each button's enabled flag; visibility and scale are left to the transition
    /// coroutines.
    /// </summary>
    void DisableAllButtons()
    {
        buttonShare.enabled = false;
        buttonSave.enabled = false;
        buttonEdit.enabled = false;
        buttonBack.enabled = false;
    }

    void EnableAllButtons()
    {
        buttonShare.enabled = true;
        buttonSave.enabled = true;
        buttonEdit.enabled = true;
        buttonBack.enabled = true;
    }
    
    /// <summary>
    /// Reports that Back was pressed. The flag is cleared only by the next Activate.
    /// </summary>
    public bool IsDone()
    {
        return isDone;
    }

    bool IsBusy()
    {
        // Any single condition blocks input: typing, sharing, Back already pressed, panel not
        // open, or an open/close animation in progress.
        return isTyping || isSharing || isDone || !isActive || transitioning;
    }
}
