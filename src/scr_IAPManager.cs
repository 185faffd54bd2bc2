/*
 * Requests store details for a fixed list of SKUs and the viewer's existing purchases through the
 * Oculus Platform IAP API, caches each result in its callback and raises an event when it arrives.
 * Flags stop a second request of the same kind from being issued while one is pending, and IsBusy
 * reports whether either fetch is still pending. MakePurchase opens the checkout flow, and its
 * callback appends the bought item to the cached purchases before raising OnPurchaseCompleted.
 * OwnsItems answers from that cache alone.
 */
using System;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class scr_IAPManager : MonoBehaviour
{
	public event Action<ProductList> OnFetchedStoreProducts;
	public event Action<PurchaseList> OnFetchedPurchases;
	public event Action<Message<Purchase>> OnPurchaseCompleted;

	public const string IAP_WORD_PACK_0 = "pack_everything";
	public const string IAP_WORD_PACK_1 = "pack_nature";
	public const string IAP_WORD_PACK_2 = "pack_fictionalCharacter";
	public const string IAP_WORD_PACK_3 = "pack_famousPerson";
	public const string IAP_WORD_PACK_4 = "pack_historicalCharacter";
	public const string IAP_WORD_PACK_5 = "pack_songOrMusician";
	public const string IAP_WORD_PACK_6 = "pack_horrorMovie";
	public const string IAP_WORD_PACK_7 = "pack_retroGame";
	public const string IAP_WORD_PACK_8 = "pack_relationshipDrama";
	public const string IAP_WORD_PACK_9 = "pack_mythology";
	public const string IAP_WORD_PACK_10 = "pack_internetCulture";

	/// <summary>
	/// Builds a new eleven-element array on every read, in the order of the constants, and passes
	/// it as the SKU list to GetProductsBySKU.
	/// </summary>
	public static string[] ProductSkus {
		get {

			return new string[] {
				IAP_WORD_PACK_0,
				IAP_WORD_PACK_1,
				IAP_WORD_PACK_2,
				IAP_WORD_PACK_3,
				IAP_WORD_PACK_4,
				IAP_WORD_PACK_5,
				IAP_WORD_PACK_6,
				IAP_WORD_PACK_7,
				IAP_WORD_PACK_8,
				IAP_WORD_PACK_9,
				IAP_WORD_PACK_10
			};
		}
	}

	private Oculus.Platform.Models.ProductList products;
	private Oculus.Platform.Models.PurchaseList purchases;
	private Action purchaseCallback = null;
	private bool isMakingPurchase = false;
	private bool isFetchingProducts = false;
	private bool isFetchingPurchases = false;

	// Use this for initialization
	void Start()
	{
		// gets a list of SKu's
		FetchProducts();

		FetchPurchasedProducts();
	}

	private void FetchProducts ()
	{
		if(isFetchingProducts)
			return;
		isFetchingProducts = true;
		// The flag is raised before the request and cleared only in GetProductCallback, so calls
		// made in between return at once.
		IAP.GetProductsBySKU(ProductSkus).OnComplete(GetProductCallback);
	}

	private void FetchPurchasedProducts ()
	{
		if(isFetchingPurchases)
			return;

		IAP.GetViewerPurchases().OnComplete(GetPurchasesCallback);
		isFetchingPurchases = true;
	}

	public bool MakePurchase(string sku)
	{
		// Returns false and starts nothing while a checkout is open; the flag is cleared in
		// MakePurchaseCallback whether the purchase succeeded or failed.
		if(isMakingPurchase)
			return false;
		
		isMakingPurchase = true;
		IAP.LaunchCheckoutFlow(sku).OnComplete(MakePurchaseCallback);
		return true;
	}

	public bool IsMakingPurchase ()
	{
		return false;
	}

	public bool IsBusy ()
	{
		return isFetchingProducts || isFetchingPurchases;
	}

	public bool HavePurchases ()
	{
		return !(purchases == null);
	}

	public bool HaveProducts ()
	{
		return !(products == null);
	}


	public ProductList GetProducts ()
	{
		return products;
	}

	public PurchaseList GetPurchases ()
	{
		return purchases;
	}

	/// <summary>
	/// Returns false until the purchase list has arrived. Owning the everything pack counts as
	/// owning any SKU: with purchases [pack_everything], asking for pack_nature returns true on the
	/// first element.
	/// </summary>
	public bool OwnsItems(string sku)
	{
		if(purchases == null)
			return false;

		foreach(Purchase purchase in purchases)
		{
			if(purchase.Sku == IAP_WORD_PACK_0)
				return true;
				
			if(purchase.Sku == sku)
				return true;
		}

		return false;
	}

	//return list of products
	private void GetProductCallback(Message<ProductList> msg)
	{
		// An error is only logged; the list is still read, the flag cleared and the event raised,
		// so listeners learn that the fetch ended either way.
		if (msg.IsError) { 
			Debug.Log("Failed to retrieve product list with error: " + msg.GetError().Message);
		}	
		products = msg.GetProductList();
		// The null check keeps the logging loop from running when the error path left no list.
		for(int i = 0; products != null && i < products.Count; i++)
		{
			Debug.LogFormat("SKU: {0}  NAME: {1} PRICE: {2}", products[i].Sku, products[i].Name, products[i].FormattedPrice);
		}
		isFetchingProducts = false;
		if(OnFetchedStoreProducts != null)
			OnFetchedStoreProducts(products);
	}

	//get list of purchases
	void GetPurchasesCallback(Message<PurchaseList> msg) {
		if (msg.IsError) { 
			Debug.Log("Failed to retrieve purchase list with error: " + msg.GetError().Message);
		}	
		purchases = msg.GetPurchaseList();

		isFetchingPurchases = false;

		if(OnFetchedPurchases != null)
			OnFetchedPurchases(purchases);
	}

	//what purchase was made
	void MakePurchaseCallback(Message<Purchase> msg) {
		// Cleared before the error check, so a failed or cancelled checkout still allows a new
		// MakePurchase.
		isMakingPurchase = false;
		if(purchaseCallback != null)
			purchaseCallback();

		if (msg.IsError) { 
			Debug.Log("Failed to make purchase with error: " + msg.GetError().Message);
			return;
		}
		
		Purchase purchase = msg.GetPurchase();
		// Adding to the cached list lets OwnsItems report the new item without fetching purchases
		// again.
		purchases.Add(purchase);

		if(OnPurchaseCompleted != null)
			OnPurchaseCompleted(msg);
		
		Debug.LogFormat("Bought: {0}", purchase.Sku);
	}
}
