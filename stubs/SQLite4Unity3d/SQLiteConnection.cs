// Stand-in for the sqlite-net fork's base (SQLite4Unity3d): SQLiteConnection, an open database file with the
// sqlite-net calls the project makes (execute with arguments, queries into mapped objects, insert/replace/update/
// delete by mapping, transactions as nested savepoints, table info). The project's SQLiteConnection overrides the
// command and mapping factories, the binding and the date storage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data.SQLite;

namespace SQLite4Unity3d
{
	public class SQLiteConnection : IDisposable
	{
		readonly Dictionary<Type, TableMapping> _mappings = new Dictionary<Type, TableMapping>();
		readonly Dictionary<KeyValuePair<TableMapping, string>, PreparedSqlLiteInsertCommand> _insertCommands =
			new Dictionary<KeyValuePair<TableMapping, string>, PreparedSqlLiteInsertCommand>();
		readonly Random _rand = new Random();
		int _transactionDepth;
		bool _open;

		public IntPtr Handle { get; private set; }
		public string DatabasePath { get; private set; }

		public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = false)
		{
			DatabasePath = databasePath;
			IntPtr handle;
			var r = SQLite3.Open(databasePath, out handle, (int)openFlags, IntPtr.Zero);
			Handle = handle;
			if (r != SQLite3.Result.OK) {
				var msg = handle != IntPtr.Zero ? SQLite3.GetErrmsg(handle) : r.ToString();
				SQLite3.Close(handle);
				throw SQLiteException.New(r, string.Format("Could not open database file: {0} ({1})", DatabasePath, msg));
			}
			_open = true;
			// The busy timeout is fixed at one second here; sqlite-net's constructor sets its
			// BusyTimeout to 0.1 seconds.
			SQLite3.BusyTimeout(Handle, 1000);
			StoreDateTimeAsTicks = storeDateTimeAsTicks;
		}

		public virtual bool StoreDateTimeAsTicks { get; protected set; }

		public virtual bool StoreDateTimeAsInteger {
			get { return StoreDateTimeAsTicks; }
		}

		public bool IsInTransaction {
			get { return _transactionDepth > 0; }
		}

		protected virtual SQLiteCommand NewCommand()
		{
			return new SQLiteCommand(this);
		}

		protected virtual TableMapping NewTableMapping(Type type, CreateFlags createFlags)
		{
			return new TableMapping(type, createFlags);
		}

		protected virtual void AssignAutoGuidPrimaryKey(object obj, TableMapping map)
		{
			if (map.PK != null && map.PK.IsAutoGuid && Guid.Empty.Equals(map.PK.GetValue(obj))) {
				map.PK.SetValue(obj, Guid.NewGuid());
			}
		}

		internal virtual void BindParameter(IntPtr stmt, int index, object value)
		{
			SQLiteCommand.BindParameter(stmt, index, value, StoreDateTimeAsTicks);
		}

		public TableMapping GetMapping(Type type, CreateFlags createFlags = CreateFlags.None)
		{
			TableMapping map;
			lock (_mappings) {
				if (!_mappings.TryGetValue(type, out map)) {
					map = NewTableMapping(type, createFlags);
					_mappings[type] = map;
				}
			}
			return map;
		}

		public TableMapping GetMapping<T>()
		{
			return GetMapping(typeof(T));
		}

		public SQLiteCommand CreateCommand(string cmdText, params object[] ps)
		{
			if (!_open) throw SQLiteException.New(SQLite3.Result.Error, "Cannot create commands from unopened database");
			var cmd = NewCommand();
			cmd.CommandText = cmdText;
			foreach (var o in ps ?? new object[0]) {
				cmd.Bind(o);
			}
			return cmd;
		}

		public int Execute(string query, params object[] args)
		{
			return CreateCommand(query, args).ExecuteNonQuery();
		}

		public T ExecuteScalar<T>(string query, params object[] args)
		{
			return CreateCommand(query, args).ExecuteScalar<T>();
		}

		public List<T> Query<T>(string query, params object[] args)
		{
			return CreateCommand(query, args).ExecuteQuery<T>();
		}

		public TableQuery<T> Table<T>()
		{
			return new TableQuery<T>(this, GetMapping(typeof(T)));
		}

		public List<ColumnInfo> GetTableInfo(string tableName)
		{
			return Query<ColumnInfo>("pragma table_info(\"" + tableName.Replace("\"", "\"\"") + "\")");
		}

		public int Insert(object obj)
		{
			return obj == null ? 0 : Insert(obj, "", GetMapping(obj.GetType()));
		}

		public int Insert(object obj, string extra)
		{
			return obj == null ? 0 : Insert(obj, extra, GetMapping(obj.GetType()));
		}

		public int InsertOrReplace(object obj)
		{
			return obj == null ? 0 : Insert(obj, "OR REPLACE", GetMapping(obj.GetType()));
		}

