/*
 * Controller state for grabbing, carrying, flipping, scaling and stamping puppet groups. A grip
 * asks the inventory for the group under the aim ray, passes the controller to it and snapshots
 * the group into stampData. AttachPuppet then parents the group under a fresh container that
 * UpdateAttachment moves every frame: onto the layer-10 plane when the ray hits it, and to the
 * beam tip otherwise. Dropping on the plane raises onDroppedPuppetOnPlane and runs the inventory
 * drop check, while dropping off it destroys the puppet. stampData outlives the drop, so the brush
 * button keeps stamping copies of the last grabbed group.
 */
using UnityEngine;
using System;

public class scr_ctrl_state_puppet : scr_controllerState
{
    private const float STAMP_TIME_THRESHOLD = 0.25f;
    
    public event Action<scr_puppetGroup> onDroppedPuppetOnPlane;

    /// <summary>
    /// Snapshot of the last grabbed group's parenting copy, flip state and scale index. The flip
    /// and scale buttons keep it in step with the held group.
    /// </summary>
    private StampData stampData;

    private scr_puppetGroup attachedObject;
    /// <summary>
    /// The group this hand last gave a POINT highlight, kept so that highlight calls happen only
    /// when the aimed group changes.
    /// </summary>
    private scr_puppetGroup previouslyAimedAt;
    private Transform attachedContainer;

    private float attachRotationOffset;
    private float controllerRotationOffset;

    private bool onPuppetPlane;

    /// <summary>
    /// Set to realtimeSinceStartup when a grip finds no puppet.
    /// </summary>
    private float timeGripWasPressed;

    /// <summary>
    /// True if the held puppet was shown as a ground preview on the previous frame; used to detect
    /// entering and leaving that mode.
    /// </summary>
    private bool previouslyGrounded;




    public scr_ctrl_state_puppet(scr_controller theController, int stateID)
        : base(theController, stateID)
    {
        this.attachedPosOffset = Vector3.zero;
        this.rotationOffset = Vector3.zero;

        this.preGroundPreviewPos = Vector3.zero;
        this.preGroundPreviewEuler = Vector3.zero;
        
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
        this.controller.SetPose(ControllerStates.PUPPETS);
        this.controller.SetAimActive(true);
        this.previouslyAimedAt = null;
    }

    /// <summary>
    /// Unlike the word state, returns false when something is already held, the controller is in
    /// use or pick-up is disabled.
    /// </summary>
    public bool OnGrip()
    {
        if (this.attachedObject != null || this.controller.IsInUse() || !this.controller.IsPickUpEnabled())
        {
            return false;
        }
        scr_inventory inventory = scr_inventory.Instance;

        float distance = 0f;
        Vector2 grabOffset = Vector2.zero;
        scr_puppet grabbedPuppet = null;
        scr_puppetGroup grabbedGroup = inventory.GetRaycastPuppet(this.controller.GetRay(), 150f, out grabbedPuppet, out grabOffset, out distance);
        if (grabbedGroup != null)
        {
            this.controller.SetAimActive(false);
            this.controller.ExtendTo(distance);
            grabbedGroup.ControllerGrabbed(this.controller, grabbedPuppet, grabOffset);
            this.stampData = new StampData();
            this.stampData.parentingData = grabbedGroup.GetCopy();
            this.stampData.flipped = grabbedGroup.IsFlipped();
            this.stampData.scaleIndex = grabbedGroup.GetBasePuppet().GetScaleIndex();
            // Set to true so the first plane hit in UpdateAttachment skips the container reset and
            // the scale-up tween.
            this.onPuppetPlane = true;
            return true;
        }
        this.timeGripWasPressed = Time.realtimeSinceStartup;
        return false;

        
    }

    public void OnRelease()
    {
        // Only a controller marked in use drops here; ForceRelease and Exit call DropPuppet
        // directly instead.
        if (this.controller.IsInUse())
        {   
            this.DropPuppet();
        }
    }

