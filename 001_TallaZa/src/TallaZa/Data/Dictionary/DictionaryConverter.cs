/*
 * Converts between entities and string-keyed dictionaries, using the same table mapping the SQLite
 * layer uses. CreateEntityFromDictionary first picks the concrete type, reading the
 * single-table-inheritance column when the mapping has one, then fills each mapped column from the
 * dictionary or from its declared default. CreateDictionaryFromEntity goes the other way and turns
 * each column value into a plain int or string where its type needs it.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data.SQLite;


namespace TallaZa.Data.Dictionary
{
	public class DictionaryConverter
	{
		public DictionaryConverter()
		{
		}
		
		
		public T CreateEntityFromDictionary<T>(IDictionary<string,object> dictionary)
		{
			return (T)CreateEntityFromDictionary(typeof(T),dictionary);
		}
		
		public object CreateEntityFromDictionary(Type entityType, IDictionary<string,object> dictionary)
		{
			var tableMapping = TableMappingProvider.Get(entityType,SQLite4Unity3d.CreateFlags.None);
			var mappedValueConverter = new ResponseMappedValueConverter();
			
			Type mappedType;
			if(tableMapping.STIColumn != null)
			{
				var column = tableMapping.STIColumn;
				var columnType = column.ColumnType;
				
				object val;
				// A missing discriminator leaves val null, which is still converted and looked up.
				dictionary.TryGetValue(column.Name, out val);
				val = mappedValueConverter.ConvertToMappedType(val, columnType);
				if(!tableMapping.STITypeMapping.TryGetValue(val, out mappedType))
				{
					// Unknown discriminator values fall back to the default mapping; the throw
					// below covers a mapping that has neither.
					mappedType = tableMapping.DefaultSTIMapping;
				}
				
				if(mappedType == null)
				{
					throw new InvalidOperationException(string.Format("Single inheritance mapped type for {0} not specified on {1}.", val, tableMapping.MappedType));
				}
			}
			else
			{
				mappedType = tableMapping.MappedType;
			}
			
			// The chosen type needs a parameterless constructor.
			var entity = Activator.CreateInstance(mappedType);
			for (int i = 0; i < tableMapping.Columns.Length; i++)
			{
				var column = (TableMapping.Column)(object)tableMapping.Columns[i];
				var columnType = column.ColumnType;

				object val;
				if(!dictionary.TryGetValue(column.Name, out val))
				{
					// A missing key with no default leaves val null, which is converted and
					// written like any other value.
					if(column.DefaultValueSpecified)
					{
						val = column.DefaultValue;
					}
				}
				
				val = mappedValueConverter.ConvertToMappedType(val, columnType);
				
				column.SetValue(entity, val);
			}
			return entity;
		}
		
		public Dictionary<string,object> CreateDictionaryFromEntity<T>(T entity)
			where T : IEntity
		{
			var tableMapping = TableMappingProvider.Get(entity.GetType(),SQLite4Unity3d.CreateFlags.None);
			var dictionary = new Dictionary<string,object>();
			for(int i = 0; i < tableMapping.Columns.Length; i++)
			{
				var column = tableMapping.Columns[i];
				var val = column.GetValue(entity);
				
				if(val is ProtectedInteger)
				{
					val = ((ProtectedInteger)val).Get();
				}
				else if(val is byte || val is ushort || val is sbyte || val is short)
				{
					val = Convert.ToInt32(val);
				}
				else if(val is TimeSpan)
				{
					var time = ((TimeSpan)val);
					// Hours are total hours and do not wrap at 24: 1 day 2 h 3 min 4 s becomes
					// "26:03:04".
					val = string.Format("{0:00}:{1:00}:{2:00}",(int)Math.Floor(time.TotalHours), time.Minutes, time.Seconds);
				}
				else if(val is DateTime)
				{
					var datetime = ((DateTime)val);
					// Invariant culture keeps the digits and separators fixed whatever the
					// device's locale.
					val = datetime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
				}
				else if(val != null && val.GetType().IsEnum)
				{
					// Enums are stored as their int value, like the small integer types widened
					// above.
					val = Convert.ToInt32(val);
				}
				
				dictionary[column.Name] = val;
			}
			return dictionary;
		}
	}
}
