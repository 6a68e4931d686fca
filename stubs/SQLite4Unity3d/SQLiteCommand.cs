// Stand-in for the sqlite-net fork's base (SQLite4Unity3d): SQLiteCommand, one SQL text with its arguments, run on
// its connection. The project's SQLiteCommand overrides the reading of rows and columns and the binding.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SQLite4Unity3d
{
	public class SQLiteCommand
	{
		/// <summary>SQLITE_TRANSIENT: SQLite copies a bound text.</summary>
		internal static IntPtr NegativePointer = new IntPtr(-1);

		protected SQLiteConnection _conn;
		protected List<Binding> _bindings;

		public string CommandText { get; set; }

		public SQLiteCommand(SQLiteConnection conn)
		{
			_conn = conn;
			_bindings = new List<Binding>();
			CommandText = "";
		}

		public void Bind(string name, object val)
		{
			_bindings.Add(new Binding { Name = name, Value = val });
		}

		public void Bind(object val)
		{
			Bind(null, val);
		}

		public int ExecuteNonQuery()
		{
			var stmt = Prepare();
			try {
				var r = SQLite3.Step(stmt);
				// Row counts as success here, so a statement that yields rows returns Changes,
				// whereas sqlite-net's ExecuteNonQuery throws for every result but Done.
				if (r == SQLite3.Result.Done || r == SQLite3.Result.Row) {
					return SQLite3.Changes(_conn.Handle);
				}
				throw SQLiteException.New(r, CommandText, _bindings.Select(b => b.Value).ToArray(), SQLite3.GetErrmsg(_conn.Handle));
			} finally {
				SQLite3.Finalize(stmt);
			}
		}

		public List<T> ExecuteQuery<T>()
		{
			return ExecuteDeferredQuery<T>(_conn.GetMapping(typeof(T))).ToList();
		}

		/// <summary>Each row as a new MappedType object, its mapped columns set from the result columns.</summary>
		public virtual IEnumerable<T> ExecuteDeferredQuery<T>(TableMapping map)
		{
			var stmt = Prepare();
			try {
				var cols = new TableMapping.Column[SQLite3.ColumnCount(stmt)];
				for (int i = 0; i < cols.Length; i++) {
					cols[i] = map.FindColumn(SQLite3.ColumnName16(stmt, i));
				}
				while (SQLite3.Step(stmt) == SQLite3.Result.Row) {
					var obj = Activator.CreateInstance(map.MappedType);
					for (int i = 0; i < cols.Length; i++) {
						if (cols[i] == null) continue;
						var colType = SQLite3.ColumnType(stmt, i);
						cols[i].SetValue(obj, ReadCol(stmt, i, colType, cols[i].ColumnType));
					}
					OnInstanceCreated(obj);
					yield return (T)obj;
				}
			} finally {
				SQLite3.Finalize(stmt);
			}
		}

		public T ExecuteScalar<T>()
		{
			T val = default(T);
			var stmt = Prepare();
			try {
				var r = SQLite3.Step(stmt);
				if (r == SQLite3.Result.Row) {
					var colType = SQLite3.ColumnType(stmt, 0);
					var clrType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
					var v = ReadCol(stmt, 0, colType, clrType);
					if (v != null) val = (T)v;
				} else if (r != SQLite3.Result.Done) {
					throw SQLiteException.New(r, CommandText, SQLite3.GetErrmsg(_conn.Handle));
				}
			} finally {
				SQLite3.Finalize(stmt);
			}
			return val;
		}

		protected virtual void OnInstanceCreated(object obj)
		{
		}

		protected IntPtr Prepare()
		{
			var stmt = SQLite3.Prepare2(_conn.Handle, CommandText);
			try {
				BindAll(stmt);
			} catch {
				SQLite3.Finalize(stmt);
				throw;
			}
			return stmt;
		}

		/// <summary>Named arguments take the index SQLite gives their name; the others are numbered in order.</summary>
		protected virtual void BindAll(IntPtr stmt)
		{
			int nextIdx = 1;
			foreach (var b in _bindings) {
				if (b.Name != null) {
					b.Index = SQLite3.BindParameterIndex(stmt, b.Name);
				} else {
					b.Index = nextIdx++;
				}
				BindParameter(stmt, b.Index, b.Value, _conn.StoreDateTimeAsTicks);
			}
		}

		internal static void BindParameter(IntPtr stmt, int index, object value, bool storeDateTimeAsTicks)
		{
			if (value == null) {
				SQLite3.BindNull(stmt, index);
			} else if (value is int) {
				SQLite3.BindInt(stmt, index, (int)value);
			} else if (value is string) {
				SQLite3.BindText(stmt, index, (string)value, -1, NegativePointer);
			} else if (value is byte || value is ushort || value is sbyte || value is short) {
				SQLite3.BindInt(stmt, index, Convert.ToInt32(value));
			} else if (value is bool) {
				SQLite3.BindInt(stmt, index, (bool)value ? 1 : 0);
			} else if (value is uint || value is long) {
				SQLite3.BindInt64(stmt, index, Convert.ToInt64(value));
			} else if (value is float || value is double || value is decimal) {
				SQLite3.BindDouble(stmt, index, Convert.ToDouble(value));
			} else if (value is TimeSpan) {
				SQLite3.BindInt64(stmt, index, ((TimeSpan)value).Ticks);
			} else if (value is DateTime) {
				if (storeDateTimeAsTicks) {
					SQLite3.BindInt64(stmt, index, ((DateTime)value).Ticks);
				} else {
					SQLite3.BindText(stmt, index, ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"), -1, NegativePointer);
				}
			} else if (value is DateTimeOffset) {
				SQLite3.BindInt64(stmt, index, ((DateTimeOffset)value).UtcTicks);
			} else if (value.GetType().IsEnum) {
				SQLite3.BindInt64(stmt, index, Convert.ToInt64(value));
			} else if (value is byte[]) {
				SQLite3.BindBlob(stmt, index, (byte[])value, ((byte[])value).Length, NegativePointer);
			} else if (value is Guid) {
				SQLite3.BindText(stmt, index, ((Guid)value).ToString(), 72, NegativePointer);
			} else {
				throw new NotSupportedException("Cannot store type: " + value.GetType());
			}
		}

		/// <summary>The value of one column as clrType; null for a NULL cell.</summary>
		protected virtual object ReadCol(IntPtr stmt, int index, SQLite3.ColType type, Type clrType)
		{
			if (type == SQLite3.ColType.Null) {
				return null;
			}
			if (clrType == typeof(string)) {
				return SQLite3.ColumnString(stmt, index);
			} else if (clrType == typeof(int)) {
				return SQLite3.ColumnInt(stmt, index);
			} else if (clrType == typeof(bool)) {
				return SQLite3.ColumnInt(stmt, index) == 1;
			} else if (clrType == typeof(double)) {
				return SQLite3.ColumnDouble(stmt, index);
			} else if (clrType == typeof(float)) {
				return (float)SQLite3.ColumnDouble(stmt, index);
			} else if (clrType == typeof(TimeSpan)) {
				return new TimeSpan(SQLite3.ColumnInt64(stmt, index));
			} else if (clrType == typeof(DateTime)) {
				if (_conn.StoreDateTimeAsTicks) {
					return new DateTime(SQLite3.ColumnInt64(stmt, index));
				}
				return DateTime.Parse(SQLite3.ColumnString(stmt, index));
			} else if (clrType == typeof(DateTimeOffset)) {
				return new DateTimeOffset(SQLite3.ColumnInt64(stmt, index), TimeSpan.Zero);
			} else if (clrType.IsEnum) {
				return Enum.ToObject(clrType, SQLite3.ColumnInt64(stmt, index));
			} else if (clrType == typeof(long)) {
				return SQLite3.ColumnInt64(stmt, index);
			} else if (clrType == typeof(uint)) {
				return (uint)SQLite3.ColumnInt64(stmt, index);
			} else if (clrType == typeof(decimal)) {
				return (decimal)SQLite3.ColumnDouble(stmt, index);
			} else if (clrType == typeof(byte)) {
				return (byte)SQLite3.ColumnInt(stmt, index);
			} else if (clrType == typeof(ushort)) {
				return (ushort)SQLite3.ColumnInt(stmt, index);
			} else if (clrType == typeof(short)) {
				return (short)SQLite3.ColumnInt(stmt, index);
			} else if (clrType == typeof(sbyte)) {
				return (sbyte)SQLite3.ColumnInt(stmt, index);
			} else if (clrType == typeof(byte[])) {
				return SQLite3.ColumnByteArray(stmt, index);
			} else if (clrType == typeof(Guid)) {
				return new Guid(SQLite3.ColumnString(stmt, index));
			}
			throw new NotSupportedException("Don't know how to read " + clrType);
		}

		protected class Binding
		{
			public string Name { get; set; }
			public object Value { get; set; }
			public int Index { get; set; }
		}
	}
}
