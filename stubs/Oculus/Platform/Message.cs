// Stand-in for Oculus Platform's Message and Message<T> (Oculus.Platform): an answer, either data or an error.
using Oculus.Platform.Models;

namespace Oculus.Platform
{
	public class Message
	{
		public delegate void Callback(Message message);

		readonly Error error;

		internal Message(Error error)
		{
			this.error = error;
		}

		public bool IsError { get { return error != null; } }

		public Error GetError() { return error; }

		internal virtual object DataObject { get { return null; } }

		public PlatformInitialize GetPlatformInitialize() { return DataObject as PlatformInitialize; }
		public User GetUser() { return DataObject as User; }
		public ProductList GetProductList() { return DataObject as ProductList; }
		public Purchase GetPurchase() { return DataObject as Purchase; }
		public PurchaseList GetPurchaseList() { return DataObject as PurchaseList; }
	}

	public class Message<T> : Message
	{
		public new delegate void Callback(Message<T> message);

		readonly T data;

		internal Message(T data, Error error) : base(error)
		{
			this.data = data;
		}

		internal override object DataObject { get { return data; } }
	}
}