    private void DropPuppet()
    {
        if (this.attachedObject == null && !this.controller.IsInUse())
        {
            return;
        }
        this.controller.SetAimActive(true);
        scr_inventory inventory = scr_inventory.Instance;
        // On the plane the group is kept; off the plane it is destroyed through the inventory.
        if (this.OnPuppetPlane())
        {
            if (this.onDroppedPuppetOnPlane != null)
            {
                this.onDroppedPuppetOnPlane(attachedObject);
            }

            // Kept in a local so DoDropCheck still gets the group if ControllerReleased clears
            // attachedObject.
            scr_puppetGroup dropped = this.attachedObject;
            this.attachedObject.ControllerReleased(this.controller);
            inventory.DoDropCheck(dropped, this.controller.GetRay());
        }
        else
        {
            inventory.DestroyPuppet(this.attachedObject);
            this.controller.ExtendTo(0f);
            this.controller.SetInUse(false);
            if (this.controller.sndDelete != null)
            {
                // The pitch varies between 0.9 and 1.1, so repeated deletes differ in pitch.
                this.controller.sndDelete.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                this.controller.sndDelete.Play();
            }
            if (this.attachedContainer.gameObject != null)
            {
                GameObject.Destroy(this.attachedContainer.gameObject);
            }
        }
    }


    public override void Update()
    {
        if (this.attachedObject != null)
        {
            this.UpdateAttachment();
        }
        else if(controller.IsHighlightingPuppetActive())
        {
            // Hover highlighting runs only while nothing is held and highlighting is active for
            // this controller.
            scr_puppetGroup aimedPuppet = scr_inventory.Instance.GetPuppetAimedAt( this.controller.GetRay(), 150f );
            if ( aimedPuppet != null )
            {
                if ( aimedPuppet != previouslyAimedAt )
                {              
                    
                    if(previouslyAimedAt != null)
                    {
                        previouslyAimedAt.SetHighlightStateOnGroup( HighlightState.NONE, controller.handIndex );    // Remove highlight
                    }

                    aimedPuppet.SetHighlightStateOnGroup( HighlightState.POINT, controller.handIndex );         // Add highlight
                    previouslyAimedAt = aimedPuppet;

                }
            }
            else
            {
                if(previouslyAimedAt !=  null)
                {
                    previouslyAimedAt.SetHighlightStateOnGroup( HighlightState.NONE, controller.handIndex );        // Remove highlight
                    previouslyAimedAt = null;
                }
            }
        }

        // Stamping needs a non-empty snapshot, room under the puppet limit and a brush press this
        // frame. It works whether or not a puppet is held.
        if (this.stampData.parentingData != null && 
            this.stampData.parentingData.Length > 0 &&
            !scr_inventory.Instance.ReachedPuppetLimit() &&
            scr_input.GetBrushButtonDown(this.controller.handIndex))
        {
            RaycastHit rayhit;
            if (Physics.Raycast(this.controller.aimPoint.position, 
                this.controller.aimPoint.forward, out rayhit, 
                9999, (1 << 10)))
            {
                Vector3 rot = Vector3.zero;
                
                Vector3 pos = rayhit.point;
                // A held puppet is copied at its own position and rotation. Otherwise the copy
                // goes to the ray hit point, turned against the controller's angles with x and y
                // cleared: controller angles (10, 20, 30) give (0, 0, -30).
                if (this.attachedObject != null)
                {
                    rot = this.attachedObject.GetTransform().eulerAngles;
                    pos = this.attachedObject.GetTransform().position;
                }
                else
                {
                    rot = -this.controller.transform.eulerAngles;
                    rot.x = rot.y = 0;
                }
                scr_inventory.Instance.CreateCopy(this.stampData.parentingData,
                    this.stampData.flipped,
                    this.stampData.scaleIndex, 
                    pos,
                    rot);
                this.controller.OnStamp();
            }
        }
        base.Update();
    }

