// Stand-in for the sqlite-net fork's base (SQLite4Unity3d): the native wrapper SQLite3. Each call hands on to
// SQLitePCLRaw (bundle_e_sqlite3). The fork passes handles around as IntPtr, so the SQLitePCLRaw handle objects
// are kept in tables keyed by their native pointer until they are closed or finalized.
using System;
using System.Collections.Concurrent;
using SQLitePCL;

namespace SQLite4Unity3d
{
	public static class SQLite3
	{
		public enum Result : int
		{
			OK = 0, Error = 1, Internal = 2, Perm = 3, Abort = 4, Busy = 5, Locked = 6, NoMem = 7, ReadOnly = 8,
			Interrupt = 9, IOError = 10, Corrupt = 11, NotFound = 12, Full = 13, CannotOpen = 14, LockErr = 15,
			Empty = 16, SchemaChngd = 17, TooBig = 18, Constraint = 19, Mismatch = 20, Misuse = 21,
			NotImplementedLFS = 22, AccessDenied = 23, Format = 24, Range = 25, NonDBFile = 26, Notice = 27,
			Warning = 28, Row = 100, Done = 101
		}

		public enum ColType : int
		{
			Integer = 1, Float = 2, Text = 3, Blob = 4, Null = 5
		}

		static readonly ConcurrentDictionary<IntPtr, sqlite3> dbs = new ConcurrentDictionary<IntPtr, sqlite3>();
		static readonly ConcurrentDictionary<IntPtr, sqlite3_stmt> stmts = new ConcurrentDictionary<IntPtr, sqlite3_stmt>();

		static SQLite3()
		{
			Batteries_V2.Init();
		}

		static sqlite3 Db(IntPtr db)
		{
			sqlite3 h;
			if (!dbs.TryGetValue(db, out h)) throw new ObjectDisposedException("sqlite3", "database handle is closed");
			return h;
		}

		static sqlite3_stmt Stmt(IntPtr stmt)
		{
			sqlite3_stmt h;
			if (!stmts.TryGetValue(stmt, out h)) throw new ObjectDisposedException("sqlite3_stmt", "statement is finalized");
			return h;
		}

		public static Result Open(string filename, out IntPtr db, int flags, IntPtr zvfs)
		{
			sqlite3 h;
			// zvfs is never passed on: the VFS name is always null here, while the fork hands zvfs
			// to the native sqlite3_open_v2.
			var r = (Result)raw.sqlite3_open_v2(filename, out h, flags, null);
			db = IntPtr.Zero;
			if (h != null) {
				db = h.DangerousGetHandle();
				dbs[db] = h;
			}
			return r;
		}

		public static Result Close(IntPtr db)
		{
			sqlite3 h;
			if (!dbs.TryRemove(db, out h)) return Result.OK;
			return (Result)raw.sqlite3_close_v2(h);
		}

		public static Result BusyTimeout(IntPtr db, int milliseconds)
		{
			return (Result)raw.sqlite3_busy_timeout(Db(db), milliseconds);
		}

		public static int Changes(IntPtr db)
		{
			return raw.sqlite3_changes(Db(db));
		}

		public static long LastInsertRowid(IntPtr db)
		{
			return raw.sqlite3_last_insert_rowid(Db(db));
		}

		public static string GetErrmsg(IntPtr db)
		{
			return raw.sqlite3_errmsg(Db(db)).utf8_to_string();
		}

		public static IntPtr Prepare2(IntPtr db, string query)
		{
			sqlite3_stmt h;
			var r = (Result)raw.sqlite3_prepare_v2(Db(db), query, out h);
			if (r != Result.OK) {
				if (h != null) raw.sqlite3_finalize(h);
				throw SQLiteException.New(r, query, GetErrmsg(db));
			}
			var p = h.DangerousGetHandle();
			stmts[p] = h;
			return p;
		}

		public static Result Step(IntPtr stmt)
		{
			return (Result)raw.sqlite3_step(Stmt(stmt));
		}

		public static Result Reset(IntPtr stmt)
		{
			return (Result)raw.sqlite3_reset(Stmt(stmt));
		}

		public static Result Finalize(IntPtr stmt)
		{
			sqlite3_stmt h;
			if (!stmts.TryRemove(stmt, out h)) return Result.OK;
			return (Result)raw.sqlite3_finalize(h);
		}

		public static int BindParameterIndex(IntPtr stmt, string name)
		{
			return raw.sqlite3_bind_parameter_index(Stmt(stmt), name);
		}

		public static int BindNull(IntPtr stmt, int index)
		{
			return raw.sqlite3_bind_null(Stmt(stmt), index);
		}

		public static int BindInt(IntPtr stmt, int index, int val)
		{
			return raw.sqlite3_bind_int(Stmt(stmt), index, val);
		}

		public static int BindInt64(IntPtr stmt, int index, long val)
		{
			return raw.sqlite3_bind_int64(Stmt(stmt), index, val);
		}

		public static int BindDouble(IntPtr stmt, int index, double val)
		{
			return raw.sqlite3_bind_double(Stmt(stmt), index, val);
		}

		// n and free are the native arguments of sqlite3_bind_text; SQLitePCLRaw always copies the text.
		public static int BindText(IntPtr stmt, int index, string val, int n, IntPtr free)
		{
			return raw.sqlite3_bind_text(Stmt(stmt), index, val);
		}

		public static int BindBlob(IntPtr stmt, int index, byte[] val, int n, IntPtr free)
		{
			// n and free are ignored as in BindText, so the whole array is always bound, while the
			// native sqlite3_bind_blob that the fork calls binds only the first n bytes.
			return raw.sqlite3_bind_blob(Stmt(stmt), index, val);
		}

		public static int ColumnCount(IntPtr stmt)
		{
			return raw.sqlite3_column_count(Stmt(stmt));
		}

		public static string ColumnName16(IntPtr stmt, int index)
		{
			return raw.sqlite3_column_name(Stmt(stmt), index).utf8_to_string();
		}

		public static ColType ColumnType(IntPtr stmt, int index)
		{
			return (ColType)raw.sqlite3_column_type(Stmt(stmt), index);
		}

		public static int ColumnInt(IntPtr stmt, int index)
		{
			return raw.sqlite3_column_int(Stmt(stmt), index);
		}

		public static long ColumnInt64(IntPtr stmt, int index)
		{
			return raw.sqlite3_column_int64(Stmt(stmt), index);
		}

		public static double ColumnDouble(IntPtr stmt, int index)
		{
			return raw.sqlite3_column_double(Stmt(stmt), index);
		}

		public static string ColumnString(IntPtr stmt, int index)
		{
			return raw.sqlite3_column_text(Stmt(stmt), index).utf8_to_string();
		}

		public static byte[] ColumnByteArray(IntPtr stmt, int index)
		{
			return raw.sqlite3_column_blob(Stmt(stmt), index).ToArray();
		}
	}
}
