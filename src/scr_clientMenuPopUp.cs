/*
 * Opens a pop-up. OnActivate fades the fade image's alpha from 0 to 0.8 over 0.3 s and pops
 * popUpObject in from 105% scale. OnDeactivate only clears the active flag, so hiding the object
 * is left to the caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class scr_clientMenuPopUp : MonoBehaviour
{
    public Image fade;
    public GameObject popUpObject;

    private bool isActive = false;

    public void OnActivate()
    {
        if (isActive)
        {
            return;
        }

        // iTween calls UpdateFadeAlpha by name each frame with the tweened value, so that method
        // must keep its name and its float parameter.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 0.8f, "time", 0.3f, "onupdate", "UpdateFadeAlpha"));

        iTween.ScaleFrom(popUpObject, iTween.Hash(
            "scale", popUpObject.transform.localScale + popUpObject.transform.localScale * (5f / 100f),
            "time", 0.3f,
            "delay", UnityEngine.Random.Range(0f, .2f),
            "easetype", iTween.EaseType.easeOutBack
        ));

        isActive = true;
    }

    public void OnDeactivate()
    {
        if (!isActive)
        {
            return;
        }

        isActive = false;
    }

    private void UpdateFadeAlpha(float to)
    {
        var c = fade.color;
        c.a = to;
        fade.color = c;
    }
}
