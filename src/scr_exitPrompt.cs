/*
 * Runs a yes/no confirmation panel in world space that hand controllers aim at with rays. Activate
 * places the panel, stores two callbacks, disables the controllers and pops the panel and buttons
 * in with staggered tweens. Once that settles, Update raycasts each controller against the two
 * button colliders, enlarges hovered buttons and handles a trigger press. No runs its callback and
 * then Deactivate, which shrinks everything, parks the panel, restores scales and re-enables the
 * controllers. IsAvailable gates input on being active, not animating and not already confirmed.
 */
using UnityEngine;
using System.Collections;

public class scr_exitPrompt : MonoBehaviour
{
    public GameObject buttonOK;
    public GameObject buttonNo;

    public GameObject promptObject;

    /// <summary>
    /// Looked up once in Initialize; its controllers array supplies the rays read in Update.
    /// </summary>
    scr_controlHandler controlHandler;

    private Collider colliderOK;
    private Collider colliderNo;

    private bool isActive = false;
    private bool isAnimating = false;

    /// <summary>
    /// Set when OK is handled. From then on IsAvailable is false, so hover and presses are ignored,
    /// but Deactivate still runs because it checks only isActive.
    /// </summary>
    private bool pressedOK = false;

    private bool haveInitialized = false;

    private System.Action onPressedOK = null;
    private System.Action onPressedNo = null;

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Guarded so that Activate can run it before Start, and Start then does nothing. Both collider
    /// lookups need buttonOK and buttonNo to be assigned.
    /// </summary>
    void Initialize()
    {
        if (haveInitialized)
            return;

        haveInitialized = true;
		
        controlHandler = FindObjectOfType<scr_controlHandler>();

        colliderOK = buttonOK.GetComponentInChildren<Collider>();
        colliderNo = buttonNo.GetComponentInChildren<Collider>();
    }

    void OnDestroy()
    {
    }

    void Update()
    {
        if (!IsAvailable())
            return;

        scr_controller[] handControllers = controlHandler.controllers;
		
		bool hoveringOK = false;
		bool hoveringNo = false;

        bool pressingOK = false;
        bool pressingNo = false;
		
        foreach(scr_controller control in handControllers)
        {
            // Check raycast here
            Ray handRay = control.GetRay();
            RaycastHit hit;

            // A ray that hits OK is not tested against No, so one controller hovers at most one
            // button. A press already latched true by an earlier controller is kept rather than
            // overwritten by a later one.
            if (colliderOK.Raycast(handRay, out hit, 999.0f))
            {
                hoveringOK = true;

                if (!pressingOK)
                    pressingOK = scr_input.GetActionButtonDown(control.handIndex);
            }
            else if (colliderNo.Raycast(handRay, out hit, 999.0f))
            {
                hoveringNo = true;

                if (!pressingNo)
                    pressingNo = scr_input.GetActionButtonDown(control.handIndex);
            }
        }

        if (hoveringOK)
            OnHoverEnter(buttonOK);
        else
            OnHoverLeave(buttonOK);

        if (hoveringNo)
            OnHoverEnter(buttonNo);
        else
            OnHoverLeave(buttonNo);

        // OK wins when both buttons are pressed in the same frame.
        if (pressingOK)
            OnButtonOkPressed();
        else if (pressingNo)
            OnButtonNoPressed();
    }

    void OnButtonOkPressed()
    {
        if (!IsAvailable())
            return;

        scr_soundhandlerMP.Instance.sndInterfaceClick.Play();

        // Unlike No, OK leaves the prompt active; only a Deactivate call hides it.
        pressedOK = true;

        if (onPressedOK != null)
            onPressedOK.Invoke();
    }

    void OnButtonNoPressed()
    {
        if (!IsAvailable())
            return;

        scr_soundhandlerMP.Instance.sndInterfaceClick.Play();

        if (onPressedNo != null)
            onPressedNo.Invoke();

        Deactivate();
    }

    void OnHoverEnter(GameObject button)
    {
        if (!IsAvailable())
            return;

        button.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
    }

    void OnHoverLeave(GameObject button)
    {
        if (!IsAvailable())
            return;

        button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    public void Activate(Vector3 pos, Vector3 euler, System.Action onYes, System.Action onNo)
    {
        if (isActive)
            return;

        Initialize();

        isActive = true;

        transform.position = pos;
        transform.eulerAngles = euler;

        onPressedOK = onYes;
        onPressedNo = onNo;

        StartCoroutine(DoActivate());
    }

    public void Deactivate()
    {
        if (!isActive)
            return;

        // Callbacks are dropped before the exit tween, so nothing can fire them after this point.
        onPressedOK = null;
        onPressedNo = null;

        StartCoroutine(DoDeactivate());
    }

    IEnumerator DoActivate()
    {
        controlHandler.DisableControllers(true);

        isAnimating = true;
		
        iTween.ScaleFrom(promptObject, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleFrom(buttonOK.gameObject, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "time", 0.3f, "delay", 0.1f, "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleFrom(buttonNo.gameObject, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "time", 0.3f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutBack));

        // The last tween ends at 0.2 s delay plus 0.3 s, which is 0.5 s, so the 0.7 s wait covers
        // all three before input is accepted.
        yield return new WaitForSeconds(0.7f);

        isAnimating = false;
    }

    IEnumerator DoDeactivate()
    {
        isAnimating = true;

        iTween.ScaleTo(buttonNo.gameObject, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        iTween.ScaleTo(buttonOK.gameObject, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "time", 0.3f, "delay", 0.1f, "easetype", iTween.EaseType.easeInBack));
        iTween.ScaleTo(promptObject, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "time", 0.3f, "delay", 0.2f, "easetype", iTween.EaseType.easeInBack));

        yield return new WaitForSeconds(0.75f);
		
        isAnimating = false;

        isActive = false;
        // The panel is moved far off rather than disabled, so Activate can later move it back into
        // place.
        transform.position = new Vector3(999.0f, 999.0f, 999.0f);

        // Full scale must be restored because the next DoActivate uses ScaleFrom, which animates
        // from zero back to the current scale; a scale left at zero would stay at zero.
        buttonNo.transform.localScale = Vector3.one;
        buttonOK.transform.localScale = Vector3.one;
        promptObject.transform.localScale = Vector3.one;

        controlHandler.EnableControllers();
    }

    bool IsAvailable()
    {
        return isActive && !isAnimating && !pressedOK;
    }

    public bool IsActive()
    {
        return isActive;
    }
}
