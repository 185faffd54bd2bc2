// Stand-in for Oculus Platform's IAP (Oculus.Platform): products are made from the SKUs asked, nothing is bought (checkout answers an error) and the viewer has no purchases.
using System.Collections.Generic;
using Oculus.Platform.Models;

namespace Oculus.Platform
{
	public static class IAP
	{
		public static Request<ProductList> GetProductsBySKU(string[] skus)
		{
			if (!Core.CheckInitialized())
				return null;
			ProductList list = new ProductList();
			if (skus != null)
			{
				foreach (string sku in skus)
					list.Add(new Product(sku));
			}
			return new Request<ProductList>(new Message<ProductList>(list, null));
		}

		public static Request<PurchaseList> GetViewerPurchases()
		{
			if (!Core.CheckInitialized())
				return null;
			return new Request<PurchaseList>(new Message<PurchaseList>(new PurchaseList(), null));
		}

		public static Request<Purchase> LaunchCheckoutFlow(string sku)
		{
			if (!Core.CheckInitialized())
				return null;
			return new Request<Purchase>(new Message<Purchase>(null, new Error("Checkout of " + sku + " failed: no Oculus store is reachable, nothing was paid.")));
		}
	}
}
