/*
 * Controller state for carrying a pickup along the layer-10 plane. A grip raycasts for a pickup
 * and hands the controller to it through ControllerGrabbed. AttachWord then parents the object
 * under a fresh container, which UpdateAttachment moves each frame to the point where the aim ray
 * meets the plane. Release and forced release both go through DropCard to the pickup's
 * ControllerReleased, and DetachWord undoes the attachment and destroys the container.
 */
using UnityEngine;

public class scr_ctrl_state_pickWord : scr_controllerState
{
    /// <summary>
    /// Added to the plane's z when useOffset is set; for example, a plane at z = 2 puts the
    /// container at z = 2.15.
    /// </summary>
    private const float offsetZ = 0.15f;

    private scr_controlHandler controlHandler;

    private scr_basePickUp attachedObject;
    private Transform attachedContainer;

    private float attachRotationOffset;
    private float controllerRotationOffset;

    private bool onPuppetPlane;
    private bool limitToOneHand;
    /// <summary>
    /// useOffset starts as true in the constructor. limitToOneHand stays false until
    /// LimitToOnePickUp is called.
    /// </summary>
    private bool useOffset;

    public scr_ctrl_state_pickWord(scr_controlHandler theControlHandler, scr_controller theController, int stateID)
        : base(theController, stateID)
    {
        this.attachedPosOffset = Vector3.zero;
        this.rotationOffset = Vector3.zero;
        this.useOffset = true;
        this.controlHandler = theControlHandler;
    }

    public override void Enter()
    {
        base.Enter();
        this.controller.ShowMesh();
        this.attachedPosOffset = Vector3.zero;
        this.rotationOffset = Vector3.zero;
        this.attachRotationOffset = 0;
        this.controllerRotationOffset = 0;
        this.onPuppetPlane = false;
        this.controller.SetPose(ControllerStates.PICKING_WORD);
        this.controller.SetAimActive(true);
    }

    /// <summary>
    /// Returns true without raycasting when something is already held, the controller is in use or
    /// pick-up is disabled. Returns false when the one-hand limit blocks the grip or the ray finds
    /// no object that can be picked up.
    /// </summary>
    public bool OnGrip()
    {
        if (this.attachedObject != null || this.controller.IsInUse() || !this.controller.IsPickUpEnabled())
        {
            return true;
        }
        if (this.limitToOneHand && this.controlHandler.AControllerIsInUse())
        {
            return false;
        }
        RaycastHit hit;
        // The mask is inverted, so the 150-unit ray hits every layer except "Puppet Plane".
        int mask = LayerMask.GetMask("Puppet Plane");
        mask = ~mask;
        if (Physics.Raycast(this.controller.GetRay(), out hit, 150f, mask))
        {
            scr_basePickUp pickUp = hit.collider.GetComponent<scr_basePickUp>();
            if (pickUp != null && pickUp.CanBePickedUp())
            {
                Vector3 objPos = pickUp.transform.position;
                // The offset is the object's XY position minus the hit point: an object at (1, 2)
                // hit at (0.5, 2.5) gives (0.5, -0.5).
                Vector2 offset = new Vector2(objPos.x - hit.point.x, objPos.y - hit.point.y);
                this.controller.SetAimActive(false);
                this.controller.ExtendTo(hit.distance);
                // attachedObject is not set here; only AttachWord assigns it.
                pickUp.ControllerGrabbed(this.controller, offset);
                return true;
            }
        }
        return false;
    }

    public void OnRelease()
    {
        this.DropCard();
    }

    private void DropCard()
    {
        if (this.attachedObject == null && !this.controller.IsInUse())
        {
            return;
        }
        this.controller.SetAimActive(true);

        this.attachedObject.ControllerReleased(this.controller);
    }

    public override void Update()
    {
        if (this.attachedObject != null)
        {
            this.UpdateAttachment();
        }
        base.Update();
    }

    private void UpdateAttachment()
    {
        RaycastHit rayhit;
        // The layer mask 1 << 10 limits the ray to layer 10. If the ray misses, the container
        // keeps its last position.
        if (Physics.Raycast(this.controller.aimPoint.position, this.controller.aimPoint.forward, out rayhit, 9999, (1 << 10)))
        {

            if (!this.onPuppetPlane)
            {
                // The container's rotation is zeroed only on the first plane hit after Enter,
                // because only Enter clears onPuppetPlane.
                this.onPuppetPlane = true;
                this.attachedContainer.eulerAngles = Vector3.zero;
            }

            
            float newZPos = rayhit.collider.transform.position.z;
            if (this.useOffset)
            {
                newZPos += scr_ctrl_state_pickWord.offsetZ;
            }
            this.attachedContainer.position = new Vector3(rayhit.point.x, rayhit.point.y, newZPos);
            // The beam is sized to the container's distance from the aim point, and that distance
            // includes the z offset.
            this.controller.ExtendTo(Vector3.Distance(this.attachedContainer.position, this.controller.aimPoint.position));
            
        }

    }

    public override int CheckTransitions()
    {
        return base.CheckTransitions();
    }

    public override void Exit()
    {
        base.Exit();
    }

    /// <summary>
    /// Ignored while the controller is in use. Otherwise it marks the controller in use, so a
    /// second call does nothing until DetachWord clears that flag.
    /// </summary>
    public void AttachWord(scr_basePickUp toAttach, Vector3 offset)
    {
        if (this.controller.IsInUse())
        {
            return;
        }
        this.attachedObject = toAttach;
        this.attachedPosOffset = offset;

        this.attachRotationOffset = toAttach.transform.eulerAngles.z;
        this.controllerRotationOffset = this.transform.eulerAngles.z;

        this.attachedContainer = new GameObject("AttachContainer").transform;
        this.attachedObject.transform.parent = this.attachedContainer;
        this.attachedObject.transform.localPosition = this.attachedPosOffset;

        this.controller.PlaySoundEffect(this.controller.sndPickUpWC);

        this.controller.SetInUse(true);
    }

    public void DetachWord()
    {
        if (this.attachedObject != null)
        {
            // The object is unparented before the container is destroyed, since destroying a
            // GameObject also destroys its children.
            this.attachedObject.transform.parent = null;
            this.attachedObject = null;

            GameObject.Destroy(this.attachedContainer.gameObject);
            this.controller.SetInUse(false);
            this.controller.PlaySoundEffect(this.controller.sndReleaseWC);

            this.controller.ExtendTo(0f);
        }
    }

    public void ForceRelease()
    {
        this.DropCard();
    }

    public bool OnPuppetPlane()
    {
        return this.onPuppetPlane;
    }

    public GameObject GetAttachedObject()
    {
        return attachedObject.gameObject;
    }

    public void LimitToOnePickUp()
    {
        this.limitToOneHand = true;
    }

    public void AllowMultiplePickUps()
    {
        this.limitToOneHand = false;
    }

    public void SetUseOffset(bool to)
    {
        this.useOffset = to;
    }

}