		/// <summary>Inserts obj as a row of map's table; extra goes between "insert" and "into" (e.g. "OR REPLACE").</summary>
		public int Insert(object obj, string extra, TableMapping map)
		{
			if (obj == null) return 0;
			if (map.PK != null && map.PK.IsAutoGuid) {
				AssignAutoGuidPrimaryKey(obj, map);
			}
			var replacing = string.Compare(extra, "OR REPLACE", StringComparison.OrdinalIgnoreCase) == 0;
			var cols = replacing ? map.InsertOrReplaceColumns : map.InsertColumns;
			var vals = new object[cols.Length];
			for (int i = 0; i < vals.Length; i++) {
				vals[i] = cols[i].GetValue(obj);
			}
			var count = map.GetInsertCommand(this, extra).ExecuteNonQuery(vals);
			if (map.HasAutoIncPK) {
				map.SetAutoIncPK(obj, SQLite3.LastInsertRowid(Handle));
			}
			return count;
		}

		public int InsertAll(IEnumerable objects, string extra, bool runInTransaction = true)
		{
			var c = 0;
			Action insert = () => {
				foreach (var r in objects) {
					c += Insert(r, extra);
				}
			};
			if (runInTransaction) {
				RunInTransaction(insert);
			} else {
				insert();
			}
			return c;
		}

		/// <summary>Writes every column but the key to the row with obj's primary key.</summary>
		public int Update(object obj)
		{
			if (obj == null) return 0;
			var map = GetMapping(obj.GetType());
			var pk = map.PK;
			if (pk == null) throw new NotSupportedException("Cannot update " + map.TableName + ": it has no PK");
			var cols = map.Columns.Where(c => c != pk).ToArray();
			if (cols.Length == 0) return 0;
			var vals = cols.Select(c => c.GetValue(obj)).Concat(new[] { pk.GetValue(obj) }).ToArray();
			var q = string.Format("update \"{0}\" set {1} where \"{2}\" = ?", map.TableName,
				string.Join(",", cols.Select(c => "\"" + c.Name + "\" = ?").ToArray()), pk.Name);
			return ExecuteWithConnectionBinding(q, vals);
		}

		/// <summary>Deletes the row with obj's primary key.</summary>
		public int Delete(object objectToDelete)
		{
			var map = GetMapping(objectToDelete.GetType());
			var pk = map.PK;
			if (pk == null) throw new NotSupportedException("Cannot delete " + map.TableName + ": it has no PK");
			var q = string.Format("delete from \"{0}\" where \"{1}\" = ?", map.TableName, pk.Name);
			return ExecuteWithConnectionBinding(q, new[] { pk.GetValue(objectToDelete) });
		}

		public int DeleteAll<T>()
		{
			var map = GetMapping(typeof(T));
			return Execute(string.Format("delete from \"{0}\"", map.TableName));
		}

		// Row values are bound as an insert binds them (through BindParameter), so a row is written the same way
		// whichever call writes it.
		int ExecuteWithConnectionBinding(string query, object[] vals)
		{
			var stmt = SQLite3.Prepare2(Handle, query);
			try {
				for (int i = 0; i < vals.Length; i++) {
					BindParameter(stmt, i + 1, vals[i]);
				}
				var r = SQLite3.Step(stmt);
				if (r != SQLite3.Result.Done) {
					throw SQLiteException.New(r, query, vals, SQLite3.GetErrmsg(Handle));
				}
				return SQLite3.Changes(Handle);
			} finally {
				SQLite3.Finalize(stmt);
			}
		}

		/// <summary>
		/// Runs action inside a savepoint: the outermost one is the transaction, an inner call nests. If action
		/// throws, its savepoint is rolled back and the exception goes on.
		/// </summary>
		public void RunInTransaction(Action action)
		{
			var name = "S" + _rand.Next(short.MaxValue) + "D" + _transactionDepth;
			Execute("savepoint " + name);
			_transactionDepth++;
			try {
				action();
			} catch {
				_transactionDepth--;
				Execute("rollback to " + name);
				Execute("release " + name);
				throw;
			}
			_transactionDepth--;
			Execute("release " + name);
		}

		internal PreparedSqlLiteInsertCommand GetCachedInsertCommand(TableMapping map, string extra)
		{
			var key = new KeyValuePair<TableMapping, string>(map, extra ?? "");
			PreparedSqlLiteInsertCommand cmd;
			if (!_insertCommands.TryGetValue(key, out cmd)) {
				cmd = map.CreateInsertCommand(this, extra ?? "");
				_insertCommands[key] = cmd;
			}
			return cmd;
		}

		public void Close()
		{
			if (!_open) return;
			foreach (var cmd in _insertCommands.Values) {
				cmd.Dispose();
			}
			_insertCommands.Clear();
			var r = SQLite3.Close(Handle);
			_open = false;
			Handle = IntPtr.Zero;
			if (r != SQLite3.Result.OK) {
				throw SQLiteException.New(r, "Could not close database: " + DatabasePath);
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
