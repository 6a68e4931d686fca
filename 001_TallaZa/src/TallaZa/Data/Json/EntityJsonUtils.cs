/*
 * Serializes entities to JSON with LitJson, using the SQLite table mapping of each entity's
 * runtime type. A set or sequence becomes an array, and each entity becomes an object with one
 * property per mapped column, in mapping order. Each column value is turned into a JSON scalar
 * according to its runtime type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using TallaZa.Data.SQLite;
using TallaZa.Support;

namespace TallaZa.Data.Json
{
	public static class EntityJsonUtils
	{
		public static void WriteTo( this IEntitySet entities, JsonWriter writer )
		{
			writer.WriteArrayStart();
			foreach( IEntity entity in entities )
			{
				entity.WriteTo( writer );
			}
			writer.WriteArrayEnd();
		}
		
		public static void WriteTo<T>( this IEnumerable<T> entities, JsonWriter writer ) where T : IEntity
		{
			writer.WriteArrayStart();
			foreach( var entity in entities )
			{
				entity.WriteTo( writer );
			}
			writer.WriteArrayEnd();
		}
		
		public static void WriteTo( this IEntity entity, JsonWriter writer )
		{
			var mapping = TableMappingProvider.Get( entity.GetType(), SQLite4Unity3d.CreateFlags.None );
			
			writer.WriteObjectStart();
			for( var i=0; i<mapping.Columns.Length; i++ )
			{
				var column = mapping.Columns[ i ];
				writer.WritePropertyName( column.Name );
				var value = column.GetValue( entity );
				if( value==null )
				{
					// Null columns are written as JSON null.
					writer.Write( (string)null );
				}else if( value is int )
				{
					writer.Write( (int)value );
				}else if( value is ProtectedInteger )
				{
					writer.Write( ((ProtectedInteger)value).Get() );
				}else if( value is string )
				{
					writer.Write( ( string )value );
				}else if( value is byte || value is ushort || value is sbyte || value is short )
				{
					writer.Write( Convert.ToInt32( value ) );
				}else if( value is bool )
				{
					writer.Write( (bool)value );
				}else if( value is uint || value is long )
				{
					// uint and long widen to 64-bit, while ulong has no branch and reaches the
					// NotSupportedException.
					writer.Write( Convert.ToInt64( value ) );
				}else if( value is float || value is double || value is decimal )
				{
					writer.Write( Convert.ToDouble( value ) );
				}else if( value is TimeSpan )
				{
					var timeSpan = (TimeSpan)value;
					// The hours are total hours, floored, so 1 day 2 h 3 m 4 s becomes "26:03:04".
					// Minutes and seconds are padded to two digits.
					writer.Write( string.Format( "{0:00}:{1:00}:{2:00}" , (int)Math.Floor(timeSpan.TotalHours) , timeSpan.Minutes , timeSpan.Seconds ) );
				}else if( value is DateTime )
				{
					var dateTime = (DateTime)value;
					// The invariant culture keeps the text independent of device locale, and no
					// time-zone conversion is applied.
					writer.Write( dateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) );
				}else if( value.GetType().IsEnum )
				{
					// Enums are written as their numeric value.
					writer.Write( Convert.ToInt32(value) );
				}else
				{
					throw new NotSupportedException( "Cannot convert type: " + value.GetType() );
				}
			}
			writer.WriteObjectEnd();
		}
	}
}
