/*
 * A pressable world button driven by controller grips. It listens to the control handler's
 * pre-grip event and checks whether the gripping controller points at its collider. If so, it
 * plays a sound, fires onPressed and pressedEvent, and can run a short push animation. Hover
 * events are tracked in Update only while something subscribes to them, and presses are ignored
 * while the animation runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class scr_button : MonoBehaviour
{
    public event System.Action<scr_button> onPressed;
    public event System.Action<scr_button> onHoverEnter;
    public event System.Action<scr_button> onHoverLeave;

    public bool animatePress = false;
    public bool reverseForward = false;
    public UnityEvent pressedEvent;

    private Transform transform;
    private Collider collider;

    private bool isAnimating;
    private Vector3 currentPos;

    private bool hovering;

    private scr_controlHandler controlHandler;
    private scr_controller pressedController;

    // Use this for initialization
    void Start()
    {
        transform = GetComponent<Transform>();
        collider = GetComponentInChildren<Collider>(true);

        controlHandler = FindObjectOfType<scr_controlHandler>();
        // Every controller grip reaches this button, and OnControllerGripped filters the grips by
        // pointing.
        controlHandler.onControllerPreGripped += OnControllerGripped;
    }

    private void OnDestroy()
    {
        // The handler is looked up again here, and the null check covers a handler that is already
        // gone.
        scr_controlHandler controlhandler = FindObjectOfType<scr_controlHandler>();

        if (controlhandler != null)
        {
            controlhandler.onControllerPreGripped -= OnControllerGripped;
        }
    }


    private void Update()
    {
        if(onHoverEnter != null || onHoverLeave != null)
        {
            scr_controller controller = null;
            if (controlHandler.IsControllerPointingAt(collider.gameObject, out controller))
            {
                // Hover starts only for a controller not in use, and it ends only once no
                // controller points at the collider.
                if (!hovering && !controller.IsInUse())
                {
                    hovering = true;

                    if (onHoverEnter != null)
                        onHoverEnter(this);
                }

            }
            else
            {
                if (hovering)
                {
                    hovering = false;
                    if (onHoverLeave != null)
                        onHoverLeave(this);
                }
            }
        }
        
    }

    private void OnControllerGripped(scr_controller controller)
    {
        if (isAnimating || !this.enabled)
            return;

        float distance = 0f;
        if (controller.IsPointingAt(collider.gameObject,out distance))
        {
            controller.OnPressedButton();

            AudioSource audio = GetComponent<AudioSource>();
            if(audio != null)
            {
                audio.pitch = Random.Range(0.85f, 1.15f);
                audio.Play();
            }

            // The controller is stored before the handlers run, so onPressed listeners can read it
            // through GetPressedController.
            pressedController = controller;

            if(onPressed != null)
            {
                onPressed(this);
            }

            if(pressedEvent != null)
            {
                pressedEvent.Invoke();
            }

            controller.ExtendToTimed(distance);

            if(animatePress)
                StartAnimation();
            
        }
    }

    // Hiding the button stops its press animation: it goes back to its place and takes the next press.
    private void OnDisable()
    {
        if (isAnimating)
        {
            iTween.Stop(gameObject);
            transform.localPosition = currentPos;
            isAnimating = false;
        }
    }

    private void StartAnimation()
    {
        if(!isAnimating)
            StartCoroutine("DoAnimation");
    }

    private IEnumerator DoAnimation()
    {
        isAnimating = true;

        currentPos = transform.localPosition;
        Vector3 targetPos = Vector3.zero;

        // Pushes the button 0.01 units along its local forward axis, or backward when
        // reverseForward is set.
        if(reverseForward)
            targetPos = currentPos + (-(transform.localRotation * Vector3.forward) * 0.01f);
        else
            targetPos = currentPos + (transform.localRotation * Vector3.forward * 0.01f);

        iTween.MoveTo(gameObject,iTween.Hash("position",targetPos,"time",0.15f,"easetype",iTween.EaseType.easeOutBack,"islocal",true));

        // The 0.2 second wait outlasts the 0.15 second push, and the next wait matches the 0.1
        // second return, so a press takes about 0.3 seconds.
        yield return new WaitForSeconds(0.2f);

        iTween.MoveTo(gameObject, iTween.Hash("position", currentPos, "time", 0.1f, "easetype", iTween.EaseType.easeInSine, "islocal", true));

        yield return new WaitForSeconds(0.1f);

        isAnimating = false;
    }

    public scr_controller GetPressedController()
    {
        return pressedController;
    }
}
