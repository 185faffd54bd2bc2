/*
 * Lets a controller grab and release an object. It records which hand holds the object, so only
 * one hand can take it at a time and only that hand can let go.
 */
using UnityEngine;

public class scr_basePickUp : MonoBehaviour
{
    protected bool isInteractedWith;

    protected Hand attachedHand;

    protected bool canBePickedUp = true;

    public virtual void ControllerGrabbed(scr_controller controller, Vector2 posOffset)
    {
        if (!canBePickedUp || isInteractedWith)
            return;

        isInteractedWith = true;

        attachedHand = controller.handIndex;

        controller.AttachWordCard(this, posOffset);
    }

    public virtual void ControllerReleased(scr_controller controller)
    {
        if (!isInteractedWith || controller.handIndex != attachedHand)
            return;
         
       isInteractedWith = false;
       // LEFT is only the reset value; isInteractedWith, not this field, says whether anything is
       // held.
       attachedHand = Hand.LEFT;

       controller.DetachWordCard();
    }

    public void SetPickUp(bool to)
    {
        canBePickedUp = to;
    }

    public bool CanBePickedUp()
    {
        return canBePickedUp && !isInteractedWith;
    }
}
