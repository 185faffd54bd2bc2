/*
 * Holds the editable contents of a scene while edit mode is on: lists of placed puppets and
 * regions, plus two sorting layers, one for SCENE-layer objects and one for everything else.
 * StartEditorMode loads the puppet and region prefabs from Resources, builds the layers and
 * switches edit mode on. Puppets and regions are registered through the Add methods and leave
 * through the Remove methods, which their OnDestroy handlers call. SaveToFile writes the
 * registered puppets, each with its index in its sorting layer, and the regions into currentData.
 * StopEditorMode switches edit mode off and destroys every registered object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data associated with a scene.
/// </summary>
public class scr_sceneData : MonoBehaviour
{
    /// <summary>
    /// Current data the scene is working with.
    /// </summary>
    public StorySceneData currentData;

    /// <summary>
    /// Both layers are built only in StartEditorMode, so the sorting methods below depend on it
    /// having run.
    /// </summary>
    private SortingLayer backgroundLayer;
    private SortingLayer foregroundLayer;

    private scr_sceneDataPuppet basePuppet;
    private scr_sceneRegionData baseRegion;

    private List<scr_sceneDataPuppet> puppets;
    private List<scr_sceneRegionData> regions;

    /// <summary>
    /// Gates the Add and Remove methods, which do nothing outside edit mode.
    /// </summary>
    private bool inEditMode;

    public void StartEditorMode()
    {
        // A repeated call returns early, so the prefabs and layers are set up once per edit
        // session.
        if(inEditMode)
        {
            return;
        }

        basePuppet = Resources.Load<scr_sceneDataPuppet>("SceneDataPuppet");
        baseRegion = Resources.Load<scr_sceneRegionData>("SceneDataRegion");

        foregroundLayer = new SortingLayer(0.0001f, 0.000035f, 0);
        backgroundLayer = new SortingLayer(-0.0002f, 0.000025f, 999);

        inEditMode = true;

        LoadFromFile();
    }

    public void SaveToFile()
    {
        if (currentData == null)
        {
            return;
        }

        // A null list leaves the matching stored list untouched, while a non-null one causes the
        // stored list to be rebuilt from scratch.
        if (puppets != null)
        {
            if (currentData.scenePuppets == null)
            {
                currentData.scenePuppets = new List<ScenePuppetEntry>();
            }
            else
            {
                currentData.scenePuppets.Clear();
            }

            for (int Ax = 0; Ax < puppets.Count; Ax++)
            {
                int index = 0;
                // SCENE puppets take their index from the foreground layer, and any other layer
                // value uses the background layer.
                if (puppets[Ax].currentLayer == SortingLayerTypes.SCENE)
                {
                    index = foregroundLayer.GetIndex(puppets[Ax]);
                }
                else
                {
                    index = backgroundLayer.GetIndex(puppets[Ax]);
                }

                ScenePuppetEntry entry = new ScenePuppetEntry(puppets[Ax], index, -1);
                currentData.scenePuppets.Add(entry);
            }
        }

        if (regions != null)
        {
            if (currentData.sceneRegions == null)
            {
                currentData.sceneRegions = new List<SceneRegionEntry>();
            }
            else
            {
                currentData.sceneRegions.Clear();
            }

            for (int Ax = 0; Ax < regions.Count; Ax++)
            {
                SceneRegionEntry entry = new SceneRegionEntry(regions[Ax]);
                currentData.sceneRegions.Add(entry);
            }
        }
    }

    public void LoadFromFile()
    {
        if (currentData == null)
        {
            return;
        }

        List<ScenePuppetEntry> scenePuppetsForeground = new List<ScenePuppetEntry>();
        List<ScenePuppetEntry> scenePuppetsBackground = new List<ScenePuppetEntry>();
    }

    private void ClearScene()
    {
        // Puppets
        if (puppets != null)
        {
            for (int Ax = 0; Ax < puppets.Count; Ax++)
            {
                DestroyImmediate(puppets[Ax].gameObject);
            }
            puppets.Clear();
        }

        // Regions
        if (regions != null)
        {
            for (int Ax = 0; Ax < regions.Count; Ax++)
            {
                DestroyImmediate(regions[Ax].gameObject);
            }
            regions.Clear();
        }
    }

    public void StopEditorMode()
    {
        if (!inEditMode)
        {
            return;
        }
        // Edit mode is switched off before ClearScene so that the OnDestroy handlers of the
        // destroyed puppets and regions hit the edit-mode guard in the Remove methods and do not
        // shrink the lists while ClearScene loops over them.
        inEditMode = false;

        ClearScene();
    }

    public bool IsInEditorMode()
    {
        return inEditMode;
    }

    public void AddPuppet(scr_sceneDataPuppet puppet)
    {
        if (!inEditMode)
        {
            return;
        }

        // The list is created on the first add, so puppets stays null until then.
        if (puppets == null)
        {
            puppets = new List<scr_sceneDataPuppet>();
        }
        puppets.Add(puppet);
    }

    public void RemovePuppetFromScene(scr_sceneDataPuppet puppet)
    {
        if (!inEditMode)
        {
            return;
        }

        // The puppet's own currentLayer decides which sorting layer it is taken out of, so it must
        // still name the layer the puppet was added to.
        if (puppet.currentLayer == SortingLayerTypes.SCENE)
        {
            foregroundLayer.RemoveObject(puppet);
        }
        else
        {
            backgroundLayer.RemoveObject(puppet);
        }

        if (puppets != null)
        {
            puppets.Remove(puppet);
        }
    }

    public void AddRegion(scr_sceneRegionData region)
    {
        if (!inEditMode)
        {
            return;
        }

        if (regions == null)
        {
            regions = new List<scr_sceneRegionData>();
        }
        regions.Add(region);
    }

    public void RemoveRegionFromScene(scr_sceneRegionData region)
    {
        if (!inEditMode)
        {
            return;
        }

        if (regions != null)
        {
            regions.Remove(region);
        }
    }

    /// <summary>
    /// The sorting methods do not check edit mode. They route SCENE to the foreground layer and
    /// every other value to the background layer.
    /// </summary>
    public void AddObjectToSorting(scr_ISceneSortable sortable, SortingLayerTypes layer)
    {
        if (layer == SortingLayerTypes.SCENE)
        {
            foregroundLayer.AddObject(sortable);
        }
        else
        {
            backgroundLayer.AddObject(sortable);
        }
    }

    public void MoveSortingObjectForward(scr_ISceneSortable sortable, SortingLayerTypes layer)
    {
        if (layer == SortingLayerTypes.SCENE)
        {
            foregroundLayer.MoveObjectForward(sortable);
        }
        else
        {
            backgroundLayer.MoveObjectForward(sortable);
        }
    }

    public void MoveSortingObjectBackward(scr_ISceneSortable sortable, SortingLayerTypes layer)
    {
        if (layer == SortingLayerTypes.SCENE)
        {
            foregroundLayer.MoveObjectBackward(sortable);
        }
        else
        {
            backgroundLayer.MoveObjectBackward(sortable);
        }
    }

    public void MoveSortingObjectToFront(scr_ISceneSortable sortable, SortingLayerTypes layer)
    {
        if (layer == SortingLayerTypes.SCENE)
        {
            foregroundLayer.MoveToFront(sortable);
        }
        else
        {
            backgroundLayer.MoveToFront(sortable);
        }
    }

    public void MoveSortingObjectToBack(scr_ISceneSortable sortable, SortingLayerTypes layer)
    {
        if (layer == SortingLayerTypes.SCENE)
        {
            foregroundLayer.MoveToBack(sortable);
        }
        else
        {
            backgroundLayer.MoveToBack(sortable);
        }
    }

    public void ChangeLayerOnSortingObject(scr_ISceneSortable sortable, SortingLayerTypes from, SortingLayerTypes to)
    {
        if (from == SortingLayerTypes.SCENE)
        {
            // Removal from the old layer comes first, so the object is never held by both layers
            // at once.
            foregroundLayer.RemoveObject(sortable);
        }
        else
        {
            backgroundLayer.RemoveObject(sortable);
        }

        if (to == SortingLayerTypes.SCENE)
        {
            foregroundLayer.AddObject(sortable);
        }
        else
        {
            backgroundLayer.AddObject(sortable);
        }
    }

    public void RemoveFromSorting(scr_ISceneSortable sortable, SortingLayerTypes from)
    {
        if (from == SortingLayerTypes.SCENE)
        {
            foregroundLayer.RemoveObject(sortable);
        }
        else
        {
            backgroundLayer.RemoveObject(sortable);
        }
    }
}
