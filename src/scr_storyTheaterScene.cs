/*
 * Builds a story scene's puppets from StorySceneData. SetUpScene ignores a scene it has already
 * set up. It splits the entries into foreground and other lists, sorts each by layerIndex, and
 * spawns them from the highest index down, with all non-foreground entries first.
 * CreatePuppetFromEntry clones the base puppet and group, then places, rotates, scales and
 * optionally flips them. It registers top-level groups with scr_sorting and recursively creates
 * child entries on the parent's attachment points.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_storyTheaterScene : MonoBehaviour {

    public scr_puppet basePuppet;
    public scr_puppetGroup baseMaster;
    public Transform puppetPlane;
    List<scr_puppet> currentPuppets;
    /// <summary>
    /// Compared with == at the start of SetUpScene, so a repeated call with the same scene spawns
    /// nothing.
    /// </summary>
    StorySceneData currentSceneData;

    void Start () {
        currentPuppets = new List<scr_puppet>();
	}
	
    public void SetUpScene(StorySceneData scene)
    {
        if(currentSceneData == scene)
        {
            return;
        }
        currentSceneData = scene;

        //Spawn puppets used in the scene
        List<ScenePuppetEntry> sortedPuppets = new List<ScenePuppetEntry>();
        List<ScenePuppetEntry> foregroundPuppets = new List<ScenePuppetEntry>();

        // A null puppet list leaves the scene empty, but currentSceneData is already updated, so
        // the same scene is not retried.
        if (scene.scenePuppets != null)
        {
            //Put foreground puppets in a seperate list
            for (int d = 0; d < scene.scenePuppets.Count; d++)
            {
                // Foreground entries are held apart so they are created after every other entry,
                // whatever their layerIndex.
                if (scene.scenePuppets[d].sortingLayer == ScenePuppetEntry.SortingLayer.Foreground)
                {
                    foregroundPuppets.Add(scene.scenePuppets[d]);
                    continue;
                }
                sortedPuppets.Add(scene.scenePuppets[d]);
            }

            //Sort puppets by layer index 
            sortedPuppets.Sort(delegate (ScenePuppetEntry p1, ScenePuppetEntry p2) { return p1.layerIndex.CompareTo(p2.layerIndex); });
            foregroundPuppets.Sort(delegate (ScenePuppetEntry p1, ScenePuppetEntry p2) { return p1.layerIndex.CompareTo(p2.layerIndex); });

            //Loop over sorted puppet list
            for (int a = sortedPuppets.Count - 1; a >= 0; a--)
            {
                // Walking from the end creates the highest layerIndex first: indices 0, 3, 5 are
                // created in the order 5, 3, 0.
                CreatePuppetFromEntry(sortedPuppets[a]);
            }

            //Loop over foreground puppet list
            for (int b = foregroundPuppets.Count - 1; b >= 0; b--)
            {
                // Foreground entries come after all others, again from the highest layerIndex
                // down.
                CreatePuppetFromEntry(foregroundPuppets[b]);
            }
        }
    }

    //Creates a puppet based on a ScenePuppetEntry, also spawns its childs
    scr_puppetGroup CreatePuppetFromEntry(ScenePuppetEntry entry)
    {
        // Each entry gets a fresh puppet and group cloned from the two base objects, and the group
        // is initialized with the puppet.
        scr_puppet puppet = Instantiate(basePuppet);
        scr_puppetGroup puppetMaster = Instantiate(baseMaster);
        puppet.Initialize(entry.data, false);
        puppetMaster.Initialize(puppet, false);

        // With ignoreSorting the entry keeps its own z. Otherwise z comes from puppetPlane: an
        // entry at (1, 2, 7) with the plane at z 3 lands at (1, 2, 3).
        if (entry.ignoreSorting)
            puppetMaster.GetTransform().position = new Vector3(entry.position.x, entry.position.y, entry.position.z);
        else
            puppetMaster.GetTransform().position = new Vector3(entry.position.x, entry.position.y, puppetPlane.position.z);

        // Only the z angle is set, so the puppet turns within its plane.
        puppetMaster.GetTransform().eulerAngles = new Vector3(0, 0, entry.rotation);
        puppet.SetScale(entry.scaleIndex);
        if (entry.flipped) puppetMaster.DoFlip();

        //Only register parent puppet
        if(entry.IsChild() == false)
        {
            scr_sorting.Instance.AddObject(puppetMaster);
        }

        // entry.childs must not be null, since Count is read directly. Each child goes through
        // this same method, so nesting of any depth is built depth-first.
        if (entry.childs.Count > 0)
        {
            for (int a = 0; a < entry.childs.Count; a++)
            {
                scr_puppetGroup puppetChild = CreatePuppetFromEntry(entry.childs[a]);
                int attachIndex = entry.childs[a].attachmentIndex;
                scr_attachmentPoint[] atts = puppetMaster.GetPuppet().GetAttachmentPoints();
                // An attachment index outside the parent's points leaves the child spawned at its
                // own position but unattached.
                if (attachIndex >= 0 && attachIndex < atts.Length)
                {
                    atts[attachIndex].AttachPuppet(puppetChild);
                }
            }
        }
        // Returned so a parent call can attach this group; SetUpScene discards the value.
        return puppetMaster;
    }

}
