/*
 * Plays the start-up logo sequence once per component from Start. It waits 0.3 s, shows the first
 * logo with a scale-in from 0.8 over 0.5 s and holds it for 2.5 s, then does the same for the
 * second logo. After hiding that logo and a 0.05 s pause, it sets the finished flag and calls
 * OnAnimationFinished. The whole sequence takes about 5.35 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_splash : MonoBehaviour
{
    public GameObject logoEvtefen, logoDorlenor;
    public RectTransform canvasTransform;
    public System.Action OnAnimationFinished;

    bool logoAnimationFinished;
    bool isAnimating = false;

	// Use this for initialization
	void Start ()
    {
        StartLogoAnimation();
    }

    public void StartLogoAnimation()
    {
        // isAnimating is never reset, so later calls after the first start nothing new.
        if (!isAnimating)
        {
            StartCoroutine(DoLogoAnimation());
            isAnimating = true;
        }
    }

    IEnumerator DoLogoAnimation()
    {
        yield return new WaitForSeconds(0.3f);

        S.Log("LogoFather1");

        logoEvtefen.SetActive(true);

        // ScaleFrom starts at 0.8 scale and eases back to the object's own scale, with a slight
        // overshoot.
        iTween.ScaleFrom(logoEvtefen, iTween.Hash("scale", new Vector3(0.8f, 0.8f, 1.0f), "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));

        S.Log("LogoFather2");

        yield return new WaitForSeconds(2.5f);

        S.Log("LogoFather3");

        logoEvtefen.SetActive(false);
        logoDorlenor.SetActive(true);

        iTween.ScaleFrom(logoDorlenor, iTween.Hash("scale", new Vector3(0.8f, 0.8f, 1.0f), "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));


        S.Log("LogoFather4");

        yield return new WaitForSeconds(2.5f);

        S.Log("LogoFather5");

        logoDorlenor.SetActive(false);

        yield return new WaitForSeconds(0.05f);

        // The flag is set before the callback, so a handler that polls LogoAnimationFinished sees
        // true.
        logoAnimationFinished = true;

        S.Log("LogoFather Finished");

        if (OnAnimationFinished != null)
        {
            OnAnimationFinished();
        }
    }

    public bool LogoAnimationFinished()
    {
        return logoAnimationFinished;
    }
}
