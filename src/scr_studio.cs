/*
 * Runs the puppet studio, and SetUpStudio must be called first. It finds the camera rig, dressing
 * locker and control handler, wires the menu button, then starts a coroutine. That coroutine hides
 * the HUD, closes the gallery and inventory, selects master 2, opens the curtains and brings the
 * HUD back. Menu, curtain, clear and screenshot actions are ignored while IsBusy is true. The
 * screenshot coroutine locks inventory input, passes a stage render to the gallery, waits until
 * the gallery is done, and then restores input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_studio : MonoBehaviour {

	public scr_button btnMenu;
    public scr_buttonCurtain curtainButton;
    public OVRScreenFade fadeOutside;
    public Animator stageDoor;
    public Animator[] curtains;
    public Transform[] handAndControlMeshes;
    public scr_buttonGroup[] inventoryButtons;
    public scr_shareScreenshotHandler stageScreenshotCamera;
    public scr_shareScreenshotHandler saveScreenshotCamera;
    public scr_studioGallery studioGallery;
    public scr_loadingSphere loadingSphere;
    public scr_button[] hudButtons;

    /// <summary>
    /// Taken from the camera rig in SetUpStudio.
    /// </summary>
    OVRScreenFade fadeInside;
    scr_controlHandler controlHandler;
    scr_dressingLocker dresswall;
    scr_puppetMasterRig cameraRig;
    scr_exitPrompt exitPrompt;
    bool goingToMenu;
    /// <summary>
    /// True for the whole screenshot coroutine, which makes IsBusy true.
    /// </summary>
    bool isTakingScreenshot;
    /// <summary>
    /// Changed only by OpenCurtains and CloseCurtains; ToggleCurtains reads it to choose a
    /// direction.
    /// </summary>
    bool curtainsOpen;

    void Start () {

    }

    public void SetUpStudio()
    {
        // If no rig exists, FindObjectOfType returns null and the next line throws.
        cameraRig = FindObjectOfType<scr_puppetMasterRig>();
        fadeInside = cameraRig.screenFade;

        dresswall = FindObjectOfType<scr_dressingLocker>();
        controlHandler = FindObjectOfType<scr_controlHandler>();

        // Each call to SetUpStudio adds another subscription, so call it once.
        btnMenu.onPressed += BackToMenuPressed;

        StartCoroutine(DoSetUp());
    }

    //Inside camera rig moves towards studio after a few seconds, move the fade object along else you'd see the edge
    void DoIntroCameraMovement()
    {
        float d = 0.9f;
        iTween.MoveFrom(fadeOutside.gameObject, iTween.Hash("position", new Vector3(0, -0.44f, -0.25f), "time", 1.5f, "delay", d, "easetype", iTween.EaseType.easeInOutSine));
    }

    System.Collections.IEnumerator DoSetUp()
    {
        // The buttons are disabled and scaled to zero before anything else, so they cannot be
        // pressed during setup.
        HideHudButtons();
        
        yield return new WaitForEndOfFrame();

        scr_soundhandlerMP.Instance.snapAct.TransitionTo(0.5f);
        studioGallery.gameObject.SetActive(false);
        yield return null;
       
        //Make sure the subinventories are closed initially
        scr_inventory.Instance.HideActiveInventory();
        yield return new WaitForSeconds(0.05f);

        //Set up dresswall (sets a mask as the 'master'
        dresswall.ChangeMaster(2, false);

        //Open curtains
        OpenCurtains();
        // The curtains get one second before the inventory is shown again.
        yield return new WaitForSeconds(1f);

        scr_inventory.Instance.ShowActiveInventory();

        ShowHudButtons();
        yield return new WaitForSeconds(0.25f);
        // Input returns 0.25 s into the 0.3 s scale-in. The whole setup takes about 1.3 s plus two
        // frames.
        EnableHudButtons();
    }

    public void DisableHudButtons()
    {
        // Only the components are disabled; the buttons keep their scale and stay visible.
        for (int a = 0; a < hudButtons.Length; a++)
        {
            hudButtons[a].enabled = false;
        }
    }

    public void EnableHudButtons()
    {
        for (int a = 0; a < hudButtons.Length; a++)
        {
            hudButtons[a].enabled = true;
        }
    }

    public void HideHudButtons()
    {
        for (int a = 0; a < hudButtons.Length; a++)
        {
            hudButtons[a].enabled = false;
            // Each button's parent, not the button itself, is tweened to zero scale over 0.3 s.
            iTween.ScaleTo(hudButtons[a].transform.parent.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        }
    }

    public void ShowHudButtons()
    {
        for (int a = 0; a < hudButtons.Length; a++)
        {
            // The parents return to unit scale, but the buttons stay disabled until
            // EnableHudButtons runs.
            iTween.ScaleTo(hudButtons[a].transform.parent.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutSine));
        }
    }

    void BackToMenuPressed(scr_button button)
    {
        // Once past this check, the HUD stays disabled until the prompt is answered No.
        if (IsBusy()) return;
        scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
        DisableHudButtons();

        if (exitPrompt == null)
        {
            // The prompt is loaded from Resources on the first press only and reused after that.
            // It spawns at (999, 999, 999), and Activate receives its display position and
            // rotation.
            scr_exitPrompt prefab = Resources.Load<scr_exitPrompt>("ExitPrompt");
            exitPrompt = Instantiate(prefab, new Vector3(999, 999, 999), Quaternion.identity);
        }
        exitPrompt.Activate(new Vector3(0, -0.414f, 4.325f), new Vector3(0, -180, 0), ExitPromptYes, ExitPromptNo);
    }

    void ExitPromptYes()
    {
        // The loading sphere follows the camera rig and uses its fade, and it is given the scene
        // name "s_menu". The HUD is not re-enabled on this path.
        loadingSphere.SetUp(cameraRig.transform, cameraRig.screenFade);
        loadingSphere.Initialize("s_menu");
    }

    void ExitPromptOutsideFaded()
    {
       
    }

    void ExitPromptNo()
    {
        EnableHudButtons();
    }
    

    public void CloseStageDoors()
    {
    }

    public void OpenStageDoors()
    {
    }

    public void CloseCurtains()
    {
       scr_soundhandlerMP.Instance.sndCurtainDown.Play();
       for (int a = 0; a < curtains.Length; a++)
       {
            // Every curtain animator receives the same trigger.
            curtains[a].SetTrigger("close");
        }
       curtainsOpen = false;
    }

    public void OpenCurtains()
    {
        scr_soundhandlerMP.Instance.sndCurtainUp.Play();
        for (int a = 0; a < curtains.Length; a++)
        {
            curtains[a].SetTrigger("open");
        }
        curtainsOpen = true;
    }

    public void ToggleCurtains()
    {
        // The direction comes from curtainsOpen, not from the animators, so it matches the last
        // Open or Close call.
        if (IsBusy()) return;
        scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
        if (curtainsOpen)
        {
            CloseCurtains();
            curtainButton.SetOpen();
        }
        else
        {
            OpenCurtains();
            curtainButton.SetClosed();
        }
    }

    

    public void ClearPuppets()
    {
        // Ignored while busy, like the other HUD actions.
        if (IsBusy()) return;
        scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
        scr_inventory.Instance.ClearAllPuppets(true);
    }

    public scr_puppetMasterRig GetPuppetMasterRig()
    {
        // Null until SetUpStudio has run.
        return cameraRig;
    }

    public void HideHands()
    {
        for (int a = 0; a < handAndControlMeshes.Length; a++)
        {
            // Moves each mesh and all its children to layer 12; ShowHands moves them to layer 15.
            scr_cbUtility.SetLayerRecursively(handAndControlMeshes[a].gameObject, 12);
        }
    }

    public void ShowHands()
    {
        for(int a=0; a< handAndControlMeshes.Length; a++)
        {
            scr_cbUtility.SetLayerRecursively(handAndControlMeshes[a].gameObject, 15);
        }
    }

    public void TakeScreenshot()
    {
        // isTakingScreenshot is set before the coroutine first yields, so a second call in the
        // same frame is already refused.
        if (IsBusy()) return;

        scr_soundhandlerMP.Instance.sndCamera.Play();
        StartCoroutine(DoTakeScreenshot());
    }

    IEnumerator DoTakeScreenshot()
    {
        isTakingScreenshot = true;
        DisableInventoryButtons();
        scr_inventory.Instance.DisableInventory();
        controlHandler.SetPuppetHighlighting(false);

        //Render stage to texture
        Texture2D stagePhoto = stageScreenshotCamera.GetPhoto(1024, 1024);

        //Display stage in front of the users face
        studioGallery.gameObject.SetActive(true);
        // The gallery receives the photo and the save camera, and the loop checks IsDone once per
        // frame.
        studioGallery.Activate(stagePhoto, saveScreenshotCamera);
        while(!studioGallery.IsDone()) yield return null;

        //Once done, hide stage and re-enable puppet highlighting
        studioGallery.Deactivate();
        controlHandler.SetPuppetHighlighting(true);

        // The inventory and its buttons return 0.6 s after the gallery closes, and IsBusy clears
        // only after that.
        yield return new WaitForSeconds(0.6f);
        scr_inventory.Instance.ActivateInventory();
        EnableInventoryButtons();
        isTakingScreenshot = false;
    }

    bool IsBusy()
    {
        return goingToMenu || isTakingScreenshot;
    }

    public void DisableInventoryButtons()
    {
        for (int a = 0; a < inventoryButtons.Length; a++)
        {
            inventoryButtons[a].DisableGroup();
        }
    }

    public void EnableInventoryButtons()
    {
        for (int a = 0; a < inventoryButtons.Length; a++)
        {
            inventoryButtons[a].EnableGroup();
        }
    }
}
