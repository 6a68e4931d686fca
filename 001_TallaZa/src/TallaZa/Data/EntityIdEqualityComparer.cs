using System.Collections.Generic;

namespace TallaZa.Data
{
	/// <summary>
	/// エンティティのIdを比較するためのイコール・コンペアラ。
	/// </summary>
	public class EntityIdEqualityComparer<T> : IEqualityComparer<T> where T:IEntity
	{
		/// <summary>
		/// 2つのエンティティが等しいか判定する。
		/// </summary>
		/// <param name="x">1つめのエンティティ。</param>
		/// <param name="y">2つめのエンティティ。</param>
		public bool Equals( T x, T y )
		{
			if( object.ReferenceEquals( x, y ) )
			{
				return true;
			}
			// Reached only when exactly one side is null, because two nulls were already caught by
			// the reference check.
			if( x==null || y==null )
			{
				return false;
			}
			return x.Id==y.Id;
		}
		
		/// <summary>
		/// エンティティのハッシュ値を得る。
		/// </summary>
		/// <param name="obj">ハッシュ値を得る対象となるエンティティ。</param>
		public int GetHashCode( T obj )
		{
			if( object.ReferenceEquals( obj, null ) ) 
			{
				return 0;
			}
			// The Id itself is the hash, which stays consistent with Equals since equality is
			// decided by Id alone.
			return obj.Id;
		}
	}
}
