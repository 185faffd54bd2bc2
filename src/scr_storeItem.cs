/*
 * One tile in the store grid for a single SKU. It records the SKU, its ownership and the owning
 * store panel once in Initialize. Ownership decides whether the owned icon shows, and pressing the
 * tile asks the store to open its detail panel only while the SKU is unowned.
 */
using UnityEngine;
using UnityEngine.UI;

public class scr_storeItem : MonoBehaviour
{
    public Sprite spriteEnabled, spriteDisabled;
    public Image iconEnabled;
    scr_panelStore panelStore;

    bool isInitialized = false;

    string sku = string.Empty;
    bool isOwned = false;

    /// <summary>
    /// When false, the owned icon stays hidden even for owned items.
    /// </summary>
    public bool canBeToggled = true;
    bool isEnabled = true;

    scr_button button;

    public void Initialize(scr_panelStore panelStore, string sku, bool isOwned)
    {
        if(isInitialized)
        {
            return;
        }

        // Initialize only takes effect once. Later calls with other values are ignored.
        isInitialized = true;

        this.panelStore = panelStore;
        this.sku = sku;
        this.isOwned = isOwned;

        Debug.Log("Item is owned: " + isOwned);

        if (!isOwned)
        {
            iconEnabled.gameObject.SetActive(false);
        }
        else
        {
            isEnabled = true;

            // The owned icon is hidden only when the item cannot be toggled. Otherwise it only
            // gets the enabled sprite, and its visibility stays as set on the prefab.
            if (canBeToggled)
            {
                SetUpEnableIcon();
            }
            else
            {
                iconEnabled.gameObject.SetActive(false);
            }
        }
    }

    public void FlaggedOwnedAs(bool to)
    {
        // Ownership is updated even when canBeToggled is false, so a purchased item stops opening
        // its detail panel.
        isOwned = to;

        if (!canBeToggled)
        {
            return;
        }

        if (!isOwned)
        {
            iconEnabled.gameObject.SetActive(false);
        }
        else
        {
            iconEnabled.gameObject.SetActive(true);
            SetUpEnableIcon();
        }
    }

    void SetUpEnableIcon()
    {
        iconEnabled.sprite = spriteEnabled;
    }

    // Use this for initialization
    void Start ()
    {
        button = GetComponent<scr_button>();
        // The button handler is attached in Start, so presses before Start runs are not handled.
        button.onPressed += OnItemPressed;
    }


    void OnItemPressed(scr_button button)
    {
        if (!isOwned)
        {
            panelStore.ActivateStorePanel(sku);
        }
    }

    public string GetSku()
    {
        return sku;
    }
}
