/*
 * Swaps the player's character look. For a chosen index it moves the matching mask and body onto
 * the rig's mask and body points, sets the control handler's color scheme, and raises
 * OnChangeStage with that index. Start must run first, because it finds the rig points and the
 * control handler and mounts the default body that HideBody and ShowBody act on. A full
 * ChangeMaster starts a cooldown that Update clears after cooldownTime seconds, and callers can
 * poll it through CooldownActive.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;

public partial class scr_dressingLocker : MonoBehaviour
{
    public event Action<int> OnChangeStage;

    public Transform stageCamera;

    //references
    public GameObject[] masks;
    public GameObject[] bodies;
    public GameObject[] hands;
    public GameObject[] fronts;

    public AudioSource[] sndChangeMask;

    public GameObject defaultFront;
    public GameObject defaultBody;

    public int stageHideLayer = 11;

    //Keeping track of if a sequence is already running
    private bool cooldown;

    //timer to measure the cooldown time of the sequence
    private float cooldownTimer;

    public float cooldownTime = 0.76f;

    public ParticleSystem pfxMaskSwap;

    public ParticleSystem pfxDresserMaskSwap;

    public GameObject logo;

    private Transform maskPoint;
    private Transform bodyPoint;

    private GameObject retiredFront;
    private GameObject activeFront;

    private GameObject activeMask;
    private GameObject activeBody;

    private scr_controlHandler controlHandler;

    /// <summary>
    /// The value -1 means no look has been chosen yet, so the first ChangeMaster call with any
    /// index goes through.
    /// </summary>
    private int currentIndex = -1;

    private bool bodyHidden;

    public scr_dressingLocker()
    {
        defaultStartPosition = Vector3.zero;
    }

    // Use this for initialization
    void Start()
    {
        retiredFront = defaultFront;

        defaultStartPosition = defaultFront.transform.localPosition;

        scr_puppetMasterRig rig = FindObjectOfType<scr_puppetMasterRig>();
        maskPoint = rig.mask;
        bodyPoint = rig.body;

        controlHandler = FindObjectOfType<scr_controlHandler>();

        startPosition = new List<Vector3>();
        for (int i = 0; i < fronts.Length; i++)
        {
            startPosition.Add(fronts[i].transform.localPosition);
        }

        ChangeBody(defaultBody);
    }

    public void HideBody()
    {
        activeBody.SetActive(false);
        bodyHidden = true;
    }

    public void ShowBody()
    {
        activeBody.SetActive(true);
        bodyHidden = false;
    }

    /// <summary>
    /// Changes the mask, body and colors without touching the stage, and skips both the same-index
    /// check and the cooldown.
    /// </summary>
    public void ChangeMasterOnly(int maskIndex)
    {
            ChangeMask(maskIndex);
            ChangeBody(maskIndex);
        controlHandler.SetCharacterColorScheme(maskIndex);

        currentIndex = maskIndex;
    }

    public void ChangeTheaterOnly(int maskIndex)
    {
        ChangeTheatre(maskIndex);
    }

    public void ChangeMasterRandom()
    {
        // The integer Range excludes its maximum, so the index runs from 0 to masks.Length - 1,
        // and bodies is read with the same index.
        ChangeMaster(UnityEngine.Random.Range(0, masks.Length));
    }

    public void ChangeMaster(int maskIndex, bool overrideSame = false)
    {
        if (maskIndex == currentIndex && !overrideSame)
            return;

        currentIndex = maskIndex;

        controlHandler.SetCharacterColorScheme(currentIndex);

        ChangeMask(maskIndex);
        ChangeBody(maskIndex);
        ChangeTheatre(maskIndex);

        cooldown = true;
    }

    //Mask stuff
    private void ChangeMask(int maskIndex)
    {
        if (activeMask != null)
        {
            // The outgoing mask is placed at a fixed world position and unparented, so it no
            // longer follows the rig.
            activeMask.transform.position = new Vector3(0, 4, 5);
            activeMask.transform.parent = null;
        }

        activeMask = masks[maskIndex].gameObject;

        //Parent the new mask
        activeMask.transform.parent = maskPoint;
        activeMask.transform.localPosition = Vector3.zero;
        activeMask.transform.localEulerAngles = Vector3.zero;
    }

    private void ChangeBody(int maskIndex)
    {

        if (activeBody != null)
        {
            activeBody.transform.position = new Vector3(0, 4, 5);
            activeBody.transform.parent = null;
            // The outgoing body is reactivated, so a hidden body is not left inactive once swapped
            // out; the new body takes on the hidden state below.
            activeBody.SetActive(true);
        }

        activeBody = bodies[maskIndex].gameObject;

        activeBody.transform.parent = bodyPoint;
        activeBody.transform.localPosition = new Vector3(0.0f, 0, 0);
        activeBody.transform.localEulerAngles = Vector3.zero;

        if (bodyHidden)
            activeBody.SetActive(false);
    }

    private void ChangeBody(GameObject body)
    {

        if (activeBody != null)
        {
            activeBody.transform.position = new Vector3(0, 4, 5);
            activeBody.transform.parent = null;
            activeBody.SetActive(true);
        }

        activeBody = body;

        activeBody.transform.parent = bodyPoint;
        activeBody.transform.localPosition = new Vector3(0.0f, 0, 0);
        activeBody.transform.localEulerAngles = Vector3.zero;

        if (bodyHidden)
            activeBody.SetActive(false);
    }

    private void ChangeTheatre(int maskIndex)
    {
        // Only the default front is hidden here, and the index is passed on to OnChangeStage
        // listeners.
        defaultFront.SetActive(false);

        if (OnChangeStage != null)
            OnChangeStage(maskIndex);
        
    }

    public void ActivateDefaultTheater()
    {
        // Start sets retiredFront to defaultFront, so this hides and then reshows the default
        // front. It also resets the front's pose and puts it and the logo on layer 0.
        retiredFront.SetActive(false);

        activeFront = defaultFront;

        activeFront.SetActive(true);
        activeFront.transform.localEulerAngles = Vector3.zero;
        activeFront.transform.localPosition = defaultStartPosition;
        scr_cbUtility.SetLayerRecursively(activeFront, 0);


        if (logo != null)
        {
            logo.layer = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        //Handling the cooldown
        if (cooldown)
        {
            cooldownTimer += Time.deltaTime;
            // With the default of 0.76 seconds at 60 frames per second, the cooldown clears after
            // about 46 frames.
            if (cooldownTimer >= cooldownTime)
            {
                cooldown = false;
                cooldownTimer = 0;
            }
        }
    }

    public bool CooldownActive()
    {
        return cooldown;
    }

    public int CurrentIndex()
    {
        return currentIndex;
    }
}
