using System;
using SQLite4Unity3d;

namespace TallaZa.Data.SQLite
{
	public static class SQLite3Helper
	{
		/// <summary>
		/// The CLR type a cell of the given SQLite storage class is read as when no mapping names one.
		/// </summary>
		public static Type MapColType(SQLite3.ColType colType)
		{
			switch (colType) {
			case SQLite3.ColType.Integer:
				return typeof(long);
			case SQLite3.ColType.Float:
				return typeof(double);
			case SQLite3.ColType.Text:
				return typeof(string);
			case SQLite3.ColType.Blob:
				return typeof(byte[]);
			default:
				return typeof(object);
			}
		}
	}
}
