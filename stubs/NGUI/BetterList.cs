// Stand-in for NGUI's BetterList<T>: a growable list with the members the game calls (Add, Clear, ToArray).
using System.Collections.Generic;

public class BetterList<T>
{
	readonly List<T> mItems = new List<T>();

	public void Add(T item) { mItems.Add(item); }

	public void Clear() { mItems.Clear(); }

	public T[] ToArray() { return mItems.ToArray(); }
}
