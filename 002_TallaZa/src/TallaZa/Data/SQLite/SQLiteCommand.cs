using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using TallaZa.Support;

namespace TallaZa.Data.SQLite
{
	/// <summary>
	/// Column information of a table.
	/// </summary>
	public class ColumnInfo
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[Column("name")]
		public string Name {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		[Column("type")]
		public string Type {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ColumnInfo"/> not null.
		/// </summary>
		/// <value><c>true</c> if not null; otherwise, <c>false</c>.</value>
		[Column ("notnull")]
		public bool NotNull {
			get;
			set;
		}
	}

	/// <summary>
	/// SQLite command.
	/// </summary>
	public class SQLiteCommand : SQLite4Unity3d.SQLiteCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SQLiteCommand"/> class.
		/// </summary>
		/// <param name="conn">Conn.</param>
		public SQLiteCommand (SQLiteConnection conn) : base (conn)
		{
		}

		/// <summary>
		/// Execute SQL query that returns a each row of sequence  as your defined mapped object.
		/// </summary>
		public override IEnumerable<T> ExecuteDeferredQuery<T> (SQLite4Unity3d.TableMapping _map)
		{
			// The mapping must be this layer's TableMapping; a plain library mapping fails the
			// cast.
			var map = (TableMapping)_map;
			var stmt = Prepare ();
			try {
				// Column lookups are resolved once per statement, then reused for every row.
				var cols = new TableMapping.Column[SQLite3.ColumnCount (stmt)];
				string[] columnNames = new string[cols.Length];

				// Create all columns.
				for (int i = 0; i < cols.Length; i++) {
					var colName = SQLite3.ColumnName16 (stmt, i);
					// A result column with no mapped member gives null and is skipped when filling
					// rows.
					cols [i] = (TableMapping.Column)map.FindColumn (colName);
					columnNames [i] = colName;
				}

				// Fetch a next row.
				while (SQLite3.Step (stmt) == SQLite3.Result.Row) {
					// The mapped type (or the row's single-table-inheritance type) needs a
					// parameterless constructor, public or not.
					var obj = Activator.CreateInstance (InstanceType (map, stmt, cols), true);
					for (int i = 0; i < cols.Length; i++) {
						if (cols [i] == null) {
							continue;
						}
						var colType = SQLite3.ColumnType (stmt, i);
						var val = ReadCol (stmt, i, colType, cols [i].ColumnType);
						
						cols [i].SetValue (obj, val);
					}

					var res = obj as IRow;
					if (res != null) {
						// Rows that implement IRow also receive every result column name, mapped
						// or not.
						res.BuildRow (columnNames);
					}
					OnInstanceCreated (obj);
					yield return (T)obj;
				}
			} finally {
				// Runs when enumeration ends or is abandoned, so the statement is released even if
				// the caller stops early.
				SQLite3.Finalize (stmt);
			}
		}
		
		/// <summary>
		/// Converts to query to dictionary.
		/// </summary>
		/// <returns>The query to dictionary.</returns>
		public virtual List<Dictionary<string, object>> ExecuteQueryToDictionary ()
		{
			// Materialises every row at once; use the deferred form for large results.
			return ExecuteDeferredQueryToDictionary ().ToList ();
		}

		/// <summary>
		/// Converts to query to dictionary.
		/// </summary>
		/// <returns>The query to dictionary.</returns>
		public virtual IEnumerable<Dictionary<string, object>> ExecuteDeferredQueryToDictionary ()
		{
			var stmt = Prepare ();
			try {
				while (SQLite3.Step (stmt) == SQLite3.Result.Row) {
					var row = new Dictionary<string, object> ();
					// Column count and names are read per row, and the CLR type comes from each
					// cell's SQLite storage type, so types may differ between rows.
					var count = SQLite3.ColumnCount (stmt);
					for (int columnIndex = 0; columnIndex < count; columnIndex++) {
						string columnName = SQLite3.ColumnName16 (stmt, columnIndex);
						var colType = SQLite3.ColumnType (stmt, columnIndex);
						Type clrType = SQLite3Helper.MapColType (colType);
						
						var val = ReadCol (stmt, columnIndex, colType, clrType);
						row [columnName] = val;
					}
					yield return row;
				}
			} finally {
				SQLite3.Finalize (stmt); 
			}
		}

		/// <summary>
		/// Binds the data with statement(with command).
		/// </summary>
		/// <param name="stmt">Stmt.</param>
		protected override void BindAll (IntPtr stmt)
		{			
			// Defaulting to 1 because of how sqlite works
			int nextIdx = 1;
			foreach (var b in _bindings) {
				// Named parameters take the index SQLite reports; unnamed ones are numbered in
				// binding order.
				if (b.Name != null) {
					b.Index = SQLite3.BindParameterIndex (stmt, b.Name);
				} else {
					b.Index = nextIdx++;
				}
				
				BindParameter (stmt, b.Index, b.Value, ((SQLiteConnection)_conn).DateTimeStoreMode);
			}
		}

		/// <summary>
		/// Binds the parameter.
		/// </summary>
		/// <param name="stmt">Stmt.</param>
		/// <param name="index">Index.</param>
		/// <param name="value">Value.</param>
		/// <param name="dateTimeStoreMode">date time store mode.</param>
		internal static void BindParameter (IntPtr stmt, int index, object value, DateTimeStoreMode dateTimeStoreMode)
		{
			if (value is ProtectedInteger) {
				SQLite3.BindInt (stmt, index, ((ProtectedInteger)value).Get ());
			} else if (value is DateTime) {
				switch (dateTimeStoreMode) {
				case DateTimeStoreMode.Ticks:
					SQLite3.BindInt64 (stmt, index, ((DateTime)value).Ticks);
					break;
				// Stored as a timestamp integer converted with the Japan time zone flag set.
				case DateTimeStoreMode.JapanTimeZoneTimeStamp:
					SQLite3.BindInt64 (stmt, index, DateTimeUtils.ToTimeStamp ((DateTime)value, true));
					break;
				case DateTimeStoreMode.String:
					// Text form keeps only whole seconds; fractions are lost.
					SQLite3.BindText (stmt, index, ((DateTime)value).ToString ("yyyy-MM-dd HH:mm:ss"), -1, NegativePointer);
					break;
				default:
					throw new NotSupportedException ("Unknown DateTimeStoreMode: " + dateTimeStoreMode);
				}
			} else if (value is TimeSpan) {
				// Stored as whole seconds; 90.7 s becomes 90 and spans beyond the int range
				// overflow.
				SQLite3.BindInt (stmt, index, (int)((TimeSpan)value).TotalSeconds);
			} else {
				// Other types go to the library binder, which only needs to know whether dates are
				// ticks.
				BindParameter (stmt, index, value, dateTimeStoreMode == DateTimeStoreMode.Ticks);
			}
		}

		/// <summary>
		/// The class of the row: the one its single-table-inheritance column's value names, else the mapping's default
		/// one, else the mapped type.
		/// </summary>
		Type InstanceType (TableMapping map, IntPtr stmt, TableMapping.Column[] cols)
		{
			if (map.STIColumn == null) {
				return map.MappedType;
			}
			int index = Array.IndexOf (cols, map.STIColumn);
			Type type;
			if (index >= 0 && map.STITypeMapping.TryGetValue (ReadCol (stmt, index, SQLite3.ColumnType (stmt, index), map.STIColumn.ColumnType) ?? DBNull.Value, out type)) {
				return type;
			}
			return map.DefaultSTIMapping ?? map.MappedType;
		}

		/// <summary>
		/// Reads the col.
		/// </summary>
		/// <returns>The col.</returns>
		/// <param name="stmt">Stmt.</param>
		/// <param name="index">Index.</param>
		/// <param name="type">Type.</param>
		/// <param name="clrType">col Type.</param>
		protected override object ReadCol (IntPtr stmt, int index, SQLite3.ColType type, Type clrType)
		{
			// NULL cells skip the custom conversions and go to the library reader.
			if (type != SQLite3.ColType.Null) {
				if (clrType == typeof(ProtectedInteger)) {
					return new ProtectedInteger (SQLite3.ColumnInt (stmt, index));
				} else if (clrType == typeof(DateTime)) {
					// Reading uses the connection's mode, so data written under another mode is
					// misread.
					var storeDateTimeMode = ((SQLiteConnection)_conn).DateTimeStoreMode;
					switch (storeDateTimeMode) {
					case DateTimeStoreMode.Ticks:
						return new DateTime (SQLite3.ColumnInt64 (stmt, index));
					case DateTimeStoreMode.JapanTimeZoneTimeStamp:
						return DateTimeUtils.TimeStampToDateTime (SQLite3.ColumnInt64 (stmt, index), true);
					case DateTimeStoreMode.String:
						var text = SQLite3.ColumnString (stmt, index);
						// Parses with the current culture's rules.
						return DateTime.Parse (text);
					default:
						throw new NotSupportedException ("Unknown DateTimeStoreMode: " + storeDateTimeMode);
					}
				} else if (clrType == typeof(TimeSpan)) {
					return new TimeSpan (0, 0, SQLite3.ColumnInt (stmt, index));
				}
			}
			return base.ReadCol (stmt, index, type, clrType);
		}
	}
}
