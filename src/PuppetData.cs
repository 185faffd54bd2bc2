/*
 * Defines the authored data for one puppet as a ScriptableObject: meshes, materials, attachment
 * and physics settings, an integer tags field, and one EffectData per interaction event.
 * EffectData bundles a sound, a volume, change and create IDs and a list of effect components.
 * EffectData.IsAssigned reports whether any of those is set. The PuppetData constructor creates
 * the lists, the animation data and all nine EffectData values. ID starts at -1 and changes only
 * through AssignID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class AnimationData
{
    public float defaultDelay;
    public List<Mesh> frames = new List<Mesh>();
    public List<float> delay = new List<float>();
}

[System.Serializable]
public partial class EffectData
{
    public AudioClip sound;
    public float volume;

    public int changeID;
    public int createID;
    public List<scr_baseEffect> effects;
    public bool workOnParent;

    /// <summary>
    /// Starts with volume 1, both IDs at -1 and one null entry in effects. IsAssigned skips null
    /// entries and needs IDs of zero or above, so a fresh EffectData reports unassigned.
    /// </summary>
    public EffectData()
    {
        volume = 1.0f;

        changeID = -1;
        createID = -1;     
        effects = new List<scr_baseEffect>();
        spawnPoint = Vector3.zero;
        workOnParent = true;
        effects.Add(null);
    }

    

    /// <summary>
    /// True if any effects entry is non-null, a sound is set, or either ID is zero or above. For
    /// example, changeID 0 alone counts as assigned, while -1 does not.
    /// </summary>
    public bool IsAssigned()
    {
        for(int i = 0; i < effects.Count; i++)
        {
            if(effects[i] != null)
            {
                return true;
            }
        }

        return (sound != null || changeID>=0 || createID >= 0);
    }

    /// <summary>
    /// The effects list is rebuilt, so adding or removing entries on the copy leaves this
    /// instance's list alone. The effect objects and the sound are still shared references.
    /// </summary>
    public EffectData Copy()
    {
        EffectData data = new EffectData();
        data.sound = this.sound;
        data.volume = this.volume;
        data.changeID = this.changeID;
        data.createID = this.createID;
        data.effects = new List<scr_baseEffect>(this.effects);
        data.spawnPoint = this.spawnPoint;
        data.workOnParent = this.workOnParent; 

        return data;
    }
}

[CreateAssetMenu(menuName = "CALVAVEX/Puppets/New Puppet Data")]
public partial class PuppetData : ScriptableObject
{
    //Immutable
    [SerializeField]
    private int ID;

    //Asset Info
    public string puppetName;
    public Sprite inventoryIcon;
    public Mesh mesh;
    public Mesh customMeshCollider; //Optional. If not specified, the built-in mesh collider will generated out of default mesh.
    public bool useRandomSkinColor;
    public List<Material> materials;
    public GameObject skinnedMeshObject;
    public bool tempEnableSkinnedMesh;
    public RuntimeAnimatorController animationController;

    //Data for Puppet
    public PuppetType type = PuppetType.PROPS;
    public GameObject effect;
    public AttachmentType attachesTo;
    public List<AttachmentPointData> attachmentPoints;
    public bool resetRotationOnAttach;
    public AnimationData animationData;
    public bool isPhsyics;
    public bool snapToGround;
    public bool canBePickedUp;
    public int tags;
    public PuppetData oppoisteGender;

    public bool isParticleSystem;
    public bool particleAutoDestroy;
    public bool mirrorOnOutside;
    public GameObject particleSystem;
    
    public EffectData effectStart;
    public EffectData effectEquip;
    public EffectData effectChild;
    public EffectData effectPickUp;
    public EffectData effectDrop;
    public EffectData effectPoke;
    public EffectData effectGround;
    public EffectData effectShake;
    public EffectData effectImpact;

    public bool isLocked;
    public int unlockableID;

    /// <summary>
    /// Hidden in the inspector but still serialized. The constructor sets it to an empty array
    /// rather than null.
    /// </summary>
    [SerializeField, HideInInspector]public int[] equipExceptions;


    public PuppetData()
    {
        // -1 marks a puppet that has not been through AssignID.
        ID = -1 ;
        puppetName = "Puppet";
        materials = new List<Material>();

        type = PuppetType.PROPS;

        scenerySnapPoints = new List<Vector3>();

        animationData = new AnimationData();

        canBePickedUp = true;

        effectStart = new EffectData();
        effectEquip = new EffectData();
        effectChild = new EffectData();
        effectPickUp = new EffectData();
        effectDrop = new EffectData();
        effectPoke = new EffectData();
        effectGround = new EffectData();
        effectShake = new EffectData();
        effectImpact = new EffectData();
        equipExceptions = new int[0];
    }

    public int GetID()
    {
        return ID;
    }

    /// <summary>
    /// Overwrites ID with no checks, so keeping IDs unique across puppets is up to the caller.
    /// </summary>
    public void AssignID(int id)
    {
        ID = id;
    }
}
