using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puppet Data that is created when in Editor Mode.
/// </summary>
[ExecuteInEditMode]
public partial class scr_sceneDataPuppet : MonoBehaviour, scr_ISceneSortable
{
    /// <summary>
    /// Null marks an empty puppet; SetUpPuppet assigns this field.
    /// </summary>
    public PuppetData data;

    public PuppetType puppetType = PuppetType.PROPS;
    public SortingLayerTypes currentLayer;

    [EnumFlag]
    public AttachmentType attachesTo;

    public bool resetRotation;

    public bool isFlipped;
    /// <summary>
    /// Preset 0, 1 or 2, which SetScaleIndex re-applies on every Update.
    /// </summary>
    public int scaleIndex = 1;

    public bool ignoreSorting;

    private scr_sceneData parentScene;
    private MeshRenderer meshRender;
    private MeshFilter meshFilter;

    private scr_sceneDataPuppet parent;
    private int layerIndex;
    private bool isAChild;

    /// <summary>
    /// The z position set by SetOffset, which Update re-imposes unless ignoreSorting is true.
    /// </summary>
    private float currentOffset;

    public float Thickness { get; set; }

    public void Initialize(scr_sceneData scene)
    {
        this.parentScene = scene;
    }

    public void SetUpPuppet(PuppetData puppetData)
    {
        if (attachments == null)
        {
            attachments = new List<SceneDataAttachment>();
        }

        if (meshRender == null)
        {
            meshRender = GetComponentInChildren<MeshRenderer>();
        }
        if (meshFilter == null)
        {
            meshFilter = GetComponentInChildren<MeshFilter>();
        }

        // A puppet that already has data is torn down first, so its old attachment points are
        // destroyed before new ones are built.
        if (data != null)
        {
            // Reset attachments, etc...
            // We are switching this up after initialization.
            ResetPuppet(puppetData);
        }

        if (puppetData == null)
        {
            // This just means we have an empty puppet
            data = null;
            gameObject.name = "Empty Puppet";

            // Empty
            meshFilter.mesh = null;
            meshRender.material = null;

            return;
        }
        data = puppetData;
        gameObject.name = data.puppetName;

        meshFilter.mesh = data.mesh;
        // A single-submesh mesh takes only the first material; otherwise the whole material list
        // is assigned, one per submesh.
        if (data.mesh.subMeshCount == 1)
        {
            meshRender.sharedMaterial = data.materials[0];
        }
        else
        {
            meshRender.sharedMaterials = data.materials.ToArray();
        }

        /// Dont let user change this.
        resetRotation = data.resetRotationOnAttach;
        puppetType = data.type;
        attachesTo = data.attachesTo;

        // Instanciate new attachment points based on data for editor mode
        AttachmentPointData[] ap = data.attachmentPoints.ToArray();

        // Each attachment point becomes a child object named AP-index at the point's local
        // position, and its entry keeps that transform so ResetPuppet can later destroy it.
        for (int Ax = 0; Ax < ap.Length; Ax++)
        {
            AttachmentPointData a = ap[Ax];

            // Create new one
            GameObject attachment = new GameObject("AP-" + Ax);
            attachment.transform.parent = transform;
            attachment.transform.localPosition = a.position;
            attachment.transform.localEulerAngles = Vector3.zero;

            SceneDataAttachment attachmentData = new SceneDataAttachment
            {
                position = a.position,
                type = a.attachmentType,
                attached = null,
                transform = attachment.transform
            };
            attachments.Add(attachmentData);
        }
    }

    private void OnDestroy()
    {
        if (parentScene != null)
        {
            // The scene removes the puppet from its sorting layer and puppet list; outside edit
            // mode the scene ignores the call.
            parentScene.RemovePuppetFromScene(this);
        }
    }

    // Hard code
    private void Update()
    {
        // Prevent z axis
        Vector3 pos = transform.localPosition;
        // If we ignore sorting, then don't change them.
        if(!ignoreSorting)
        {
            pos.z = currentOffset;
        }
        // Children sit exactly on their attachment point in x and y.
        if (isAChild)
        {
            pos.y = pos.x = 0;
        }
        transform.localPosition = pos;

        Vector3 rot = transform.localEulerAngles;
        rot.y = rot.x = 0;
        if (isAChild && resetRotation)
        {
            rot.z = 0;
        }
        transform.localEulerAngles = rot;

        // Scale is rebuilt from scaleIndex and isFlipped every frame, so direct edits to the scale
        // do not last.
        SetScaleIndex(scaleIndex);
    }

