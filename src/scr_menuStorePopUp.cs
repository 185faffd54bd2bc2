/*
 * Passes a purchase on to the scene's IAP manager and closes the pop-up through the menu handler
 * when the manager reports a completed purchase or the cancel button is pressed. Both handlers do
 * nothing unless the panel is active.
 */
using Oculus.Platform;
using Oculus.Platform.Models;

// The pop-up shown while a word pack is bought: starts the checkout and closes when it is done or cancelled.
public class scr_menuStorePopUp : scr_baseMenuPanel {
    public scr_button buttonCancel;

    private scr_IAPManager iapManager;

    protected override void Initialize() {
        base.Initialize();
        iapManager = FindObjectOfType<scr_IAPManager>();
        iapManager.OnPurchaseCompleted += OnPurchaseCompleted;
        buttonCancel.onPressed += OnButtonCancelPressed;
    }

    private void OnDestroy() {
        if (iapManager != null) {
            // Unsubscribing keeps the manager from calling this handler after the panel is
            // destroyed.
            iapManager.OnPurchaseCompleted -= OnPurchaseCompleted;
        }
    }

    public void MakePurchase(string sku) {
        iapManager.MakePurchase(sku);
    }

    private void OnPurchaseCompleted(Message<Purchase> msg) {
        if (!isActive) { return; }
        menuHandler.DeactivateStorePopUp();
    }

    private void OnButtonCancelPressed(scr_button button) {
        if (!isActive) { return; }
        menuHandler.PlaySoundCancel();
        menuHandler.DeactivateStorePopUp();
    }
}
