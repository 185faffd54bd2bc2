/*
 * The state in which a controller holds a card. Enter shows the hand in its card pose with aiming
 * on. SetCard parents the card to aimPointCard with zero offsets, marks the controller in use and
 * plays the word-card sound or the plain pickup sound. Exit lets the card go and clears the in-use
 * mark.
 */
using UnityEngine;

public class scr_ctrl_state_holdingCard : scr_controllerState
{
    private Transform card;
    private bool isWordCard;

    public scr_ctrl_state_holdingCard(scr_controller theController, int stateID)
        : base(theController, stateID)
    {
        // With zero offsets the card sits exactly on aimPointCard and takes its rotation.
        this.attachedPosOffset = Vector3.zero;
        this.rotationOffset = Vector3.zero;
    }

    public override void Enter()
    {
        base.Enter();
        this.controller.ShowMesh();
        this.controller.SetPose(ControllerStates.HOLDINGCARD);
        this.controller.SetAimActive(true);
    }

    /// <summary>
    /// The card (a name card or the word card) now follows the hand until another state takes over.
    /// </summary>
    public void SetCard(Transform theCard, bool wordCard)
    {
        this.card = theCard;
        this.isWordCard = wordCard;

        this.card.parent = this.controller.aimPointCard;
        this.card.localPosition = this.attachedPosOffset;
        this.card.localEulerAngles = this.rotationOffset;

        this.controller.SetInUse(true);
        this.controller.PlaySoundEffect(this.isWordCard ? this.controller.sndPickUpWC : this.controller.sndPickup);
    }

    public override void Exit()
    {
        // The card is unparented only if it still hangs on this hand, so a card that something
        // else has taken in the meantime stays where it is.
        if (this.card != null && this.card.parent == this.controller.aimPointCard)
        {
            this.card.parent = null;
        }

        this.card = null;
        // This runs on every exit, even when SetCard was never called.
        this.controller.SetInUse(false);

        base.Exit();
    }
}
