using System.Collections.Generic;

/// <summary>
/// Queue whose Dequeue gives the item of the lowest priority number first, and among equal
/// priorities the one enqueued first.
/// </summary>
public class SE9PriorityQueue<T>
{
	private class Entry
	{
		public int Priority;
		public long Order;
		public T Item;
	}

	private readonly List<Entry> entries = new List<Entry>();
	private long nextOrder = 0;

	public int Count
	{
		get { return this.entries.Count; }
	}

	public void Enqueue(int priority, T item)
	{
		this.entries.Add(new Entry { Priority = priority, Order = this.nextOrder++, Item = item });
	}

	/// <summary>Takes the first item out.</summary>
	public T Dequeue()
	{
		if (this.entries.Count == 0)
		{
			throw new System.InvalidOperationException("The queue is empty.");
		}

		int first = 0;
		for (int i = 1; i < this.entries.Count; i++)
		{
			var e = this.entries[i];
			var f = this.entries[first];
			if (e.Priority < f.Priority || (e.Priority == f.Priority && e.Order < f.Order))
			{
				first = i;
			}
		}
		var item = this.entries[first].Item;
		this.entries.RemoveAt(first);
		return item;
	}

	/// <summary>
	/// Gives a queued item a new priority; it keeps its place among items of that priority as if
	/// enqueued now. An item not in the queue is enqueued.
	/// </summary>
	public void Requeue(int priority, T item)
	{
		var comparer = EqualityComparer<T>.Default;
		this.entries.RemoveAll(e => comparer.Equals(e.Item, item));
		this.Enqueue(priority, item);
	}
}
