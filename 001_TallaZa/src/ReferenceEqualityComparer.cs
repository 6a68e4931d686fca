using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// 参照が同じときだけ等しいとみなす比較子。型が Equals / GetHashCode を上書きしていても (エンティティは
/// 値で比べる) 、インスタンスごとに区別したいコレクションで使う。
/// </summary>
public class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
{
	public bool Equals(T x, T y)
	{
		return ReferenceEquals(x, y);
	}

	public int GetHashCode(T obj)
	{
		return RuntimeHelpers.GetHashCode(obj);
	}
}
