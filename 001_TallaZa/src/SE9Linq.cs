using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Sequence helpers the framework adds to LINQ: dropping nulls, random picks (even or weighted)
/// and projecting key/value pairs.
/// </summary>
public static class SE9Linq
{
	/// <summary>The sequence without its null elements.</summary>
	public static IEnumerable<T> Compact<T>(this IEnumerable<T> source)
	{
		return source.Where(x => x != null);
	}

	/// <summary>One element, each as likely; default(T) when the sequence is empty.</summary>
	public static T PickRandom<T>(this IEnumerable<T> source)
	{
		var list = source as IList<T> ?? source.ToList();
		if (list.Count == 0)
		{
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// One key, drawn with a chance proportional to its weight; default(T) when no weight is above
	/// zero. Weights need not add up to anything.
	/// </summary>
	public static T PickRandomWithWeight<T>(this IDictionary<T, float> weights)
	{
		float total = weights.Values.Where(w => w > 0f).Sum();
		if (total <= 0f)
		{
			return default(T);
		}

		float point = UnityEngine.Random.value * total;
		T last = default(T);
		foreach (var pair in weights)
		{
			if (pair.Value <= 0f)
			{
				continue;
			}
			last = pair.Key;
			if (point < pair.Value)
			{
				return pair.Key;
			}
			point -= pair.Value;
		}
		// Random.value may be 1, which lands past the last weight.
		return last;
	}

	public static T PickRandomWithWeight<T>(this IDictionary<T, int> weights)
	{
		return weights.ToDictionary(x => x.Key, x => (float)x.Value, EqualityComparerOf(weights)).PickRandomWithWeight();
	}

	private static IEqualityComparer<T> EqualityComparerOf<T, TValue>(IDictionary<T, TValue> dictionary)
	{
		var dic = dictionary as Dictionary<T, TValue>;
		return dic != null ? dic.Comparer : EqualityComparer<T>.Default;
	}

	/// <summary>Maps each pair of the sequence through selector(key, value).</summary>
	public static IEnumerable<TResult> SelectKeyValue<TKey, TValue, TResult>(this IEnumerable<KeyValuePair<TKey, TValue>> source, Func<TKey, TValue, TResult> selector)
	{
		return source.Select(pair => selector(pair.Key, pair.Value));
	}
}
