using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;
using TallaZa.Support;

namespace TallaZa.Data.SQLite
{
	/// <summary>
	/// SQLite connection.
	/// </summary>
	public class SQLiteConnection : SQLite4Unity3d.SQLiteConnection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SQLiteConnection"/> class.
		/// </summary>
		/// <param name="databasePath">Database path.</param>
		public SQLiteConnection (string databasePath, DateTimeStoreMode dateTimeStoreMode = DateTimeStoreMode.JapanTimeZoneTimeStamp)
			: base (databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false)
		{
			// Defaults to Japan time zone timestamps unless another mode is given.
			DateTimeStoreMode = dateTimeStoreMode;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SQLiteConnection"/> class.
		/// </summary>
		/// <param name="databasePath">Database path.</param>
		/// <param name="openFlags">Open flags.</param>
		public SQLiteConnection (string databasePath, SQLiteOpenFlags openFlags, DateTimeStoreMode dateTimeStoreMode = DateTimeStoreMode.JapanTimeZoneTimeStamp)
			: base (databasePath, openFlags, false)
		{
			DateTimeStoreMode = dateTimeStoreMode;
		}

		/// <summary>
		/// Gets the datetime store mode.
		/// </summary>
		/// <value>The date time store mode.</value>
		public DateTimeStoreMode DateTimeStoreMode {
			get;
			private set;
		}
		
		/// <summary>
		/// Save store date time as ticks
		/// </summary>
		public override bool StoreDateTimeAsTicks {
			get {
				return DateTimeStoreMode == DateTimeStoreMode.Ticks;
			}
			// Any assignment, even false, switches the mode to Ticks.
			protected set {
				DateTimeStoreMode = DateTimeStoreMode.Ticks;
			}
		}

		/// <summary>
		/// Save save store date time as seconds.
		/// </summary>
		public override bool StoreDateTimeAsInteger {
			get {
				// Ticks and timestamps are integer columns; only String mode stores text.
				return (DateTimeStoreMode == DateTimeStoreMode.Ticks) || (DateTimeStoreMode == DateTimeStoreMode.JapanTimeZoneTimeStamp);
			}
		}

		/// <summary>
		/// Create new <see cref="SQLiteCommand"/> class.
		/// </summary>
		/// <returns>The command.</returns>
		protected override SQLite4Unity3d.SQLiteCommand NewCommand ()
		{
			return new SQLiteCommand (this);
		}

		/// <summary>
		/// Create new <see cref="TableMapping"/> class.
		/// </summary>
		/// <returns>The table mapping.</returns>
		/// <param name="type">Type.</param>
		/// <param name="createFlags">Create flags.</param>
		protected override SQLite4Unity3d.TableMapping NewTableMapping (Type type, CreateFlags createFlags)
		{
			return TableMappingProvider.Get (type, createFlags);
		}

		/// <summary>
		/// Executes a "insert all (Collection-Object)" statement on the given type <see cref="Type"/> and query. And inserts into the database
		/// </summary> 
		/// <param name="objects"> collection.</param>
		/// <param name="objType">Object type.</param>
		/// <param name="mappedValueConverter">mapped value converter.</param>
		/// <param name="runInTransaction">If set to <c>true</c> run in transaction.</param>
		public int InsertAllFromDictionary(IEnumerable<IDictionary<string, object>> objects, Type objType, IMappedValueConverter mappedValueConverter, bool runInTransaction = true)
		{
			// Cast fails unless GetMapping returned this layer's TableMapping, which
			// NewTableMapping ensures.
			var map = (TableMapping)GetMapping (objType);
			var tm = new TableMappingToDictionary (map, mappedValueConverter);
			int c = 0;
			// In a transaction, a failing row rolls back the whole batch; without one, earlier
			// rows stay.
			if (runInTransaction) {
				RunInTransaction (() => {
					foreach (var obj in objects) {
						// Returns the sum of rows each insert reports, not the number of input
						// items.
						c += Insert (obj, string.Empty, tm);
					}
				});
			} else {
				foreach (var obj in objects) {
					c += Insert (obj, string.Empty, tm);
				}
			}
			return c;
		}

		/// <summary>
		/// Executes a "insert all (Collection-Object)" statement on the given type <see cref="Type"/> and query. And inserts into the database
		/// </summary> 
		/// <param name="fields">values of IList.</param>
		/// <param name="objects">collection.</param>
		/// <param name="objType">Object type.</param>
		/// <param name="mappedValueConverter">mapped value converter.</param>
		/// <param name="runInTransaction">If set to <c>true</c> run in transaction.</param>
		public int InsertAllFromList(IList<string> fields, IEnumerable<IList<object>> objects, Type objType, IMappedValueConverter mappedValueConverter, bool runInTransaction = true)
		{
			var map = GetMapping (objType);
			// fields gives the column name for each position in every row list.
			var tm = new TableMappingToList (map, fields, mappedValueConverter);
			int c = 0;
			if (runInTransaction) {
				RunInTransaction (() => {
					foreach (var obj in objects) {
						c += Insert (obj, string.Empty, tm);
					}
				});
			} else {
				foreach (var obj in objects) {
					c += Insert (obj, string.Empty, tm);
				}
			}
			return c;
		}

		/// <summary>
		/// Assigns the auto guid primary key.
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="map">Map.</param>
		protected override void AssignAutoGuidPrimaryKey (object obj, SQLite4Unity3d.TableMapping map)
		{
			var type = map.MappedType;

			// Only auto-GUID primary keys are filled, and only when still Guid.Empty.
			if (map.PK != null && map.PK.IsAutoGuid) {
				// Checks both a property and a field with the key's name, so either member form
				// works.
				PropertyInfo prop = type.GetProperty (map.PK.PropertyName, BindingFlags.Public 
				                                      | BindingFlags.NonPublic | BindingFlags.Instance);
				if (prop != null) {
					// Throws if the getter returns null, as a nullable Guid left unset would.
					if (prop.GetGetMethod ().Invoke (obj, null).Equals (Guid.Empty)) {
						prop.SetValue (obj, Guid.NewGuid (), null);
					}
				}
				
				FieldInfo field = type.GetField (map.PK.PropertyName, BindingFlags.Public 
				                                 | BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null) {
					if (field.GetValue (obj).Equals (Guid.Empty)) {
						field.SetValue (obj, Guid.NewGuid ());
					}
				}
			}

		}

		/// <summary>
		/// Get the mapping table data.
		/// </summary>
		/// <returns>The mapping to dictionary.</returns>
		/// <param name="entityType">Entity type.</param>
		/// <param name="mappedValueConverter">Mapped value converter.</param>
		/// <param name="createFlags">Create flags.</param>
		public TableMappingToDictionary GetMappingToDictionary (Type entityType, IMappedValueConverter mappedValueConverter, CreateFlags createFlags = CreateFlags.None)
		{
			var map = (TableMapping)GetMapping (entityType, createFlags);
			return new TableMappingToDictionary (map, mappedValueConverter);
		}

		/// <summary>
		/// Binds the parameter with index and value and data store mode.
		/// </summary>
		/// <param name="stmt">Stmt.</param>
		/// <param name="index">Index.</param>
		/// <param name="value">Value.</param>
		internal override void BindParameter (IntPtr stmt, int index, object value)
		{
			SQLiteCommand.BindParameter (stmt, index, value, DateTimeStoreMode);
		}

		/// <summary>
		/// Runs in transaction.
		/// </summary>
		/// <param name="condition">If set to <c>true</c> condition.</param>
		/// <param name="action">Action.</param>
		public void RunInTransactionIf (bool condition, Action action)
		{
			if (condition) {
				this.RunInTransaction (action);
			} else {
				action.Invoke ();
			}
		}

		/// <summary>
		/// Fetchs table names.
		/// </summary>
		/// <returns>The table names.</returns>
		public string[] FetchTableNames ()
		{
			return Table<SqliteMaster>()
				.Select(x => x.Name)
				.ToArray();
		}

		/// <summary>
		/// Deletes all tuples from table.
		/// </summary>
		/// <returns>The all.</returns>
		/// <param name="tableName">Table name.</param>
		public int DeleteAll(string tableName)
		{
			// Doubling quotes keeps a table name with a quote inside the quoted identifier.
			string query = string.Format("delete from \"{0}\"", tableName == null ? null : tableName.Replace("\"", "\"\""));
			return Execute(query);
		}

		/// <summary>
		/// Converts to query to dictionary.
		/// </summary>
		/// <returns>The query to dictionary.</returns>
		/// <param name="query">Query.</param>
		/// <param name="args">Arguments.</param>
		public List<Dictionary<string, object>> QueryToDictionary (string query, params object[] args)
		{
			// Cast holds because NewCommand always builds this layer's SQLiteCommand.
			SQLiteCommand cmd = (SQLiteCommand)CreateCommand (query, args);
			return cmd.ExecuteQueryToDictionary ();
		}

		/// <summary>
		/// Converts to query to dictionary.
		/// </summary>
		/// <returns>The query to dictionary.</returns>
		/// <param name="query">Query.</param>
		/// <param name="args">Arguments.</param>
		public IEnumerable<Dictionary<string, object>> DeferredQueryToDictionary (string query, params object[] args)
		{
			SQLiteCommand cmd = (SQLiteCommand)CreateCommand (query, args);
			// The statement stays open until the returned sequence is fully enumerated or
			// disposed.
			return cmd.ExecuteDeferredQueryToDictionary ();
		}

		/// <summary>
		/// Tables the exists. Check what table exists in database.
		/// </summary>
		/// <returns><c>true</c>, if exists was tabled, <c>false</c> otherwise.</returns>
		public bool TableExists<T> ()
		{
			var map = GetMapping<T>();
			// Checks sqlite_master by name only, so an index or view with that name also counts.
			return Table<SqliteMaster>()
				.Where(x => x.Name == map.TableName)
				.Any();
		}

		/// <summary>
		/// Sets the journal mode.
		/// </summary>
		/// <param name="mode">Mode.</param>
		public void SetJournalMode (string mode)
		{
			if (string.IsNullOrEmpty (mode) || !mode.All (char.IsLetter)) {
				throw new ArgumentException ("Invalid journal mode: " + mode, "mode");
			}
			var q = "PRAGMA journal_mode = " + mode;
			ExecuteScalar<string> (q);
		}

		/// <summary>
		/// Convert the Value to Mapped Type
		/// </summary> 
		/// <returns>Mapped Value as mapped type</returns>
		/// <param name="value">Value: have to convert object.</param>
		/// <param name="mappedType">Mapped Type.</param>
		private static object ToMappedValue(object value, Type mappedType)
		{
			if (value == null) {
				return null;
			} else if (mappedType == typeof(string)) {
				return Convert.ToString(value);
			} else if (mappedType == typeof(int)) {
				return Convert.ToInt32(value);
			} else if (mappedType == typeof(bool)) {
				return Convert.ToBoolean(value);
			} else if (mappedType == typeof(double)) {
				return Convert.ToDouble(value);
			} else if (mappedType == typeof(float)) {
				return Convert.ToSingle(value);
			} else if (mappedType == typeof(TimeSpan) ) {
				if (value is TimeSpan) { // Just Plain Return
					return (TimeSpan)value;
				} else if(value is int) { // C#: int
					// Integers are taken as seconds: 90 becomes 00:01:30.
					return new TimeSpan(0, 0, (int)value);
				} else if (value is byte || value is ushort || value is sbyte || value is short || value is long) {
					// long values outside the int range throw on conversion.
					return new TimeSpan(0, 0, Convert.ToInt32(value));
				} else if (value is string) { // String
					return TimeSpan.Parse((string)value);
				} else {
					throw new NotSupportedException("Failed to convert value " + value.GetType() + " to TimeSpan");
				}
			} else if (mappedType == typeof(DateTime) ) {
				if (value is DateTime) {
					return (DateTime)value;
				} else if (value is long) {
					// Integers are read as timestamps under the Japan time zone flag, the same as
					// that store mode.
					return DateTimeUtils.TimeStampToDateTime((long)value, true);
				} else if (value is int || value is short) {
					var seconds = Convert.ToInt64(value);
					return DateTimeUtils.TimeStampToDateTime(seconds, true);
				} else if (value is string) {
					return DateTime.Parse((string)value);
				} else {
					throw new ArgumentException("Failed to convert value" + value.GetType() + "to DateTime", "value");
				}
			} else if (mappedType.IsEnum) {
				// Enums are returned as int, not as the enum type.
				return Convert.ToInt32(value);
			} else if (mappedType == typeof(long)) {
				return Convert.ToInt64(value);
			} else if (mappedType == typeof(ProtectedInteger)) {
				return new ProtectedInteger (Convert.ToInt32 (value));
			}
			else {
				throw new NotSupportedException("Don't know how to " + "read " + mappedType);
			}

		}
	}

