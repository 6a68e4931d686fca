/*
 * Orders entities by ascending Id, placing null before any non-null entity and treating the same
 * reference, including two nulls, as equal.
 */
using System.Collections.Generic;

namespace TallaZa.Data
{
	/// <summary>
	/// エンティティのIdを比較するためのコンペアラ。
	/// </summary>
	public class EntityIdComparer<T> : IComparer<T> where T : IEntity
	{
		/// <summary>
		/// 2つのエンティティをIdで比較する。
		/// </summary>
		/// <param name="x">1つめのエンティティ。</param>
		/// <param name="y">2つめのエンティティ。</param>
		public int Compare( T x, T y )
		{
			if( object.ReferenceEquals( x, y ) )
			{
				return 0;
			}
			if( object.ReferenceEquals( x, null ) )
			{
				return -1;
			}
			if( object.ReferenceEquals( y, null ) )
			{
				return 1;
			}
			return x.Id.CompareTo( y.Id );
		}
	}
}
