/*
 * A single selectable puppet icon inside an inventory panel. Initialize stores the puppet's ID and
 * owning panel, sizes the collider and sets up the child sprite. The panel then calls SetToMarked
 * and SetToStart every frame to enlarge or restore the icon, and the question of whether the icon
 * can be picked up is passed on to the panel.
 */
using UnityEngine;

public class scr_panelItemIcon : MonoBehaviour {

    public Vector3 startPosition = Vector3.zero;
    public Vector3 bgStartPosition = Vector3.zero;

    public Vector3 startScale = Vector3.zero;
    public Vector3 bgStartScale = Vector3.zero;

    /// <summary>
    /// This field hides the inherited Component.transform property and stays null until Initialize
    /// runs.
    /// </summary>
    Transform transform;
    BoxCollider collider;
    Transform iconTransform;
    Transform bgTransform;

    int puppetID;
    SpriteRenderer spriteRenderer;
    SpriteRenderer bgSpriteRenderer;

    bool isSelected = false;

    scr_baseInventoryPanel parentPanel;

    public void Initialize (PuppetData puppet, Vector2 colliderSize, scr_baseInventoryPanel panel, bool mirrorIcon, float scale, Material iconMaterial) {
        puppetID = puppet.GetID();
        parentPanel = panel;

        transform = GetComponent<Transform>();
        collider = GetComponent<BoxCollider>();

        // The collider's depth is fixed at 0.01, whatever size is passed in.
        collider.size = new Vector3(colliderSize.x, colliderSize.y, 0.01f);

        // Expects a child named icon that carries a SpriteRenderer.
        spriteRenderer = transform.Find("icon").GetComponent<SpriteRenderer>();
        spriteRenderer.flipX = mirrorIcon;

        spriteRenderer.transform.localScale = new Vector3(scale, scale, 1);

        if (iconMaterial != null) {
            spriteRenderer.material = iconMaterial;
        }

        iconTransform = spriteRenderer.transform;

        // Captured after the scale is applied, so SetToStart restores this per-panel scale.
        startPosition = iconTransform.localPosition;

        startScale = iconTransform.localScale;

        spriteRenderer.sprite = puppet.inventoryIcon;
    }

    public bool IsSelected () {
        return isSelected;
    }

    public void SetToStart () {
        if (!isSelected) {
            return;
        }

        iconTransform.localPosition = startPosition;
        iconTransform.localScale = startScale;
        spriteRenderer.sortingOrder = 0;

        isSelected = false;
    }

    public void SetToMarked () {
        if (isSelected) {
            return;
        }

        // The z offset that remains is 0.0024, and the scale grows by 0.5 on x and y; for example,
        // 2.5 becomes 3.
        iconTransform.localPosition = startPosition + new Vector3(0, 0, 0.0025f);
        iconTransform.localScale = startScale + new Vector3(0.5f, 0.5f, 0f);
        iconTransform.localPosition = startPosition + new Vector3(0, 0, 0.0024f);
        // A high sorting order draws the marked icon over its neighbours.
        spriteRenderer.sortingOrder = 100;

        isSelected = true;

        // The feedback plays once per change to the marked state, because repeated calls return
        // early above.
        parentPanel.PlayIconFeedback();
    }

    public int GetPuppetID () {
        return puppetID;
    }

    public BoxCollider GetCollider () {
        return collider;
    }

    public bool IsActive () {
        return parentPanel.CanPickUpPuppets();
    }

    public void DarkenIcon () {
        // Tints the sprite to a quarter brightness at full alpha; BrightenIcon removes the tint by
        // restoring white.
        spriteRenderer.color = new Color(0.25f, 0.25f, 0.25f);
    }

    public void BrightenIcon () {
        spriteRenderer.color = Color.white;
    }
}
