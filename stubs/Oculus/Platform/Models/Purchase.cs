// Stand-in for Oculus Platform's Models.Purchase: a bought SKU.
namespace Oculus.Platform.Models
{
	public class Purchase
	{
		public readonly string Sku;

		public Purchase(string sku)
		{
			Sku = sku;
		}
	}
}
