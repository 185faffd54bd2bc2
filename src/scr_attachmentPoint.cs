/*
 * A socket on a puppet that other puppets attach to. Each frame it follows a target transform, and
 * on attach it reparents the incoming puppet here, gives it a signed offset per attachment type
 * and registers it with the owner's group. Initialize must run first, because SetFollowTarget,
 * UpdateFollow and both AttachPuppet overloads use the transform and owner it stores. Attaching
 * over an occupied point destroys the old puppet, while DetachPuppet only clears the link and its
 * offsets. Both changes are announced through onAttachedPuppet and onDetachedPuppet.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class scr_attachmentPoint : MonoBehaviour
{
    public event System.Action<scr_attachmentPoint, scr_puppet, int> onAttachedPuppet;
    public event System.Action<scr_attachmentPoint, scr_puppet> onDetachedPuppet;

    public AttachmentType attachmentType = AttachmentType.FACE;

    private Transform transform;

    private Transform follow;

    private scr_puppet attachedPuppet;
    private scr_puppet owner;

    private float rotationOffset;

    private bool haveInitialized;

    private int index;



    public scr_attachmentPoint()
    {
        positionOffset = Vector3.zero;
        scaleOffset = Vector3.zero;
    }

    public void Initialize(scr_puppet ownerPuppet, int ownerIndex)
    {
        // Repeated calls are ignored, so the first owner and index stick.
        if (haveInitialized)
            return;

        transform = GetComponent<Transform>();
        owner = ownerPuppet;
        haveInitialized = true;
        index = ownerIndex;
    }

    public void SetFollowTarget(Transform target, Vector3 targetOffset)
    {
        follow = target;
        // Only x and y of the offset are kept, because UpdateFollow takes depth from this point's
        // own position.
        targetOffset.z = 0;
        positionOffset = targetOffset;
        // The current z rotation and scale become the base that UpdateFollow adds the target's
        // rotation and scale change to.
        rotationOffset = transform.eulerAngles.z;
        scaleOffset = transform.localScale;
    }

    private void Update()
    {
        UpdateFollow();
    }

    private void UpdateFollow()
    {
        if(follow != null)
        {
            Vector3 newPos = follow.position;
            newPos.z = transform.position.z;
            float yScale = owner.GetTransform().lossyScale.y;

            // Offsets run along the target's own up and right axes, so they turn with it, and they
            // are scaled by the owner's world scale. For example, a positionOffset.y of 0.2 with
            // an owner scale y of 2 moves the point 0.4 along up.
            newPos += follow.up.normalized * (positionOffset.y * yScale);

            float xScale = owner.GetTransform().lossyScale.x;
            newPos += follow.right.normalized * (positionOffset.x * xScale);
            
            transform.position = newPos;
            // Local depth is zeroed after the world move, so the point sits flat in its parent.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

            float xOffset = 1f - follow.localScale.x;
            float yOffset = 1f - follow.localScale.y;
            // The base scale shrinks by however far the target's local scale falls below 1. A base
            // of 1.2 with a target x of 0.9 gives an x of 1.1.
            transform.localScale = new Vector3(scaleOffset.x - xOffset, scaleOffset.y - yOffset, 1);

            float newRot = follow.eulerAngles.z;
            // A flipped owner mirrors the stored rotation offset by negating it.
            if (owner.IsFlipped())
                newRot += -rotationOffset;
            else
                newRot += rotationOffset;

            transform.eulerAngles = new Vector3(0, 0, newRot);
        }
    }

    public void AttachPuppet(scr_puppetGroup childGroup)
    {
        if (!haveInitialized)
            return;

        scr_puppet basePuppet = childGroup.GetBasePuppet();

        // The puppet's attach mask must contain every bit of this point's type, so a mask that
        // includes FACE passes a FACE point.
        if ((basePuppet.GetAttachesTo() & attachmentType) != attachmentType)
            return;

        // Any puppet already here is destroyed, along with its direct children, before the new one
        // takes its place.
        DestroyAttachedPuppet();

        scr_puppetGroup group = owner.GetGroup();
        Transform newPuppet = basePuppet.GetTransform();
        newPuppet.parent = transform;
        
        float modifier = 0;
        // Each type gets its own signed value: negative for VEHICLE and BACK, positive for the
        // rest. A type not listed keeps 0.
        switch (attachmentType)
        {
            case AttachmentType.VEHICLE:
                modifier = -3.7e-05f;
                break;
            case AttachmentType.BACK:
                modifier = -2.2e-05f;
                break;
            case AttachmentType.HAND:
                modifier = 3.5e-05f;
                break;
            case AttachmentType.HAT:
                modifier = 3.2e-05f;
                break;
            case AttachmentType.FACE:
                modifier = 2.9e-05f;
                break;
            case AttachmentType.LOWER_FACE:
                modifier = 2.6e-05f;
                break;
            case AttachmentType.MAKE_UP:
                modifier = 2.3e-05f;
                break;
            case AttachmentType.TORCH_HACK:
                modifier = 2.3e-05f;
                break;

        }

        if(attachmentType == AttachmentType.VEHICLE || attachmentType == AttachmentType.BACK)
        {
            // If the owner is parented as a VEHICLE and the new puppet attaches as BACK, the
            // modifier is lowered again instead of being pushed to the child group's puppets. On a
            // BACK point that gives -2.2e-05 - 2.2e-05 = -4.4e-05.
            if (owner.IsParented() && owner.GetAttachesTo() == AttachmentType.VEHICLE && basePuppet.GetAttachesTo() == AttachmentType.BACK)
            {
                modifier -= 2.2e-05f;
            }
            else
                childGroup.ModifyOffsetToChildsOf(basePuppet, modifier);
        }
        else if(owner.IsParented())
        {
            // Other types on an owner that rides a VEHICLE take the vehicle value on top. A HAT
            // gives 3.2e-05 - 3.7e-05 = -0.5e-05.
            AttachmentType ownerAttachment = owner.GetAttachesTo();
            if(ownerAttachment == AttachmentType.VEHICLE)
            {
                modifier += -3.7e-05f;
            }
        }

        basePuppet.SetChildOffset(modifier);
        newPuppet.localPosition = Vector3.zero;
        // The facing sign of the x scale survives the reset to unit scale, so a mirrored puppet
        // stays mirrored.
        float prevFacing = newPuppet.localScale.x < 0 ? -1 : 1;
        newPuppet.localScale = new Vector3(1 * prevFacing, 1, 1);

        if (basePuppet.GetPuppetData().resetRotationOnAttach)
            newPuppet.localEulerAngles = Vector3.zero;

        attachedPuppet = basePuppet;
        basePuppet.SetParent(owner, this, index);
        // The child group's puppets are merged into the owner's group, and then the child group's
        // GameObject is destroyed.
        group.AddPuppet(childGroup);
        Destroy(childGroup.gameObject);

        if (onAttachedPuppet != null)
            onAttachedPuppet(this, basePuppet, index);
    }

    /// <summary>
    /// Follows the same steps as the group overload for a single puppet. The difference is that the
    /// puppet is added to the owner's group directly, no group object is destroyed, and VEHICLE and
    /// BACK offsets go through the owner's group.
    /// </summary>
    public void AttachPuppet(scr_puppet childPuppet)
    {
        if (!haveInitialized)
            return;

        if ((childPuppet.GetAttachesTo() & attachmentType) != attachmentType)
            return;

        DestroyAttachedPuppet();

        scr_puppetGroup group = owner.GetGroup();
        Transform newPuppet = childPuppet.GetTransform();
        newPuppet.parent = transform;

        
        float modifier = 0;
        switch (attachmentType)
        {
            case AttachmentType.VEHICLE:
                modifier = -3.7e-05f;
                break;
            case AttachmentType.BACK:
                modifier = -2.2e-05f;
                break;
            case AttachmentType.HAND:
                modifier = 3.5e-05f;
                break;
            case AttachmentType.HAT:
                modifier = 3.2e-05f;
                break;
            case AttachmentType.FACE:
                modifier = 2.9e-05f;
                break;
            case AttachmentType.LOWER_FACE:
                modifier = 2.6e-05f;
                break;
            case AttachmentType.MAKE_UP:
                modifier = 2.3e-05f;
                break;
            case AttachmentType.TORCH_HACK:
                modifier = 2.3e-05f;
                break;
        }

        if (attachmentType == AttachmentType.VEHICLE || attachmentType == AttachmentType.BACK)
        {
            if (owner.IsParented() && owner.GetAttachesTo() == AttachmentType.VEHICLE && childPuppet.GetAttachesTo() == AttachmentType.BACK)
            {
                modifier -= 2.2e-05f;
            }
            else
                group.ModifyOffsetToChildsOf(childPuppet, modifier);
        }
        else if (owner.IsParented())
        {
            AttachmentType ownerAttachment = owner.GetAttachesTo();
            if (ownerAttachment == AttachmentType.VEHICLE)
            {
                modifier += -3.7e-05f;
            }
        }

        childPuppet.SetChildOffset(modifier);
        newPuppet.localPosition = Vector3.zero;
        float prevFacing = newPuppet.localScale.x < 0 ? -1 : 1;
        newPuppet.localScale = new Vector3(1 * prevFacing, 1, 1);

        if (childPuppet.GetPuppetData().resetRotationOnAttach)
            newPuppet.localEulerAngles = Vector3.zero;

        attachedPuppet = childPuppet;

        childPuppet.SetParent(owner, this,index);
        group.AddPuppet(childPuppet);

        if (onAttachedPuppet != null)
            onAttachedPuppet(this, childPuppet, index);
    }

    public void DetachPuppet()
    {
        if (attachedPuppet == null)
            return;

        // A detached VEHICLE adds 3.7e-05 to its children's offsets, equal and opposite to the
        // VEHICLE value given at attach.
        if(attachedPuppet.GetAttachesTo() == AttachmentType.VEHICLE)
        {
            scr_puppetGroup group = attachedPuppet.GetGroup();
            group.ModifyOffsetToChildsOf(attachedPuppet, 3.7e-05f);
        }

        attachedPuppet.SetChildOffset(0);

        // Listeners are told before SetParent clears the link.
        if (onDetachedPuppet != null)
            onDetachedPuppet(this, attachedPuppet);

        attachedPuppet.SetParent(null,null,index);
        attachedPuppet = null;
    }

    private void DestroyAttachedPuppet()
    {
        if(attachedPuppet != null)
        {
            scr_puppetGroup aGroup = attachedPuppet.GetGroup();
            List<scr_puppet> childs = new List<scr_puppet>();

            // Direct children are found through GetParent before anything is removed, and
            // grandchildren are not collected.
            scr_puppet[] all = aGroup.GetPuppetsInGroup();
            
            for (int i = 0; i < all.Length; i++)
            {
                if(all[i].GetParent() == attachedPuppet)
                    childs.Add(all[i]);
            }

            aGroup.RemovePuppet(attachedPuppet);

            for (int i = 0; i < childs.Count; i++)
            {
                aGroup.RemovePuppet(childs[i]);
            }

            // Only the attached puppet's GameObject is destroyed here; its children are just
            // removed from the group.
            Destroy(attachedPuppet.gameObject);
        }
    }

    public bool CompareAttachment(scr_puppet puppet)
    {
        return puppet == attachedPuppet;
    }

    public bool CanBeAttached(AttachmentType puppetAttachesTo)
    {
        return (puppetAttachesTo & attachmentType) == attachmentType;
    }

    public bool HaveAttachment()
    {
        return attachedPuppet != null;
    }

}
