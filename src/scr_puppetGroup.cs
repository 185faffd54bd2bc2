/*
 * Keeps a set of puppets that move, scale and react as one grabbed object, tracking which puppets
 * belong to it and how they hang off one another, and reading that tree back out as index-based
 * parenting data. Initialize must run first, since it creates the puppet list and caches the
 * transform and highlighter. ControllerGrabbed and ControllerReleased bracket a hold: in between,
 * Update builds the ground-snap preview and shake effects, and release works out poke and
 * grounding, which DoDropEffect then applies. While held, scr_puppetGroupHighlighter re-checks
 * combine, parent and deparent candidates on a timer and writes a per-hand state into each
 * scr_puppetHighlight, which turns the higher of its two hand states into a color every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Rewired;

#region Support Classes
public partial class scr_puppetGroup : MonoBehaviour, scr_ISceneSortable
{
    /// <summary>
    /// GROUND_HIGH and GROUND_LOW bound an open y band for ground snapping: y = -0.86 is inside, y
    /// = -0.88 is not, because the test uses strict comparisons.
    /// </summary>
    private const float GROUND_HIGH = -0.85f;
    private const float GROUND_LOW = -0.88f;
    /// <summary>
    /// The y the group is moved to when a grounded drop snaps, just below the detection band.
    /// </summary>
    private const float GROUND = -0.89f;
    /// <summary>
    /// Hold time, in seconds, below which a release counts as a poke, provided the group also moved
    /// no more than 0.1 units.
    /// </summary>
    private const float POKE_TIME = 0.15f;

    // highlight colors
    public Color highlightColor = Color.green; // POINT
    public Color highlightColorCombine = Color.green; // COMBINE
    public Color highlightColorParent = Color.green; // PARENT
    public Color highlightColorConfirm = Color.green; // CONFIRM

    #region fields
    // refrences
    private Transform transform;
    /// <summary>
    /// Every puppet in the group, the base included; most methods walk this list, and removals loop
    /// backward over it.
    /// </summary>
    private List<scr_puppet> puppets;
    /// <summary>
    /// Root of the group's puppet tree. Flip, scale, ground snapping and the particle setup all act
    /// on this puppet alone.
    /// </summary>
    private scr_puppet basePuppet;
    /// <summary>
    /// The part the controller grabbed; null when the group is not held.
    /// </summary>
    private scr_puppet interactedPuppet;

    /// <summary>
    /// Fed the group's position each held frame; a true result triggers each puppet's shake effect.
    /// </summary>
    private ShakeDetection shakeDetector;

    // state info
    private bool haveInitialized;
    private bool isInteractedWith;
    /// <summary>
    /// Hand.NONE after release; ControllerReleased ignores any controller whose hand does not match
    /// this.
    /// </summary>
    private Hand attachedHand;
    /// <summary>
    /// Stays set until the end of ControllerReleased, which still needs it for the ground test
    /// after the controller detaches.
    /// </summary>
    private scr_controller attachedController;
    /// <summary>
    /// Cleared on the first release, so only the first hold after leaving the inventory counts as
    /// from the inventory.
    /// </summary>
    private bool fromInventory;

    // is particle prefab
    private bool isParticle;
    /// <summary>
    /// Guards DoDropEffect so the particle systems are spawned only once per group.
    /// </summary>
    private bool createdParticles;

    // drop effect
    private float timeHeld;
    /// <summary>
    /// Set in Initialize if the base puppet has a VEHICLE attachment point; vehicles send impacts
    /// only to the base puppet.
    /// </summary>
    private bool isVehicle;

    // sorting
    public float Thickness { get; set; }

    // impact triggering (might need to replace with better solution)
    private bool triggeredImpactThisFrame;


    // groudsnap
    private bool isGrounded;
    /// <summary>
    /// Seconds the controller has stayed in the ground band without a break; reset to zero whenever
    /// it leaves.
    /// </summary>
    private float groundPreviewTime;
    /// <summary>
    /// Becomes true only after more than 0.1 s in the band, and is cleared on leaving it or on
    /// grab.
    /// </summary>
    private bool isPreviewingGround;


    // puppetParticle
    private scr_puppetParticle particlePuppet;

    private scr_puppetGroupHighlighter puppetGroupHighlighter;
    /// <summary>
    /// If set at release, it is removed from sorting and destroyed, and the hidden inside meshes
    /// are shown again.
    /// </summary>
    private GameObject preview;
    #endregion

    #region Events

    // triggered when the puppet group is grabed or dropped
    // paramenters describe if the puppet group is from the inventory
    public event Action<scr_puppetGroup, bool> onPickedUp;
    /// <summary>
    /// Both pick-up and drop pass the fromInventory value as it stands before release clears it.
    /// </summary>
    public event Action<scr_puppetGroup, bool> onDropped;

    // triggered when the puppet is flipped and is given a bool flipped
    public event Action<bool> onFlipped;

    // triggered when this group has a puppet added or remove
    // given the puppet that was added or removed
    public event Action<scr_puppet> onPuppetAdded;
    /// <summary>
    /// Raised before the puppet is detached, so handlers still see the old attachment.
    /// </summary>
    public event Action<scr_puppet> onPuppetToBeRemoved;
    /// <summary>
    /// Raised before the base is swapped, with the base that is about to be replaced.
    /// </summary>
    public event Action<scr_puppet> onBasePuppetToBeRemoved;
    /// <summary>
    /// Raised once per puppet by RemovePuppet, even when the puppet was not in the list.
    /// </summary>
    public event Action<scr_puppet> onPuppetRemoved;

    // triggered when the group changes scale
    public event Action<int, float> onScaleChanged;

    /// <summary>
    /// Raised once, when the first drop spawns this group's particle systems.
    /// </summary>
    public event Action<scr_puppetGroup> onCreatedParticle;
    #endregion

    #region Unity Methods
    /// <summary>
    /// Initializes the puppet group maintainer.
    /// Note: I named it this way to diffrentiate from Unity Methods like Awake/Start
    /// </summary>
    /// <param name="puppet">The base puppet to prepare.</param>
    /// <param name="takenFromInventory">If set to <c>true</c>, the puppet has be taken from inventory.</param>
    public void Initialize(scr_puppet puppet, bool takenFromInventory = false)
    {
        // Repeated calls return at once, so the first call's base puppet and inventory flag win.
        if (haveInitialized)
            return;

        // The highlighter is expected on the same object; without it the Initialize call a few
        // lines down throws.
        transform = GetComponent<Transform>();
        puppetGroupHighlighter = GetComponent<scr_puppetGroupHighlighter>();

        puppets = new List<scr_puppet>();
        // The base joins through AddPuppet, so it is assigned to this group and raises
        // onPuppetAdded like any other member.
        AddPuppet(puppet);

        basePuppet = puppet;
        fromInventory = takenFromInventory;
        puppetGroupHighlighter.Initialize(this);

        // Parents the base under the group at its origin so the group transform drives it.
        puppet.transform.parent = transform;
        puppet.transform.localPosition = Vector3.zero;

        haveInitialized = true;

        isParticle = puppet.GetPuppetData().isParticleSystem;

        // Seeded with the current position so the first Update does not see a jump from the
        // origin.
        shakeDetector = new ShakeDetection();
        shakeDetector.Initialize(transform.position);

        // Only the base puppet's attachment points are checked, and the first VEHICLE one ends the
        // search.
        foreach (scr_attachmentPoint ap in puppet.GetAttachmentPoints())
        {
            if (ap.attachmentType == AttachmentType.VEHICLE)
            {
                isVehicle = true;
                break;
            }
        }
    }

    private void OnDestroy()
    {
        // Takes the group out of the sorting system and turns off any leftover highlights before
        // it goes.
        scr_sorting.Instance.RemoveObject(this);

        for (int i = 0; i < puppets.Count; i++)
        {
            // Unity's null check also skips puppets destroyed before the group.
            if (puppets[i] != null)
                puppets[i].TurnOffHighlight();
        }

        if (puppetGroupHighlighter != null)
            puppetGroupHighlighter.Deactivate();
    }

    private void Update()
    {
        // Cleared each frame so DoImpactEffect runs at most once per frame.
        triggeredImpactThisFrame = false;

        if (isInteractedWith)
        {
            // Ground preview is tracked only for a base puppet that snaps to ground.
            if (basePuppet.SnapToGround())
            {

                bool haveIntersection = false;
                Vector3 pos = attachedController.GetPositionAtPuppetPlane(out haveIntersection);

                // Example: pos.y = -0.86 gives true; -0.84 or -0.89 gives false.
                bool inYRange = pos.y < GROUND_HIGH && pos.y > GROUND_LOW;

                if (haveIntersection && inYRange)
                {
                    groundPreviewTime += Time.deltaTime;

                    // With 60 fps frames of about 0.0167 s, the seventh frame in a row in the band
                    // pushes the time past 0.1 s and turns the preview on.
                    if (groundPreviewTime > 0.1f)
                        isPreviewingGround = true;
                }
                else if (isPreviewingGround)
                {
                    // Leaving the band after a preview resets it and plays the snap-remove sound;
                    // leaving before the preview starts resets the timer silently.
                    groundPreviewTime = 0f;
                    isPreviewingGround = false;

                    scr_soundhandlerMP.Instance.sndSnapRemove.Play();
                }
                else
                {
                    groundPreviewTime = 0f;
                }
            }

            // Feeds the detector every held frame, so a release must Reset it to start the next
            // hold fresh.
            if (shakeDetector.Update(transform.position))
            {
                for (int i = puppets.Count - 1; i >= 0; i--)
                {
                    puppets[i].DoShakeEffect();
                }
            }

            // Read on release and by InPokeLimit to tell a poke from a drag.
            timeHeld += Time.deltaTime;
        }
    }
    #endregion

    #region Puppet Methods
    /// <summary>
    /// Adds a puppet to this group.
    /// Note: set the transform of puppet to the same as the group if you want the puppet to replace the
    ///       base transform and group puppet into it.
    /// </summary>
    /// <param name="puppet">The puppet to add.</param>
    public void AddPuppet(scr_puppet puppet)
    {
        // Appends with no duplicate check; adding a puppet twice puts it in the list twice.
        puppets.Add(puppet);
        puppet.AssignToGroup(this);

        if (onPuppetAdded != null)
            onPuppetAdded.Invoke(puppet);
    }

    public void AddPuppet(scr_puppetGroup group)
    {
        // Takes a copy of the other group's members; nothing here clears the other group's own
        // list.
        scr_puppet[] puppetsToMove = group.GetPuppetsInGroup();
        puppets.AddRange(puppetsToMove);

        for (int i = 0; i < puppetsToMove.Length; i++)
        {
            puppetsToMove[i].AssignToGroup(this);

            if (onPuppetAdded != null)
                onPuppetAdded.Invoke(puppetsToMove[i]);
        }
    }

    /// <summary>
    /// Removes a puppet from this group.
    /// Note: This does not destroy the puppet, that must be handled seperately
    /// </summary>
    /// <param name="puppet">The puppet to remove.</param>
    public void RemovePuppet(scr_puppet puppet)
    {
        // List.Remove drops only the first match and does nothing when the puppet is absent.
        puppets.Remove(puppet);

        if (onPuppetRemoved != null)
            onPuppetRemoved.Invoke(puppet);
    }

    /// <summary>
    /// Disconnects the puppet and all puppets that are connected from the base puppet.
    /// </summary>
    /// <param name="puppet">The first puppet attached to the base.</param>
    /// <returns>All the puppets that were disconnected, including the original one.</returns>
    public scr_puppet[] DeparentPuppet(scr_puppet puppet)
    {
        // Returns null for a puppet outside the group, before any event fires.
        if (!puppets.Contains(puppet))
            return null;

        if (onPuppetToBeRemoved != null)
            onPuppetToBeRemoved.Invoke(puppet);

        // Detaching from the parent's point comes first, cutting the link between the branch and
        // the rest of the group.
        scr_attachmentPoint ap = puppet.GetParentedAttachmentPoint();

        if (ap != null)
            ap.DetachPuppet();

        // The descendants are collected before the removals, since GetConnectedPuppets returns
        // null once the puppet has left the list.
        scr_puppet[] connectedPuppets = GetConnectedPuppets(puppet);

        RemovePuppet(puppet);

        for (int i = 0; i < connectedPuppets.Length; i++)
        {
            RemovePuppet(connectedPuppets[i]);
        }

        // The returned array holds only the descendants; the puppet passed in is removed but not
        // included.
        return connectedPuppets;
    }

    /// <summary>
    /// Makes exclude the new base and strips the old base's other branches, returning those
    /// stripped puppets.
    /// </summary>
    public scr_puppet[] DeparentBasePuppet(scr_puppet exclude)
    {
        List<scr_puppet> returnPuppets = new List<scr_puppet>();

        scr_puppet oldBasePuppet = basePuppet;

        if (onBasePuppetToBeRemoved != null)
            onBasePuppetToBeRemoved.Invoke(oldBasePuppet);

        for (int i = 0; i < puppets.Count; i++)
        {
            if (puppets[i] == exclude)
            {
                scr_attachmentPoint ap = puppets[i].GetParentedAttachmentPoint();
                // No null check: exclude is expected to be a member attached to some parent.
                ap.DetachPuppet();

                basePuppet = puppets[i];

                // The new base is moved directly under the group transform so it takes the old
                // base's place.
                puppets[i].GetTransform().parent = transform;
                puppets[i].AssignToGroup(this);
                break;
            }
        }

        List<scr_puppet> connectedPuppets = new List<scr_puppet>(GetConnectedPuppets(oldBasePuppet));

        // Walks backward because RemovePuppet shrinks the list during the loop.
        for (int i = puppets.Count - 1; i >= 0; i--)
        {
            scr_puppet puppet = puppets[i];
            scr_puppet puppetParent = puppet.GetParent();

            // The new base and its direct children stay in the group.
            if (puppet == exclude || puppetParent == exclude)
                continue;

            if (connectedPuppets.Contains(puppet))
            {
                returnPuppets.Add(puppet);
                RemovePuppet(puppet);
            }
        }

        // The old base is assigned to no group; the code does not remove it from the list here.
        oldBasePuppet.AssignToGroup(null);

        return returnPuppets.ToArray();
    }

    /// <summary>
    /// Gets the puppets connected to a puppet recursively.
    /// </summary>
    /// <param name="puppet">The puppet to check connections of.</param>
    /// <returns>A Array of puppets connected to the first puppet.</returns>
    private scr_puppet[] GetConnectedPuppets(scr_puppet puppet)
    {
        if (!puppets.Contains(puppet))
            return null;

        List<scr_puppet> connectedPuppets = new List<scr_puppet>();

        // One forward pass, so a puppet is found only if its parent is the given puppet or was
        // added earlier in this pass. Example list [A, B child of A, C child of B]: from A, B is
        // added, then C because B is already in. If C came before B in the list, C would be
        // missed.
        for (int i = 0; i < puppets.Count; i++)
        {
            // don't duplicate
            if (connectedPuppets.Contains(puppets[i]))
                continue;

            scr_puppet puppetParent = puppets[i].GetParent();

            // if one of the puppets this puppet is attached to is the puppet to dectach,
            // then it must be connected since it is part of this puppet group
            if (puppetParent == puppet)
            {
                connectedPuppets.Add(puppets[i]);
            }
            else // else check if this puppet is connected to any of the previous puppets
            {
                for (int j = connectedPuppets.Count - 1; j >= 0; j--)
                {
                    // if the parent is in the connected puppets array, then this puppet is connected to
                    // the base puppet
                    // we start by the back of the array since the child puppets are likely to be near the end
                    if (puppetParent == connectedPuppets[j])
                    {
                        connectedPuppets.Add(puppets[i]);
                        break;
                    }
                }
            }
        }

        return connectedPuppets.ToArray();
    }

    /// <summary>
    /// Check if any puppet is parented to a certain puppet
    /// </summary>
    /// <param name="puppet">The puppet to check if the others are parented to.</param>
    /// <returns></returns>
    public bool HaveConnectedPuppets(scr_puppet puppet)
    {
        // Checks direct children only; grandchildren do not count.
        for (int i = 0; i < puppets.Count; i++)
        {
            if (puppets[i].GetParent() == puppet)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Sets a offset of all the offetable puppets in the group
    /// Every time this is called then new offset replaces the last on a puppet
    /// </summary>
    /// <param name="offset">The amount to offset the puppets by.</param>
    public void SetOffset(float offset)
    {
        // null check for intiatlization
        if (puppets == null)
            return;

        // Each call replaces a puppet's offset rather than adding to it.
        for (int i = 0; i < puppets.Count; i++)
        {
            puppets[i].SetOffset(offset);
        }
    }

    public void ControllerGrabbed(scr_controller controller, scr_puppet part, Vector2 posOffset)
    {
        // A second hand cannot grab a group that is already held.
        if (isInteractedWith)
            return;

        for (int i = puppets.Count - 1; i >= 0; i--)
        {
            // Scene puppets get the pick-up effect; puppets from the inventory skip it, so the
            // flag passed here is always false.
            if(!fromInventory)
                puppets[i].StartPickUpEffect(fromInventory);

            puppets[i].DisableRigidbodyCollision();
        }

        // Saved so a poke can snap the group back to where it was.
        pickUpPosition = transform.position;
        pickUpEuler = transform.eulerAngles;

        timeHeld = 0f;

        isInteractedWith = true;
        attachedController = controller;
        attachedHand = controller.handIndex;
        interactedPuppet = part;

        // The controller is attached before the highlighter starts.
        controller.AttachPuppet(this, posOffset);

        isGrounded = false;
        isPreviewingGround = false;

        // Activate reads GetAttachedHand, so attachedHand must be set above first.
        puppetGroupHighlighter.Activate(controller);

        if (onPickedUp != null)
            onPickedUp(this, fromInventory);
    }

    public void ControllerReleased(scr_controller controller)
    {
        // Only the hand that grabbed the group can release it.
        if (!isInteractedWith || controller.handIndex != attachedHand)
            return;

        if (preview != null)
        {
            scr_sorting.Instance.RemoveObject(preview.GetComponent<scr_ISceneSortable>());

            for (int i = 0; i < puppets.Count; i++)
            {
                puppets[i].ShowInsideMesh();
            }

            Destroy(preview.gameObject);
        }

        // Deactivate clears highlights using the hand the highlighter stored, so clearing
        // attachedHand afterward does not affect it.
        puppetGroupHighlighter.Deactivate();

        isInteractedWith = false;
        attachedHand = Hand.NONE;
        interactedPuppet = null;

        controller.DetachPuppet();

        if (onDropped != null)
            onDropped(this, fromInventory);

        // check for ground snap
        bool haveIntersection = false;
        // attachedController is still set here; it is cleared only at the end, so this ground test
        // must stay before that.
        Vector3 pos = attachedController.GetPositionAtPuppetPlane(out haveIntersection);
        // isGrounded is used by the next DoDropEffect call.
        isGrounded = haveIntersection && (pos.y < GROUND_HIGH && pos.y > GROUND_LOW);

        // Example: held 0.1 s and moved 0.05 units counts as a poke; held 0.1 s but moved 0.2
        // units, or held 0.2 s, does not.
        bool poke = timeHeld < POKE_TIME;

        if (poke && Vector3.Distance(pickUpPosition, transform.position) > 0.1f)
            poke = false;

        for (int i = puppets.Count - 1; i >= 0; i--)
        {
            puppets[i].StopPickUpEffect(fromInventory);

            if (poke)
                puppets[i].DoPokeEffect();
        }

        if (poke)
        {
            // Stops any running tween first, then squashes y to 1.1 over 0.2 s and eases back to
            // unit scale after 0.21 s.
            iTween.Stop(gameObject);

            // squash
            iTween.ScaleTo(gameObject, iTween.Hash("y", 1.1f, "time", 0.2f));
            // stretch
            iTween.ScaleTo(gameObject,
                iTween.Hash("scale", Vector3.one * 1f, "time", 0.2f, "delay", 0.21f, "easetype", iTween.EaseType.easeOutBack));

        }

        if (fromInventory)
            fromInventory = false; // no longer in inventory

        // A poke returns the group to the position and rotation saved at grab, undoing the small
        // move.
        if (poke)
        {
            // reset possition
            transform.position = pickUpPosition;
            transform.eulerAngles = pickUpEuler;
        }

        attachedController = null;
        // The shake detector and hold timer are cleared so the next grab starts from zero.
        shakeDetector.Reset();
        timeHeld = 0f;
    }

    /// <summary>
    /// Adds to the current child offset of each direct child of parent, so repeated calls build up:
    /// 0.2 plus 0.1 becomes 0.3.
    /// </summary>
    public void ModifyOffsetToChildsOf(scr_puppet parent, float offset)
    {
        for (int i = 0; i < puppets.Count; i++)
        {
            if (puppets[i].GetParent() == parent)
            {
                float old = puppets[i].GetChildOffset();
                old += offset;

                puppets[i].SetChildOffset(old);
            }
        }
    }
    #endregion

    #region Get/Set Methods
    public void DoFlip()
    {
        // ToggleFlip returns the new x scale; a negative value means flipped.
        float scaleX = basePuppet.ToggleFlip();

        if (onFlipped != null)
            onFlipped(scaleX < 0f);
    }

    public void ChangeScale(Direction direction)
    {
        if (direction == Direction.INCREASE)
            basePuppet.ScaleIncrease();
        else
            basePuppet.ScaleDecrease();

        // A spawned particle follows the base's new x scale.
        if (isParticle && particlePuppet != null)
            particlePuppet.ChangeScale(basePuppet.GetTransform().localScale.x);


        // Reports the base's scale index and x scale after the change.
        if (onScaleChanged != null)
            onScaleChanged.Invoke(basePuppet.GetScaleIndex(), basePuppet.GetTransform().localScale.x);
    }

    /// <summary>
    /// Sets scale before flip; this raises onScaleChanged but not onFlipped.
    /// </summary>
    public void SetScaleAndFlip(int index, bool flipped)
    {
        basePuppet.SetScale(index);
        basePuppet.SetFlip(flipped);

        if (onScaleChanged != null)
            onScaleChanged.Invoke(basePuppet.GetScaleIndex(), basePuppet.GetTransform().localScale.x);
    }

    public bool ChangeSkinTone(Color skinTone)
    {
        // Only CLOTHING puppets take a skin tone; returns false when the group has none.
        bool changedAtLeastOne = false;

        for (int i = 0; i < puppets.Count; i++)
        {
            if (puppets[i].GetPuppetType() != PuppetType.CLOTHING)
                continue;

            puppets[i].ChangeSkinTone(skinTone);
            changedAtLeastOne = true;
        }

        return changedAtLeastOne;
    }

    public void IncreaseSkinTone()
    {
        for (int i = 0; i < puppets.Count; i++)
        {
            if (puppets[i].GetPuppetType() != PuppetType.CLOTHING)
                continue;

            puppets[i].IncreaseSkinTone();
        }
    }

    /// <summary>
    /// A null argument matches any puppet whose collider is null.
    /// </summary>
    public bool ContainsCollider(Collider collider)
    {
        for (int i = 0; i < puppets.Count; i++)
        {
            Collider puppetCollider = puppets[i].GetCollider();

            if (puppetCollider == collider)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first match in list order, or null.
    /// </summary>
    public scr_puppet GetPuppetFromCollider(Collider collider)
    {
        for (int i = 0; i < puppets.Count; i++)
        {
            Collider puppetCollider = puppets[i].GetCollider();

            if (puppetCollider == collider)
                return puppets[i];
        }

        return null;
    }

    public scr_puppet GetPuppet()
    {
        return basePuppet;
    }

    public Collider[] GetColliders()
    {
        List<Collider> colliders = new List<Collider>();

        for (int i = 0; i < puppets.Count; i++)
        {
            Collider col = puppets[i].GetCollider();

            // Puppets with no collider are left out, so the result can be shorter than the group.
            if (col != null)
                colliders.Add(col);
        }

        return colliders.ToArray();
    }

    /// <summary>
    /// Serializes the group as one entry per puppet, in list order. parentIndex points into this
    /// same array and attachmentIndex into the parent's attachment points; both stay -1 when
    /// unparented or unmatched. Example [A, B on A's point 2] gives A (-1, -1) and B (0, 2).
    /// </summary>
    public PuppetParentingData[] GetCopy()
    {
        List<PuppetParentingData> parentData = new List<PuppetParentingData>();

        for (int i = 0; i < puppets.Count; i++)
        {
            PuppetData puppetData = puppets[i].GetPuppetData();

            Color skinTone = puppets[i].GetSkinTone();

            int emotion = (int)puppets[i].GetCurrentEmotion();
            int parentIndex = -1;
            int attachmentIndex = -1;
            int scaleIndex = puppets[i].GetScaleIndex();
            // Only the local z rotation is stored.
            float rotation = puppets[i].GetTransform().localEulerAngles.z;

            bool flipped = puppets[i].IsFlipped();

            if (puppets[i].IsParented())
            {
                // A linear search for the parent's index, so the whole copy costs puppet count
                // squared.
                for (int j = 0; j < puppets.Count; j++)
                {
                    if (puppets[i].GetParent() == puppets[j])
                    {
                        parentIndex = j;

                        scr_attachmentPoint[] parentAP = puppets[j].GetAttachmentPoints();

                        for (int k = 0; k < parentAP.Length; k++)
                        {
                            // The first of the parent's points that CompareAttachment matches with
                            // this puppet is taken.
                            if (parentAP[k].CompareAttachment(puppets[i]))
                            {
                                attachmentIndex = k;
                                break;
                            }
                        }

                        break;
                    }
                }
            }

            parentData.Add(new PuppetParentingData()
            {
                puppet = puppetData,
                emotion = emotion,
                parentIndex = parentIndex,
                attachmentIndex = attachmentIndex,
                skinTone = skinTone,
                scale = scaleIndex,
                flipped = flipped,
                rotation = rotation
            });
        }

        return parentData.ToArray();
    }

    public Collider GetCollider()
    {
        return basePuppet.GetCollider();
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public Transform GetPuppetTransform()
    {
        return basePuppet.GetTransform();
    }

    public Transform GetMirrorTransform()
    {
        return basePuppet.GetMirrorTransform();
    }

    public PuppetType GetBasePuppetType()
    {
        return basePuppet.GetPuppetType();
    }

    public bool FromInventory()
    {
        return fromInventory;
    }

    public scr_puppet GetBasePuppet()
    {
        return basePuppet;
    }

    public scr_puppet GetInteractedPuppet()
    {
        return interactedPuppet;
    }

    public scr_puppet[] GetPuppetsInGroup()
    {
        return puppets.ToArray();
    }

    public Hand GetAttachedHand()
    {
        return attachedHand;
    }

    public bool IsFlipped()
    {
        return basePuppet.IsFlipped();
    }

    public bool IsInteractedWith()
    {
        return isInteractedWith;
    }

    public int GetBasePuppetID()
    {
        return basePuppet.GetID();
    }

    public int GetPuppetCount()
    {
        return puppets.Count;
    }
    #endregion

    #region Gameplay/Effect Methods
    public bool ContainsAttachmentPointType(AttachmentType attachmentType)
    {
        for (int i = 0; i < puppets.Count; i++)
        {
            if (puppets[i].HaveAttachmentPointType(attachmentType))
                return true;
        }

        return false;
    }

    public scr_puppet[] GetPuppetsWithTag(int index)
    {
        List<scr_puppet> puppetsWithTag = new List<scr_puppet>();

        for (int i = 0; i < puppets.Count; i++)
        {
            if (puppets[i].HaveTag(index))
            {
                puppetsWithTag.Add(puppets[i]);
            }
        }

        return puppetsWithTag.ToArray();
    }

    public scr_puppet[] GetPuppetsWithTag(string tag)
    {
        int tagIndex = scr_inventory.Instance.GetTagIndexFromName(tag);

        // An unknown tag name, with an index below zero, yields an empty array rather than null.
        if (tagIndex < 0)
            return new scr_puppet[0];

        return GetPuppetsWithTag(tagIndex);
    }

    public void TriggerTagEffect(int index)
    {
    }

    public void PlayAnimationOnAll(string animation)
    {
        for (int i = 0; i < puppets.Count; i++)
        {
            puppets[i].PlayAnimation(animation, 0);
        }
    }

    public void DoImpactEffect(scr_puppet impactOwner)
    {
        // Skips a second impact in the same frame and impacts that come from one of the group's
        // own puppets.
        if (triggeredImpactThisFrame || puppets.Contains(impactOwner))
            return;

        // Every accepted impact wobbles the group's y scale by 0.05 for 0.3 s.
        iTween.ShakeScale(gameObject, new Vector3(0.0f, 0.05f, 0.0f), 0.3f);

        Vector2 from = impactOwner.GetTransform().position;

        // Non-vehicle character or clothing groups send the impact to their first ITEMS puppet
        // that has an impact effect, or to all members if none has one; other groups send it only
        // to the base.
        if (!isVehicle &&
            (basePuppet.GetPuppetType() == PuppetType.CHARACTERS || basePuppet.GetPuppetType() == PuppetType.CLOTHING))
        {
            // draged ragdoll over item
            bool overItem = false;

            for (int i = 0; i < puppets.Count; i++)
            {
                if (puppets[i].GetPuppetType() == PuppetType.ITEMS && puppets[i].HaveImpactEffect())
                {
                    overItem = true;

                    puppets[i].DoImpactEffect(from);
                    break;
                }
            }

            // all puppets do the impact
            if (!overItem)
            {
                for (int i = puppets.Count - 1; i >= 0; i--)
                {
                    // Re-checks the index and null each step, since an impact effect may change
                    // the list during the loop.
                    if (i >= puppets.Count || puppets[i] == null)
                        continue;

                    puppets[i].DoImpactEffect(from);
                }
            }
        }
        else
        {
            basePuppet.DoImpactEffect(from);
        }

        triggeredImpactThisFrame = true;
    }

    public bool InPokeLimit()
    {
        if (!isInteractedWith)
            return false;

        return timeHeld < POKE_TIME;
    }

    public void DoDropEffect()
    {
        // Each drop plays every puppet's drop effect, plus its ground effect when the release was
        // grounded.
        for (int i = puppets.Count - 1; i >= 0; i--)
        {
            puppets[i].DoDropEffect();

            if (isGrounded)
                puppets[i].DoGroundEffect();
        }

        // A grounded drop of a snapping base pins the group to GROUND and zeroes its rotation.
        if (isGrounded && basePuppet.SnapToGround())
        {
            Vector3 p = transform.position;
            p.y = GROUND;

            transform.position = p;
            transform.eulerAngles = Vector3.zero;
        }

        if (isParticle)
        {
            PuppetData pData = basePuppet.GetPuppetData();

            // Particles are spawned only on the first drop that has a particle prefab.
            if (pData.particleSystem != null && !createdParticles)
            {
                // if the primary puppet is a particle system, then spawn a duplicate
                // for each mesh (main and mirror) as a child of that mesh
                Transform mirrorTransform = GetMirrorTransform();
                Transform primaryMeshTransform = basePuppet.GetPuppetMeshTransform();

                // One copy sits at the mirror with no rotation, the other at the primary mesh
                // turned -180 degrees about y.
                GameObject mirrorParticle = Instantiate(pData.particleSystem,
                                                        mirrorTransform.position, Quaternion.Euler(0f, 0f, 0f));
                GameObject primaryParticle = Instantiate(pData.particleSystem,
                                                        primaryMeshTransform.position, Quaternion.Euler(0f, -180f, 0f));

                // Copies that do not destroy themselves are parented to their meshes so they
                // follow them.
                if (!pData.particleAutoDestroy)
                {     
                    mirrorParticle.transform.parent = mirrorTransform;
                    primaryParticle.transform.parent = primaryMeshTransform;
                }

                // The particle component sits on the base puppet's object and starts from the
                // primary mesh's x scale.
                particlePuppet = basePuppet.gameObject.AddComponent<scr_puppetParticle>();
                particlePuppet.Initialize(primaryMeshTransform.localScale.x);

                createdParticles = true;

                if(onCreatedParticle != null)
                {
                    onCreatedParticle(this);
                }
            }

            // An auto-destroying particle group asks the inventory to destroy it on every drop
            // that reaches here.
            if(pData.particleAutoDestroy)
            {
                scr_inventory.Instance.DestroyPuppet(this);
            }  
        }
    }

    private void DestroyPuppet()
    {
        scr_inventory.Instance.DestroyPuppet(this);
    }

    /// <summary>
    /// Hides each puppet's inside mesh; release with a preview shows them again.
    /// </summary>
    public void HidePuppets()
    {
        for (int i = 0; i < puppets.Count; i++)
        {
            puppets[i].HideInsideMesh();
        }
    }

    public void SetHighlightStateOnGroup(HighlightState state, Hand hand)
    {
        for (int i = 0; i < puppets.Count; i++)
        {
            scr_puppetHighlight puppetHighlight = puppets[i].GetPuppetHighlight();

            // Puppets without a highlight component are skipped.
            if (puppetHighlight != null)
                puppetHighlight.SetState(state, hand);
        }
    }

    #region Particle Handling
    public bool IsPreviewingGround()
    {
        return isPreviewingGround;
    }

    /// <summary>
    /// The particle component lives on the base puppet's object, so this deactivates that whole
    /// object.
    /// </summary>
    public void HideParticle()
    {
        if (particlePuppet != null)
            particlePuppet.gameObject.SetActive(false);
    }

    public void ShowParticle()
    {
        if (particlePuppet != null)
            particlePuppet.gameObject.SetActive(true);
    }
    #endregion
    #endregion
}

/// <summary>
/// Drives the per-hand highlight state of combine, parent and deparent candidates while its group
/// is held.
/// </summary>
public class scr_puppetGroupHighlighter : MonoBehaviour
{
    /// <summary>
    /// Seconds between candidate checks while active.
    /// </summary>
    private const float CHECK_RATE = 0.15f;

    private scr_puppetGroup owner;
    private List<scr_puppet> puppetsCombine;            // objects belonging to the inventory candidates for combination
    private List<scr_puppet> puppetsParenting;          // objects belonging to the invetory candidates for recursive and not recursive (?) parenting
    /// <summary>
    /// Group members other than the grabbed part that the other hand can point at to pull off.
    /// </summary>
    private List<scr_puppet> puppetsDeparenting;
    private Hand hand;
    private scr_controller controller;

    /// <summary>
    /// Found once at Initialize and used to get the other hand's controller.
    /// </summary>
    private scr_controlHandler controlHandler;

    private bool isActive;
    private float checkTimer = 0.0f;

    public void Initialize(scr_puppetGroup groupOwner)
    {
        controlHandler = FindObjectOfType<scr_controlHandler>();

        owner = groupOwner;
        puppetsCombine = new List<scr_puppet>();
        puppetsParenting = new List<scr_puppet>();
        puppetsDeparenting = new List<scr_puppet>();
    }

    public void Activate(scr_controller usedController)
    {
        // A second Activate while active does nothing, so the candidate lists are not filled
        // twice.
        if (isActive)
            return;

        isActive = true;
        checkTimer = 0f;

        // Reads the hand from the owner, which must already have stored it.
        hand = owner.GetAttachedHand();
        controller = usedController;
        puppetsCombine.AddRange(scr_inventory.Instance.GetPossibleCombinationPuppets(owner));
        puppetsParenting.AddRange(scr_inventory.Instance.GetPossibleParentingPuppets(owner));

        scr_puppet[] puppetsInGroup = owner.GetPuppetsInGroup();
        scr_puppet interactedPuppet = owner.GetInteractedPuppet();

        // Every member except the grabbed part is a deparent candidate.
        for (int i = 0; i < puppetsInGroup.Length; i++)
        {
            if (puppetsInGroup[i] != interactedPuppet)
                puppetsDeparenting.Add(puppetsInGroup[i]);
        }

        for (int i = 0; i < puppetsCombine.Count; i++)
        {
            // Candidates in a group that is itself held get no highlight.
            if (puppetsCombine[i].GetGroup().IsInteractedWith())
                puppetsCombine[i].SetHighlightState(HighlightState.NONE, hand);
            else
                puppetsCombine[i].SetHighlightState(HighlightState.COMBINE, hand);
        }

        // Two overloads of OnPuppetAdded are used: the inventory event takes the group-argument
        // one, the owner's event the puppet-argument one.
        scr_inventory.Instance.onPuppetAdded += OnPuppetAdded;
        scr_inventory.Instance.onPuppetRemoved += OnPuppetRemoved;

        owner.onPuppetRemoved += OnPuppetDeparented;
        owner.onPuppetAdded += OnPuppetAdded;
    }

    public void Deactivate()
    {
        // Only an active highlighter clears, so extra calls from release and OnDestroy do nothing.
        if (!isActive)
            return;

        isActive = false;

        // Every candidate list and the owner group are set to NONE for this hand before the lists
        // are cleared and the handlers are removed.
        for (int i = 0; i < puppetsCombine.Count; i++)
        {
            puppetsCombine[i].SetHighlightState(HighlightState.NONE, hand);
        }

        for (int i = 0; i < puppetsParenting.Count; i++)
        {
            puppetsParenting[i].SetHighlightState(HighlightState.NONE, hand);
        }

        for (int i = 0; i < puppetsDeparenting.Count; i++)
        {
            puppetsDeparenting[i].SetHighlightState(HighlightState.NONE, hand);
        }

        owner.SetHighlightStateOnGroup(HighlightState.NONE, hand);

        puppetsCombine.Clear();
        puppetsParenting.Clear();
        puppetsDeparenting.Clear();

        scr_inventory.Instance.onPuppetAdded -= OnPuppetAdded;
        scr_inventory.Instance.onPuppetRemoved -= OnPuppetRemoved;

        owner.onPuppetRemoved -= OnPuppetDeparented;
        owner.onPuppetAdded -= OnPuppetAdded;
    }

    private void Update()
    {
        if (!isActive)
            return;

        UpdateCheckRate();
    }

    private void UpdateCheckRate()
    {
        // Time builds up each frame; checks run once it reaches CHECK_RATE, and the timer then
        // goes back to zero, dropping any extra time.
        checkTimer += Time.deltaTime;

        if (checkTimer >= CHECK_RATE)
        {
            bool foundCol = false;

            scr_puppet combinePuppet = null;

            // combinePuppet is the candidate the inventory reports as overlapping along the
            // controller ray.
            foundCol = scr_inventory.Instance.HaveCombinationOverlap(owner, puppetsCombine.ToArray(), out combinePuppet, controller.GetRay());

            for (int i = 0; i < puppetsCombine.Count; i++)
            {
                if (puppetsCombine[i].GetGroup().IsInteractedWith())
                {
                    puppetsCombine[i].SetHighlightState(HighlightState.NONE, hand);

                    continue;
                }

                // Without an overlap every free candidate shows COMBINE; with one, only the
                // overlapped puppet shows CONFIRM.
                if (!foundCol)
                {
                    puppetsCombine[i].SetHighlightState(HighlightState.COMBINE, hand);
                }
                else if (combinePuppet == puppetsCombine[i])
                {
                    puppetsCombine[i].SetHighlightState(HighlightState.CONFIRM, hand);
                }
                else
                {
                    puppetsCombine[i].SetHighlightState(HighlightState.COMBINE, hand);
                }
            }

            for (int i = 0; i < puppetsParenting.Count; i++)
            {
                // A combine match takes priority; without one, only the first parent candidate in
                // range gets CONFIRM and the rest show PARENT.
                if (!foundCol && scr_inventory.Instance.InParentRange(owner, puppetsParenting[i]))
                {
                    foundCol = true;

                    puppetsParenting[i].SetHighlightState(HighlightState.CONFIRM, hand);
                }
                else
                {
                    puppetsParenting[i].SetHighlightState(HighlightState.PARENT, hand);
                }
            }

            // The held group itself shows CONFIRM whenever a combine or parent target was found.
            if (foundCol)
            {
                owner.SetHighlightStateOnGroup(HighlightState.CONFIRM, hand);
            }
            else
            {
                owner.SetHighlightStateOnGroup(HighlightState.NONE, hand);
            }

            for (int i = 0; i < puppetsDeparenting.Count; i++)
            {
                scr_controller oppositeController = controlHandler.GetOppositeController(controller.handIndex);

                // While the other hand holds something, no member is highlighted for pulling off.
                if (oppositeController.IsInUse())
                {
                    puppetsDeparenting[i].SetHighlightState(HighlightState.NONE, hand);

                    continue;
                }

                Ray ray = oppositeController.GetRay();
                RaycastHit hit;

                // A member lights as POINT only if it can be picked up and the other hand's ray
                // hits its collider within 999 units.
                if (puppetsDeparenting[i].GetPuppetData().canBePickedUp && puppetsDeparenting[i].GetCollider().Raycast(ray, out hit, 999f))
                {
                    puppetsDeparenting[i].SetHighlightState(HighlightState.POINT, hand);
                }
                else
                {
                    puppetsDeparenting[i].SetHighlightState(HighlightState.NONE, hand);
                }
            }

            checkTimer = 0f;
        }
    }

    /// <summary>
    /// A member leaving the group loses its highlight and its deparent candidacy.
    /// </summary>
    private void OnPuppetDeparented(scr_puppet puppet)
    {
        puppet.SetHighlightState(HighlightState.NONE, hand);
        puppetsDeparenting.Remove(puppet);
    }

    private void OnPuppetAdded(scr_puppet puppet)
    {
        // New members become deparent candidates with no duplicate check.
        puppetsDeparenting.Add(puppet);
    }

    /// <summary>
    /// When the inventory removes another group, its puppets leave both candidate lists; the
    /// owner's own removal is ignored.
    /// </summary>
    private void OnPuppetRemoved(scr_puppetGroup puppetGroup)
    {
        if (puppetGroup == owner)
            return;

        scr_puppet[] affectedPuppets = puppetGroup.GetPuppetsInGroup();

        for (int i = 0; i < affectedPuppets.Length; i++)
        {
            puppetsCombine.Remove(affectedPuppets[i]);
        }

        for (int i = 0; i < affectedPuppets.Length; i++)
        {
            puppetsParenting.Remove(affectedPuppets[i]);
        }
    }

    /// <summary>
    /// When the inventory gains another group, only that group is queried for new candidates.
    /// </summary>
    private void OnPuppetAdded(scr_puppetGroup puppetGroup)
    {
        if (puppetGroup == owner)
            return;

        puppetsCombine.AddRange(scr_inventory.Instance.GetPossibleCombinationPuppets(owner, puppetGroup));
        puppetsParenting.AddRange(scr_inventory.Instance.GetPossibleParentingPuppets(owner, puppetGroup));
    }
}

/// <summary>
/// Holds one highlight state per hand and shows the dominant one as a color.
/// </summary>
public class scr_puppetHighlight : MonoBehaviour
{
    public Color highlightColor = Color.green; // POINT
    public Color highlightColorCombine = Color.green; // COMBINE
    public Color highlightColorParent = Color.green; // PARENT
    public Color highlightColorConfirm = Color.green; // CONFIRM

    private HighlightingSystem.Highlighter highlighter;

    private HighlightState stateLeft;
    private HighlightState stateRight;
    private bool highlighterOn;

    /// <summary>
    /// Requires a Highlighter component on the same object; Update uses it with no null check.
    /// </summary>
    private void Start()
    {
        highlighter = GetComponent<HighlightingSystem.Highlighter>();
    }

    private void Update()
    {
        // Each frame re-applies the color of the dominant state; Off is called only once per
        // switch to NONE.
        switch (GetDominantState())
        {
            case HighlightState.POINT:
                highlighter.On(highlightColor);
                highlighterOn = true;
                break;
            case HighlightState.PARENT:
                highlighter.On(highlightColorParent);
                highlighterOn = true;
                break;
            case HighlightState.COMBINE:
                highlighter.On(highlightColorCombine);
                highlighterOn = true;
                break;
            case HighlightState.CONFIRM:
                highlighter.On(highlightColorConfirm);
                highlighterOn = true;
                break;
            case HighlightState.NONE:
            default:
                if (highlighterOn)
                {
                    highlighter.Off();
                    highlighterOn = false;
                }
                break;
        }
    }

    /// <summary>
    /// Compares by enum order, so the higher HighlightState wins and ties go to the left hand.
    /// </summary>
    private HighlightState GetDominantState()
    {
        if (stateLeft >= stateRight)
            return stateLeft;

        return stateRight;
    }

    /// <summary>
    /// Hand is tested as flags, so a value with both bits set updates both hands at once.
    /// </summary>
    public void SetState(HighlightState newState, Hand hand)
    {
        if ((hand & Hand.LEFT) == Hand.LEFT)
            stateLeft = newState;

        if ((hand & Hand.RIGHT) == Hand.RIGHT)
            stateRight = newState;
    }

    public HighlightState GetHighlightState(Hand hand)
    {
        // Only an exact LEFT returns the left state; any other value returns the right state.
        if (hand == Hand.LEFT)
            return stateLeft;

        return stateRight;
    }
}
#endregion
