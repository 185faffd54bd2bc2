using System.Collections.Generic;

// Small list helpers the game calls as if they were the lists' own.
public static class ListExtensions
{
	/// <summary>
	/// A new list with the same items.
	/// </summary>
	public static List<T> Clone<T>(this List<T> list)
	{
		return new List<T>(list);
	}

	/// <summary>
	/// Takes the first item out of the list and returns it.
	/// </summary>
	public static T PopFirst<T>(this List<T> list)
	{
		T first = list[0];
		list.RemoveAt(0);
		return first;
	}

	/// <summary>
	/// Puts the items in a random order (lists and arrays).
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
