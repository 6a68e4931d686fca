// Stand-in for NGUI's BetterList<T>: a growable list with the members the game calls (Add, Clear, ToArray, size, indexer).
using System.Collections.Generic;

public class BetterList<T>
{
	readonly List<T> mItems = new List<T>();

	public int size { get { return mItems.Count; } }

	public T this[int i]
	{
		get { return mItems[i]; }
		set { mItems[i] = value; }
	}

	public void Add(T item) { mItems.Add(item); }

	public void Clear() { mItems.Clear(); }

	public T[] ToArray() { return mItems.ToArray(); }
}
