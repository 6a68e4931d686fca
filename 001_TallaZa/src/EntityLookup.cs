/*
 * Groups the entities of a set into lists by a selected key and answers key queries from those
 * lists. Each factory method scans the set once, builds a key-to-list dictionary, and passes it to
 * the EntityLookup<TKey, TValue> constructor, which copies every list. Create keeps entities with
 * a null key in a separate list, while CreateIgnoringNull drops them. The indexer wraps the stored
 * list and the lookup itself in an EntityLookupResult, which reads the lookup's Version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;


/// <summary>
/// キーからエンティティを引けるオブジェクトを作るファクトリです。
/// </summary>
public abstract class EntityLookup
{
	protected EntityLookup()
	{
	}

	/// <summary>
	/// プロパティからエンティティを引けるオブジェクトを作成します。静的な操作だけできます。
	/// 同じキーで引けるエンティティが設定されている場合、それは配列プロパティ、非NULLの単一プロパティのいずれでも１つのキーから複数のエンティティが引けることになります。
	/// </summary>
	/// <typeparam name="TKey">キーの型</typeparam>
	/// <typeparam name="TValue">エンティティの型</typeparam>
	/// <param name="entitySet">検索を行う対象となるエンティティ集合</param>
	/// <param name="keySelector">エンティティからキーを選択するファンクション</param>
	/// <param name="equalityComparer">キーを比較するのに使用されるＩＥｑｕａｌｉｔｙＣｏｍｐａｒｅｒ実装</param>
	/// <returns>キーからエンティティを引けるオブジェクトが入ったEntityLookup</returns>
	public static EntityLookup<TKey, TValue> Create<TKey, TValue>(IEntitySet<TValue> entitySet, Func<TValue, TKey> keySelector, IEqualityComparer<TKey> equalityComparer = null) where TValue : IEntity
	{
		// A null comparer makes the dictionary use the default equality comparer for TKey.
		var dictionary = new Dictionary<TKey, List<TValue>>(equalityComparer);
		var nullValues = new List<TValue>();
		foreach (var value in entitySet)
		{
			var key = keySelector(value);
			// A Dictionary cannot hold a null key, so these entities are kept apart in nullValues;
			// when TKey is a value type this branch is never taken.
			if (key == null)
			{
				nullValues.Add(value);
				continue;
			}

			List<TValue> list;
			// The first entity with a given key creates its list and later ones append to it, so
			// entities with keys A, A, B give two lists of sizes 2 and 1, kept in set order.
			if (!dictionary.TryGetValue(key, out list))
			{
				dictionary[key] = list = new List<TValue>();
			}
			list.Add(value);
		}
		return new EntityLookup<TKey, TValue>(dictionary, nullValues, equalityComparer);
	}

	/// <summary>
	/// NULLable型のプロパティからエンティティを引けるオブジェクトを作成します。静的な操作だけできます。
	/// 内部的にはnull以外の値からIEntityをEntityLookupへ割り当てます。
	/// 指定したプロパティがNULLのIEntityは、キーが全てNULLのため、EntityLookupに登録対象としません。（従い、キー指定に使用することもできず、このファンクションの返値の件数にも含まれません）
	/// </summary>
	/// <typeparam name="TKey">キーの型</typeparam>
	/// <typeparam name="TValue">エンティティの型</typeparam>
	/// <param name="entitySet">検索を行う対象となるエンティティ集合</param>
	/// <param name="keySelector">エンティティからNULLableなキーを選択するファンクション</param>
	/// <param name="equalityComparer">キーを比較するのに使用されるＩＥｑｕａｌｉｔｙＣｏｍｐａｒｅｒ実装</param>
	/// <returns>null以外の値からエンティティを引けるインタフェースが入ったEntityLookup</returns>
	public static EntityLookup<TKey, TValue> CreateIgnoringNull<TKey, TValue>(IEntitySet<TValue> entitySet, Func<TValue, TKey?> keySelector, IEqualityComparer<TKey> equalityComparer = null) where TKey : struct where TValue : IEntity
	{
		var dictionary = new Dictionary<TKey, List<TValue>>(equalityComparer);
		foreach (var value in entitySet)
		{
			TKey? key = keySelector(value);
			// key.Value below is read only after this check, because reading Value of an empty
			// Nullable throws.
			if (key == null)
			{
				continue;
			}

			List<TValue> list;
			if (!dictionary.TryGetValue(key.Value, out list))
			{
				dictionary[key.Value] = list = new List<TValue>();
			}
			list.Add(value);
		}
		// Passing null leaves the lookup's null-key list empty, so Contains(null) and Count never
		// see a null key from this path.
		return new EntityLookup<TKey, TValue>(dictionary, null, equalityComparer);
	}
}

/// <summary>
/// キーからエンティティを引けるオブジェクトの実装。
/// </summary>
/// <typeparam name="TKey">キーの型</typeparam>
/// <typeparam name="TValue">エンティティの型</typeparam>
public class EntityLookup<TKey, TValue> : IEntityLookup<TKey, TValue> where TValue : IEntity
{
	readonly Dictionary<TKey, List<TValue>> dictionary;
	readonly List<TValue> valuesOfNullKey;

	/// <summary>
	/// Shared by every instance of the same closed generic type and handed out for absent keys, so
	/// a miss does not allocate a new list.
	/// </summary>
	static readonly List<TValue> emptyValueList = new List<TValue>();


	
	public EntityLookup(Dictionary<TKey, List<TValue>> source, List<TValue> valuesOfNullKey, IEqualityComparer<TKey> equalityComparer = null)
	{
		// Each list is copied, so later changes to the source dictionary's lists do not reach this
		// lookup.
		dictionary = new Dictionary<TKey, List<TValue>>(equalityComparer);
		foreach (var keyValuePair in source)
		{
			dictionary[keyValuePair.Key] = new List<TValue>(keyValuePair.Value);
		}

		this.valuesOfNullKey = new List<TValue>();
		if (valuesOfNullKey != null && valuesOfNullKey.Count > 0)
		{
			this.valuesOfNullKey.AddRange(valuesOfNullKey);
		}

		Version = 0; // is just a dummy
	}

	



	/// <summary>
	/// このインスタンスが現在保持している VERSION を取得します。
	/// </summary>
	/// <remarks>
	/// このインスタンスが外部エンティティの変更に連動して更新された場合にそれが
	/// わかるように、EntityLookupResult値型がキーを引いて結果を返したあとにそれが
	/// 外部エンティティの変更に連動して更新されていないかを判定するためにこの値は使用されます。
	/// </remarks>
	public ulong Version { get; private set; }

	public bool Contains(TKey key, TValue value)
	{
		List<TValue> list = null;
		// A null key searches the null-key list, and an absent key returns false without searching
		// any list.
		if (key == null)
		{
			list = valuesOfNullKey;
		}
		else if (!dictionary.TryGetValue(key, out list))
		{
			return false;
		}
		return list.Contains(value);
	}

	public bool Contains(TKey key)
	{
		if (key == null)
		{
			return valuesOfNullKey.Count > 0;
		}
		return dictionary.ContainsKey(key);
	}

	public int Count
	{
		// Each distinct key counts once, plus one if any entity had a null key: keys A, A, B and
		// one null give 2 + 1 = 3.
		get { return dictionary.Count + (valuesOfNullKey.Count > 0 ? 1 : 0); }
	}

	public EntityLookupResult<TValue> this[TKey key]
	{
		get
		{
			if (key == null)
			{
				// The result holds the stored list itself, not a copy.
				return new EntityLookupResult<TValue>(this, valuesOfNullKey);
			}

			List<TValue> values;
			if (dictionary.TryGetValue(key, out values))
			{
				return new EntityLookupResult<TValue>(this, values);
			}
			else
			{
				return new EntityLookupResult<TValue>(this, EntityLookup<TKey, TValue>.emptyValueList);
			}
		}
	}
}
