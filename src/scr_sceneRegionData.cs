/*
 * Marks a region in the editor tied to a StoryVariable; it takes the variable's ID and name when
 * set up and unregisters from its scene when destroyed.
 */
using UnityEngine;

/// <summary>
/// Region data that is created when in scene mode.
/// </summary>
[ExecuteInEditMode]
public class scr_sceneRegionData : MonoBehaviour
{
    public int variableID = -1;
    public StoryVariable variable;

    /// <summary>
    /// Size of this particular region.
    /// </summary>
    public Vector2 size = new Vector2(0.02f, 0.02f);

    private scr_sceneData parentScene;

    public void Initialize(scr_sceneData scene)
    {
        this.parentScene = scene;
    }

    public void SetUpRegion(StoryVariable data)
    {
        variable = data;
        variableID = variable.GetID();

        gameObject.name = "Region - " + variable.variableName;
    }

    public scr_sceneData GetSceneParent()
    {
        return parentScene;
    }

    private void OnDestroy()
    {
        if (parentScene != null)
        {
            parentScene.RemoveRegionFromScene(this);
        }
    }

    // Hardcode
    private void Update()
    {
        Vector3 pos = transform.localPosition;
        // Because this runs in edit mode too, it re-pins local z at 0.06 and overwrites scale and
        // rotation every frame, so manual changes to those do not last.
        transform.localPosition = new Vector3(pos.x, pos.y, 0.06f);
        transform.localScale = Vector3.zero;
        transform.eulerAngles = Vector3.one;
    }
}
