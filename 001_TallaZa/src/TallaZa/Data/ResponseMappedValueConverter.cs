/*
 * Converts raw API response values into the CLR type of a mapped column, choosing the branch by
 * target type. Strings, numbers and booleans go through Convert, with numeric strings handled
 * specially for bool. DateTime accepts DateTime, integer timestamps or strings, and TimeSpan
 * accepts TimeSpan, whole seconds or parsed strings. TryReadInteger and TryReadChar are
 * cursor-based parsing helpers that advance the cursor only on success.
 */
using System;
using TallaZa.Data.SQLite;
using TallaZa.Support;

namespace TallaZa.Data
{
	public partial class ResponseMappedValueConverter : IMappedValueConverter
	{
		public object ConvertToMappedType( object value , Type mappedType )
		{
			if( value==null )
			{
				return null;
			}
			
			if( mappedType==typeof( string ) )
			{
				return Convert.ToString( value );
			}else if( mappedType==typeof( int ) )
			{
				return Convert.ToInt32( value );
			}else if( mappedType==typeof( bool ) )
			{
				int integer;
				// A numeric string such as "1" or "0" becomes true or false; Convert.ToBoolean on
				// a string accepts only "True"/"False", so "1" would otherwise throw. Any non-zero
				// number, such as "2", gives true.
				if( value is string && int.TryParse( (string)value , out integer ) )
				{
					return Convert.ToBoolean( (int)integer );
				}else
				{
					return Convert.ToBoolean( value );
				}
			}else if( mappedType==typeof (double ) )
			{
				return Convert.ToDouble( value );
			}else if( mappedType==typeof( float ) )
			{
				return Convert.ToSingle( value );
			}else if( mappedType==typeof( TimeSpan  ) )
			{
				return ConvertValueToTimeSpan( value );
			}else if( mappedType==typeof( DateTime ) )
			{
				return ConvertToDateTime( value );
			}else if( mappedType.IsEnum == true )
			{
		  		// Enums pass through int, so a value of 3 becomes member 3 even when no such
		  		// member is defined.
		  		return Enum.ToObject(mappedType, Convert.ToInt32(value));
			}else if( mappedType==typeof(long) )
			{
				return Convert.ToInt64( value );
			}else if( mappedType==typeof(ProtectedInteger) )
			{
				return new ProtectedInteger( Convert.ToInt32(value) );
			}else
			{
				throw new NotSupportedException( "Don't know how to read " + mappedType );
			}
		}
		
		public DateTime ConvertToDateTime( object value )
		{
			if( value is DateTime )
			{
				return (DateTime)value;
			}else if( value is long )
			{
				return DateTimeUtils.TimeStampToDateTime( (long)value , true );
			
			}else if( value is int || value is short )
			{
				return DateTimeUtils.TimeStampToDateTime( Convert.ToInt64( value ) , true );
			}else if( value is string )
			{
				// The all-zero date string maps to DateTime.MinValue before any parsing is tried.
				if( (string)value == "0000-00-00 00:00:00" )
				{
					return DateTime.MinValue;
				}
				
				DateTime dateTime;
				// The API's standard format is tried first, then DateTime.TryParse with the
				// current culture. If neither succeeds, a FormatException is thrown.
				if( TryParseAPIStandardDateTime(((string)value),out dateTime) || DateTime.TryParse( (string)value , out dateTime ) )
				{
					return dateTime;
				}else
				{
					throw new FormatException( "Failed to parse to DateTime: " + value );
				}
			}else
			{
				throw new ArgumentException( "Failed to convert value to DateTime from " + value , "value" );
			}
		}
		
		public static TimeSpan ConvertValueToTimeSpan( object value )
		{
			if( value is TimeSpan )
			{
				return (TimeSpan)value;
			}else if( value is int )
			{
				// Integers count as seconds: 90 gives 00:01:30.
				return new TimeSpan( 0 , 0 , (int)value );
			}else if( value is byte || value is ushort || value is sbyte || value is short || value is long )
			{
				// A long is narrowed to int first, so values beyond the int range throw
				// OverflowException.
				return new TimeSpan( 0 , 0 , Convert.ToInt32( value ) );
			}else if( value is string )
			{
				// Strings use TimeSpan.Parse, for example "01:30:00", and invalid text throws.
				return TimeSpan.Parse( (string)value );
			}else
			{
				throw new ArgumentException( "Failed to convert to TimeSpan from " + value , "value" );
			}
		}
		
		static bool TryReadInteger( string s , int n , ref int cursor , out int integer )
		{
			// It reads exactly n digits: for "1234" with n=2 and cursor 0, it gives 12 and the
			// cursor becomes 2.
			if( cursor+n > s.Length )
			{
				integer = 0;
				return false;
			}
			
			integer = 0;
			for( var i=0; i<n; ++i )
			{
				var c = s[ cursor+i ];
				if( c<'0' || c>'9' )
				{
					// On a non-digit it returns false, leaving the cursor unchanged and integer
					// holding the partial value.
					return false;
				}
				integer = integer*10 + c-'0';
			}
			cursor += n;
			return true;
		}
		
		static bool TryReadChar( string s , char c , ref int cursor )
		{
			// At the end of the string it returns false without moving the cursor.
			if( s.Length < cursor+1 )
			{
				return false;
			}
	
			if( s[ cursor ]==c )
			{
				cursor++;
				return true;
			}
			return false;
		}
	}
}
