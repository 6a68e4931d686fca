/// <summary>
/// キーからエンティティを引けるオブジェクトです。
/// </summary>
/// <typeparam name="T">エンティティの型</typeparam>
public interface IEntityLookup<T>
{
	/// <summary>
	/// Raised whenever the lookup's content changes; an EntityLookupResult compares it to tell that it is stale.
	/// </summary>
	ulong Version { get; }
}

/// <summary>
/// キーからエンティティを引けるオブジェクトです。
/// </summary>
/// <typeparam name="TKey">キーの型</typeparam>
/// <typeparam name="TValue">エンティティの型</typeparam>
public interface IEntityLookup<TKey, TValue> : IEntityLookup<TValue>
{
	/// <summary>
	/// The entities with that key; none gives an empty result.
	/// </summary>
	EntityLookupResult<TValue> this[TKey key] { get; }
}
