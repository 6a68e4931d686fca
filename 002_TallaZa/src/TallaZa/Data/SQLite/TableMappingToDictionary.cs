/*
 * Reuses a finished TableMapping so that rows map to Dictionary<string, object>, keyed by column
 * name, instead of to instances of the mapped type. Columns are copied from the source mapping,
 * and reads convert each value through an IMappedValueConverter. The key SQL and the insert
 * command both come from the source.
 */
using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TallaZa.Data.SQLite
{
    public class TableMappingToDictionary : SQLite4Unity3d.TableMapping
    {
        public TableMappingToDictionary(TallaZa.Data.SQLite.TableMapping source)
            : this(source, new MappedValueConverter())
        {
        }

        public TableMappingToDictionary(TallaZa.Data.SQLite.TableMapping source, IMappedValueConverter mappedValueConverter)
        {
            // SourceMapping and MappedValueConverter must be set before CreateColumns runs,
            // because it reads both of them.
            SourceMapping = source;
            MappedValueConverter = mappedValueConverter;
            MappedType = typeof(Dictionary<string, object>);

            TableName = source.TableName;
            Columns = CreateColumns(source.MappedType, CreateFlags.None);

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
        public TallaZa.Data.SQLite.TableMapping SourceMapping { get; private set; }
        
        /// <summary>
        /// type and createFlags are not used here. One wrapper is built per source column, in the
        /// same order, so the key chosen in the constructor matches the source's.
        /// </summary>
        protected TableMapping.Column[] CreateColumns(Type type, SQLite4Unity3d.CreateFlags createFlags)
        {
            var cols = SourceMapping.Columns.Select(x => new TallaZa.Data.SQLite.TableMappingToDictionary.Column((TableMapping.Column)x, this.MappedValueConverter)).Cast<TableMapping.Column>();
            return cols.ToArray();
        }

        public override PreparedSqlLiteInsertCommand GetInsertCommand(SQLite4Unity3d.SQLiteConnection conn, string extra)
        {
            return SourceMapping.GetInsertCommand(conn, extra);
        }

        /// <summary>
        /// Copies every column setting from the source column, default value included, and uses
        /// Name as the dictionary key.
        /// </summary>
        public class Column : TableMapping.Column
        {
            private string _propName;

            public Column(TableMapping.Column source, IMappedValueConverter mappedValueConverter)
            {
                MappedValueConverter = mappedValueConverter;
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
                DefaultValueSpecified = source.DefaultValueSpecified;
                DefaultValue = source.DefaultValue;
            }

            public override string PropertyName { get { return _propName; } }
            public IMappedValueConverter MappedValueConverter { get; private set; }

            public override void SetValue(object obj, object val)
            {
                ((Dictionary<string, object>)obj)[Name] = val;
            }

            /// <summary>
            /// A missing key yields DefaultValue when one was specified; otherwise v stays null
            /// from TryGetValue. Either result then goes through the converter. Example: with the
            /// default converter, a row lacking a key whose int column has DefaultValue 0 returns
            /// 0. A long stored for an int column throws NotSupportedException.
            /// </summary>
            public override object GetValue(object obj)
            {
                object v;
                if (!((Dictionary<string, object>)obj).TryGetValue(Name, out v) && DefaultValueSpecified)
                {
                    v = DefaultValue;
                }
                
                return MappedValueConverter.ConvertToMappedType(v, ColumnType);
            }

            /// <summary>
            /// Attribute lookups are unavailable on these columns, so code that reads attributes
            /// through a column, such as TableMappingToList's constructor, cannot use them as a
            /// source.
            /// </summary>
            public override object[] GetCustomAttributes(Type attrType)
            {
                throw new NotSupportedException();
            }
        }
    }
}
