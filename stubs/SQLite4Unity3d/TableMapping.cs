// Stand-in for the sqlite-net fork's base (SQLite4Unity3d): TableMapping, the columns of a mapped type. The project's
// TableMapping and its row views derive from it and set MappedType, TableName, Columns, PK and _autoPk themselves;
// a plain type is mapped here from its public properties as sqlite-net does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SQLite4Unity3d
{
	public class TableMapping
	{
		public Type MappedType { get; protected set; }
		public string TableName { get; protected set; }
		public Column[] Columns { get; protected set; }
		public Column PK { get; protected set; }
		public string GetByPrimaryKeySql { get; protected set; }
		public bool HasAutoIncPK { get; protected set; }

		protected Column _autoPk;
		Dictionary<string, Column> columnsByName;

		protected TableMapping()
		{
		}

		public TableMapping(Type type, CreateFlags createFlags = CreateFlags.None)
		{
			MappedType = type;
			var tableAttr = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault();
			TableName = tableAttr != null ? tableAttr.Name : MappedType.Name;

			Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.CanWrite && p.GetCustomAttributes(typeof(IgnoreAttribute), true).Length == 0)
				.Select(p => new Column(p, createFlags))
				.ToArray();
			foreach (var c in Columns) {
				if (c.IsAutoInc && c.IsPK) _autoPk = c;
				if (c.IsPK) PK = c;
			}
			HasAutoIncPK = _autoPk != null;
			GetByPrimaryKeySql = PK != null
				? string.Format("select * from \"{0}\" where \"{1}\" = ?", TableName, PK.Name)
				: string.Format("select * from \"{0}\" limit 1", TableName);
		}

		/// <summary>Columns an insert writes: all but an auto-increment key.</summary>
		public Column[] InsertColumns {
			get { return Columns.Where(c => !c.IsAutoInc).ToArray(); }
		}

		/// <summary>Columns an "insert or replace" writes: all of them, so the row keeps its key.</summary>
		public Column[] InsertOrReplaceColumns {
			get { return Columns; }
		}

		public void SetAutoIncPK(object obj, long id)
		{
			if (_autoPk != null) {
				_autoPk.SetValue(obj, Convert.ChangeType(id, _autoPk.ColumnType, null));
			}
		}

		/// <summary>The column named so, case-insensitively, or null.</summary>
		public Column FindColumn(string columnName)
		{
			var byName = columnsByName;
			if (byName == null) {
				byName = new Dictionary<string, Column>(StringComparer.OrdinalIgnoreCase);
				foreach (var c in Columns) {
					if (!byName.ContainsKey(c.Name)) byName[c.Name] = c;
				}
				columnsByName = byName;
			}
			Column col;
			byName.TryGetValue(columnName, out col);
			return col;
		}

		/// <summary>The connection's prepared insert for this table, made once per connection and "extra".</summary>
		public virtual PreparedSqlLiteInsertCommand GetInsertCommand(SQLiteConnection conn, string extra)
		{
			// Caching is left to the connection here. sqlite-net's own TableMapping keeps one
			// insert command on the mapping itself, and disposes and recreates it when extra
			// differs from the previous call's.
			return conn.GetCachedInsertCommand(this, extra);
		}

		internal PreparedSqlLiteInsertCommand CreateInsertCommand(SQLiteConnection conn, string extra)
		{
			var replacing = string.Compare(extra, "OR REPLACE", StringComparison.OrdinalIgnoreCase) == 0;
			var cols = replacing ? InsertOrReplaceColumns : InsertColumns;
			string sql;
			// The stub writes "default values" whenever no column is left to insert. sqlite-net
			// does so only when the table's single column is an auto-increment key, and otherwise
			// builds the column-list form.
			if (cols.Length == 0) {
				sql = string.Format("insert {1} into \"{0}\" default values", TableName, extra);
			} else {
				sql = string.Format("insert {3} into \"{0}\"({1}) values ({2})", TableName,
					string.Join(",", cols.Select(c => "\"" + c.Name + "\"").ToArray()),
					string.Join(",", cols.Select(c => "?").ToArray()), extra);
			}
			var cmd = new PreparedSqlLiteInsertCommand(conn);
			cmd.CommandText = sql;
			return cmd;
		}

		public class Column
		{
			readonly PropertyInfo _prop;

			public string Name { get; protected set; }
			public Type ColumnType { get; protected set; }
			public string Collation { get; protected set; }
			public bool IsAutoInc { get; protected set; }
			public bool IsAutoGuid { get; protected set; }
			public bool IsPK { get; protected set; }
			public IEnumerable<IndexedAttribute> Indices { get; protected set; }
			public bool IsNullable { get; protected set; }
			public int? MaxStringLength { get; protected set; }

			protected Column()
			{
			}

			public Column(PropertyInfo prop, CreateFlags createFlags = CreateFlags.None)
			{
				_prop = prop;
				var colAttr = (ColumnAttribute)prop.GetCustomAttributes(typeof(ColumnAttribute), true).FirstOrDefault();
				Name = colAttr == null ? prop.Name : colAttr.Name;
				ColumnType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
				Collation = Orm.Collation(prop);
				IsPK = Orm.IsPK(prop) || ((createFlags & CreateFlags.ImplicitPK) == CreateFlags.ImplicitPK
					&& string.Compare(prop.Name, Orm.ImplicitPkName, StringComparison.OrdinalIgnoreCase) == 0);
				var isAuto = Orm.IsAutoInc(prop) || (IsPK && (createFlags & CreateFlags.AutoIncPK) == CreateFlags.AutoIncPK);
				IsAutoGuid = isAuto && ColumnType == typeof(Guid);
				IsAutoInc = isAuto && !IsAutoGuid;
				Indices = Orm.GetIndices(prop);
				if (!Indices.Any() && !IsPK && (createFlags & CreateFlags.ImplicitIndex) == CreateFlags.ImplicitIndex
					&& Name.EndsWith(Orm.ImplicitIndexSuffix, StringComparison.OrdinalIgnoreCase)) {
					Indices = new[] { new IndexedAttribute() };
				}
				IsNullable = !(IsPK || Orm.IsMarkedNotNull(prop));
				MaxStringLength = Orm.MaxStringLength(prop);
			}

			public virtual string PropertyName { get { return _prop.Name; } }

			public virtual void SetValue(object obj, object val)
			{
				_prop.SetValue(obj, val, null);
			}

			public virtual object GetValue(object obj)
			{
				return _prop.GetValue(obj, null);
			}

			public virtual object[] GetCustomAttributes(Type attrType)
			{
				return _prop.GetCustomAttributes(attrType, true);
			}
		}
	}
}