    private void UpdateAttachment()
    {
        Transform attachedTransform = this.attachedObject.GetTransform();

        
        RaycastHit rayhit;
        if (Physics.Raycast(this.controller.aimPoint.position, this.controller.aimPoint.forward, out rayhit, 9999, (1 << 10) ))
        {

            // On the first frame back on the plane, the container is unrotated, any running tween
            // is stopped, and the container grows back to full scale over 0.1 s.
            if (!this.onPuppetPlane)
            {
                this.onPuppetPlane = true;
                this.attachedContainer.eulerAngles = Vector3.zero;

                iTween.Stop(this.attachedContainer.gameObject);
                iTween.ScaleTo(this.attachedContainer.gameObject, Vector3.one, 0.1f);
                this.attachedObject.ShowParticle();


            }


            float newZPos = rayhit.collider.transform.position.z;

            bool isGrounded = GetAttachedPuppet().IsPreviewingGround();

            // During ground preview, the saved offset and rotation are restored, rotated for this
            // frame and saved again. The puppet is then shown at local zero and unrotated, with
            // the container pinned at y = -0.89, so the tracked rotation survives the flat
            // preview.
            if (isGrounded)
            {
                // The pose is saved only on the frame ground preview begins, before it is
                // overwritten below.
                if(!previouslyGrounded)
                { 
                    this.preGroundPreviewPos = attachedTransform.localPosition;
                    this.preGroundPreviewEuler = attachedTransform.eulerAngles;
                }

                attachedTransform.localPosition = this.preGroundPreviewPos;
                attachedTransform.eulerAngles = this.preGroundPreviewEuler;



                // Turns the puppet against the change in controller roll since attach. Attached
                // with controller z = 40 and puppet z = 0, a roll to z = 10 gives -(10 - 40) - (0
                // - 0) = 30. The puppet turns to 30 about the hit point, and the next frame's
                // angle is 0.
                float angle = -(this.transform.eulerAngles.z - this.controllerRotationOffset) - (attachedTransform.eulerAngles.z - this.attachRotationOffset);
                if (angle != 0)
                { 
                    attachedTransform.RotateAround(rayhit.point, Vector3.forward, angle); // Actually rotating the puppet
                    Vector3 ang = attachedTransform.eulerAngles;
                    ang.x = ang.y = 0;

                    this.preGroundPreviewEuler = ang;
                }
                
                this.attachedContainer.position = new Vector3(rayhit.point.x, -0.89f, newZPos);

                attachedTransform.localPosition = Vector3.zero;
                attachedTransform.eulerAngles = new Vector3(0, 0, 0);

                
                
                previouslyGrounded = true;
            }
            else
            {
                // Leaving ground preview puts back the attach offset and the rotation tracked
                // while grounded.
                if(previouslyGrounded == true)
                {
                    attachedTransform.localPosition = this.attachedPosOffset;
                    attachedTransform.eulerAngles = this.preGroundPreviewEuler;
                    previouslyGrounded = false;
                }

                // ATTACHED PREVIEW CONTAINER IS THE PARENT OF THE PUPPET
                this.attachedContainer.position = new Vector3(rayhit.point.x, rayhit.point.y, newZPos);

                float angle = -(this.transform.eulerAngles.z - this.controllerRotationOffset) - (attachedTransform.eulerAngles.z - this.attachRotationOffset);
                if (angle != 0)
                {
                    attachedTransform.RotateAround(rayhit.point, Vector3.forward, angle);
                    Vector3 ang = attachedTransform.eulerAngles;
                    ang.x = ang.y = 0;
                    attachedTransform.eulerAngles = ang;
                }
            }

            // Extends the beam to the plane hit distance.
            this.controller.ExtendTo(rayhit.distance);
        }
        else
        {
            if (this.onPuppetPlane)
            {
                // On the first frame off the plane, the beam retracts, the current rotation is
                // kept with its z negated, and the container shrinks to near zero over 0.1 s.
                previouslyGrounded = false;
                this.controller.ExtendTo(0f);
                this.onPuppetPlane = false;
                this.rotationOffset = attachedTransform.eulerAngles;
                this.rotationOffset.z *= -1;

                iTween.ScaleTo(this.attachedContainer.gameObject, new Vector3(0.0001f, 0.0001f, 0.0001f), 0.1f);
                this.attachedObject.HideParticle();
            }

            // Off the plane the container sits at the beam's tip: the extension's position plus
            // its forward direction times its z scale.
            this.attachedContainer.position = this.controller.extension.position + (this.controller.extension.forward.normalized) * this.controller.extension.localScale.z;
            this.attachedContainer.eulerAngles = this.transform.eulerAngles + this.rotationOffset;
        }

        if (scr_input.GetFlipButtonDown(this.controller.handIndex))
        {
            this.attachedObject.DoFlip();
            // Flip and scale changes are copied into stampData so later stamps match the held
            // group.
            this.stampData.flipped = !this.stampData.flipped;
            this.controller.PlaySoundEffect(this.controller.sndFlip);
        }

        if (scr_input.GetScaleUpButtonDown(this.controller.handIndex))
        {
            this.attachedObject.ChangeScale(Direction.INCREASE);
            this.stampData.scaleIndex = this.attachedObject.GetBasePuppet().GetScaleIndex();
            this.controller.PlaySoundEffectSize("+");
        }
        if (scr_input.GetScaleDownButtonDown(this.controller.handIndex))
        {
            this.attachedObject.ChangeScale(Direction.DECREASE);
            this.stampData.scaleIndex = this.attachedObject.GetBasePuppet().GetScaleIndex();
            this.controller.PlaySoundEffectSize("-");
        }

    }