    #region Editor Functions

    /// <summary>
    /// Completely remove the current puppet.
    /// </summary>
    private void ResetPuppet(PuppetData nextData)
    {
        // Destroying each attachment point object also destroys any puppet attached beneath it.
        for (int Ax = 0; Ax < attachments.Count; Ax++)
        {
            if (attachments[Ax].transform != null)
            {
                DestroyImmediate(attachments[Ax].transform.gameObject);
            }
        }
        attachments.Clear();

        attachesTo = AttachmentType.NONE;
    }

    public void MoveLayerForward()
    {
        // layerIndex stops at 0 when moving forward but has no upper limit when moving back.
        if(layerIndex > 0)
        {
            layerIndex--;
        }
    }

    public void MoveLayerBack()
    {
        layerIndex++;
    }

    public bool IsAChild()
    {
        return isAChild;
    }

    public scr_sceneData GetSceneParent()
    {
        return parentScene;
    }

    public void SetFlip(bool to)
    {
        isFlipped = to;
        if(isFlipped)
        {
            Vector3 scale = transform.localScale;
            // x is negated only when its sign disagrees with the request, so repeated calls with
            // the same value do not toggle it.
            if (scale.x > 0f)
            {
                scale.x = -scale.x;
                transform.localScale = scale;
            }
        }
        else
        {
            Vector3 scale = transform.localScale;
            if (scale.x < 0)
            {
                scale.x = -scale.x;
                transform.localScale = scale;
            }
        }
    }

    public void SetScaleIndex(int index)
    {
        // Out-of-range indexes are ignored and keep the current preset. Example: index 2 with
        // isFlipped set gives a scale of (-2, 2, 1).
        if (index < 0 || index > 2)
        {
            return;
        }

        scaleIndex = index;

        int flipScale = (isFlipped) ? -1 : 1;

        switch (scaleIndex)
        {
            case 0:
                transform.localScale = new Vector3(0.5f * flipScale, 0.5f, 1f);
                break;
            case 1:
                transform.localScale = new Vector3(1f * flipScale, 1f, 1f);
                break;
            case 2:
                transform.localScale = new Vector3(2f * flipScale, 2f, 1f);
                break;
        }
    }

    /// <summary>
    /// Set the Z axis to the specified offset
    /// </summary>
    /// <param name="offset"></param>
    public void SetOffset(float offset)
    {
        currentOffset = offset;
        Vector3 pos = transform.localPosition;
        pos.z = currentOffset;
        transform.localPosition = pos;
    }

    public SceneDataAttachment[] GetSceneDataAttachments()
    {
        return attachments.ToArray();
    }

    public void SetAsChild(scr_sceneDataPuppet parentedTo)
    {
        parent = parentedTo;
        isAChild = true;
    }

    public void RemoveChild(scr_sceneDataPuppet puppet)
    {
        for (int Ax = 0; Ax < attachments.Count; Ax++)
        {
            // Only the first slot holding the puppet is cleared. The entry is copied out, changed
            // and written back so the change lands in the list even if entries are value types.
            if (attachments[Ax].attached == puppet)
            {
                var attach = attachments[Ax];
                attach.attached = null;
                attachments[Ax] = attach;
                break;
            }
        }
    }

    public void AddAttachment(int index, scr_sceneDataPuppet puppet)
    {
        // The puppet qualifies only if its attachesTo flags contain every bit of the point's type.
        // index must be a valid slot, or the list indexer throws.
        if ((puppet.attachesTo & attachments[index].type) == attachments[index].type)
        {
            // The puppet is first taken off its current parent, or out of the scene's lists and
            // sorting layer if it is top-level.
            if (puppet.IsAChild())
            {
                puppet.parent.RemoveChild(puppet);
            }
            else
            {
                parentScene.RemovePuppetFromScene(puppet);
            }

            var attach = attachments[index];

            if (attach.attached != null)
            {
                // Whatever already occupies the slot is destroyed outright, not detached.
                DestroyImmediate(attach.attached.gameObject);
            }
            attach.attached = puppet;
            puppet.transform.parent = attach.transform;
            puppet.transform.localPosition = Vector3.zero;
            if (puppet.resetRotation)
            {
                puppet.transform.eulerAngles = Vector3.zero;
            }
            // Scale is reset to one here, and the next Update applies the puppet's scale preset
            // again.
            puppet.transform.localScale = Vector3.one;

            puppet.SetAsChild(this);

            attachments[index] = attach;
        }
    }

    #endregion
}
