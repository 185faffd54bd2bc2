/*
 * Cycles a puppet's meshes on a timer and writes each frame into up to two mesh filters.
 * Initialize supplies the data and filters, and it must run before Update starts advancing frames.
 */
using UnityEngine;

public class scr_puppetAnimation : MonoBehaviour
{
    private PuppetData puppetData;
    private MeshFilter filterPuppet;
    private MeshFilter filterMirror;
    private float timer;
    private int frame = 0;

    public void Initialize (PuppetData data, MeshFilter puppetFilter, MeshFilter mirrorFilter)
    {
        puppetData = data;
        filterPuppet = puppetFilter;
        filterMirror = mirrorFilter;

        if (puppetData.animationData.frames.Count == 0)
        {
            Destroy(this);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        UpdateAnimation();
    }

    private void UpdateAnimation()
    {
        timer += Time.deltaTime;
        // The delay is indexed per frame. With delays 0.1 and 0.2, frames[1] is shown after 0.1 s,
        // then frames[0] after another 0.2 s.
        if (timer >= puppetData.animationData.delay[frame])
        {
            // Resetting to zero drops any time that ran past the delay.
            timer = 0f;
            frame++;

            if (frame >= puppetData.animationData.frames.Count)
            {
                frame = 0;
            }

            if (filterPuppet != null)
            {
                filterPuppet.mesh = puppetData.animationData.frames[frame];
            }

            if (filterMirror != null)
            {
                filterMirror.mesh = puppetData.animationData.frames[frame];
            }
        }
    }
}
