/*
 * Owns the array of controllers and serves as one hub for them. Start initializes and activates
 * each one, subscribes to its events, then force-releases all of them. Each private handler
 * re-raises a controller event through the matching public event, so other code can listen here
 * instead of on every controller. The public methods either send one call to every controller or
 * scan the array in order to answer questions about pointing, hand, state and use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class scr_controlHandler : MonoBehaviour
{
    /// <summary>
    /// Every method walks this array in index order, so where several controllers match, the lowest
    /// index wins.
    /// </summary>
    public scr_controller[] controllers;

    /// <summary>
    /// Public relays of the controllers' events. Each is raised only from the matching private
    /// handler below, which passes the source controller along.
    /// </summary>
    public event Action<scr_controller> onControllerPreGripped;
    public event Action<scr_controller> onControllerGripped;
    public event Action<scr_controller> onControllerRelease;
    public event Action<scr_controller, scr_puppetGroup> onDroppedPuppetOnPlane;
    public event Action<scr_controller, GameObject> onControllerPickedUp;
    public event Action<scr_controller> onPuppetPickedUp;
    public event Action<scr_controller> onPuppetDropped;
    public event Action<scr_controller> onPuppetStamped;

    public event Action<scr_controller, bool> onPuppetScaled;


    public Hand dominantHand = Hand.RIGHT;

    // Use this for initialization
    void Start()
    {


        // Subscriptions follow Initialize and Activate. The force-release after the loop comes
        // once every controller is hooked up, so any release event it raises reaches these relays.
        for (int i = 0; i < this.controllers.Length; i++)
        {

            this.controllers[i].Initialize();
            this.controllers[i].Activate();
            this.controllers[i].OnPreGrip += this.ControllerPreGrip;
            this.controllers[i].onGrip += this.ControllerGripped;
            this.controllers[i].onRelease += this.ControllerReleased;
            this.controllers[i].onDroppedPuppetOnPlane += this.OnDroppedPuppetOnPlane;
            this.controllers[i].onPickedUpObject += this.OnControllerPickedUp;
            this.controllers[i].onPickedUpPuppet += this.OnPickedUpPuppet;
            this.controllers[i].onDroppedPuppet += this.OnDroppedPuppet;
            this.controllers[i].onStampPuppet += this.OnStampedPuppet;
            this.controllers[i].onScaleChange += this.OnPuppetScaleChanged;
        }

        this.ForceReleaseAllControllers();
        this.SetUpGo();
    }

    private void SetUpGo()
    {

    }

    /// <summary>
    /// Because of the null check, a controller event is simply dropped when nothing subscribes
    /// here; the other relay handlers below follow the same pattern.
    /// </summary>
    private void OnPuppetScaleChanged(scr_controller controller, bool scaledUp)
    {
        if (this.onPuppetScaled != null)
        {
            this.onPuppetScaled(controller, scaledUp);
        }
    }

    private void OnStampedPuppet(scr_controller controller)
    {
        if (this.onPuppetStamped != null)
        {
            this.onPuppetStamped(controller);
        }
    }

    private void OnPickedUpPuppet(scr_controller controller)
    {
        if (this.onPuppetPickedUp != null)
        {
            this.onPuppetPickedUp(controller);
        }
    }

    private void OnDroppedPuppet(scr_controller controller)
    {
        if (this.onPuppetDropped != null)
        {
            this.onPuppetDropped(controller);
        }
    }


    private void ControllerPreGrip(scr_controller controller)
    {
        if (onControllerPreGripped != null)
        {
            this.onControllerPreGripped(controller);
        }
    }

    private void OnControllerPickedUp(scr_controller controller, GameObject pickedUp)
    {
        if (this.onControllerPickedUp != null)
        {
            this.onControllerPickedUp(controller, pickedUp);
        }
    }

    private void OnDroppedPuppetOnPlane(scr_controller controller, scr_puppetGroup puppet)
    {
        if (this.onDroppedPuppetOnPlane != null)
        {
            this.onDroppedPuppetOnPlane(controller, puppet);
        }
    }


    private void ControllerGripped(scr_controller controller)
    {
        if (onControllerGripped != null)
        {
            this.onControllerGripped(controller);
        }
    }

    private void ControllerReleased(scr_controller controller)
    {
        if (onControllerRelease != null)
        {
            this.onControllerRelease(controller);
        }
    }

    /// <summary>
    /// Passes both hand flags combined, so the bit test in ForceReleaseController matches a
    /// controller of either hand.
    /// </summary>
    public void ForceReleaseAllControllers()
    {
        this.ForceReleaseController(Hand.LEFT | Hand.RIGHT);
    }

    public void ForceReleaseController(Hand hand)
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            // A controller matches when all bits of its handIndex are present in hand. With hand =
            // LEFT | RIGHT, a LEFT controller gives (LEFT | RIGHT) & LEFT = LEFT, which equals its
            // handIndex, so it is released.
            if ((hand & this.controllers[i].handIndex) == this.controllers[i].handIndex) 
            {
                this.controllers[i].ForceRelease();
            }
        }
    }

    /// <summary>
    /// Releasing (the default) happens while the controllers are still active, before Disable is
    /// called on each.
    /// </summary>
    public void DisableControllers(bool releaseControllers = true)
    {
        if(releaseControllers)
        {
            this.ForceReleaseAllControllers();
        }

        for(int i = 0; i < this.controllers.Length; i++)
        {
            this.controllers[i].Disable();
        }
    }

    /// <summary>
    /// Re-activates every controller with the same Activate call that Start makes.
    /// </summary>
    public void EnableControllers()
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            this.controllers[i].Activate();
        }
    }


    /// <summary>
    /// Returns the first controller, in array order, that points at obj. When none does, controller
    /// is null and the result is false.
    /// </summary>
    public bool IsControllerPointingAt(GameObject obj, out scr_controller controller)
    {
        controller = null;
        for (int i = 0; i < this.controllers.Length; i++)
        {
            // activeSelf reads only the controller GameObject's own flag, so a controller under an
            // inactive parent is still tested.
            if(!this.controllers[i].gameObject.activeSelf)
            {
                continue;
            }

            if (this.controllers[i].IsPointingAt(obj))
            {
                controller = this.controllers[i];
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects every active controller pointing at obj. When none does, pointingControllers is an
    /// empty array rather than null, and the result is false.
    /// </summary>
    public bool IsControllersPointingAt(GameObject obj, out scr_controller[] pointingControllers)
    {
        List<scr_controller> pointing = new List<scr_controller>();
        bool found = false;
        for (int i = 0; i < this.controllers.Length; i++)
        {
            if(!this.controllers[i].gameObject.activeSelf)
            {
                continue;
            }

            if (this.controllers[i].IsPointingAt(obj))
            {
                pointing.Add(this.controllers[i]);
                found = true;
            }
        }
        pointingControllers = pointing.ToArray();
        return found;
    }

    /// <summary>
    /// Same test as IsControllerPointingAt(GameObject) below: returns true as soon as any active
    /// controller points at obj.
    /// </summary>
    public bool IsControllersPointingAt(GameObject obj)
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            if(!this.controllers[i].gameObject.activeSelf)
            {
                continue;
            }

            if (this.controllers[i].IsPointingAt(obj))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsControllerPointingAt(GameObject obj)
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            if (!this.controllers[i].gameObject.activeSelf)
            {
                continue;
            }

            if (this.controllers[i].IsPointingAt(obj))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches handIndex exactly, so a controller whose handIndex combines flags is never returned.
    /// Returns null when no controller matches.
    /// </summary>
    public scr_controller GetRightController()
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            if (this.controllers[i].handIndex == Hand.RIGHT)
            {
                return this.controllers[i];
            }
        }
        return null;
    }

    public scr_controller GetLeftController()
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            if (this.controllers[i].handIndex == Hand.LEFT)
            {
                return this.controllers[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Any hand other than LEFT, including RIGHT or a combined value, yields the left controller.
    /// </summary>
    public scr_controller GetOppositeController(Hand hand)
    {
        if (hand == Hand.LEFT)
        {
            return this.GetRightController();
        }
        else
        {
            return this.GetLeftController();
        }
    }

    /// <summary>
    /// Returns false for an empty array.
    /// </summary>
    public bool IsAControllerInState(ControllerStates state)
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            if (this.controllers[i].GetCurrentState() == state)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true for an empty array, since no controller fails the check.
    /// </summary>
    public bool AreAllControllersInState(ControllerStates state)
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            if (this.controllers[i].GetCurrentState() != state)
            {
                return false;
            }
        }
        return true;
    }

    public void SetControllersState(ControllerStates state)
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            this.controllers[i].ChangeState(state);
        }
    }

    public void SetControllerStateToMisc(bool limitToOneHand)
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            this.controllers[i].ChangeStateToMisc(limitToOneHand);
        }
    }

    /// <summary>
    /// Negative indices are ignored; non-negative ones are passed to each controller unchecked.
    /// </summary>
    public void SetCharacterColorScheme(int characterIndex)
    {
        if (characterIndex < 0)
        {
            return;
        }
        for (int i = 0; i < this.controllers.Length; i++)
        {
            this.controllers[i].SetCharacterColor(characterIndex);
        }
    }

    /// <summary>
    /// True if any controller reports itself in use. The pick-word state calls this to enforce its
    /// one-hand limit.
    /// </summary>
    public bool AControllerIsInUse()
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            if (this.controllers[i].IsInUse())
            {
                return true;
            }
        }
        return false;
    }

    public void DisablePickUp()
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            this.controllers[i].DisablePickUp();
        }
    }

    public void EnablePickUp()
    {
        for (int i = 0; i < this.controllers.Length; i++)
        {
            this.controllers[i].EnablePickUp();
        }
    }

    public void SetPuppetHighlighting(bool to)
    {
        for (int i = 0; i < controllers.Length; i++)
        {
            controllers[i].SetHighlightingPuppetActive(to);
        }
    }

    /// <summary>
    /// Returns true for every hand passed in, whatever dominantHand holds.
    /// </summary>
    public bool IsDominantHand(Hand hand)
    {
        return true;
    }
}
