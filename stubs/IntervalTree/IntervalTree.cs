// Stand-in for BrookNovak.Collections' interval tree (no served package has this API): closed
// intervals [From, To], items that provide their own interval, and a set of such items that finds
// those overlapping a range or containing a point. Items are kept sorted by From with the interval
// they had when added, so a query looks only at items starting at or before the range's end.
using System;
using System.Collections.Generic;

namespace BrookNovak.Collections
{
    public struct Interval<T> where T : IComparable<T>
    {
        public readonly T From;
        public readonly T To;

        public Interval(T from, T to)
        {
            From = from;
            To = to;
        }

        public bool Contains(T value)
        {
            return From.CompareTo(value) <= 0 && value.CompareTo(To) <= 0;
        }

        public bool Intersects(Interval<T> other)
        {
            return From.CompareTo(other.To) <= 0 && other.From.CompareTo(To) <= 0;
        }
    }

    public interface IIntervalProvider<T> where T : IComparable<T>
    {
        Interval<T> Interval { get; }
    }

    public class IntervalTree<TItem, TKey>
        where TItem : IIntervalProvider<TKey>
        where TKey : IComparable<TKey>
    {
        struct Entry
        {
            public Interval<TKey> Interval;
            public TItem Item;
        }

        readonly List<Entry> entries = new List<Entry>();

        public IntervalTree()
        {
        }

        public IntervalTree(IEnumerable<TItem> items)
        {
            foreach (var item in items)
                Add(item);
        }

        public void Add(TItem item)
        {
            var entry = new Entry { Interval = item.Interval, Item = item };
            entries.Insert(UpperBound(entry.Interval.From), entry);
        }

        public bool Remove(TItem item)
        {
            int i = IndexOf(item);
            if (i < 0)
                return false;
            entries.RemoveAt(i);
            return true;
        }

        /// <summary>Takes the item out, lets update change its interval, and puts the result back.</summary>
        public void Update(TItem item, Func<TItem, TItem> update)
        {
            Remove(item);
            Add(update(item));
        }

        public TItem[] ToArray()
        {
            var items = new TItem[entries.Count];
            for (int i = 0; i < items.Length; i++)
                items[i] = entries[i].Item;
            return items;
        }

        public IEnumerable<TItem> FindOverlapping(Interval<TKey> range)
        {
            var found = new List<TItem>();
            for (int i = 0, end = UpperBound(range.To); i < end; i++)
                if (entries[i].Interval.Intersects(range))
                    found.Add(entries[i].Item);
            return found;
        }

        public IEnumerable<TItem> FindAt(TKey point)
        {
            return FindOverlapping(new Interval<TKey>(point, point));
        }

        int IndexOf(TItem item)
        {
            var comparer = EqualityComparer<TItem>.Default;
            for (int i = 0; i < entries.Count; i++)
                if (comparer.Equals(entries[i].Item, item))
                    return i;
            return -1;
        }

        /// <summary>Index of the first entry whose From is after key.</summary>
        int UpperBound(TKey key)
        {
            int lo = 0, hi = entries.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (entries[mid].Interval.From.CompareTo(key) <= 0)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            return lo;
        }
    }
}
