/*
 * Builds a paged in-app purchase store from the products and purchases held by scr_IAPManager. If
 * both are already fetched when the panel activates, the store is built at once; otherwise a
 * loading object shows and one-shot handlers wait for whichever fetch is missing. SetUpStore loads
 * an item prefab and a detail panel prefab per product SKU from Resources, keeps the
 * "pack_everything" SKU apart as the master entry, and lays out the rest. Pressing an unowned item
 * opens its detail panel through ActivateStorePanel and hides the grid. A successful purchase
 * closes the panel and marks the bought items as owned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Oculus.Platform;
using Oculus.Platform.Models;

public class scr_panelStore : scr_baseMenuPanel
{
    /// <summary>
    /// Items per page. SetUpPage shows storeItems with index 5*page up to 5*page+4, and the master
    /// item on every page.
    /// </summary>
    public const int ENTRIES_PER_PAGE = 5;

    scr_IAPManager iapManager;

    /// <summary>
    /// Set once at the end of SetUpStore. After that, Activate only refreshes the page.
    /// </summary>
    bool haveSetUpStore = false;

    /// <summary>
    /// The "pack_everything" entry: its item is shown on every page, and its detail panel is kept
    /// out of storePanels.
    /// </summary>
    scr_storeItem masterItem;
    scr_storePanel masterPanel;

    List<scr_storeItem> storeItems;
    List<scr_storePanel> storePanels;

    /// <summary>
    /// True while a detail panel covers the grid. It gates ActivateStorePanel and DeactivatePanel.
    /// </summary>
    bool panelIsActive = false;

    public GameObject loadingObject;

    public scr_button pageNext, pagePrevious;
    /// <summary>
    /// currentPage runs from 0 to pages inclusive, and pages is the highest page index, not a
    /// count.
    /// </summary>
    int currentPage, pages;

    protected override void Initialize()
    {
        base.Initialize();

        storeItems = new List<scr_storeItem>();
        storePanels = new List<scr_storePanel>();

        iapManager = FindObjectOfType<scr_IAPManager>();
        // Subscribed once here for the component's lifetime. The fetch handlers, by contrast, are
        // added in Activate and removed again.
        iapManager.OnPurchaseCompleted += OnPurchaseComplete;
        // Both page buttons stay hidden and disabled until SetUpPage decides which of them apply.
        pageNext.enabled = false;
        pagePrevious.enabled = false;

        pageNext.gameObject.SetActive(false);
        pagePrevious.gameObject.SetActive(false);
    }

    /// <summary>
    /// One-shot handler: it builds the store only if products are also present, then unsubscribes
    /// itself.
    /// </summary>
    void OnFetchedPurchases(PurchaseList purchases)
    {
        if (!haveSetUpStore && iapManager.HaveProducts())
        {
            SetUpStore();
        }

        iapManager.OnFetchedPurchases -= OnFetchedPurchases;
    }

    /// <summary>
    /// Mirror of OnFetchedPurchases: it builds only once purchases are present as well, then
    /// unsubscribes itself.
    /// </summary>
    void OnFetchedAvailableProducts(ProductList products)
    {
        if(!haveSetUpStore && iapManager.HavePurchases())
        {
            SetUpStore();
        }
        iapManager.OnFetchedStoreProducts -= OnFetchedAvailableProducts;
    }

    /// <summary>
    /// Only the sign of direction matters. A step of 0 changes nothing, and the page is clamped to
    /// 0..pages.
    /// </summary>
    public void SwitchPage(int direction)
    {
        if(direction > 0)
        {
            currentPage = Mathf.Min(currentPage + 1, pages);
            SetUpPage();
        }
        if(direction < 0)
        {
            currentPage = Mathf.Max(currentPage - 1, 0);
            SetUpPage();
        }
    }

    void SetUpStore()
    {
        // Also refuses while the panel is inactive, so a fetch that completes after the panel
        // closes builds nothing. Activate tries again next time.
        if (haveSetUpStore || !isActive)
        {
            return;
        }

        loadingObject.SetActive(false);

        ProductList products = iapManager.GetProducts(); 

        // Integer division by 6, for example 11 products gives 11/6 = 1, so pages 0 and 1 exist.
        pages = (products.Count) / (ENTRIES_PER_PAGE + 1);
        currentPage = 0;

        // Becomes true once "pack_everything" has been seen. Until then, each loaded non-master
        // item is counted in skippedEntries.
        bool setMaster = false;
        scr_storeItem masterItemPrefab = null;
        scr_storePanel masterPanelPrefab = null;

        List<scr_storeItem> storeItemPrefabs = new List<scr_storeItem>();
        List<scr_storePanel> storePanelPrefabs = new List<scr_storePanel>();
        string sku;

        // Number of item prefabs added before the master SKU. It is used as the master's index in
        // products and as the point after which product indices shift by one.
        int skippedEntries = 0;

        //load prefabs
        foreach (Product product in products)
        {
            sku = product.Sku;

            // Prefabs are looked up by naming convention, for example SKU "x" loads "Store
            // Items/x-item" and "Store Panels/x-panel".
            scr_storeItem storeItemPrefab = Resources.Load<scr_storeItem>("Store Items/" + sku + "-item");

            if (storeItemPrefab != null)
            {
                if (setMaster)
                {
                    storeItemPrefabs.Add(storeItemPrefab);
                }
                else
                {
                    if (sku == "pack_everything")
                    {
                        masterItemPrefab = storeItemPrefab;
                    }
                    else
                    {
                        storeItemPrefabs.Add(storeItemPrefab);
                        // Counted only on the item branch, so a product whose item prefab is
                        // missing does not advance it.
                        skippedEntries++;
                    }
                }

                scr_storePanel storePanelPrefab = Resources.Load<scr_storePanel>("Store Panels/" + sku + "-panel");

                if(storePanelPrefab != null)
                {
                    if (setMaster)
                    {
                        storePanelPrefabs.Add(storePanelPrefab);
                    }
                    else
                    {
                        if(sku == "pack_everything")
                        {
                            masterPanelPrefab = storePanelPrefab;
                        }
                        else
                        {
                            storePanelPrefabs.Add(storePanelPrefab);
                        }
                    }
                }
                else
                {
                    Debug.LogError(sku + "-panel was not found");
                }

                // Set after both prefabs are handled, so the master SKU itself goes to the master
                // fields, not the lists.
                if (sku == "pack_everything")
                {
                    setMaster = true;
                }
            }
            else
            {
                Debug.LogError(sku + "-item was not found");
            }
        }

        //instantiate prefabs
        masterItem = Instantiate<scr_storeItem>(masterItemPrefab, transform);
        // products[skippedEntries] is taken as the master product. With products [a, b,
        // pack_everything, c], skippedEntries is 2.
        masterItem.Initialize(this, products[skippedEntries].Sku, iapManager.OwnsItems(products[skippedEntries].Sku));
        // Master item sits at x = -W/2, y = H/4, relative to its anchor, where W and H are the
        // screen size.
        masterItem.GetComponent<RectTransform>().anchoredPosition = new Vector3((2 * Screen.width) / -4.0f, Screen.height / 4.0f, 0);
        masterItem.gameObject.SetActive(false);

        masterPanel = Instantiate<scr_storePanel>(masterPanelPrefab, transform);
        masterPanel.Initialize(this, products[skippedEntries].FormattedPrice, products[skippedEntries].Sku);
        // Every detail panel is centred horizontally, 5% of screen height below its anchor, and
        // starts hidden.
        masterPanel.GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, -0.05f * Screen.height, 0);
        masterPanel.gameObject.SetActive(false);

        int h = 0;
        int w = 0;
        // Grid cursor: x steps by a quarter of screen width, w counts columns and h picks the top
        // row (0) or bottom row (1).
        float x = (2 * Screen.width) / -4.0f;

        // The first item starts one column right of the master, at x = -W/4, with w already at 1.
        x += Screen.width / 4.0f;
        w = 1;
        
        for (int i = 0; i < storeItemPrefabs.Count; i++)
        {
            scr_storeItem temp = Instantiate<scr_storeItem>(storeItemPrefabs[i], transform);
            // Skips the master's slot in products: indices below skippedEntries map straight
            // across, later ones add 1. With [a, b, pack_everything, c], item 2 maps to
            // products[3] = c.
            temp.Initialize(this, products[i < skippedEntries ? i : i + 1].Sku, iapManager.OwnsItems(products[i < skippedEntries ? i : i + 1].Sku));

            RectTransform r = temp.GetComponent<RectTransform>();
            float y = 0.0f;

            // Row 0 is placed at +H/4 and row 1 at -H/4 from the anchor.
            switch (h)
            {
                case 0:
                    y = Screen.height / 4.0f;
                    break;

                case 1:
                    y = -Screen.height / 4.0f;
                    break;
            }

            r.anchoredPosition = new Vector3(x, y, 0);
            
            storeItems.Add(temp);
            temp.gameObject.SetActive(false);

            // Trace from the start: item0 (-W/4, top), item1 (0, top), then w reaches 3 so h
            // becomes 1 and item2 is placed at (W/4, bottom).
            x += Screen.width / 4.0f;

            // Past W/4 the cursor wraps to -W/2, so item3 lands at (-W/2, bottom) and item4 at
            // (-W/4, bottom).
            if(x > Screen.width / 4.0f)
            {
                x = (2 * Screen.width) / -4.0f;
            }

            w++;
            if(w >= 3)
            {
                w = 0;
                h++;

                // After a second row, the cursor resets to x = 0, w = 1, row 0 for the next block
                // of items.
                if(h > 1)
                {
                    x = 0;
                    w = 1;
                    h = 0;
                }
            }
        }

        // Pairs storePanelPrefabs[i] with storeItemPrefabs[i], so each loaded item needs a loaded
        // panel for the lists to stay aligned.
        for (int i = 0; i < storeItemPrefabs.Count; i++)
        {
            scr_storePanel temp = Instantiate<scr_storePanel>(storePanelPrefabs[i], transform);
            // Uses the same index shift as the items, so each panel gets the price and SKU of the
            // matching item.
            temp.Initialize(this, products[i < skippedEntries ? i : i + 1].FormattedPrice, products[i < skippedEntries ? i : i + 1].Sku);

            RectTransform r = temp.GetComponent<RectTransform>();
            r.anchoredPosition = new Vector3(0.0f, -0.05f * Screen.height, 0);

            temp.gameObject.SetActive(false);

            storePanels.Add(temp);
        }

        haveSetUpStore = true;

        // Shows page 0 now that storeItems is filled.
        SetUpPage();
    }

    void SetUpPage()
    {
        //deactivate all items
        int minItemIndex = ENTRIES_PER_PAGE * currentPage;
        // With 7 items, page 0 shows indices 0–4 and page 1 shows indices 5–6.
        int maxItemIndex = Mathf.Min(minItemIndex + ENTRIES_PER_PAGE, storeItems.Count);

        // Everything is hidden first, so items from the previous page do not stay visible.
        for (int i = 0; i < storeItems.Count; i++)
        {
            storeItems[i].gameObject.SetActive(false);
        }

        masterItem.gameObject.SetActive(true);

        for (int i = minItemIndex; i < maxItemIndex; i++)
        {
            storeItems[i].gameObject.SetActive(true);
        }

        // Next is offered on every page except the last (pages), and Previous on every page except
        // 0.
        if (currentPage != pages)
        {
            pageNext.enabled = true;
            pageNext.gameObject.SetActive(true);
        }
        else
        {
            pageNext.enabled = false;
            pageNext.gameObject.SetActive(false);
        }

        if (currentPage != 0)
        {
            pagePrevious.enabled = true;
            pagePrevious.gameObject.SetActive(true);
        }
        else
        {
            pagePrevious.enabled = false;
            pagePrevious.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the detail panel for sku and hides the grid. It returns early only when a panel is
    /// already open and this menu is active.
    /// </summary>
    public void ActivateStorePanel(string sku)
    {
        if(panelIsActive && isActive)
        {
            return;
        }

        // Page buttons are hidden while a detail panel covers the grid. SetUpPage brings them back
        // when the panel closes.
        pageNext.enabled = false;
        pageNext.gameObject.SetActive(false);
        pagePrevious.enabled = false;
        pagePrevious.gameObject.SetActive(false);

        bool activated = false;

        // The master panel is checked first, so a "pack_everything" SKU never reaches the
        // storePanels loop.
        if (masterPanel.GetSku() == sku)
        {
            masterPanel.gameObject.SetActive(true);
            activated = true;
            panelIsActive = true;
        }
        else
        {
            foreach (scr_storePanel panel in storePanels)
            {
                if (panel.GetSku() == sku)
                {
                    panel.gameObject.SetActive(true);
                    activated = true;
                    panelIsActive = true;
                }
            }
        }

        // The grid is hidden only if a matching panel was found. An unknown SKU leaves the view as
        // it was, apart from the page buttons.
        if (activated)
        {
            masterItem.gameObject.SetActive(false);

            foreach (scr_storeItem item in storeItems)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    public void DeactivatePanel()
    {
        // Returns early only when no panel is open and this menu is active. Otherwise all detail
        // panels are hidden and the current page is rebuilt.
        if(!panelIsActive && isActive)
        {
            return;
        }

        masterPanel.gameObject.SetActive(false);

        foreach(scr_storePanel panel in storePanels)
        {
            panel.gameObject.SetActive(false);
        }

        // Restores the grid and the page buttons that ActivateStorePanel hid.
        SetUpPage();
        panelIsActive = false;
    }

    public override void Activate()
    {
        base.Activate();

        if (!haveSetUpStore)
        {
            // Both fetches are needed before building, because SetUpStore reads products and item
            // ownership together.
            if (iapManager.HaveProducts() && iapManager.HavePurchases())
            {
                SetUpStore();
            }
            else
            {
                // Only the fetches still missing get a handler. Each handler builds the store only
                // if the other fetch has also arrived.
                loadingObject.SetActive(true);

                if(!iapManager.HaveProducts())
                {
                    iapManager.OnFetchedStoreProducts += OnFetchedAvailableProducts;
                }
                if(!iapManager.HavePurchases())
                {
                    iapManager.OnFetchedPurchases += OnFetchedPurchases;
                }
            }
        }
        else
        {
            // The store is built once. Later activations only re-show the current page, because
            // Deactivate hides every item.
            SetUpPage();
        }
        
    }

    public override void Deactivate()
    {
        base.Deactivate();

        if (masterItem != null)
        {
            masterItem.gameObject.SetActive(false);
        }

        if (masterPanel != null)
        {
            masterPanel.gameObject.SetActive(false);
        }

        foreach (scr_storePanel panel in storePanels)
        {
            panel.gameObject.SetActive(false);
        }

        foreach(scr_storeItem item in storeItems)
        {
           item.gameObject.SetActive(false);
        }

        panelIsActive = false;

        // Removes pending fetch handlers, so a fetch that finishes while the panel is closed does
        // not try to build. Activate adds them again if needed.
        iapManager.OnFetchedStoreProducts -= OnFetchedAvailableProducts;
        iapManager.OnFetchedPurchases -= OnFetchedPurchases;
    }

    public void MakePurchase(string sku)
    {
        iapManager.MakePurchase(sku);
    }

    /// <summary>
    /// Failed purchases leave the UI untouched. A success closes any open detail panel before
    /// updating ownership.
    /// </summary>
    void OnPurchaseComplete(Message<Purchase> purchaseMessage)
    {
        if(!purchaseMessage.IsError)
        {
            DeactivatePanel();

            // Buying the master pack marks every item and the master item as owned. Any other SKU
            // marks only items whose SKU matches.
            if (purchaseMessage.GetPurchase().Sku == "pack_everything")
            {
                foreach (scr_storeItem item in storeItems)
                {
                    item.FlaggedOwnedAs(true);
                }
                masterItem.FlaggedOwnedAs(true);
            }
            else
            {
                foreach (scr_storeItem item in storeItems)
                {
                    if (item.GetSku() == purchaseMessage.GetPurchase().Sku)
                    {
                        item.FlaggedOwnedAs(true);
                    }
                }
            }
        }
    }
}
