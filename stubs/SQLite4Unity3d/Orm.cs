// Stand-in for the sqlite-net fork's base (SQLite4Unity3d): Orm, the attribute readers the project's TableMapping calls.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SQLite4Unity3d
{
	public static class Orm
	{
		public const string ImplicitPkName = "Id";
		public const string ImplicitIndexSuffix = "Id";

		public static string Collation(MemberInfo p)
		{
			var attr = p.GetCustomAttributes(typeof(CollationAttribute), true).Cast<CollationAttribute>().FirstOrDefault();
			return attr == null ? string.Empty : attr.Value;
		}

		public static bool IsPK(MemberInfo p)
		{
			return p.GetCustomAttributes(typeof(PrimaryKeyAttribute), true).Length > 0;
		}

		public static bool IsAutoInc(MemberInfo p)
		{
			return p.GetCustomAttributes(typeof(AutoIncrementAttribute), true).Length > 0;
		}

		public static IEnumerable<IndexedAttribute> GetIndices(MemberInfo p)
		{
			return p.GetCustomAttributes(typeof(IndexedAttribute), true).Cast<IndexedAttribute>();
		}

		public static int? MaxStringLength(MemberInfo p)
		{
			var attr = p.GetCustomAttributes(typeof(MaxLengthAttribute), true).Cast<MaxLengthAttribute>().FirstOrDefault();
			return attr == null ? (int?)null : attr.Value;
		}

		public static bool IsMarkedNotNull(MemberInfo p)
		{
			return p.GetCustomAttributes(typeof(NotNullAttribute), true).Length > 0;
		}
	}
}
