/*
 * Builds the column list and get-by-key SQL for a mapped type by reflecting over its properties
 * and fields. Each column reads and writes its member through delegates supplied by an accessor
 * provider. The constructor first creates the columns, then picks the primary key and
 * auto-increment key, builds the SQL, and finally looks for a single-table-inheritance column and
 * its value-to-type map. A TableAttribute on the type sets opt-in, which attribute checks run, and
 * which accessor provider is used. CreateMappingToDictionary wraps the finished mapping so rows
 * can be read into dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TallaZa.Data.SQLite
{

    public class TableMapping : SQLite4Unity3d.TableMapping
    {
        public TableMapping(Type type, SQLite4Unity3d.CreateFlags createFlags = SQLite4Unity3d.CreateFlags.None)
        {
            MappedType = type;

            // Inherited TableAttributes count as well. Without one, the table takes the type's
            // name and every default below applies.
            var tableAttr = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), true).FirstOrDefault();

            TableName = (tableAttr == null) ? MappedType.Name : tableAttr.Name;
            Columns = CreateColumns(type, tableAttr, createFlags);
            
            // If several columns are keys, the last one in column order becomes PK; _autoPk is
            // likewise the last column that is both key and auto-increment.
            foreach (var column in Columns) {
                if (column.IsAutoInc && column.IsPK) {
                    _autoPk = column;
                }
                if (column.IsPK) {
                    PK = column;
                }
            }

            HasAutoIncPK = _autoPk != null;

            if (PK != null) {
                GetByPrimaryKeySql = string.Format("select * from \"{0}\" where \"{1}\" = ?", TableName, PK.Name);
            }else{
                // People should not be calling Get/Find without a PK
                GetByPrimaryKeySql = string.Format("select * from \"{0}\" limit 1", TableName);
            }

            // Only the first column that carries SingleTableInheritance attributes is used,
            // because of the break. A repeated TargetValue overwrites the earlier type, and a
            // second IsDefault entry throws InvalidOperationException.
            foreach (TableMapping.Column column in Columns)
			{
				object[] stiAttrs;
				if(IsSTIColumn(column, out stiAttrs))
				{
					STIColumn = column;
					STITypeMapping = new Dictionary<object, Type>();
					for (int i = 0; i < stiAttrs.Length; i++)
					{
						SingleTableInheritanceAttribute stiAttr = (SingleTableInheritanceAttribute)stiAttrs[i];
						STITypeMapping[stiAttr.TargetValue] = stiAttr.InstanceType;
						if(stiAttr.IsDefault)
						{
							if(DefaultSTIMapping != null) throw new InvalidOperationException("Cannot declare multiple STI mappings as default.");
							DefaultSTIMapping = stiAttr.InstanceType;
						}
					}
					break;
				}
			}
        }

		/// <summary>
		/// These three properties stay null when no column carries a SingleTableInheritance
		/// attribute.
		/// </summary>
		public Dictionary<object, Type> STITypeMapping { get; private set; }
		public Type DefaultSTIMapping { get; private set; }
		public Column STIColumn { get; private set; }

	    protected SQLite4Unity3d.TableMapping.Column[] CreateColumns(Type type, TableAttribute tableAttr, SQLite4Unity3d.CreateFlags createFlags)
	    {
		    // With no TableAttribute the table is opt-in, so only members marked with
		    // ColumnAttribute become columns.
		    var optIn = true;
			if(tableAttr != null) optIn = tableAttr.OptIn;

		    var pis = MappedType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
		    var fis = MappedType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		    // Properties come before fields, and this order becomes the column order that the key
		    // selection in the constructor depends on.
		    var propOrFields = pis.Select(x => new PropertyOrFieldInfo(x)).Concat(fis.Select(x => new PropertyOrFieldInfo(x)));

		    IMappedFieldAccessorProvider mappedFieldAccessorProvider = null;

			// A provider type named in the TableAttribute is built with Activator.CreateInstance.
			// It therefore needs a public parameterless constructor, and it must implement
			// IMappedFieldAccessorProvider or the cast throws.
			if(tableAttr == null || tableAttr.MappedFieldAccessorProviderType == null)
		    {
			    mappedFieldAccessorProvider = new MappedFieldAccessorProvider();
		    }
		    else
		    {
			    mappedFieldAccessorProvider = (IMappedFieldAccessorProvider)Activator.CreateInstance(tableAttr.MappedFieldAccessorProviderType);
		    }

	        // Create returns null for skipped members, and those are filtered out here.
	        var cols = propOrFields.Select(fieldOrProp => Column.Create(fieldOrProp, mappedFieldAccessorProvider, tableAttr, optIn)).Where(x => x != null);
	        return cols.ToArray();
	    }

		/// <summary>
		/// Returns the column's SingleTableInheritance attributes in stiAttrs, inherited ones
		/// included, and reports whether there was at least one.
		/// </summary>
		private bool IsSTIColumn(SQLite4Unity3d.TableMapping.Column column, out object[] stiAttrs)
		{
			stiAttrs = column.GetCustomAttributes(typeof(SingleTableInheritanceAttribute));
			return stiAttrs.Length > 0;
		}

        /// <summary>
        /// Column bound to one property or field. Values move through the get and set delegates
        /// captured at construction, and attribute lookups go to the underlying member.
        /// </summary>
        public class Column : SQLite4Unity3d.TableMapping.Column
        {
            private PropertyOrFieldInfo _propOrField;
            private Func<object, object> _getFunc;
            private Action<object, object> _setFunc;

            protected Column() { }
            
            private Column(PropertyOrFieldInfo propOrField, IMappedFieldAccessorProvider mappedFieldAccessorProvider, TableAttribute tableAttr, SQLite4Unity3d.ColumnAttribute colAttr, SQLite4Unity3d.CreateFlags createFlags = SQLite4Unity3d.CreateFlags.None)
            {
                _propOrField = propOrField;
                _getFunc = mappedFieldAccessorProvider.GetGetFunc(propOrField);
                _setFunc = mappedFieldAccessorProvider.GetSetFunc(propOrField);

                // A ColumnAttribute name renames the column, while PropertyName still returns the
                // member's own name.
                Name = (colAttr == null) ? propOrField.Name : colAttr.Name;
                //If this type is Nullable<T>, then Nullable.GetUnderlyingType returns the T, otherwise it returns null, so get the actual type instead
                ColumnType = Nullable.GetUnderlyingType(propOrField.PropertyOrFieldType) ?? propOrField.PropertyOrFieldType;
                // Each attribute check below runs only when the TableAttribute enables it; with no
                // TableAttribute, none of them runs.
                if(tableAttr != null && tableAttr.CheckCollationAttribute) {
                    Collation = SQLite4Unity3d.Orm.Collation(propOrField.AsMemberInfo());
                }
                else {
                    Collation = string.Empty;
                }

                if(tableAttr != null && tableAttr.CheckPrimaryKeyAttribute) {
                    IsPK = SQLite4Unity3d.Orm.IsPK(propOrField.AsMemberInfo());
                }

                // When ImplicitPK is set, a member whose name matches Orm.ImplicitPkName (compared
                // case-insensitively) becomes a key even without an attribute.
                IsPK = IsPK ||
                       (((createFlags & SQLite4Unity3d.CreateFlags.ImplicitPK) == SQLite4Unity3d.CreateFlags.ImplicitPK) &&
                       (string.Compare(propOrField.Name, SQLite4Unity3d.Orm.ImplicitPkName, StringComparison.OrdinalIgnoreCase) == 0));

                var isAuto = false;
                if(tableAttr != null && tableAttr.CheckAutoIncrementAttribute) {
                    isAuto = SQLite4Unity3d.Orm.IsAutoInc(propOrField.AsMemberInfo());
                }

                isAuto = isAuto || (IsPK &&
                               ((createFlags & SQLite4Unity3d.CreateFlags.AutoIncPK) == SQLite4Unity3d.CreateFlags.AutoIncPK));

                IsAutoGuid = (isAuto && ColumnType == typeof(Guid));
                IsAutoInc = (isAuto && !IsAutoGuid);

                if(tableAttr != null && tableAttr.CheckIndexedAttribute) {
                    Indices = SQLite4Unity3d.Orm.GetIndices(propOrField.AsMemberInfo());
                }
                else {
                    Indices = new SQLite4Unity3d.IndexedAttribute[0];
                }

                // An implicit index is added only when all of these hold: no index was found, the
                // column is not a key, ImplicitIndex is set, and the name ends with
                // Orm.ImplicitIndexSuffix.
                if(!Indices.Any() && !IsPK &&
                ((createFlags & SQLite4Unity3d.CreateFlags.ImplicitIndex) == SQLite4Unity3d.CreateFlags.ImplicitIndex) &&
                Name.EndsWith(SQLite4Unity3d.Orm.ImplicitIndexSuffix, StringComparison.OrdinalIgnoreCase)
                ) {
                    Indices = new SQLite4Unity3d.IndexedAttribute[] { new SQLite4Unity3d.IndexedAttribute() };
                }

                IsNullable = true;
                if(tableAttr != null && tableAttr.CheckNotNullAttribute) {
                    IsNullable = !SQLite4Unity3d.Orm.IsMarkedNotNull(propOrField.AsMemberInfo());
                }

                // Key columns are never nullable, whatever the NotNull check found.
                IsNullable = IsNullable && !IsPK;

                if(tableAttr != null && tableAttr.CheckMaxStringLengthAttribute) {
                    MaxStringLength = SQLite4Unity3d.Orm.MaxStringLength(propOrField.AsMemberInfo());
                }
                else {
                    MaxStringLength = null;
                }

                // A DefaultValueAttribute on the member is kept here. TableMappingToDictionary
                // copies it and returns it for keys missing from a row dictionary.
                var defaultAttr = (DefaultValueAttribute)_propOrField.GetCustomAttributes(typeof(DefaultValueAttribute), true).FirstOrDefault();
                if (defaultAttr != null)
                {
                    DefaultValueSpecified = true;
                    DefaultValue = defaultAttr.Value;
                }
            }

            public override string PropertyName { get { return _propOrField.Name; } }

            public bool DefaultValueSpecified { get; protected set; }
            public object DefaultValue { get; protected set; }

            /// <summary>
            /// Returns null for members without a setter. An IgnoreAttribute matters only when
            /// optIn is false; when optIn is true, a ColumnAttribute is required. Example: with
            /// optIn true, a writable property without ColumnAttribute gives null and so no column.
            /// </summary>
            public static TableMapping.Column Create(PropertyOrFieldInfo propOrField, IMappedFieldAccessorProvider mappedFieldAccessorProvider, TableAttribute tableAttr, bool optIn, SQLite4Unity3d.CreateFlags createFlags = SQLite4Unity3d.CreateFlags.None)
            {
                if (!propOrField.CanWrite)
                {
                    return null;
                }

                if (!optIn) {
                    var ignoredAttribute = propOrField.GetCustomAttributes(typeof(SQLite4Unity3d.IgnoreAttribute), true);
                    if (ignoredAttribute.Length > 0)
                    {
                        return null;
                    }
                }

                var attr = (SQLite4Unity3d.ColumnAttribute)propOrField.GetCustomAttributes(typeof(SQLite4Unity3d.ColumnAttribute), true).FirstOrDefault();

                if (optIn && attr == null) {
                    return null;
                }

                return new TableMapping.Column(propOrField, mappedFieldAccessorProvider, tableAttr, attr, createFlags);
            }

            public override void SetValue(object obj, object val)
            {
                _setFunc.Invoke(obj, val);
            }
            
            public override object GetValue(object obj)
            {
                return _getFunc.Invoke(obj);
            }

            public override object[] GetCustomAttributes(Type attrType)
            {
                return _propOrField.GetCustomAttributes(attrType, true);
            }
            
        }

        /// <summary>
        /// Default provider: each read or write calls PropertyOrFieldInfo.GetValue or SetValue on
        /// the captured member.
        /// </summary>
        class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
        {
            public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrField)
            {
                return (object obj) =>
                {
                    return propOrField.GetValue(obj);
                };
            }

            public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrField)
            {
                return (object obj, object val) =>
                {
                    propOrField.SetValue(obj, val);
                };
            }
        }

        /// <summary>
        /// The dictionary mapping reuses this mapping's columns, table name and key SQL; this
        /// overload gives it a default MappedValueConverter.
        /// </summary>
        public TableMappingToDictionary CreateMappingToDictionary()
        {
            return new TableMappingToDictionary(this);
        }

        public TableMappingToDictionary CreateMappingToDictionary(IMappedValueConverter mappedValueConverter)
        {
            return new TableMappingToDictionary(this, mappedValueConverter);
        }
    }
}
