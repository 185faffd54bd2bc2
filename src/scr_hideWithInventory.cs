/*
 * Scales this object to zero when the inventory hides and back to its starting scale when the
 * inventory shows, tweening with iTween over tweenTime.
 */
using UnityEngine;

public class scr_hideWithInventory : MonoBehaviour
{
    public float tweenTime = 0.2f;

    private bool isHidden = false;
    private Vector3 startScale = Vector3.one;

    void Start()
    {
        startScale = transform.localScale;
        scr_inventory.Instance.onHideInventory += OnInventoryHidden;
        scr_inventory.Instance.onShowInventory += OnInventoryShown;
    }

    void OnDestroy()
    {
        // The check covers the inventory singleton being destroyed first during teardown.
        if (scr_inventory.Instance != null)
        {
            scr_inventory.Instance.onHideInventory -= OnInventoryHidden;
            scr_inventory.Instance.onShowInventory -= OnInventoryShown;
        }
    }

    void OnInventoryHidden()
    {
        // isHidden turns a repeated hide or show event into a no-op, and iTween.Stop cancels any
        // running tween so the hide and show tweens never overlap.
        if (isHidden) return;

        isHidden = true;

        iTween.Stop(gameObject);
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", tweenTime, "easetype", iTween.EaseType.easeInBack));
    }

    void OnInventoryShown()
    {
        if (!isHidden) return;

        isHidden = false;

        iTween.Stop(gameObject);
        iTween.ScaleTo(gameObject, iTween.Hash("scale", startScale, "time", tweenTime, "easetype", iTween.EaseType.easeOutBack));
    }
}
