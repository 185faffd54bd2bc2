/*
 * Base panel for client menu screens. Initialize stores the owning handler once. ActivatePanel
 * plays the open sound and pops each direct child in, while DeactivatePanel hides the GameObject.
 * isActive keeps both calls from running twice in a row.
 */
using System;
using UnityEngine;

public class scr_clientBaseMenu : MonoBehaviour
{
    public ClientMenuType menuType;

    protected bool isActive = false;
    protected scr_clientMenuHandler menuHandler;
    private bool haveInitialized = false;

    public virtual void Initialize(scr_clientMenuHandler menuParent)
    {
        if (haveInitialized)
        {
            return;
        }

        menuHandler = menuParent;
        haveInitialized = true;
    }

    public virtual void ActivatePanel()
    {
        if (isActive)
        {
            return;
        }

        scr_soundhandlerMP.Instance.PlayInterfaceMenuOpen();

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // Each child starts at 105% of its own scale (scale plus 5%) and settles back over 0.3
            // s, after a random delay of 0 to 0.2 s.
            iTween.ScaleFrom(child.gameObject, iTween.Hash(
                "scale", child.localScale + child.localScale * (5f / 100f),
                "time", 0.3f,
                "delay", UnityEngine.Random.Range(0f, .2f),
                "easetype", iTween.EaseType.easeOutBack
             ));
        }

        isActive = true;
    }

    public virtual void DeactivatePanel()
    {
        if (!isActive)
        {
            return;
        }

        isActive = false;
        gameObject.SetActive(false);
    }

    public bool IsActive()
    {
        return isActive;
    }
}