    public void AttachPuppet(scr_puppetGroup toAttach, Vector2 posOffset)
    {
        // Ignored while the controller is in use. Otherwise it resets ground tracking, records the
        // group's and the state's z rotations for the angle math in UpdateAttachment, and marks
        // the controller in use.
        if (this.controller.IsInUse())
        {
            return;
        }
        this.previouslyGrounded = false;
        this.attachedObject = toAttach;
        this.attachedPosOffset = posOffset;

        this.attachRotationOffset = toAttach.transform.eulerAngles.z;
        this.controllerRotationOffset = this.transform.eulerAngles.z;

        this.attachedContainer = new GameObject("AttachContainer").transform;
        this.attachedObject.transform.parent = this.attachedContainer;
        this.attachedObject.transform.localPosition = this.attachedPosOffset;

        this.controller.SetInUse(true);

        // The held group is forced to the top of scr_sorting's order until DetachPuppet removes
        // it.
        scr_sorting.Instance.ForceObjectToTop(this.attachedObject);
        scr_sorting.Instance.MoveToFront(this.attachedObject);
    }

    public void DetachPuppet()
    {
        if (this.attachedObject != null)
        {
            scr_sorting.Instance.RemoveFromForceObjectToTop(this.attachedObject);
            // Unparented before the container is destroyed, since Destroy would take the
            // container's children with it.
            this.attachedObject.transform.parent = null;
            this.attachedObject = null;

            GameObject.Destroy(this.attachedContainer.gameObject);
            this.controller.SetInUse(false);

            this.controller.ExtendTo(0f);
        }
    }

    public override void Exit()
    {
        base.Exit();
        // A held puppet is dropped on leaving the state: released if over the plane, destroyed
        // otherwise.
        if (this.attachedObject != null)
        {
            this.DropPuppet();
        }
    }

    public scr_puppetGroup GetAttachedPuppet()
    {
        return this.attachedObject;
    }

    public bool HavePuppetAttached()
    {
        return this.attachedObject != null;
    }

    public bool OnPuppetPlane()
    {
        return this.onPuppetPlane;
    }

    public void ForceRelease()
    {
        this.DropPuppet();
    }


    
}
