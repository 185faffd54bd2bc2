/*
 * Runs the headset handover and recenter sequence for the VR player. It parks the player rig at
 * this object's position behind a screen fade, shows one of several instruction panels, and waits
 * for the player to hold an action button for one second or to stand inside a recenter box facing
 * forward. Initialize starts a sequence, and recenterActive blocks a second one from starting.
 * StartWelcome, FadedOut, StartRecenter and StartQuestRecenter each pick a prompt, and Update
 * polls input or head position every frame. Finishing fades out, restores the rig, recenters
 * input, fades back in and fires the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Cyrobex.Multiplayer;

public class scr_recenter : MonoBehaviour
{
    /// <summary>
    /// Seconds the button must be held to confirm; bar fill and charge pitch both scale from it, so
    /// 0.5 s held gives a half bar and pitch 1.5.
    /// </summary>
    const float maxTime = 1f;
    public scr_lerpToTarget headFollowObject;
    public GameObject welcomeInstructions, recenterInstruction, removeHeadsetInstruction, intermissionInstructions, questRecenterInstructions;
    public Transform sphere;
    public Transform nameCardAnchor;
    public Material controllerButtonRed, controllerButtonGreen, controllerButtonGray;
    public Animator[] controllerAnimators;
    public Animator welcomeAnimator, switchAnimator;

    public Transform chatPosition;

    public BoxCollider recenterArea;

    [Header("Switch Player")]
    public Image switchTimeBar;
    public Text switchNameText;
    public RectTransform switchTimerObject;
    public GameObject switchControllerMeshParent;
    public MeshRenderer[] switchTriggerOculus;
    public MeshRenderer[] switchTriggerVive;
    public MeshRenderer[] switchTriggerMR;
    public GameObject switchOculusControllers, switchViveControllers;

    [Header("Welcome")]
    public Image welcomeTimeBar;
    public RectTransform welcomeTimerObject;
    public GameObject welcomeControllerMeshParent;
    public MeshRenderer[] welcomeTriggerOculus;
    public MeshRenderer[] welcomeTriggerVive;
    public MeshRenderer[] welcomeTriggerMR;
    public GameObject welcomeOculusControllers, welcomeViveControllers;

    public AudioSource sfx_charge, sfx_done;

    /// <summary>
    /// Working references pointed at either the welcome set or the switch set by StartWelcome or
    /// StartRecenter, so DoWaitForInput drives whichever prompt is showing.
    /// </summary>
    Image timeBar;
    RectTransform timerObject;
    GameObject controllerMeshParent;
    MeshRenderer[] triggerOculus, triggerVive, triggerMR;

    public scr_controller controller_left, controller_right;

    scr_multiplayer multiplayer;
    OVRScreenFade vrFade;
    public event System.Action OnRecenterPressedDone;
    Transform player;
    Transform nameCard;

    Material welcomeTimerMaterial;
    scr_dressingLocker dressingLocker;

    scr_puppetMasterRig puppetMasterRig;

    scr_followHand[] hands;

    string nextPlayerName = string.Empty;

    float currentTimer;

    Vector3 timerStartScale = Vector3.zero,
            preFadeRotation = Vector3.zero,
            switchTimerStartScale = Vector3.zero,
            welcomeTimerStartScale = Vector3.zero;

    /// <summary>
    /// waitingForInput gates DoWaitForInput; recenterActive makes Initialize ignore calls until
    /// EndFadeIn or HidePrompts clears it; releasedInputOnce keeps a press held from before the
    /// prompt from counting toward the hold.
    /// </summary>
    bool waitingForInput, 
         followHead, 
         recenterActive = false, 
         previouslyPressed, 
         setupMaterials = false, 
         shouldDoFading = false,
         releasedInputOnce = false;
    
    void Start() {
        SetUp();

        multiplayer = FindObjectOfType<scr_multiplayer>();
    }

    /// <summary>
    /// Start and Initialize both call this, and the setupMaterials flag makes later calls return at
    /// once. Start scales are captured here so the intermission panel can be restored after
    /// DoHideIntermission shrinks it to zero.
    /// </summary>
    void SetUp() {
        if (setupMaterials)
            return;
        
        hands = FindObjectsOfType<scr_followHand>();
        switchTimerStartScale = switchTimerObject.localScale;
        welcomeTimerMaterial = welcomeTimeBar.material;
        welcomeTimerStartScale = welcomeTimerObject.localScale;

        if (intermissionInstructions != null)
            intermissionStartScale = intermissionInstructions.transform.localScale;

        if(questRecenterInstructions != null)
            recenterStartScale = questRecenterInstructions.transform.localScale;

        dressingLocker = FindObjectOfType<scr_dressingLocker>();
        setupMaterials = true;

        // The charge sound starts at base pitch here; DoWaitForInput later changes only its pitch
        // and volume.
        sfx_charge.pitch = 1;
        sfx_charge.Play();
    }

    System.Action startFadeOutCallback, recenteredCallback;
    /// <summary>
    /// Does nothing while a sequence is active. isStartUp shows the welcome hold prompt without
    /// fading; otherwise the rig moves behind a fade when shouldFade is true, or at once.
    /// finishedRecenter runs after the final fade-in, and fadeOutStart runs once when the closing
    /// fade begins.
    /// </summary>
    public void Initialize(Transform vrPlayer, OVRScreenFade fade, bool isStartUp, string nextPlayerName, bool shouldFade, System.Action finishedRecenter, System.Action fadeOutStart = null)
    {
        if (recenterActive)
            return;

        shouldDoFading = shouldFade;
        SetUp();
        this.nextPlayerName = nextPlayerName;
        this.recenteredCallback = finishedRecenter;
        this.startFadeOutCallback = fadeOutStart;

        recenterActive = true;
        player = vrPlayer;
        puppetMasterRig = player.GetComponent<scr_puppetMasterRig>();
        // EndFadedOut moves the rig back to this saved position.
        if(shouldFade)
            preFadePosition = player.position;
        vrFade = fade;
        if (isStartUp)
        {
            StartWelcome();
        }
        else if(shouldDoFading)
		{
            scr_soundhandlerMP.Instance.Intermission();
            vrFade.StartFadeOut(FadedOut);
        }
		else
		{
            FadedOut();
        }
    }

    void Update()
    {
        if (waitingForInput)
        {
            DoWaitForInput();
        }

        // Used by the Quest path, where the player walks into recenterArea instead of holding a
        // button.
        if (checkForRecenteredPosition)
            CheckForRecenterPosition();
    }

    bool checkForRecenteredPosition = false;
    /// <summary>
    /// Once the player is centered, polling stops and the closing fade starts; the fade-start
    /// callback is cleared after use so it fires once per sequence.
    /// </summary>
    void CheckForRecenterPosition()
    {
        if (PlayerIsCentered())
        {
            checkForRecenteredPosition = false;

            questRecenterInstructions.SetActive(false);
            vrFade.StartFadeOut(EndFadedOut);

            if (startFadeOutCallback != null)
            {
                startFadeOutCallback();
                startFadeOutCallback = null;
            }
        }
    }

    Vector3 preFadePosition;
    void DoWaitForInput()
    {
        if (waitingForInput)
        {
            // A press held from before the prompt appeared must be let go first; until both
            // buttons are up the method returns early and the bar keeps its value.
            if (!releasedInputOnce) 
            {
                if (scr_input.GetActionButton(Hand.LEFT) == false && scr_input.GetActionButton(Hand.RIGHT) == false) 
                {
                    releasedInputOnce = true;
                }
                else
                {
                    return;
                }
            }

            if (scr_input.GetActionButton(Hand.LEFT) || scr_input.GetActionButton(Hand.RIGHT))
            {
                // On the first frame of a press the controller model pops to 110 percent, and the
                // charge sound is made audible again after a release muted it.
                if (previouslyPressed == false)
                {
                    sfx_charge.volume = 0.25f;
                    iTween.Stop(controllerMeshParent);
                    iTween.ScaleTo(controllerMeshParent, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1.1f), "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
                    previouslyPressed = true;
                }

                // Charging adds frame time capped at maxTime; pitch follows 1 + timer, clamped
                // between 1 and 2.
                currentTimer = Mathf.Min(currentTimer + Time.deltaTime, maxTime);
                sfx_charge.pitch = 1.0f + currentTimer;

                if (sfx_charge.pitch > 2)
                    sfx_charge.pitch = 2;

                if (sfx_charge.pitch <= 1)
                    sfx_charge.pitch = 1;

                // Completion clears waitingForInput so this block runs once, plays both prompt
                // exit animations, and fades out into EndFadedOut.
                if (currentTimer >= maxTime)
                {
                    sfx_done.Play();
                    sfx_charge.Stop();
                    waitingForInput = false;
                    welcomeAnimator.Play("recenter_welcome_exit");
                    switchAnimator.Play("swapExit");
                    vrFade.StartFadeOut(EndFadedOut);

                    if (startFadeOutCallback != null)
                    {
                        startFadeOutCallback();
                        startFadeOutCallback = null;
                    }
                }
            }
            else
            {
                if (previouslyPressed)
                {
                    iTween.Stop(controllerMeshParent);
                    iTween.ScaleTo(controllerMeshParent, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.1f, "easetype", iTween.EaseType.linear));
                    previouslyPressed = false;
                }

                // Releasing drains the timer 1.5 times faster than holding fills it, so a bar at
                // 0.5 empties in about 0.33 s.
                currentTimer = Mathf.Max(currentTimer - Time.deltaTime * 1.5f, 0);
                sfx_charge.pitch = 1.0f + currentTimer;

                // The tone is muted once the timer is at or below 0.05.
                if (sfx_charge.pitch <= 1.05f)
                {
                    sfx_charge.volume = 0;
                }
            }
            // The bar mirrors the timer on every waiting frame, both while charging and while
            // draining.
            float barPercentage = currentTimer / maxTime;

            timeBar.fillAmount = barPercentage;
        }
    }

    void ScaleTimer(Vector3 scale)
    {
        timerObject.localScale = scale;
    }

    /// <summary>
    /// Runs after the camera has moved for the frame, so the sphere sits on the current head
    /// position while followHead is set.
    /// </summary>
    void LateUpdate()
    {
        if (followHead)
        {
            sphere.position = Camera.main.transform.position;
        }
    }

    /// <summary>
    /// Fade-out target for sequences that are not startup. It moves the rig onto this object,
    /// starts head following and hides the body. It shows the intermission panel for INTERMISSION
    /// or END turns and the give-headset panel otherwise.
    /// </summary>
    void FadedOut()
    {
        player.position = transform.position;
        followHead = true;
        
        headFollowObject.active = true;

        sphere.localPosition = Vector3.zero;

        if(shouldDoFading)
            vrFade.StartFadeIn();
        dressingLocker.HideBody();

        var type = multiplayer.GetCurrentTurnType();
        if (type == TurnTypes.INTERMISSION || type == TurnTypes.END)
            StartIntermission();
        else
            StartRemoveHeadset();
    }

    /// <summary>
    /// Closing step: returns the rig to the saved position, stops head following and parks the
    /// follow object 2 units up. It shows the body and recenters input while the screen is dark,
    /// then fades in to EndFadeIn.
    /// </summary>
    void EndFadedOut()
    {
        player.position = preFadePosition;
        followHead = false;

        headFollowObject.active = false;
        headFollowObject.transform.localPosition = new Vector3(0, 2, 0);

        sphere.localPosition = Vector3.zero;

        dressingLocker.ShowBody();

        scr_input.Recenter();

        vrFade.StartFadeIn(()=> EndFadeIn());
    }

    /// <summary>
    /// recenterActive stays set while the callback runs, so an Initialize call made from inside it
    /// returns early; afterwards the name card copy made by StartRecenter is destroyed.
    /// </summary>
    void EndFadeIn()
    {
        if (recenteredCallback != null)
            recenteredCallback();

        recenteredCallback = null;
        recenterActive = false;

        if (nameCard != null)
            Destroy(nameCard.gameObject);
        
    }

    void StartIntermission()
    {
        intermissionInstructions.SetActive(true);

        removeHeadsetInstruction.SetActive(false);
        welcomeInstructions.SetActive(false);
        recenterInstruction.SetActive(false);
        questRecenterInstructions.SetActive(false);
        SetHands();
    }

    void StartRemoveHeadset()
    {
        removeHeadsetInstruction.SetActive(true);

        welcomeInstructions.SetActive(false);
        recenterInstruction.SetActive(false);
        intermissionInstructions.SetActive(false);
        questRecenterInstructions.SetActive(false);

        switchNameText.text = "Give the headset to " + nextPlayerName;
        SetHands();
    }

    /// <summary>
    /// Points the working UI references at the welcome set, resets the bar, shows Oculus or Vive
    /// controller models, parks the rig here with head following and colors each trigger red.
    /// previouslyPressed starts true so the first idle frame plays the shrink-back tween.
    /// </summary>
    void StartWelcome()
    {
        waitingForInput = true;
        previouslyPressed = true;

        timeBar = welcomeTimeBar;
        timerObject = welcomeTimerObject;
        controllerMeshParent = welcomeControllerMeshParent;
        timerStartScale = welcomeTimerStartScale;
        triggerOculus = welcomeTriggerOculus;
        triggerVive = welcomeTriggerVive;
        triggerMR = welcomeTriggerMR;

        currentTimer = 0;
        timeBar.fillAmount = 0;

        removeHeadsetInstruction.SetActive(false);
        recenterInstruction.SetActive(false);
        welcomeInstructions.SetActive(true);
        questRecenterInstructions.SetActive(false);

        if (PuppetFeverVR.isOculus)
        {
            welcomeOculusControllers.SetActive(true);
            welcomeViveControllers.SetActive(false);
        }
        else
        {
            welcomeOculusControllers.SetActive(false);
            welcomeViveControllers.SetActive(true);
        }

        player.position = transform.position;
        followHead = true;

        headFollowObject.active = true;

        sphere.localPosition = Vector3.zero;

        SetHands();

        for (int i = 0; i < triggerOculus.Length; i++)
        {
            triggerOculus[i].material = controllerButtonRed;
        }
        for (int i = 0; i < triggerVive.Length; i++)
        {
            triggerVive[i].material = controllerButtonRed;
        }
        for (int i = 0; i < triggerMR.Length; i++)
        {
            triggerMR[i].material = controllerButtonRed;
        }
    }

    /// <summary>
    /// Hold-to-confirm prompt for the handover: shows the switch UI, dresses the locker with the
    /// puppet master's mask and parents a copy of their name card under nameCardAnchor at zero
    /// local offset and rotation. EndFadeIn or HidePrompts destroys that copy.
    /// </summary>
    public void StartRecenter(scr_audiencePlayer puppetMaster)
    {
        waitingForInput = true;
        releasedInputOnce = false;

        timeBar = switchTimeBar;
        timerObject = switchTimerObject;
        controllerMeshParent = switchControllerMeshParent;
        timerStartScale = switchTimerStartScale;

        dressingLocker.ChangeMasterOnly(puppetMaster.GetMaskIndex());

        currentTimer = 0;
        switchTimeBar.fillAmount = 0;

        welcomeInstructions.SetActive(false);
        removeHeadsetInstruction.SetActive(false);
        questRecenterInstructions.SetActive(false);
        recenterInstruction.SetActive(true);

        nameCard = puppetMaster.CreateCopyOfNameCard();
        nameCard.parent = nameCardAnchor.transform;
        nameCard.localEulerAngles = new Vector3(0, 0, 0);
        nameCard.localPosition = new Vector3(0, 0, 0);

        previouslyPressed = false;

        switchControllerMeshParent.transform.localScale = Vector3.one;

        if (PuppetFeverVR.isOculus)
        {
            switchOculusControllers.SetActive(true);
            switchViveControllers.SetActive(false);
        }
        else
        {
            switchOculusControllers.SetActive(false);
            switchViveControllers.SetActive(true);
        }

        switchAnimator.Play("swap");
        SetHands();
    }

    /// <summary>
    /// If the player already stands centered, the closing fade starts at once; otherwise the Quest
    /// panel shows and Update polls CheckForRecenterPosition until the player is centered.
    /// </summary>
    public void StartQuestRecenter(scr_audiencePlayer puppetMaster)
    {
        if (PlayerIsCentered())
        {
            vrFade.StartFadeOut(EndFadedOut);

            if (startFadeOutCallback != null)
            {
                startFadeOutCallback();
                startFadeOutCallback = null;
            }
        }
        else
        {
            recenterInstruction.SetActive(false);
            welcomeInstructions.SetActive(false);
            removeHeadsetInstruction.SetActive(false);
            questRecenterInstructions.SetActive(true);

            checkForRecenteredPosition = true;
        }
    }

	/// <summary>
	/// Stops input polling and head following and parks the sphere and follow object as EndFadedOut
	/// does, but without fading, restoring the rig or clearing recenterActive.
	/// </summary>
	public void AbortRecenter()
	{
        waitingForInput = false;

        followHead = false;

        headFollowObject.active = false;
        headFollowObject.transform.localPosition = new Vector3(0, 2, 0);

        sphere.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Each hand repositions when a prompt appears; hands stays null until SetUp has run.
    /// </summary>
    void SetHands()
    {
        if (hands != null)
        {
            for (int i = 0; i < hands.Length; i++)
            {
                hands[i].SetPosition();
            }
        }
    }

    Vector3 recenterStartScale = Vector3.zero, intermissionStartScale = Vector3.zero;

    /// <summary>
    /// Clears all prompts and the active flag without running recenteredCallback; the intermission
    /// panel is animated out only when it is showing.
    /// </summary>
    public void HidePrompts()
    {
        if (intermissionInstructions.activeInHierarchy)
            StartCoroutine(DoHideIntermission());

        removeHeadsetInstruction.SetActive(false);
        welcomeInstructions.SetActive(false);
        recenterInstruction.SetActive(false);

        recenteredCallback = null;
        recenterActive = false;

        if (nameCard != null)
            Destroy(nameCard.gameObject);
    }

    /// <summary>
    /// Waits 0.42 s, just past the 0.4 s shrink tween, then restores the start scale before hiding,
    /// so the panel reappears at full size next time.
    /// </summary>
    IEnumerator DoHideIntermission()
    {
        iTween.ScaleTo(intermissionInstructions.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(0.42f);
        intermissionInstructions.transform.localScale = intermissionStartScale;
        intermissionInstructions.SetActive(false);
    }

    /// <summary>
    /// The puppet master's center eye must lie inside recenterArea's world bounds and must not be
    /// looking sideways. A forward of (0.8, 0, 0.6) has z above 0 and x above 0.7, so it fails,
    /// while (0.3, 0, 0.95) passes.
    /// </summary>
    bool PlayerIsCentered()
    {
        if (recenterArea.bounds.Contains(multiplayer.puppetMasterRig.centerEye.position))
        {
            Vector3 dir = multiplayer.puppetMasterRig.centerEye.forward.normalized;

            if (dir.z > 0 && (dir.x < -0.7f || dir.x > 0.7f))
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Raises OnRecenterPressedDone only when it has subscribers, since invoking an empty event
    /// would throw.
    /// </summary>
    public void GiveHeadsetDonePressed()
    {
        if (OnRecenterPressedDone != null)
            OnRecenterPressedDone();
    }
}
