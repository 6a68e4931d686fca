/*
 * Wraps one list taken from a lookup and records the lookup's Version when it is created. Every
 * read, and each step of enumeration, calls CheckChanged, which throws InvalidOperationException
 * once the lookup's Version no longer matches the recorded one. The nested struct Enumerator lets
 * foreach walk the list through the public GetEnumerator without going through the interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// キーからエンティティを引けるオブジェクトから、キー検索で取得されたエンティティの集合に関する情報を表す値型です。
/// EntityLookup&lt;TKey, TValue&gt;のインデクサから返される値で、エンティティの集合に対して
/// 有効になっているか無効になっているかを判定できる機能を持ちます。
/// </summary>
/// <typeparam name="T">エンティティの型</typeparam>
public struct EntityLookupResult<T> : IEnumerable<T>
{
	readonly List<T> list;
	readonly IEntityLookup<T> lookup;
	readonly ulong version;


	
	public EntityLookupResult(IEntityLookup<T> lookup, List<T> list)
	{
		if (lookup == null)
		{
			throw new ArgumentNullException("lookup");
		}
		if (list == null)
		{
			throw new ArgumentNullException("list");
		}

		this.lookup = lookup;
		this.list = list;
		this.version = lookup.Version;
	}

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		// Returning the struct Enumerator through the interface boxes it, whereas foreach on the
		// struct type itself binds to the public GetEnumerator.
		return this.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}

	


	/// <summary>
	/// このコレクションの要素の数を取得します。
	/// </summary>
	public int Count
	{
		get
		{
			CheckChanged();
			return list.Count;
		}
	}

	/// <summary>
	/// 指定されたインデックス上の要素を取得します。
	/// </summary>
	public T this[int index]
	{
		get
		{
			CheckChanged();
			return list[index];
		}
	}


	/// <summary>
	/// 要素があるか判定します。
	/// </summary>
	public bool Any()
	{
		CheckChanged();
		return list.Count > 0;
	}

	/// <summary>
	/// 条件に一致する要素があるか、指定された述語で判定します。
	/// </summary>
	public bool Any(Func<T, bool> predicate)
	{
		CheckChanged();
		// Stops at the first element the predicate accepts, so an empty list gives false without
		// calling the predicate.
		for (int i = 0; i < list.Count; i++)
		{
			if (predicate(list[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 条件に一致する要素の数を取得します。
	/// </summary>
	public int CountWhere(Func<T, bool> predicate)
	{
		CheckChanged();
		int count = 0;
		for (int i = 0; i < list.Count; i++)
		{
			if (predicate(list[i]))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// 最初の要素を返します。見つからないときは既定値を返します。
	/// </summary>
	public T FirstOrDefault()
	{
		CheckChanged();
		if (list.Count == 0)
		{
			// An empty list returns default(T), which is null for reference types, so a caller
			// cannot tell an empty result from a stored null first element.
			return default(T);
		}
		return list[0];
	}


	public Enumerator GetEnumerator()
	{
		return new Enumerator(this);
	}

	private void CheckChanged()
	{
		if (version != lookup.Version)
		{
			throw new InvalidOperationException("The lookup was modified after the lookup result was created.");
		}
	}

	public struct Enumerator : IDisposable, IEnumerator<T>
	{
		private readonly EntityLookupResult<T> collection;
		private List<T>.Enumerator innerEnumerator;

		internal Enumerator(EntityLookupResult<T> collection)
		{
			this.collection = collection;
			// The underlying List enumerator still throws its own InvalidOperationException if the
			// list itself is modified during enumeration.
			this.innerEnumerator = collection.list.GetEnumerator();
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public T Current
		{
			get
			{
				this.collection.CheckChanged();
				return this.innerEnumerator.Current;
			}
		}

		public bool MoveNext()
		{
			this.collection.CheckChanged();
			return this.innerEnumerator.MoveNext();
		}

		/// <summary>
		/// Unlike Current and MoveNext, Reset does not check the version.
		/// </summary>
		public void Reset()
		{
			((IEnumerator)this.innerEnumerator).Reset();
		}

		public void Dispose()
		{
			this.innerEnumerator.Dispose();
		}
	}
}
