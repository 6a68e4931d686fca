// Stand-in for the sqlite-net fork's base (SQLite4Unity3d): TableQuery, every row of a mapped table. The callers
// only enumerate it (with LINQ to objects on top).
using System.Collections;
using System.Collections.Generic;

namespace SQLite4Unity3d
{
	public class TableQuery<T> : IEnumerable<T>
	{
		public SQLiteConnection Connection { get; private set; }
		public TableMapping Table { get; private set; }

		public TableQuery(SQLiteConnection conn, TableMapping table)
		{
			Connection = conn;
			Table = table;
		}

		public IEnumerator<T> GetEnumerator()
		{
			var cmd = Connection.CreateCommand("select * from \"" + Table.TableName + "\"");
			return cmd.ExecuteDeferredQuery<T>(Table).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
