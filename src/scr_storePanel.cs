/*
 * Detail view for a single SKU that shows its formatted price. Its Back and Buy actions forward to
 * the store panel given in Initialize, which must run before either one is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class scr_storePanel : MonoBehaviour
{
    public Text textPrice;
    scr_panelStore panelStore;

    bool isInitialized = false;

    string sku = string.Empty;

    public void Initialize(scr_panelStore panelStore, string price, string sku)
    {
        // Set once. Later calls cannot change the SKU or the price.
        if(isInitialized)
        {
            return;
        }

        isInitialized = true;

        this.panelStore = panelStore;
        this.sku = sku;

        textPrice.text = price;
    }

    private void OnDestroy()
    {
        
    }

    public void BackPressed()
    {
        panelStore.DeactivatePanel();
    }

    public void BuyPressed()
    {
        // Forwards the SKU to the store, which hands it to scr_IAPManager.MakePurchase.
        panelStore.MakePurchase(sku);
    }

    public string GetSku()
    {
        return sku;
    }
}
