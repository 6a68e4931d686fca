/*
 * Maps rows onto IList<object>, with positions following a given list of field names. Each source
 * column is paired with the index of its name in that list, or -1 when the name is absent. Reads
 * return the element at that index or the column's default, converted through an
 * IMappedValueConverter, and writes to absent columns are dropped. The key SQL and the insert
 * command come from the source mapping.
 */
using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TallaZa.Data.SQLite
{
    public class TableMappingToList : SQLite4Unity3d.TableMapping
    {
        public TableMappingToList(SQLite4Unity3d.TableMapping source, IList<string> fields) :
            this(source, fields, new MappedValueConverter()) { }
        
        public TableMappingToList(SQLite4Unity3d.TableMapping source, IList<string> fields, IMappedValueConverter mappedValueConverter)
        {
            SourceMapping = source;
            MappedValueConverter = mappedValueConverter;
            MappedType = typeof(IList<object>);

            TableName = source.TableName;
            Columns = CreateColumns(source.MappedType, fields, SQLite4Unity3d.CreateFlags.None);

            foreach (var column in Columns)
            {
                if (column.IsAutoInc && column.IsPK)
                {
                    _autoPk = column;
                }

                if (column.IsPK)
                {
                    PK = column;
                }
            }

            HasAutoIncPK = _autoPk != null;

            GetByPrimaryKeySql = source.GetByPrimaryKeySql;
        }

        public IMappedValueConverter MappedValueConverter { get; private set; }
        public SQLite4Unity3d.TableMapping SourceMapping { get; private set; }
        
        /// <summary>
        /// Keeps the source's column order and count; only the list index differs. Example: fields
        /// ["id", "name"] gives a column "name" index 1 and a column "score" index -1.
        /// </summary>
        protected SQLite4Unity3d.TableMapping.Column[] CreateColumns(Type type, IList<string> fields, SQLite4Unity3d.CreateFlags createFlags)
        {
            var srcCols = SourceMapping.Columns;
            var cols = new SQLite4Unity3d.TableMapping.Column[srcCols.Length];
            for (var i = 0; i < srcCols.Length; ++i)
            {
                var srcCol = srcCols[i];
                var index = FindIndex(fields, srcCol.Name);
                var col = new TableMappingToList.Column(srcCol, index, MappedValueConverter);
                cols[i] = col;
            }

            return cols;
        }

        /// <summary>
        /// Returns the first exact, case-sensitive match, or -1 when there is none, so duplicate
        /// names in fields resolve to the earliest position.
        /// </summary>
        int FindIndex(IList<string> fields, string target)
        {
            for (var i = 0; i < fields.Count; ++i)
            {
                if (fields[i] == target)
                {
                    return i;
                }
            }

            return -1;
        }

        public override PreparedSqlLiteInsertCommand GetInsertCommand(SQLite4Unity3d.SQLiteConnection conn, string extra)
        {
            return SourceMapping.GetInsertCommand(conn, extra);
        }

        public class Column : SQLite4Unity3d.TableMapping.Column
        {
            private string _propName;

            public Column(SQLite4Unity3d.TableMapping.Column source, int index, IMappedValueConverter mappedValueConverter)
            {
                MappedValueConverter = mappedValueConverter;
                Index = index;
                _propName = source.PropertyName;
                
                Name = source.Name;
                ColumnType = source.ColumnType;
                Collation = source.Collation;
                IsPK = source.IsPK;
                IsAutoGuid = source.IsAutoGuid;
                IsAutoInc = source.IsAutoInc;
                Indices = source.Indices;
                IsNullable = source.IsNullable;
                MaxStringLength = source.MaxStringLength;
                
                // The default value is read from the source column's attributes, so the source
                // must support GetCustomAttributes. Columns of TableMappingToDictionary and of
                // this class throw NotSupportedException there.
                var defaultAttr = (DefaultValueAttribute)source.GetCustomAttributes(typeof(DefaultValueAttribute)).FirstOrDefault();
                if (defaultAttr != null)
                {
                    DefaultValueSpecified = true;
                    DefaultValue = defaultAttr.Value;
                }
            }

            /// <summary>
            /// Position of this column in each row list, or -1 when the column is not in the field
            /// list.
            /// </summary>
            public int Index { get; private set; }
            public override string PropertyName { get { return _propName; } }
            public IMappedValueConverter MappedValueConverter { get; private set; }
            public bool DefaultValueSpecified { get; private set; }
            public object DefaultValue { get; private set; }

            /// <summary>
            /// Absent columns ignore writes. The indexer replaces an existing element and does not
            /// append, so the list must already hold at least Index + 1 elements.
            /// </summary>
            public override void SetValue(object obj, object val)
            {
                if (Index == -1)
                {
                    return;
                }

                ((IList<object>)obj)[Index] = val;
            }
            
            /// <summary>
            /// For an absent column the value is DefaultValue if one was specified, otherwise null;
            /// a present column reads its element directly. Either way the converter checks the
            /// type, so null passes and a mismatched type throws.
            /// </summary>
            public override object GetValue(object obj)
            {
                object v;
                if (Index == -1)
                {
                    if (DefaultValueSpecified)
                    {
                        v = DefaultValue;
                    }
                    else
                    {
                        v = null;
                    }
                }
                else
                {
                    v = ((IList<object>)obj)[Index];
                }
                
                return MappedValueConverter.ConvertToMappedType(v, ColumnType);
            }

            public override object[] GetCustomAttributes(Type attrType)
            {
                throw new NotSupportedException();
            }
        }
    }
}
