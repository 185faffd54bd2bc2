/*
 * Holds a skin tone color and writes it to the _SkinTone shader property on this object's mesh or
 * skinned mesh renderer material. Initialize chooses the renderer and checks that the property
 * exists. SetSkinTone stores and applies a new tone, and UpdateColors reapplies the stored one.
 */
using UnityEngine;

public class scr_puppetColors : MonoBehaviour
{
    private Color skinTone;
    private MeshRenderer renderer;
    private SkinnedMeshRenderer skinnedRenderer;

    private bool isSkinned;
    private bool canChange;

    public void Start()
    {

    }

    public void Initialize(bool isSkinnedMesh)
    {
        if (isSkinnedMesh)
        {
            isSkinned = true;
            skinnedRenderer = GetComponent<SkinnedMeshRenderer>();
            // Without the property, canChange stays false and every later set is ignored.
            canChange = skinnedRenderer.material.HasProperty("_SkinTone");
        }
        else
        {
            renderer = GetComponent<MeshRenderer>();
            canChange = renderer.material.HasProperty("_SkinTone");
        }
    }

    public bool SetSkinTone (Color theTone)
    {
        if (!canChange)
        {
            return false;
        }

        // An equal tone skips the material write and returns false; so does any call made before
        // Initialize.
        if (skinTone == theTone)
        {
            return false;
        }

        skinTone = theTone;

        UpdateColors();

        return true;
    }

    public void UpdateColors()
    {
        if (!canChange)
        {
            return;
        }

        if (isSkinned)
        {
            skinnedRenderer.material.SetColor("_SkinTone", skinTone);
        }
        else
        {
            renderer.material.SetColor("_SkinTone", skinTone);
        }
    }

    public Color GetSkinTone ()
    {
        return skinTone;
    }
}
