/*
 * Welcome screen with its own opening effect. Every child grows from zero scale over 0.4 s after a
 * fixed 2 s delay. Each child's tween calls PlaySFX on this object when it starts, so the open
 * sound plays once per child.
 */
using UnityEngine;

public class scr_clientMenuWelcome : scr_clientBaseMenu
{
    public override void ActivatePanel()
    {
        if (isActive)
        {
            return;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            iTween.ScaleFrom(child.gameObject, iTween.Hash(
                "scale", Vector3.zero,
                "time", 0.4f,
                "delay", 2f,
                "easetype", iTween.EaseType.easeOutBack,
                "onstarttarget", gameObject,
                "onstart", "PlaySFX"
             ));
        }

        isActive = true;
    }

    private void PlaySFX()
    {
        scr_soundhandlerMP.Instance.PlayInterfaceMenuOpen();
    }
}
