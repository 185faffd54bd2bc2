// Stand-in for Oculus Platform's Models.DeserializableList, ProductList and PurchaseList: enumerable lists with Count, index and Add.
using System.Collections;
using System.Collections.Generic;

namespace Oculus.Platform.Models
{
	public class DeserializableList<T> : IEnumerable<T>
	{
		protected readonly List<T> _Data = new List<T>();

		public int Count { get { return _Data.Count; } }
		public T this[int index] { get { return _Data[index]; } }
		public void Add(T item) { _Data.Add(item); }

		public IEnumerator<T> GetEnumerator() { return _Data.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _Data.GetEnumerator(); }
	}

	public class ProductList : DeserializableList<Product> { }

	public class PurchaseList : DeserializableList<Purchase> { }
}
