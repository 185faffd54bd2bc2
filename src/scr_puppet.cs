/*
 * Builds one interactive puppet from a PuppetData record and then drives its behaviour. Initialize
 * either clones a skinned-mesh prefab, for characters and clothing with the skinned flag set, or
 * fills the existing "mesh" and "mirror" children with a static mesh. It then adds attachment
 * points, a mesh collider, a depth-mirrored copy, skin tones, optional ball physics and one set of
 * effect instances per trigger. Each Do*Effect method plays the trigger's sound, fires its stored
 * effect instances with the current group, and can spawn or swap puppets through scr_inventory.
 * Most members read fields that Initialize sets, so Initialize has to run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// MonoBehaviour for a single puppet: geometry, mirror copy, attachments, scale, flip, skin tone,
/// tags and trigger effects.
/// </summary>
public class scr_puppet : MonoBehaviour
{
    /// <summary>
    /// Scale presets for scaleIndex 0, 1 and 2 in SetScale: y takes the value, x takes it times the
    /// flip sign, and z is always reset to 1.
    /// </summary>
    public const float PUPPET_SCALE_SMALL = 0.8f;
    public const float PUPPET_SCALE_MEDIUM = 1.6f;
    public const float PUPPET_SCALE_LARGE = 2.3f;


    /// <summary>
    /// Private field that shadows the inherited transform property, so inside this class it stays
    /// null until Initialize looks it up.
    /// </summary>
    private Transform transform;

    /// <summary>
    /// Attachment types this puppet can attach to, copied from the data and returned by
    /// GetAttachesTo.
    /// </summary>
    [EnumFlagAttribute]
    private AttachmentType attachesTo;
    /// <summary>
    /// Stays PROPS until Initialize copies the data's type. SCENERY blocks every scale change,
    /// CLOTHING enables the opposite-gender lookups, and CHARACTERS or CLOTHING select the skinned
    /// path when the data's flag allows it.
    /// </summary>
    PuppetType puppetType = PuppetType.PROPS;
    bool resetRotationOnAttachment;

    PuppetData puppetData;
    /// <summary>
    /// One entry per AttachmentPointData, in data order, so the list index equals the index passed
    /// to each point's Initialize.
    /// </summary>
    private List<scr_attachmentPoint> attachPoints;

    Collider collider;
    MeshRenderer meshRender;
    MeshFilter meshFilter;
    SkinnedMeshRenderer skinnedMeshRender;

    /// <summary>
    /// Current group; cleared by SetParent and dereferenced by every effect loop that has
    /// instances.
    /// </summary>
    scr_puppetGroup group;

    /// <summary>
    /// Set at the very end of Initialize so that a second call returns at once and does not
    /// duplicate children, colliders or effects.
    /// </summary>
    bool haveInitialized;

    /// <summary>
    /// Attachment state filled by SetParent; attachedToIndex stays -1 until the first call.
    /// </summary>
    scr_attachmentPoint isAttachedTo;
    int attachedToIndex = -1;
    scr_puppet parent;

    /// <summary>
    /// onAssignedGroup fires only for a non-null group. The pick-up and drop events fire only when
    /// that trigger's effect has a sound assigned.
    /// </summary>
    public event Action<scr_puppetGroup> onAssignedGroup;
    public event Action<string> onStartPlayingAnimation;
    public event Action<Color> onSkinToneChanged;
    public event Action onPuppetPickUpEvent;
    public event Action onPuppetDroppedEvent;

    int puppetID;
    /// <summary>
    /// Starts at 1, the medium preset, which Initialize applies through SetScale as its last step.
    /// </summary>
    int scaleIndex = 1;
    /// <summary>
    /// Local Euler angles captured just before the puppet is parented, read back through
    /// GetSavedParentEulerAngle.
    /// </summary>
    Vector3 savedParentRotation = Vector3.zero;

    /// <summary>
    /// Index into scr_inventory.Instance.skinTone, stepped and wrapped by IncreaseSkinTone.
    /// </summary>
    int currentSkinToneIndex;
    Color currentSkinTone = Color.white;

    /// <summary>
    /// Extra depth added to every SetOffset call.
    /// </summary>
    float childOffset = 0;

    /// <summary>
    /// Last animation index picked for the main mesh; mirror requests reuse it so both copies can
    /// play the same clip.
    /// </summary>
    int currentAnimation = 0;

    /// <summary>
    /// Time.time of the last accepted shake, used for the 0.5 second throttle in DoShakeEffect.
    /// </summary>
    float lastShakeTime = 0;

    /// <summary>
    /// Tag bitmask from the data; -1 makes HaveTag report every tag as present.
    /// </summary>
    int puppetTags = -1;


    /// <summary>
    /// Both animators are set only on the skinned path, and PlayAnimation does nothing unless both
    /// exist.
    /// </summary>
    Animator meshAnimator;
    Animator mirrorAnimator;

    AudioSource audioSource;

    /// <summary>
    /// True when the hand point this puppet was attached to has a positive local x.
    /// </summary>
    bool attachedToLeftHand;

    scr_puppet impactOwner;

    scr_puppetEmotions puppetEmotion;

    /// <summary>
    /// IDs checked by IsInEquipExceptions; the array comes straight from the data.
    /// </summary>
    int[] equipExceptions;

    bool snapToGround;

    /// <summary>
    /// True only when the data asks for physics, which guards every ballPhysics call.
    /// </summary>
    bool havePhysics;
    scr_ballPhysics ballPhysics;

    /// <summary>
    /// Main visible model and its depth-mirrored copy; SetOffset moves them along z in opposite
    /// directions.
    /// </summary>
    Transform meshTransform;
    Transform mirrorPuppet;

    /// <summary>
    /// Each trigger has a flag and a list. The flag is set whenever the data's effect is assigned,
    /// but the list is created only if at least one effect entry is non-null, so the methods below
    /// check both.
    /// </summary>
    bool effectHaveShake;
    List<scr_baseEffect> effectShakeContainer;

    bool effectHavePoke;
    bool effectPokeWorksOnParented;
    List<scr_baseEffect> effectPokeContainer;

    bool effectHavePickUp;
    List<scr_baseEffect> effectPickUpContainer;

    bool effectHaveGround;
    List<scr_baseEffect> effectGroundContainer;

    bool effectHaveEquip;
    List<scr_baseEffect> effectEquipContainer;

    bool effectHaveDrop;
    List<scr_baseEffect> effectDropContainer;

    bool effectHaveChild;
    List<scr_baseEffect> effectChildContainer;

    bool effectHaveImpact;
    List<scr_baseEffect> effectImpactContainer;

    bool effectHaveStart;
    /// <summary>
    /// Separate from effectHaveStart: this one marks that DoStartEffect has already run, whether or
    /// not a start effect exists.
    /// </summary>
    bool effectHaveRunStart;
    List<scr_baseEffect> effectStartContainer;

    HighlightingSystem.Highlighter highlighter;

    scr_puppetHighlight puppetHighlight;

    scr_networkPuppetTest2 networkPuppet;

    /// <summary>
    /// Builds the whole puppet from the data. The isCopy flag only affects whether the puppet is
    /// registered with scr_puppetFeverNetwork at the end.
    /// </summary>
    public void Initialize(PuppetData data, bool isCopy = false)
    {
        if (haveInitialized)
            return;

        // The shadowing field has to be filled before anything below uses it for parenting or
        // scale.
        if (transform == null)
            transform = GetComponent<Transform>();

        audioSource = GetComponent<AudioSource>();

        highlighter = GetComponent<HighlightingSystem.Highlighter>();

        puppetHighlight = GetComponent<scr_puppetHighlight>();


        puppetData = data;
        puppetType = data.type;
        attachesTo = data.attachesTo;
        resetRotationOnAttachment = data.resetRotationOnAttach;
        puppetID = data.GetID();
        puppetTags = data.tags;
        snapToGround = data.snapToGround;
        equipExceptions = data.equipExceptions;

        // The skinned path needs both a character or clothing type and the data's
        // tempEnableSkinnedMesh flag; every other case takes the static-mesh path.
        bool isNewType = (puppetType == PuppetType.CHARACTERS || puppetType == PuppetType.CLOTHING) && data.tempEnableSkinnedMesh;

        if (isNewType)
        {
            GameObject skinnedMeshObject = Instantiate(data.skinnedMeshObject, transform);

            // Renamed to "mesh" so the skinned path matches the child name that the static path
            // looks up.
            skinnedMeshObject.name = "mesh";
            meshTransform = skinnedMeshObject.transform;

            meshTransform.localPosition = Vector3.zero;
            meshTransform.localEulerAngles = Vector3.zero;

            // Zeroes the local positions of the prefab's direct children so the model sits on the
            // puppet's origin.
            for (int i = 0; i < meshTransform.childCount; i++)
            {
                meshTransform.GetChild(i).transform.localPosition = Vector3.zero;
            }

            skinnedMeshRender = meshTransform.GetComponentInChildren<SkinnedMeshRenderer>();
            skinnedMeshRender.sharedMaterials = data.materials.ToArray();
            // scr_puppetColors is added so that later skin-tone code can find this renderer
            // through GetComponentsInChildren.
            skinnedMeshRender.gameObject.AddComponent<scr_puppetColors>();

            meshAnimator = meshTransform.GetComponentInChildren<Animator>();
            meshAnimator.runtimeAnimatorController = data.animationController;

            // The main copy's idle behaviour is initialized with this puppet only; the mirror copy
            // below passes an extra true.
            behaviour_setIdleIndex state = meshAnimator.GetBehaviour<behaviour_setIdleIndex>();
            if (state != null)
            {
                state.Initialize(this);

            }
            attachPoints = new List<scr_attachmentPoint>();

            AttachmentPointData[] points = data.attachmentPoints.ToArray();

            for (int i = 0; i < points.Length; i++)
            {
                // Each point becomes a child object named AP- plus its index, so local position,
                // rotation and scale follow the puppet.
                GameObject newObject = new GameObject("AP-" + i);

                newObject.transform.parent = transform;

                newObject.transform.localPosition = points[i].position;
                // Rotation is applied around z only, and the scale touches x and y while z stays
                // 1.
                newObject.transform.localEulerAngles = new Vector3(0, 0, points[i].rotation);
                newObject.transform.localScale = new Vector3(points[i].scale, points[i].scale, 1);

                scr_attachmentPoint attachmentPoint = newObject.AddComponent<scr_attachmentPoint>();
                attachmentPoint.Initialize(this, i);

                attachmentPoint.attachmentType = points[i].attachmentType;
                attachPoints.Add(attachmentPoint);
                // Every point reports attachments back to OnAttachedPuppet, which runs this
                // puppet's child effect.
                attachmentPoint.onAttachedPuppet += OnAttachedPuppet;

                if (points[i].useOffset)
                {
                    // The point follows a skinned bone by index, keeping its x and y distance from
                    // it. For example, a converted point position of (0.5, 1.0) and bone position
                    // of (0.2, 0.6) give an offset of (0.3, 0.4, 0).
                    Transform theBone = skinnedMeshRender.bones[points[i].boneIndex];

                    Vector3 bonePosLocal = transform.InverseTransformVector(theBone.transform.position);
                    Vector3 apPosLocal = transform.InverseTransformVector(newObject.transform.position);

                    float Y = apPosLocal.y - bonePosLocal.y;
                    float X = apPosLocal.x - bonePosLocal.x;

                    Vector3 newOffset = new Vector3(X, Y, 0);

                    attachmentPoint.SetFollowTarget(theBone, newOffset);
                }
                else
                {
                    Transform theBone = skinnedMeshRender.bones[points[i].boneIndex];
                    // Without useOffset the point follows the bone with zero offset, so it snaps
                    // onto the bone.
                    attachmentPoint.SetFollowTarget(theBone, Vector3.zero);
                }
            }
        }
        else
        {
            //Find mesh child
            meshTransform = transform.Find("mesh");

            meshRender = meshTransform.GetComponent<MeshRenderer>();
            meshFilter = meshTransform.GetComponent<MeshFilter>();
            meshFilter.mesh = data.mesh;

            // A single-submesh mesh uses only the first material; a null mesh or several submeshes
            // take the whole material list.
            if (data.mesh != null && data.mesh.subMeshCount == 1)
                meshRender.sharedMaterial = data.materials[0];
            else
                meshRender.sharedMaterials = data.materials.ToArray();

            attachPoints = new List<scr_attachmentPoint>();

            AttachmentPointData[] points = data.attachmentPoints.ToArray();

            for (int i = 0; i < points.Length; i++)
            {
                GameObject newObject = new GameObject("AP-" + i);

                newObject.transform.parent = transform;

                newObject.transform.localPosition = points[i].position;
                newObject.transform.localEulerAngles = new Vector3(0, 0, points[i].rotation);
                newObject.transform.localScale = new Vector3(points[i].scale, points[i].scale, 1);

                scr_attachmentPoint attachmentPoint = newObject.AddComponent<scr_attachmentPoint>();
                attachmentPoint.Initialize(this, i);

                attachmentPoint.attachmentType = points[i].attachmentType;
                attachPoints.Add(attachmentPoint);
                attachmentPoint.onAttachedPuppet += OnAttachedPuppet;
            }
        }

        //add mesh collider
        MeshCollider newCollider = gameObject.AddComponent<MeshCollider>();

        //Is there a custom mesh collider
        if (data.customMeshCollider == null)
        {
            if (isNewType)
                newCollider.sharedMesh = meshTransform.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
            else
                newCollider.sharedMesh = data.mesh;
        }
        else
            newCollider.sharedMesh = data.customMeshCollider;

        collider = newCollider;

        if (isNewType)
        {
            // The mirror is a second instance of the same prefab, with its own renderer, colors
            // and animator.
            GameObject mirror = Instantiate(data.skinnedMeshObject, transform);

            mirror.name = "mirror";
            mirrorPuppet = mirror.transform;

            mirrorPuppet.localPosition = Vector3.zero;
            mirrorPuppet.localEulerAngles = Vector3.zero;

            // A z scale of -1 mirrors the copy in depth; mirrorOnOutside also negates x.
            if (data.mirrorOnOutside == false)
                mirrorPuppet.localScale = new Vector3(1, 1, -1);
            else
                mirrorPuppet.localScale = new Vector3(-1, 1, -1);


            for (int i = 0; i < mirrorPuppet.childCount; i++)
            {
                mirrorPuppet.GetChild(i).transform.localPosition = Vector3.zero;
            }

            SkinnedMeshRenderer skinModel = mirrorPuppet.GetComponentInChildren<SkinnedMeshRenderer>();
            skinModel.sharedMaterials = data.materials.ToArray();
            // The mirror also gets scr_puppetColors so skin-tone changes reach both copies.
            skinModel.gameObject.AddComponent<scr_puppetColors>();

            mirrorAnimator = mirrorPuppet.GetComponentInChildren<Animator>();
            mirrorAnimator.runtimeAnimatorController = data.animationController;

            behaviour_setIdleIndex state = mirrorAnimator.GetBehaviour<behaviour_setIdleIndex>();
            if (state != null)
            {
                state.Initialize(this, true);
            }
        }
        else
        {
            // The static path expects an existing "mirror" child with a MeshRenderer and
            // MeshFilter.
            mirrorPuppet = transform.Find("mirror");

            mirrorPuppet.localPosition = Vector3.zero;
            mirrorPuppet.localEulerAngles = Vector3.zero;

            if (data.mirrorOnOutside == false)
                mirrorPuppet.localScale = new Vector3(1, 1, -1);
            else
                mirrorPuppet.localScale = new Vector3(-1, 1, -1);

            MeshRenderer mirrorRender = mirrorPuppet.GetComponent<MeshRenderer>();

            MeshFilter filter = mirrorPuppet.GetComponent<MeshFilter>();

            // For particle-system puppets the mirror's mesh and materials are left as the prefab
            // had them.
            if (data.isParticleSystem == false)
            {
                filter.mesh = data.mesh;

                if (data.mesh != null && data.mesh.subMeshCount == 1)
                    mirrorRender.sharedMaterial = data.materials[0];
                else
                    mirrorRender.sharedMaterials = data.materials.ToArray();
            }
            

            // Frame animation drives both mesh filters; it is added only when the data has at
            // least one frame.
            if (data.animationData.frames.Count > 0)
            {
                scr_puppetAnimation anim = gameObject.AddComponent<scr_puppetAnimation>();
                anim.Initialize(data, meshFilter, filter);
            }
        }

        if (isNewType)
        {
            puppetEmotion = GetComponent<scr_puppetEmotions>();
            if (puppetEmotion != null)
            {
                // The emotions component gets both skinned renderers. Only the main copy's message
                // receiver is linked to it; the mirror's receiver is set up with null.
                puppetEmotion.SetUp(this, new Renderer[] { meshTransform.GetComponentInChildren<SkinnedMeshRenderer>(), mirrorPuppet.GetComponentInChildren<SkinnedMeshRenderer>() });

                scr_puppetEmotionsMsg communicator = meshTransform.gameObject.AddComponent<scr_puppetEmotionsMsg>();
                communicator.SetUp(puppetEmotion);

                scr_puppetEmotionsMsg copyCommunicator = mirrorPuppet.gameObject.AddComponent<scr_puppetEmotionsMsg>();
                copyCommunicator.SetUp(null);
            }
        }

        // Takes the next tone for this puppet ID from the inventory, which also returns its index,
        // and applies it to every scr_puppetColors in the children.
        if (puppetData.useRandomSkinColor)
        {
            scr_puppetColors[] colors = GetComponentsInChildren<scr_puppetColors>();
            currentSkinTone = scr_inventory.Instance.GetNextSkinTone(puppetID, out currentSkinToneIndex);

            for (int i = 0; i < colors.Length; i++)
            {
                colors[i].Initialize(isNewType);
                colors[i].SetSkinTone(currentSkinTone);
            }
        }

        if (data.isPhsyics)
        {
            havePhysics = true;
            // The physics component is deactivated at once; EnableRigidbodyCollision turns it on
            // later.
            ballPhysics = gameObject.AddComponent<scr_ballPhysics>();
            ballPhysics.Deactivate();
        }

        //initilize effects

        if (data.effectDrop.IsAssigned())
        {
            effectHaveDrop = true;

            for (int i = 0; i < data.effectDrop.effects.Count; i++)
            {
                scr_baseEffect effect = data.effectDrop.effects[i];

                if (effect != null)
                {
                    if (effectDropContainer == null)
                        effectDropContainer = new List<scr_baseEffect>();

                    scr_baseEffect effectInstance = Instantiate(effect, transform);
                    effectInstance.Initialize(this);
                    effectInstance.transform.localPosition = data.effectDrop.spawnPoint;
                    effectDropContainer.Add(effectInstance);
                }
            }
        }

        if (data.effectGround.IsAssigned())
        {
            effectHaveGround = true;

            for (int i = 0; i < data.effectGround.effects.Count; i++)
            {
                scr_baseEffect effect = data.effectGround.effects[i];

                if (effect != null)
                {
                    if (effectGroundContainer == null)
                        effectGroundContainer = new List<scr_baseEffect>();

                    scr_baseEffect effectInstance = Instantiate(effect, transform);
                    effectInstance.Initialize(this);
                    effectInstance.transform.localPosition = data.effectGround.spawnPoint;
                    effectGroundContainer.Add(effectInstance);
                }
            }
        }

        if (data.effectPoke.IsAssigned())
        {
            effectHavePoke = true;
            // Poke also records whether it may fire while the puppet is parented, which
            // DoPokeEffect checks.
            effectPokeWorksOnParented = data.effectPoke.workOnParent;

            for (int i = 0; i < data.effectPoke.effects.Count; i++)
            {
                scr_baseEffect effect = data.effectPoke.effects[i];

                if (effect != null)
                {
                    if (effectPokeContainer == null)
                        effectPokeContainer = new List<scr_baseEffect>();

                    scr_baseEffect effectInstance = Instantiate(effect, transform);
                    effectInstance.Initialize(this);
                    effectInstance.transform.localPosition = data.effectPoke.spawnPoint;
                    effectPokeContainer.Add(effectInstance);
                }
            }
        }

        if (data.effectStart.IsAssigned())
        {
            effectHaveStart = true;

            for (int i = 0; i < data.effectStart.effects.Count; i++)
            {
                scr_baseEffect effect = data.effectStart.effects[i];

                if (effect != null)
                {
                    if (effectStartContainer == null)
                        effectStartContainer = new List<scr_baseEffect>();

                    scr_baseEffect effectInstance = Instantiate(effect, transform);
                    effectInstance.Initialize(this);
                    effectInstance.transform.localPosition = data.effectStart.spawnPoint;
                    effectStartContainer.Add(effectInstance);
                }
            }
        }

        if (data.effectShake.IsAssigned())
        {
            effectHaveShake = true;

            for (int i = 0; i < data.effectShake.effects.Count; i++)
            {
                scr_baseEffect effect = data.effectShake.effects[i];

                if (effect != null)
                {
                    if (effectShakeContainer == null)
                        effectShakeContainer = new List<scr_baseEffect>();

                    scr_baseEffect effectInstance = Instantiate(effect, transform);
                    effectInstance.Initialize(this);
                    effectInstance.transform.localPosition = data.effectShake.spawnPoint;
                    effectShakeContainer.Add(effectInstance);
                }
            }
        }

        if (data.effectPickUp.IsAssigned())
        {
            effectHavePickUp = true;

            for (int i = 0; i < data.effectPickUp.effects.Count; i++)
            {
                scr_baseEffect effect = data.effectPickUp.effects[i];

                if (effect != null)
                {
                    if (effectPickUpContainer == null)
                        effectPickUpContainer = new List<scr_baseEffect>();

                    scr_baseEffect effectInstance = Instantiate(effect, transform);
                    effectInstance.Initialize(this);
                    effectInstance.transform.localPosition = data.effectPickUp.spawnPoint;
                    effectPickUpContainer.Add(effectInstance);
                }
            }
        }

        if (data.effectEquip.IsAssigned())
        {
            effectHaveEquip = true;

            for (int i = 0; i < data.effectEquip.effects.Count; i++)
            {
                scr_baseEffect effect = data.effectEquip.effects[i];

                if (effect != null)
                {
                    if (effectEquipContainer == null)
                        effectEquipContainer = new List<scr_baseEffect>();

                    scr_baseEffect effectInstance = Instantiate(effect, transform);
                    effectInstance.Initialize(this);
                    effectInstance.transform.localPosition = data.effectEquip.spawnPoint;
                    effectEquipContainer.Add(effectInstance);
                }
            }
        }

        if (data.effectChild.IsAssigned())
        {
            effectHaveChild = true;

            for (int i = 0; i < data.effectChild.effects.Count; i++)
            {
                scr_baseEffect effect = data.effectChild.effects[i];

                if (effect != null)
                {
                    if (effectChildContainer == null)
                        effectChildContainer = new List<scr_baseEffect>();

                    scr_baseEffect effectInstance = Instantiate(effect, transform);
                    effectInstance.Initialize(this);
                    effectInstance.transform.localPosition = data.effectChild.spawnPoint;
                    effectChildContainer.Add(effectInstance);
                }
            }
        }

        if (data.effectImpact.IsAssigned())
        {
            effectHaveImpact = true;

            for (int i = 0; i < data.effectImpact.effects.Count; i++)
            {
                scr_baseEffect effect = data.effectImpact.effects[i];

                if (effect != null)
                {
                    if (effectImpactContainer == null)
                        effectImpactContainer = new List<scr_baseEffect>();

                    scr_baseEffect effectInstance = Instantiate(effect, transform);
                    effectInstance.Initialize(this);
                    effectInstance.transform.localPosition = data.effectImpact.spawnPoint;
                    effectImpactContainer.Add(effectInstance);
                }
            }
        }

        // Registration is skipped only for a copy whose data has particleAutoDestroy set;
        // originals, and copies without that flag, are registered with the mirror transform.
        if (scr_puppetFeverNetwork.Instance != null)
        {
            if ((isCopy && data.particleAutoDestroy) == false)
            {
                scr_puppetFeverNetwork.Instance.CreatePuppet(puppetID, mirrorPuppet, this, isCopy);
            }
        }

        haveInitialized = true;

        // Applies the current scaleIndex, by default 1 for a scale of 1.6; scenery keeps its
        // prefab scale because SetScale returns early for it.
        SetScale(scaleIndex);
    }

    /// <summary>
    /// Runs when a puppet attaches to one of this puppet's points. It fires this puppet's child
    /// effect, then the attached puppet's equip effect.
    /// </summary>
    private void OnAttachedPuppet(scr_attachmentPoint point, scr_puppet attachedPuppet, int index)
    {
        if (effectHaveChild)
        {
            EffectData data = puppetData.effectChild;

            if (data.sound != null)
                PlayPuppetEffectSound(data.sound, data.volume);

            if (effectChildContainer != null)
            {
                for (int i = 0; i < effectChildContainer.Count; i++)
                {
                    // Each instance is activated and deactivated back to back, which makes it a
                    // one-shot. This needs a non-null group whenever the list has entries.
                    effectChildContainer[i].Activate(group, group.FromInventory());
                    effectChildContainer[i].Deactivate(group.FromInventory());
                }
            }

            // A createID of zero or more spawns that puppet at the world position of spawnPoint,
            // with this puppet's rotation and scale index; a negative value skips it.
            if (data.createID >= 0)
                scr_inventory.Instance.CreatePuppet(data.createID, transform.TransformPoint(data.spawnPoint), transform.eulerAngles, scaleIndex, true);

            // A changeID of zero or more swaps this puppet for that ID through the inventory.
            if (data.changeID >= 0)
                scr_inventory.Instance.ReplacePuppet(data.changeID, this);
        }

        attachedPuppet.DoEquipEffect();
    }

    /// <summary>
    /// Does nothing when the group is unchanged. Otherwise it leaves the old group, notifies
    /// listeners for a non-null group, and tries the start effect, which only ever runs once.
    /// </summary>
    public void AssignToGroup(scr_puppetGroup newGroup)
    {
        if (group != newGroup)
        {
            if (group != null)
            {
                group.RemovePuppet(this);
            }

            group = newGroup;

            if (newGroup != null)
            {
                if (onAssignedGroup != null)
                    onAssignedGroup(group);
            }

            DoStartEffect();
        }
    }

    public void SetChildOffset(float to)
    {
        childOffset = to;
    }

    /// <summary>
    /// Sets the depth of the mesh to offset plus childOffset and the mirror to its negative. For
    /// example, offset 0.1 with childOffset 0.05 gives z 0.15 and -0.15, while x and y are kept.
    /// </summary>
    public void SetOffset(float offset)
    {
        offset += childOffset;

        if (meshTransform != null)
        {
            Vector3 meshOffset = meshTransform.localPosition;

            meshTransform.localPosition = new Vector3(meshOffset.x, meshOffset.y, offset);
        }

        if (mirrorPuppet != null)
        {
            Vector3 mirrorOffset = mirrorPuppet.localPosition;

            mirrorPuppet.localPosition = new Vector3(mirrorOffset.x, mirrorOffset.y, -offset);
        }
    }

    public float GetChildOffset()
    {
        return childOffset;
    }

    /// <summary>
    /// Random.Range with ints excludes max, so max 3 yields 0, 1 or 2. Mirror calls return the last
    /// main pick, which is 0 before any main pick.
    /// </summary>
    public int GetRandomAnimationIndex(int max, bool isMirror)
    {
        if (isMirror == false)
        {
            currentAnimation = UnityEngine.Random.Range(0, max);
        }

        return currentAnimation;
    }

    public int GetScaleIndex()
    {
        return scaleIndex;
    }

    /// <summary>
    /// Steps up one preset, capped at index 2; scenery is ignored.
    /// </summary>
    public void ScaleIncrease()
    {
        if (puppetType == PuppetType.SCENERY)
            return;

        scaleIndex++;

        if (scaleIndex > 2)
            scaleIndex = 2;

        SetScale(scaleIndex);
    }

    /// <summary>
    /// Steps down one preset; dropping below 1 clamps to 0.
    /// </summary>
    public void ScaleDecrease()
    {
        if (puppetType == PuppetType.SCENERY)
            return;

        scaleIndex--;

        if (scaleIndex < 1)
            scaleIndex = 0;

        SetScale(scaleIndex);
    }

    /// <summary>
    /// Clamps the index to 0..2 and keeps the current flip sign. For example, a flipped puppet at
    /// index 2 becomes (-2.3, 2.3, 1).
    /// </summary>
    public void SetScale(int index)
    {
        if (puppetType == PuppetType.SCENERY)
            return;

        scaleIndex = Mathf.Clamp(index, 0, 2);

        int flipValue = transform.localScale.x < 0 ? -1 : 1;

        switch (scaleIndex)
        {
            case 0:
                transform.localScale = new Vector3(PUPPET_SCALE_SMALL * flipValue, PUPPET_SCALE_SMALL, 1);
                break;
            case 1:
                transform.localScale = new Vector3(PUPPET_SCALE_MEDIUM * flipValue, PUPPET_SCALE_MEDIUM, 1);
                break;
            case 2:
                transform.localScale = new Vector3(PUPPET_SCALE_LARGE * flipValue, PUPPET_SCALE_LARGE, 1);
                break;
        }
    }

    /// <summary>
    /// Negates x scale and returns the new value; a negative result means the puppet is now
    /// flipped.
    /// </summary>
    public float ToggleFlip()
    {
        Vector3 newScale = transform.localScale;

        newScale.x *= -1;

        transform.localScale = newScale;

        return newScale.x;
    }

    /// <summary>
    /// Negates x only when its sign disagrees with the request, so repeated calls with the same
    /// value change nothing.
    /// </summary>
    public void SetFlip(bool flipped)
    {
        Vector3 newScale = transform.localScale;
        bool NewFlip = (flipped && newScale.x > 0) || (flipped == false && newScale.x < 0);

        if (NewFlip)
        {
            newScale.x *= -1;

            transform.localScale = newScale;
        }

    }

    /// <summary>
    /// Applies a given tone to every color component and notifies listeners. It is ignored unless
    /// the data uses random skin colors. currentSkinToneIndex is left alone, so IncreaseSkinTone
    /// continues from the earlier index.
    /// </summary>
    public void ChangeSkinTone(Color to)
    {
        if (puppetData.useRandomSkinColor == false)
            return;

        currentSkinTone = to;

        scr_puppetColors[] colors = GetComponentsInChildren<scr_puppetColors>();

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i].SetSkinTone(currentSkinTone);
        }

        if (onSkinToneChanged != null)
            onSkinToneChanged(currentSkinTone);
    }

    /// <summary>
    /// Steps through the inventory's tone list and wraps to the start. For example, with 4 tones,
    /// index 3 goes to 0.
    /// </summary>
    public void IncreaseSkinTone()
    {
        if (puppetData.useRandomSkinColor == false)
            return;

        currentSkinToneIndex++;
        if (currentSkinToneIndex >= scr_inventory.Instance.skinTone.Length)
            currentSkinToneIndex = 0;

        currentSkinTone = scr_inventory.Instance.skinTone[currentSkinToneIndex];

        scr_puppetColors[] colors = GetComponentsInChildren<scr_puppetColors>();

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i].SetSkinTone(currentSkinTone);
        }

        if (onSkinToneChanged != null)
            onSkinToneChanged(currentSkinTone);
    }

    /// <summary>
    /// One-shot start effect. The run flag is set even when no start effect exists, so later calls
    /// always return early.
    /// </summary>
    public void DoStartEffect()
    {
        if (effectHaveRunStart)
            return;

        if (effectHaveStart)
        {
            EffectData data = puppetData.effectStart;

            if (data.sound != null)
                PlayPuppetEffectSound(data.sound, data.volume);

            if (effectStartContainer != null)
            {
                for (int i = 0; i < effectStartContainer.Count; i++)
                {
                    effectStartContainer[i].Activate(group, group.FromInventory());
                    effectStartContainer[i].Deactivate(group.FromInventory());
                }
            }

            if (data.createID >= 0)
                scr_inventory.Instance.CreatePuppet(data.createID, transform.TransformPoint(data.spawnPoint), transform.eulerAngles, scaleIndex, true);

            if (data.changeID >= 0)
                scr_inventory.Instance.ReplacePuppet(data.changeID, this);
        }

        effectHaveRunStart = true;
    }

    /// <summary>
    /// Called on a puppet when it is attached to another, from the parent's OnAttachedPuppet.
    /// </summary>
    public void DoEquipEffect()
    {
        if (effectHaveEquip)
        {
            EffectData data = puppetData.effectEquip;

            if (data.sound != null)
                PlayPuppetEffectSound(data.sound, data.volume);

            if (effectEquipContainer != null)
            {
                for (int i = 0; i < effectEquipContainer.Count; i++)
                {
                    effectEquipContainer[i].Activate(group, group.FromInventory());
                    effectEquipContainer[i].Deactivate(group.FromInventory());
                }
            }

            if (data.createID >= 0)
                scr_inventory.Instance.CreatePuppet(data.createID, transform.TransformPoint(data.spawnPoint), transform.eulerAngles, scaleIndex, true);

            if (data.changeID >= 0)
                scr_inventory.Instance.ReplacePuppet(data.changeID, this);
        }
    }

    /// <summary>
    /// Ignores shakes less than 0.5 seconds after the last accepted one. With shakes at 1.0 and
    /// 1.3, the second is dropped and lastShakeTime stays 1.0, so a shake at 1.5 passes.
    /// </summary>
    public void DoShakeEffect()
    {
        if (Time.time - lastShakeTime < 0.5f)
            return;

        if (effectHaveShake)
        {
            EffectData data = puppetData.effectShake;

            if (data.sound != null)
                PlayPuppetEffectSound(data.sound, data.volume);

            if (effectShakeContainer != null)
            {
                for (int i = 0; i < effectShakeContainer.Count; i++)
                {
                    effectShakeContainer[i].Activate(group, group.FromInventory());
                    effectShakeContainer[i].Deactivate(group.FromInventory());
                }
            }

            if (data.createID >= 0)
                scr_inventory.Instance.CreatePuppet(data.createID, transform.TransformPoint(data.spawnPoint), transform.eulerAngles, scaleIndex, true);

            if (data.changeID >= 0)
                scr_inventory.Instance.ReplacePuppet(data.changeID, this);
        }

        // Recorded for every accepted call, even when this puppet has no shake effect.
        lastShakeTime = Time.time;
    }

    public void DoDropEffect()
    {
        if (effectHaveDrop)
        {
            EffectData data = puppetData.effectDrop;

            // The drop event is raised only when a drop sound is configured.
            if (data.sound != null)
            {
                PlayPuppetEffectSound(data.sound, data.volume);

                if (onPuppetDroppedEvent != null)
                    onPuppetDroppedEvent();
            }

            if (effectDropContainer != null)
            {
                for (int i = 0; i < effectDropContainer.Count; i++)
                {
                    effectDropContainer[i].Activate(group, group.FromInventory());
                    effectDropContainer[i].Deactivate(group.FromInventory());
                }
            }

            if (data.createID >= 0)
                scr_inventory.Instance.CreatePuppet(data.createID, transform.TransformPoint(data.spawnPoint), transform.eulerAngles, scaleIndex, true);

            if (data.changeID >= 0)
                scr_inventory.Instance.ReplacePuppet(data.changeID, this);
        }
    }

    /// <summary>
    /// While parented, poke is ignored unless the data set workOnParent.
    /// </summary>
    public void DoPokeEffect()
    {
        if (effectHavePoke)
        {
            if (parent != null && effectPokeWorksOnParented == false)
                return;

            EffectData data = puppetData.effectPoke;

            if (data.sound != null)
                PlayPuppetEffectSound(data.sound, data.volume);

            if (effectPokeContainer != null)
            {
                for (int i = 0; i < effectPokeContainer.Count; i++)
                {
                    effectPokeContainer[i].Activate(group, group.FromInventory());
                    effectPokeContainer[i].Deactivate(group.FromInventory());
                }
            }

            if (data.createID >= 0)
                scr_inventory.Instance.CreatePuppet(data.createID, transform.TransformPoint(data.spawnPoint), transform.eulerAngles, scaleIndex, true);

            if (data.changeID >= 0)
                scr_inventory.Instance.ReplacePuppet(data.changeID, this);
        }
    }

    public void DoGroundEffect()
    {
        if (effectHaveGround)
        {
            EffectData data = puppetData.effectGround;

            if (data.sound != null)
                PlayPuppetEffectSound(data.sound, data.volume);

            if (effectGroundContainer != null)
            {
                for (int i = 0; i < effectGroundContainer.Count; i++)
                {
                    effectGroundContainer[i].Activate(group, group.FromInventory());
                    effectGroundContainer[i].Deactivate(group.FromInventory());
                }
            }

            if (data.createID >= 0)
                scr_inventory.Instance.CreatePuppet(data.createID, transform.TransformPoint(data.spawnPoint), transform.eulerAngles, scaleIndex, true);

            if (data.changeID >= 0)
                scr_inventory.Instance.ReplacePuppet(data.changeID, this);
        }
    }

    public void DoImpactEffect(Vector2 triggerPosition)
    {
        if (effectHaveImpact)
        {
            EffectData data = puppetData.effectImpact;

            if (data.sound != null)
                PlayPuppetEffectSound(data.sound, data.volume);

            if (effectImpactContainer != null)
            {
                for (int i = 0; i < effectImpactContainer.Count; i++)
                {
                    // Each impact instance receives the trigger position before it is activated.
                    effectImpactContainer[i].SetTriggeredPosition(triggerPosition);
                    effectImpactContainer[i].Activate(group, group.FromInventory());
                    effectImpactContainer[i].Deactivate(group.FromInventory());
                }
            }

            if (data.createID >= 0)
                scr_inventory.Instance.CreatePuppet(data.createID, transform.TransformPoint(data.spawnPoint), transform.eulerAngles, scaleIndex, true);

            if (data.changeID >= 0)
                scr_inventory.Instance.ReplacePuppet(data.changeID, this);
        }
    }

    /// <summary>
    /// Activates the pick-up instances and leaves them running until StopPickUpEffect deactivates
    /// them. The effects receive the group's FromInventory value.
    /// </summary>
    public void StartPickUpEffect(bool fromInventory)
    {

        if (effectHavePickUp)
        {
            EffectData data = puppetData.effectPickUp;

            if (data.sound != null)
            {
                // The pick-up event is raised only when a pick-up sound is configured.
                PlayPuppetEffectSound(data.sound, data.volume);

                if (onPuppetPickUpEvent != null)
                    onPuppetPickUpEvent();
            }

            if (effectPickUpContainer != null)
            {
                for (int i = 0; i < effectPickUpContainer.Count; i++)
                {
                    effectPickUpContainer[i].Activate(group, group.FromInventory());
                }
            }

            if (data.createID >= 0)
            {
                Debug.Log(transform.TransformPoint(data.spawnPoint));
                scr_inventory.Instance.CreatePuppet(data.createID, transform.TransformPoint(data.spawnPoint), transform.eulerAngles, scaleIndex, true);
            }

            if (data.changeID >= 0)
                scr_inventory.Instance.ReplacePuppet(data.changeID, this);
        }
    }

    /// <summary>
    /// Ends the pick-up instances started by StartPickUpEffect; it plays no sound and spawns
    /// nothing.
    /// </summary>
    public void StopPickUpEffect(bool fromInventory)
    {
        if (effectHavePickUp)
        {
            if (effectPickUpContainer != null)
            {
                for (int i = 0; i < effectPickUpContainer.Count; i++)
                {
                    effectPickUpContainer[i].Deactivate(group.FromInventory());
                }
            }
        }
    }

    /// <summary>
    /// NONE never matches; otherwise the first point of that type returns true.
    /// </summary>
    public bool HaveAttachmentPointType(AttachmentType t)
    {
        if (t == AttachmentType.NONE)
            return false;

        for (int i = 0; i < attachPoints.Count; i++)
        {
            if (t == attachPoints[i].attachmentType)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Both physics toggles do nothing for puppets created without physics.
    /// </summary>
    public void EnableRigidbodyCollision()
    {
        if (havePhysics)
        {
            ballPhysics.Activate();
        }
    }

    public void DisableRigidbodyCollision()
    {
        if (havePhysics)
        {
            ballPhysics.Deactivate();
        }
    }

    /// <summary>
    /// With -1 every tag matches. Otherwise tag n tests bit 2^n, and 0 tests bit 1. For example,
    /// tag 3 tests 8, and a mask of 10 (binary 1010) holds tags 1 and 3.
    /// </summary>
    public bool HaveTag(int tag)
    {
        if (puppetTags == -1)
            return true;

        int tagBit = 0;
        if (tag == 0)
        {
            tagBit++;
        }
        else
        {
            tagBit = (int)Mathf.Pow(2f, tag);
        }

        return (puppetTags & tagBit) != 0;
    }

    /// <summary>
    /// Unknown names return false even for a puppet whose mask is -1, because the name lookup is
    /// checked first.
    /// </summary>
    public bool HaveTag(string tagName)
    {
        int tagIndex = scr_inventory.Instance.GetTagIndexFromName(tagName);

        if (tagIndex < 0)
            return false;

        if (puppetTags == -1)
            return true;

        int tagBit = 0;
        if (tagIndex == 0)
        {
            tagBit++;
        }
        else
        {
            tagBit = (int)Mathf.Pow(2f, tagIndex);
        }

        return (puppetTags & tagBit) != 0;
    }

    /// <summary>
    /// Records the parent, point and index, and always clears the group. When attaching, it saves
    /// the current local rotation first and, for hand points, notes the side from the point's local
    /// x.
    /// </summary>
    public void SetParent(scr_puppet theParent, scr_attachmentPoint point, int index)
    {
        if (theParent != null)
        {
            savedParentRotation = transform.localEulerAngles;

            if (point.attachmentType == AttachmentType.HAND)
            {
                attachedToLeftHand = point.transform.localPosition.x > 0;
            }
        }

        parent = theParent;
        isAttachedTo = point;
        attachedToIndex = index;
        group = null;
    }

    public bool IsParented()
    {
        return parent != null;
    }

    public Transform GetMirrorTransform()
    {
        return mirrorPuppet;
    }

    public Transform GetPuppetMeshTransform()
    {
        return meshTransform;
    }

    public Collider GetCollider()
    {
        return collider;
    }

    public scr_puppet GetParent()
    {
        return parent;
    }

    public scr_attachmentPoint GetParentedAttachmentPoint()
    {
        return isAttachedTo;
    }

    public int GetParentAttachedToIndex()
    {
        return attachedToIndex;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public PuppetType GetPuppetType()
    {
        return puppetType;
    }

    public scr_puppetGroup GetGroup()
    {
        return group;
    }

    public AttachmentType GetAttachesTo()
    {
        return attachesTo;
    }

    /// <summary>
    /// Returns a new array, so changing it does not affect the stored list.
    /// </summary>
    public scr_attachmentPoint[] GetAttachmentPoints()
    {
        return attachPoints.ToArray();
    }

    public PuppetData GetPuppetData()
    {
        return puppetData;
    }

    public bool IsFlipped()
    {
        return transform.localScale.x < 0;
    }

    public bool SnapToGround()
    {
        return snapToGround;
    }

    public bool IsAttachedToLeftHand()
    {
        return attachedToLeftHand;
    }

    public Color GetSkinTone()
    {
        return currentSkinTone;
    }

    public bool HaveSkinTones()
    {
        return puppetData.useRandomSkinColor;
    }

    public int GetID()
    {
        return puppetID;
    }

    /// <summary>
    /// Reads meshFilter, which is assigned only on the static-mesh path.
    /// </summary>
    public Vector3 GetMeshCenter()
    {
        return meshFilter.mesh.bounds.center;
    }

    public Vector3 GetSavedParentEulerAngle()
    {
        return savedParentRotation;
    }

    /// <summary>
    /// Only clothing can have an opposite-gender variant.
    /// </summary>
    public bool HaveOppositeGender()
    {
        if (puppetType != PuppetType.CLOTHING)
            return false;

        return puppetData.oppoisteGender != null;
    }

    /// <summary>
    /// Returns -1 for non-clothing or when no variant is set.
    /// </summary>
    public int GetOppositeGenderID()
    {
        if (puppetType != PuppetType.CLOTHING || puppetData.oppoisteGender == null)
            return -1;

        return puppetData.oppoisteGender.GetID();
    }

    public bool HaveImpactEffect()
    {
        return effectHaveImpact;
    }

    public void SetImpactOwner(scr_puppet owner)
    {
        impactOwner = owner;
    }

    public scr_puppet GetImpactOwner()
    {
        return impactOwner;
    }

    /// <summary>
    /// Highlight calls go straight to the components found in Initialize.
    /// </summary>
    public void TurnOnHighlight(Color color)
    {
        highlighter.On(color);
    }

    public void TurnOffHighlight()
    {
        highlighter.Off();
    }

    public scr_puppetHighlight GetPuppetHighlight()
    {
        return puppetHighlight;
    }

    public HighlightState GetHighlightState(Hand hand)
    {
        return puppetHighlight.GetHighlightState(hand);
    }

    public void SetHighlightState(HighlightState state, Hand hand)
    {
        puppetHighlight.SetState(state, hand);
    }

    /// <summary>
    /// Plays the same state on both animators so the mirror stays in sync; this only works on the
    /// skinned path, and listeners are told only then.
    /// </summary>
    public void PlayAnimation(string animation, int layer = 0)
    {
        if (meshAnimator != null && mirrorAnimator != null)
        {
            meshAnimator.Play(animation, layer);
            mirrorAnimator.Play(animation, layer);

            if (onStartPlayingAnimation != null)
                onStartPlayingAnimation(animation);
        }
    }

    /// <summary>
    /// Linear search of the data's exception IDs.
    /// </summary>
    public bool IsInEquipExceptions(int id)
    {
        for (int i = 0; i < equipExceptions.Length; i++)
        {
            if (equipExceptions[i] == id)
                return true;
        }

        return false;
    }

    /// <summary>
    /// All effect sounds share one AudioSource, so a new sound replaces one still playing; pitch
    /// varies randomly between 0.95 and 1.05.
    /// </summary>
    void PlayPuppetEffectSound(AudioClip clip, float volume)
    {
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
        audioSource.Play();
    }

    /// <summary>
    /// Puppets without an emotions component report DEFAULT.
    /// </summary>
    public scr_puppetEmotions.EmotionType GetCurrentEmotion()
    {
        if (puppetEmotion == null)
            return scr_puppetEmotions.EmotionType.DEFAULT;

        return puppetEmotion.GetCurrentEmotion();
    }

    /// <summary>
    /// Hides only the main copy, using the static renderer if present and otherwise the skinned
    /// one; the mirror stays visible.
    /// </summary>
    public void HideInsideMesh()
    {
        if(meshRender != null)
        {
            meshRender.enabled = false;
        }
        else if(skinnedMeshRender != null)
        {
            skinnedMeshRender.enabled = false;
        }
    }

    public void ShowInsideMesh()
    {
        if (meshRender != null)
        {
            meshRender.enabled = true;
        }
        else if (skinnedMeshRender != null)
        {
            skinnedMeshRender.enabled = true;
        }
    }

    /// <summary>
    /// Link to a networked counterpart; HaveNetworkPuppet reports whether one has been assigned.
    /// </summary>
    public void AssignNetworkPuppet(scr_networkPuppetTest2 netPuppet)
    {
        networkPuppet = netPuppet;
    }

    public bool HaveNetworkPuppet()
    {
        return networkPuppet != null;
    }

    public scr_networkPuppetTest2 GetNetworkPuppet()
    {
        return networkPuppet;
    }
}
