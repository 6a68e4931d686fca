// Stand-in for the sqlite-net fork's base (SQLite4Unity3d): PreparedSqlLiteInsertCommand, an insert statement kept
// prepared on its connection. Values are bound through the connection's BindParameter, which the project overrides
// to store dates in its own way.
using System;

namespace SQLite4Unity3d
{
	public class PreparedSqlLiteInsertCommand : IDisposable
	{
		public SQLiteConnection Connection { get; private set; }
		public string CommandText { get; set; }
		protected IntPtr Statement { get; set; }

		public PreparedSqlLiteInsertCommand(SQLiteConnection conn)
		{
			Connection = conn;
		}

		public int ExecuteNonQuery(object[] source)
		{
			if (Statement == IntPtr.Zero) {
				Statement = SQLite3.Prepare2(Connection.Handle, CommandText);
			}
			for (int i = 0; i < source.Length; i++) {
				Connection.BindParameter(Statement, i + 1, source[i]);
			}
			var r = SQLite3.Step(Statement);
			if (r == SQLite3.Result.Done) {
				int rowsAffected = SQLite3.Changes(Connection.Handle);
				SQLite3.Reset(Statement);
				return rowsAffected;
			}
			var msg = SQLite3.GetErrmsg(Connection.Handle);
			SQLite3.Reset(Statement);
			throw SQLiteException.New(r, CommandText, source, msg);
		}

		public void Dispose()
		{
			if (Statement != IntPtr.Zero) {
				SQLite3.Finalize(Statement);
				Statement = IntPtr.Zero;
			}
		}
	}
}
