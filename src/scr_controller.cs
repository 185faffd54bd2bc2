/*
 * Drives one hand's VR controller. It aims a ray, scales a pointer extension, reads the action
 * button and routes grip and release to whichever of three state objects is current. Initialize
 * must run first: it builds the puppet, card-holding and word-picking states, passes them to a
 * finite state machine, and mirrors state changes into currentState through onChangeState. Each
 * Update refreshes the aim and the extension, stops early when the controller is inactive, then
 * handles button down and up before ticking the state machine. Other code drives it through the
 * public state changes and the attach and detach calls, and listens to the events it raises.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class scr_controller : MonoBehaviour
{
    public Hand handIndex = Hand.LEFT;

    public GameObject wand;
    public Transform extension;
    
    public Transform aimPointCard;
    public Transform aimPoint;
    public GameObject aimObject;

    public Animator handAnimator;
    

    public GameObject meshOculus;
    public GameObject meshGo;
    public Material[] characterMaterial;

    [Header("Audio")]
    public AudioSource sndPickup;
    public AudioSource sndOnPlane;
    public AudioSource sndRetract;
    public AudioSource sndPutdown;
    public AudioSource sndChangeLayer;
    public AudioSource sndFlip;
    public AudioSource sndDelete;
    public AudioSource sndPickUpWC;
    public AudioSource sndReleaseWC;
    public AudioSource sndInsertWC;
    public AudioSource[] sndSize;

    public event System.Action<scr_controller> onGrip;
    public event System.Action<scr_controller> onRelease;
    public event System.Action<scr_controller, scr_puppetGroup> onDroppedPuppetOnPlane;
    public event System.Action<scr_controller, GameObject> onPickedUpObject;
    public event System.Action<scr_controller> onPickedUpPuppet;
    public event System.Action<scr_controller> onDroppedPuppet;
    public event System.Action<scr_controller> onStampPuppet;
    public event System.Action<scr_controller, bool> onScaleChange;//TRUE to increase, FALSE to decrease.
    public event System.Action<int> onCharacterChanged;

    /// <summary>
    /// ExtendToTimed sets these three. UpdateExtension counts extendedTimer up and, after 0.1
    /// seconds, clears timedExtend and sets the target back to 0.
    /// </summary>
    bool timedExtend = false;
    float extendedTimer = 0.0f;
    /// <summary>
    /// Target z scale for extension, which UpdateExtension approaches a little each frame rather
    /// than setting at once.
    /// </summary>
    float extendTo = 0.0f;

    private scr_controlHandler controlHandler = null;
    private scr_finiteStateMachine stateMachine = null;
    private Collider collider = null;
    /// <summary>
    /// Hides Component.transform with a reference cached in Initialize.
    /// </summary>
    private new Transform transform;
     private MeshRenderer aimRenderer;
    private MeshRenderer controllerHandle;
    private bool inUse = false;
    private bool isActive = false;
    /// <summary>
    /// Cleared at the start of each Update and set only when a grip was passed on to onGrip rather
    /// than taken by a state.
    /// </summary>
    private bool usedGripThisFrame = false;
    private bool aimActive = true;
    private bool canPickUp = true;
    private bool haveInitialized = false;
    /// <summary>
    /// Set by OnPressedButton and cleared at the end of Update; while it is set, a button press in
    /// Update skips grip handling. OnPreGrip fires before this check, so a handler that calls
    /// OnPressedButton suppresses that grip.
    /// </summary>
    private bool pressedButtonsThisFrame = false;
    private bool highlightingPuppetsActive = true;

    /// <summary>
    /// Kept in step with the state machine by OnStateChanged; all routing in this class reads this
    /// copy.
    /// </summary>
    ControllerStates currentState = ControllerStates.PUPPETS;
    scr_ctrl_state_puppet statePuppet = null;
    scr_ctrl_state_holdingCard stateCard = null;
    scr_ctrl_state_pickWord stateWord = null;

    public event System.Action<scr_controller> OnPreGrip;

    /// <summary>
    /// Size level, starting in the middle and clamped to 0..2 by PlaySoundEffectSize.
    /// </summary>
    private int scaleSize = 1;

    /// <summary>
    /// Must be called before Update does any work, since haveInitialized gates it. controllerHandle
    /// is looked up only when isOculus is set, and SetCharacterColor depends on that lookup.
    /// </summary>
    public void Initialize()
    {
        transform = GetComponent<Transform>();
        collider = GetComponentInChildren<Collider>();
        controlHandler = FindObjectOfType<scr_controlHandler>();

        statePuppet = new scr_ctrl_state_puppet(this, (int)ControllerStates.PUPPETS);
        stateCard = new scr_ctrl_state_holdingCard(this, (int)ControllerStates.HOLDINGCARD);
        stateWord = new scr_ctrl_state_pickWord(controlHandler, this, (int)ControllerStates.PICKING_WORD);

        // statePuppet is passed twice, alongside the card and word states. Each state carries its
        // ControllerStates value as its ID, which OnStateChanged casts back.
        stateMachine = new scr_finiteStateMachine(statePuppet, statePuppet, stateCard, stateWord);
        stateMachine.onChangeState += OnStateChanged;

        //update mesh render
        if (PuppetFeverVR.isOculus)
        {
            meshOculus.SetActive(true);

            if (meshGo != null)
            {
                meshGo.SetActive(false);
            }
               
            // meshOculus must have a child named controller_ply; otherwise Find returns null and
            // the GetComponent call on it throws.
            controllerHandle= meshOculus.transform.Find("controller_ply").GetComponent<MeshRenderer>();
        }
        aimRenderer = aimObject.GetComponentInChildren<MeshRenderer>();
        if (aimRenderer != null)
        {
            aimRenderer.sortingLayerID = UnityEngine.SortingLayer.NameToID("Aim");
        }

        //Setup callbacks
        statePuppet.onDroppedPuppetOnPlane += OnStateDroppedPuppetOnPlane;
        
        haveInitialized = true;
    }

    /// <summary>
    /// Re-raises the puppet state's drop on the plane with this controller added as sender.
    /// </summary>
    void OnStateDroppedPuppetOnPlane(scr_puppetGroup puppet)
    {
        if (onDroppedPuppetOnPlane != null)
            onDroppedPuppetOnPlane(this, puppet);
    }

    void OnStateChanged(int stateID)
    {
        currentState = (ControllerStates)stateID;
    }

    void Update()
    {
        if (!haveInitialized)
        {
            return;
        }

        // Reset before any early return, so UsedGripThisFrame only reports a grip from the current
        // frame.
        usedGripThisFrame = false;
        
        // Aim and extension keep updating even while the controller is inactive.
        UpdateAim();
        UpdateExtension();

        // In PUPPETS, an inactive controller still handles input while a puppet is attached, so
        // the held puppet can still be gripped or released. The other states require isActive.
        if (currentState == ControllerStates.PUPPETS)
        {
            if (!isActive && !statePuppet.HavePuppetAttached())
            {
                return;
            }
        }
        else
        {
            if (!isActive)
            {
                return;
            }
        }

        if (scr_input.GetActionButtonDown(handIndex))
        {
            if (OnPreGrip != null)
                OnPreGrip(this);
            
            if (!pressedButtonsThisFrame)
            {
                // A state's OnGrip returns true when it took the grip, and passedOnClick is its
                // negation, so only grips that no state took reach onGrip. In HOLDINGCARD no state
                // is asked, so the grip always passes.
                bool passedOnClick = true;
                if (currentState == ControllerStates.PUPPETS)
                {
                    passedOnClick = !statePuppet.OnGrip();
                    if(!passedOnClick && onPickedUpObject!=null)
                    {
                        onPickedUpObject(this, statePuppet.GetAttachedPuppet().gameObject);
                    }
                }
                else if (currentState == ControllerStates.PICKING_WORD)
                {
                    passedOnClick = !stateWord.OnGrip();
                    // The word state may take a grip without holding an object, so the event also
                    // requires GetAttachedObject to be non-null.
                    if (!passedOnClick && stateWord.GetAttachedObject() != null && onPickedUpObject != null)
                    {
                        onPickedUpObject(this, stateWord.GetAttachedObject());
                    }
                }

                if (passedOnClick)
                {
                    if (onGrip != null)
                        onGrip(this);
                    usedGripThisFrame = true;
                }
            }
        }

        // Release goes to the current state first, then onRelease fires in every state,
        // HOLDINGCARD included.
        if (scr_input.GetActionButtonUp(handIndex))
        {
            if (currentState == ControllerStates.PUPPETS)
            {
                statePuppet.OnRelease();
            } else if (currentState == ControllerStates.PICKING_WORD)
            {
                stateWord.OnRelease();
            }
            if (onRelease != null)
                onRelease(this);
        }

        // The state machine ticks after input, so the states see this frame's grip and release.
        stateMachine.Update();                

        pressedButtonsThisFrame = false;
    }

    /// <summary>
    /// Lerp closes 30 × deltaTime of the remaining gap each frame. At 60 fps that is half the gap
    /// per frame, so going from 0 toward 1 gives 0.5, 0.75, 0.875. At 30 fps or slower the factor
    /// reaches 1 and Mathf.Lerp clamps it, so the scale snaps to the target.
    /// </summary>
    void UpdateExtension()
    {
        if (timedExtend)
        {
            extendedTimer += Time.deltaTime;
            if (extendedTimer >= 0.1f)
            {
                timedExtend = false;
                // The retract goes through ExtendTo, so it has no effect while in HOLDINGCARD.
                ExtendTo(0.0f);
            }
        }

        Vector3 localExtension = extension.localScale;
        localExtension.z = Mathf.Lerp(localExtension.z, extendTo, 30.0f*Time.deltaTime);
        extension.localScale = localExtension;
    }

    void UpdateAim()
    {
        if (!aimActive)
        {
            return;
        }

        RaycastHit hit;
        // ~0 includes every layer. While a card is held, layer 10 is removed from the mask.
        int layers = ~0;
        
        if (currentState == ControllerStates.HOLDINGCARD)
        {
            layers = ~(1 << 10);
        }

        if (Physics.Raycast(GetRay(), out hit, 99999.0f, layers))
        {
            // On a hit, the marker sits at the hit point and turns to face the ray origin.
            aimObject.transform.position = hit.point;
            aimObject.transform.LookAt(GetRay().origin);
            
            Debug.DrawLine(GetRay().origin, hit.point, Color.green);
        }
        else
        {
            // With no hit, the marker is parked 99999 units along the controller's own forward
            // direction, not the aim point's.
            aimObject.transform.position = transform.position+(transform.forward.normalized * 99999);
        }
    }

    /// <summary>
    /// Returns early when the value is unchanged, so SetActive is called only on a real change.
    /// UpdateAim does nothing while this is false.
    /// </summary>
    public void SetAimActive(bool to)
    {
        if (aimActive == to)
        {
            return;
        }

        aimActive = to;

        if (aimObject != null)
        {
            aimObject.SetActive(to);
        }
    }

    public void SetInUse(bool to)
    {
        inUse = to;
    }

    public void Disable()
    {
        isActive = false;
    }

    public void Activate()
    {
        isActive = true;
    }

    /// <summary>
    /// Ignored outside PUPPETS. Plays the pickup sound at its set pitch, unlike AttachWordCard,
    /// which randomizes pitch through PlaySoundEffect.
    /// </summary>
    public void AttachPuppet(scr_puppetGroup toAttach, Vector2 posOffset)
    {
        if (currentState == ControllerStates.PUPPETS)
        {
            this.sndPickup.Play();
            statePuppet.AttachPuppet(toAttach, posOffset);
            if(onPickedUpPuppet != null)
            {
                onPickedUpPuppet(this);
            }         
        }
    }

    public void DetachPuppet()
    {
        if (currentState == ControllerStates.PUPPETS)
        {
            this.sndPutdown.Play();
            statePuppet.DetachPuppet();
            if(onDroppedPuppet != null)
            {
                onDroppedPuppet(this);
            }
        }
    }

    public void AttachWordCard(scr_basePickUp toAttach, Vector2 posOffset)
    {
        if (currentState == ControllerStates.PICKING_WORD)
        {
            PlaySoundEffect(sndPickUpWC);
            stateWord.AttachWord(toAttach, posOffset);
        }
    }

    /// <summary>
    /// Plays no sound when detaching a word card.
    /// </summary>
    public void DetachWordCard()
    {
        if (currentState == ControllerStates.PICKING_WORD)
        {
            stateWord.DetachWord();
        }
    }

    /// <summary>
    /// Ignored while a card is held, so the extension keeps its current target.
    /// </summary>
    public void ExtendTo(float distance)
    {
        if(currentState == ControllerStates.HOLDINGCARD)
        {
            return;
        }

        extendTo = distance;
    }

    /// <summary>
    /// Calling this again restarts the 0.1 second window from zero.
    /// </summary>
    public void ExtendToTimed(float distance)
    {
        if (currentState == ControllerStates.HOLDINGCARD)
        {
            return;
        }

        ExtendTo(distance);

        timedExtend = true;
        extendedTimer = 0.0f;
    }

    public Collider GetCollider()
    {
        return collider;
    }

    public bool IsInUse()
    {
        return inUse;
    }

    public bool IsActive()
    {
        return isActive;
    }

    public bool UsedGripThisFrame()
    {
        return usedGripThisFrame;
    }

    /// <summary>
    /// Uses the collider's world-space axis-aligned bounding box, which can be larger than the
    /// collider's actual shape.
    /// </summary>
    public bool IsIntersectingController(Bounds bound)
    {
        return collider.bounds.Intersects(bound);
    }

    public bool IsIntersectingController(Vector3 point)
    {
        return collider.bounds.Contains(point);
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public ControllerStates GetCurrentState()
    {
        return currentState;
    }

    public bool OnPuppetPlane()
    {
        if (currentState == ControllerStates.PUPPETS)
        {
            return statePuppet.OnPuppetPlane();
        }
        else if (currentState == ControllerStates.PICKING_WORD)
        {
            return stateWord.OnPuppetPlane();
        }
        // HOLDINGCARD and any other state report false.
        return false;
    }

    public Ray GetRay()
    {
        return new Ray(aimPoint.position,aimPoint.forward);
    }

    /// <summary>
    /// The ray skips the Ignore Pointing and Puppet Plane layers and reaches at most 9999 units.
    /// Only the first hit counts, and it must be on subject's own GameObject, so anything in front
    /// blocks it and a collider on a child of subject does not match.
    /// </summary>
    public bool IsPointingAt(GameObject subject)
    {
        RaycastHit hit;
        int layerMask = LayerMask.GetMask("Ignore Pointing", "Puppet Plane");
        layerMask = ~layerMask;

        if (Physics.Raycast(GetRay(), out hit, 9999.0f,layerMask)){
            if (hit.collider != null && hit.collider.gameObject == subject)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same test as above. distance gets the hit distance on a match and stays 0 otherwise.
    /// </summary>
    public bool IsPointingAt(GameObject subject, out float distance)
    {
        distance = 0;
        RaycastHit hit;
        int layerMask = LayerMask.GetMask("Ignore Pointing","Puppet Plane");
        layerMask = ~layerMask;

        if (Physics.Raycast(GetRay(), out hit, 9999.0f, layerMask))
        {
            if (hit.collider != null && hit.collider.gameObject == subject)
            {
                distance = hit.distance;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resets the extension target to 0 and forces the machine into the given state. Entering
    /// PICKING_WORD this way always allows multiple pick-ups, whereas ChangeStateToMisc lets the
    /// caller choose.
    /// </summary>
    public void ChangeState(ControllerStates nextState)
    {
        extendTo = 0.0f;
        stateMachine.ForceChangeState((int)nextState);
        if(nextState == ControllerStates.PICKING_WORD)
        {
            stateWord.AllowMultiplePickUps();
        }
    }

    public void ChangeStateToPuppets()
    {
        extendTo = 0.0f;
        stateMachine.ForceChangeState((int)ControllerStates.PUPPETS);
    }

    public void ChangeStateToMisc(bool limitToOneHand)
    {
        extendTo = 0.0f;
        stateMachine.ForceChangeState((int)ControllerStates.PICKING_WORD);
        if (limitToOneHand)
        {
            stateWord.LimitToOnePickUp();
        }
        else
        {
            stateWord.AllowMultiplePickUps();
        }
    }

    /// <summary>
    /// Does nothing while already holding a card, so the held card is not replaced. Unlike the
    /// other state changes, it leaves extendTo as it was.
    /// </summary>
    public void ChangeToCardPickUp(Transform card,bool isWordCard)
    {
        if (currentState == ControllerStates.HOLDINGCARD)
        {
            return;
        }

        stateMachine.ForceChangeState((int)ControllerStates.HOLDINGCARD);
        stateCard.SetCard(card,isWordCard);
    }

    public void SetPose(ControllerStates state)
    {
        
    }

    /// <summary>
    /// Pitch is drawn between 0.9 and 1.1 before each play.
    /// </summary>
    public void PlaySoundEffect(AudioSource audio)
    {
        audio.pitch = Random.Range(0.9f, 1.1f);
        audio.Play();        
    }

    /// <summary>
    /// sndSize needs at least five entries: 0 to 2 for the three size levels, 3 for stepping below
    /// 0 and 4 for stepping above 2. From level 2, "+" still raises onScaleChange(true), then
    /// clamps back to 2 and plays sndSize[4]. Any other sign string changes nothing and replays the
    /// current level's sound.
    /// </summary>
    public void PlaySoundEffectSize(string sign)
    {
        if (sign == "+")
        {
            scaleSize++;
            if(onScaleChange != null) { onScaleChange(this, true); }
        }
        else if (sign == "-")
        {
            scaleSize--;
            if (onScaleChange != null) { onScaleChange(this, false); }
        }
        if (scaleSize > 2)
        {
            scaleSize = 2;
            sndSize[4].pitch = Random.Range(0.9f, 1.1f);
            sndSize[4].Play();
        }else if(scaleSize < 0)
        {
            scaleSize = 0;
            sndSize[3].pitch = Random.Range(0.9f, 1.1f);
            sndSize[3].Play();
        }
        else
        {
            sndSize[scaleSize].pitch = Random.Range(0.9f, 1.1f);
            sndSize[scaleSize].Play();
        }
    }

    /// <summary>
    /// Has no effect in HOLDINGCARD.
    /// </summary>
    public void ForceRelease()
    {
        if(currentState == ControllerStates.PUPPETS)
        {
            statePuppet.ForceRelease();
        }else if(currentState == ControllerStates.PICKING_WORD)
        {
            stateWord.ForceRelease();
        }
    }

    public scr_ctrl_state_pickWord GetWordPickUpState()
    {
        return stateWord;
    }

    public void DisablePickUp()
    {
        canPickUp = false;
    }

    public void EnablePickUp()
    {
        canPickUp = true;
    }

    public bool IsPickUpEnabled()
    {
        return canPickUp;
    }

    /// <summary>
    /// Hides meshOculus and the wand whatever the platform, while ShowMesh restores them only when
    /// isOculus is set.
    /// </summary>
    public void HideMesh()
    {        
        meshOculus.SetActive(false);
        this.wand.SetActive(false);
    }
    public void ShowMesh()
    {
        if (PuppetFeverVR.isOculus)
        {
            meshOculus.SetActive(true);
            this.wand.SetActive(true);
        }
    }

    /// <summary>
    /// Out-of-range indices are ignored. Renderer.materials returns an array, so the edited array
    /// has to be assigned back before the change takes effect. The left hand recolors material slot
    /// 1 and the right hand slot 0, and onCharacterChanged then receives the index.
    /// </summary>
    public void SetCharacterColor(int index)
    {
        if(index<0 || index >= characterMaterial.Length)
        {
            return;
        }
              
        var materials = controllerHandle.materials;
        if (handIndex == Hand.LEFT)
        {
            materials[1] = characterMaterial[index];
        }
        else
        {
            materials[0] = characterMaterial[index];
        }
        controllerHandle.materials = materials;
        
        if(onCharacterChanged!=null)
        {
            onCharacterChanged(index);
        }
    }

    /// <summary>
    /// Casts only against the Puppet Plane layer, up to 9999 units. On a miss it returns
    /// Vector3.zero with onPuppetPlane false, so callers must check the flag, because zero can also
    /// be a real hit point.
    /// </summary>
    public Vector3 GetPositionAtPuppetPlane(out bool onPuppetPlane)
    {
        onPuppetPlane = false;
        RaycastHit hit;
        if (Physics.Raycast(aimPoint.position, aimPoint.forward, out hit, 9999.0f, 1 << LayerMask.NameToLayer("Puppet Plane")))
        {
            onPuppetPlane = true;
            return hit.point;
        }
        return Vector3.zero;
    }

    public void SetHighlightingPuppetActive(bool to)
    {
        highlightingPuppetsActive = to;
    }

    public bool IsHighlightingPuppetActive()
    {
        return highlightingPuppetsActive;
    }
    /// <summary>
    /// Suppresses grip handling in the next Update that runs, which then clears the flag. A call
    /// made after this frame's Update therefore affects the following frame.
    /// </summary>
    public void OnPressedButton()
    {
        pressedButtonsThisFrame = true;
    }

    public void OnStamp()
    {
        if(onStampPuppet!=null)
        {
            onStampPuppet(this);
        }
    }
}
