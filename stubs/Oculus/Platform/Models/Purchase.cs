// Stand-in for Oculus Platform's Models.Purchase: a bought SKU (the stand-in store never answers one).
namespace Oculus.Platform.Models
{
	public class Purchase
	{
		public string Sku;
	}
}
