/*
 * Base behaviour for setup panels. Initialize stores the owning scr_panelSetUp, Activate shows the
 * panel and can pop its children in, and Deactivate hides it and stops its tweens. SetDefault and
 * GameStarted do nothing here and are meant to be overridden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class scr_baseSetUpPanel : MonoBehaviour 
{
    public SetUpPanels ID;
    public Sprite background;
    public Sprite buttonArt;

    protected scr_panelSetUp owner;

    public void Initialize(scr_panelSetUp panelOwner)
    {
        owner = panelOwner;
    }

    public virtual void Activate(bool animate)
    {
        gameObject.SetActive(true);

        if (animate)
        {
            foreach (Transform child in transform)
            {
                // Each direct child starts 5% larger (scale 1 begins at 1.05) and eases back,
                // after a random delay of up to 0.2 s.
                iTween.ScaleFrom(child.gameObject, iTween.Hash(
                "scale", child.localScale + (child.localScale * 0.05f),
                "time", 0.3f,
                "delay", UnityEngine.Random.Range(0.0f, 0.2f),
                "easetype", iTween.EaseType.easeOutBack));
            }
        }
    }

    public virtual void Deactivate()
    {
        gameObject.SetActive(false);
        iTween.Stop(gameObject, true);
    }

    public virtual void SetDefault()
    { }

    public virtual void GameStarted()
    { }
}
