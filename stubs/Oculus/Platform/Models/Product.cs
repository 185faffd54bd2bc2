// Stand-in for Oculus Platform's Models.Product: a store product by SKU; with no store there is no price to show.
namespace Oculus.Platform.Models
{
	public class Product
	{
		public readonly string Sku;
		public readonly string Name;
		public readonly string FormattedPrice;

		public Product(string sku)
		{
			Sku = sku;
			Name = sku;
			FormattedPrice = string.Empty;
		}
	}
}
