using System;
using System.Collections.Generic;
using TallaZa.Data;



public abstract class ObservingEntityLookup
{
	protected ObservingEntityLookup()
	{
	}

	/// <summary>
	/// <see cref="IChangeableEntitySet"/> に対してキーからエンティティを引くことが可能な <see cref="IChangeableEntityLookup"/> を作ります。
	/// このオブジェクトは変更可能なエンティティ集合を取り扱います。
	/// キーで引くことが可能なエンティティが nullable value type の場合、 <see cref="ObservingEntityLookupIgnoringNull"/> クラスを使ってください。
	/// </summary>
	/// <typeparam name="TKey">キーの型</typeparam>
	/// <typeparam name="TValue">エンティティの型</typeparam>
	/// <param name="entitySet">検索対象のエンティティ集合</param>
	/// <param name="keyPropName">キーとして使用するプロパティの名前。</param>
	/// <param name="keyPropSelector">エンティティからキーを取得するファンクション</param>
	/// <param name="equalityComparer">キーを比較するのに使用される <see cref="IEqualityComparer{T}"/> 実装</param>
	/// <returns>キーからエンティティを引けるインストラクションの集合が入った <see cref="ObservingEntityLookup&lt;TKey, TValue&gt;"/>。</returns>
	public static ObservingEntityLookup<TKey, TValue> Create<TKey, TValue>(
		IChangeableEntitySet<TValue> entitySet,
		string keyPropName,
		Func<TValue, TKey> keyPropSelector,
		IEqualityComparer<TKey> equalityComparer = null
	)
		where TValue : IEntity
	{
		// Keys come from keyPropSelector; a null comparer means the key type's default equality is
		// used.
		var result = new ObservingEntityLookup<TKey, TValue>(entitySet, keyPropName, keyPropSelector, equalityComparer);
		return result;
	}

	/// <summary>
	/// <see cref="IChangeableEntitySet"/> に対してnull以外の値からエンティティを引くことが可能な <see cref="IEntityLookup"/> を作ります。
	/// このオブジェクトは変更可能なエンティティ集合を取り扱います。
	/// キーで引くこと可能なエンティティが nullable value type でない場合、 <see cref="ObservingEntityLookup.Create"/> メソッドを使ってください。
	/// </summary>
	/// <remarks>
	/// 内部的にはnullでない値からエンティティを引けるようになります。
	/// キーが指定したプロパティがNULLである <see cref="IEntity"/> 実装はEntityLookupへ登録されません。
	/// その場合、このファンクションが返す <see cref="ObservingEntityLookupIgnoringNull"/> へ格納されている件数にそれらのエンティティ群は含まれません。
	/// </remarks>
	/// <typeparam name="TKey">キーの型</typeparam>
	/// <typeparam name="TValue">エンティティの型</typeparam>
	/// <param name="entitySet">検索対象のエンティティ集合</param>
	/// <param name="keyPropName">キーとして使用するプロパティの名前。</param>
	/// <param name="keyPropSelector">エンティティからキーを取得するファンクション</param>
	/// <param name="equalityComparer">キーを比較するのに使用される <see cref="IEqualityComparer{T}"/> 実装</param>
	/// <returns>null以外の値からエンティティを引けるインストラクションの集合が入った <see cref="ObservingEntityLookupIgnoringNull&lt;TKey, TValue&gt;"/>。</returns>
	public static ObservingEntityLookupIgnoringNull<TKey, TValue> CreateIgnoringNull<TKey, TValue>(
		IChangeableEntitySet<TValue> entitySet,
		string keyPropName,
		Func<TValue, TKey?> keyPropSelector,
		IEqualityComparer<TKey> equalityComparer = null
	)
		where TKey : struct
		where TValue : IEntity
	{
		// Requires a struct key whose selector returns a nullable value; entities with a null key
		// are not registered and are left out of the count.
		var result = new ObservingEntityLookupIgnoringNull<TKey, TValue>(entitySet, keyPropName, keyPropSelector, equalityComparer);
		return result;
	}
}
