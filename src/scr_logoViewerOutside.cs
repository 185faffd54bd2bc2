/*
 * Plays a timed logo sequence on this object. It appears at viewerPosition with particles and a
 * pop-in, then slides each logo to its entry in positions while rocking side to side. After a
 * two-second hold it pulls the logos back in reverse order, shrinks away and calls onComplete.
 * StartShowingLogos must be the entry point, because it fills the private transform field that the
 * coroutine reads.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class scr_logoViewerOutside : MonoBehaviour
{
    public GameObject particles;
    public GameObject[] logos;

    public AudioSource sndAppear;
    public AudioSource sndOpen;
    public AudioSource sndRemove;

    public float[] positions;

    public Vector3 viewerPosition = Vector3.zero;
    public Vector3 viewerScale = Vector3.zero;

    /// <summary>
    /// Hides the inherited Component.transform and stays null until StartShowingLogos caches it.
    /// </summary>
    private Transform transform;

    /// <summary>
    /// Cached waits are reused on every iteration instead of allocating a new one each step.
    /// </summary>
    private WaitForSeconds shortWait = new WaitForSeconds(0.1f);
    private WaitForSeconds longWait = new WaitForSeconds(2.0f);

    public void StartShowingLogos(Action onComplete)
    {
        if (transform == null) transform = GetComponent<Transform>();

        StartCoroutine(DoLogos(onComplete));
    }

    private IEnumerator DoLogos(Action onComplete)
    {
        transform.position = viewerPosition;
        transform.localScale = viewerScale;

        sndAppear.Play();
        Instantiate(particles, viewerPosition, Quaternion.identity);
        iTween.ScaleFrom(gameObject, iTween.Hash(
        "scale", Vector3.zero,
        "time", 0.3f,
        "easetype", iTween.EaseType.easeOutBack));

        yield return new WaitForSeconds(1.0f);

        // positions needs at least as many entries as logos, since positions[i] is read for each
        // logo.
        for (int i = 0; i < logos.Length; i++)
        {
            sndOpen.Play();

            // Even indices tilt to -2.36 and odd indices to 2.36 on z, so the viewer rocks back
            // and forth once per logo.
            iTween.RotateTo(gameObject, iTween.Hash(
                "z", (i % 2 == 0 ? -2.36f : 2.36f),
                "time", 0.1f,
                "delay", 0.1f,
                "easetype", iTween.EaseType.easeInSine));
        
        iTween.MoveTo(logos[i], iTween.Hash(
                "y", positions[i],
                "time", 0.4f,
                "delay", 0.1f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutSine));

            yield return shortWait;
        }

        iTween.RotateTo(gameObject, iTween.Hash(
            "z", 0,
            "time", 0.05f,
            "delay", 0.1f,
            "easetype", iTween.EaseType.easeInSine));
            

        yield return longWait;

        sndRemove.Play();
        // Logos retract last to first, 0.1 s apart.
        for (int i = logos.Length - 1; i >= 0; i--)
        {
            iTween.MoveTo(logos[i], iTween.Hash(
                "y", 1.477f,
                "time", 0.2f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInSine));

            yield return shortWait;
        }

        iTween.ScaleTo(gameObject,  iTween.Hash(
        "scale", Vector3.zero,
        "time", 0.3f,
        "easetype", iTween.EaseType.easeInBack));


        // Four 0.1 s waits total 0.4 s, which outlasts the 0.3 s shrink before onComplete runs.
        yield return shortWait;

        yield return shortWait;

        yield return shortWait;
        
        yield return shortWait;

        if(onComplete != null) onComplete();
    }
}
