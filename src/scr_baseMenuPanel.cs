/*
 * Base for menu panels that pop open with a scale tween and close instantly. Awake caches the
 * RectTransform, records its starting x scale as the tween target, finds the scr_menu and then
 * calls the Initialize hook. Activate zeroes the scale and tweens it back up, while Deactivate
 * just hides the object.
 */
using UnityEngine;

public class scr_baseMenuPanel : MonoBehaviour {

    protected bool isActive;
    protected scr_menu menuHandler;
    protected RectTransform rTransform;

    private float startScale;

    void Awake () {
        //Multiple checks for custom init.
        if (rTransform == null) {
            rTransform = GetComponent<RectTransform>();
        }
        startScale = rTransform.localScale.x;
        menuHandler = FindObjectOfType<scr_menu>();
        Initialize();
    }

    protected virtual void Initialize () {

    }

    public virtual void Activate () {
        if (rTransform == null) {
            rTransform = GetComponent<RectTransform>();
        }
        isActive = true;
        // The object is switched on before its scale is zeroed, so if Awake first runs here it
        // records the original scale rather than zero.
        gameObject.SetActive(true);
        rTransform.localScale = new Vector3(0f, 0f, 1f);
        // Each tweened value goes through UpdateScaleTween to x and y, overshooting slightly with
        // easeOutBack before settling at startScale after 0.3 seconds.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", startScale, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack, "onupdate", "UpdateScaleTween"));
    }

    void UpdateScaleTween (float scale) {
        rTransform.localScale = new Vector3(scale, scale, 1f);
    }

    public virtual void Deactivate () {
        isActive = false;
        gameObject.SetActive(false);
    }

    public bool IsActive () {
        return isActive;
    }
}