	/// <summary>
	/// Extends PrimaryKey.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
	public class PrimaryKeyAttribute : SQLite4Unity3d.PrimaryKeyAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PrimaryKeyAttribute"/> class.
		/// </summary>
		public PrimaryKeyAttribute ()
			: base ()
		{
		}
	}
	
	/// <summary>
	/// Extends AutoIncrement.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
	public class AutoIncrementAttribute : SQLite4Unity3d.AutoIncrementAttribute
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="AutoIncrementAttribute"/> class.
		/// </summary>
		public AutoIncrementAttribute ()
		{
		}
	}

	/// <summary>
	/// Extends Indexed
	/// </summary>
	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
	public class IndexedAttribute: SQLite4Unity3d.IndexedAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IndexedAttribute"/> class.
		/// </summary>
		public IndexedAttribute()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IndexedAttribute"/> class
		/// with the name of the index and its order.
		/// </summary>
		/// <param name="name">Name of the index.</param>
		/// <param name="order">The order of the column in the index. This must be an increasing sequence starting from 0.</param>
		public IndexedAttribute(string name, int order) : base(name, order)
		{
		}
	}

	/// <summary>
	/// Extends Ignore.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
	public class IgnoreAttribute : SQLite4Unity3d.IgnoreAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IgnoreAttribute"/> class.
		/// </summary>
		public IgnoreAttribute()
		{
		}
	}

	/// <summary>
	/// Extends Unique.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
	public class UniqueAttribute : SQLite4Unity3d.UniqueAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UniqueAttribute"/> class.
		/// </summary>
		public UniqueAttribute()
		{
		}

		/// <summary>
		/// Gets or sets a value indicating whether this
		/// <see cref="UniqueAttribute"/> unique.
		/// </summary>
		/// <value><c>true</c> if unique; otherwise, <c>false</c>.</value>
		public override bool Unique {
			// Always reports unique; assignments are ignored.
			get { return true; }
			set { }
		}
	}

	/// <summary>
	/// Extends MaxLength.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
	public class MaxLengthAttribute : SQLite4Unity3d.MaxLengthAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MaxLengthAttribute"/> class.
		/// </summary>
		public MaxLengthAttribute (int length) : base(length)
		{
		}
	}

	/// <summary>
	/// Extends Collation.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
	public class CollationAttribute : SQLite4Unity3d.CollationAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CollationAttribute"/> class.
		/// </summary>
		public CollationAttribute (string collation) : base(collation)
		{
		}
	}

	/// <summary>
	/// Extends NotNull.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
	public class NotNullAttribute : SQLite4Unity3d.NotNullAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NotNullAttribute"/> class.
		/// </summary>
		public NotNullAttribute()
		{
		}
	}

	/// <summary>
	/// SQLite3 master.
	/// </summary>
	[Table ("sqlite_master")]
	public class SqliteMaster
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SqliteMaster"/> class.
		/// </summary>
		public SqliteMaster ()
		{
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[Column ("name")]
		public string Name {
			get;
			set;
		}
	}
}
