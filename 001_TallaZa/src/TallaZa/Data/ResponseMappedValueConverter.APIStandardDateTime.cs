/*
 * Parses the API's fixed "yyyy-MM-dd HH:mm:ss" text one field at a time and range-checks the parts
 * before it builds a DateTime.
 */
using System;

namespace TallaZa.Data
{
	public partial class ResponseMappedValueConverter
	{
		/// <summary>
		/// Reads the API's date-time form "yyyy-MM-dd HH:mm:ss" exactly, e.g. "2015-03-01 12:00:05"; anything else,
		/// or an impossible date, gives false.
		/// </summary>
		public static bool TryParseAPIStandardDateTime( string s , out DateTime dateTime )
		{
			dateTime = default( DateTime );
			if( s==null || s.Length!=19 )
			{
				return false;
			}

			int cursor = 0;
			int year, month, day, hour, minute, second;
			// Each reader moves cursor past what it took, and && stops at the first failure, which
			// leaves dateTime at its default.
			if( !( TryReadInteger( s , 4 , ref cursor , out year ) && TryReadChar( s , '-' , ref cursor )
				&& TryReadInteger( s , 2 , ref cursor , out month ) && TryReadChar( s , '-' , ref cursor )
				&& TryReadInteger( s , 2 , ref cursor , out day ) && TryReadChar( s , ' ' , ref cursor )
				&& TryReadInteger( s , 2 , ref cursor , out hour ) && TryReadChar( s , ':' , ref cursor )
				&& TryReadInteger( s , 2 , ref cursor , out minute ) && TryReadChar( s , ':' , ref cursor )
				&& TryReadInteger( s , 2 , ref cursor , out second ) ) )
			{
				return false;
			}

			// DaysInMonth runs only after the month has passed its checks, since it throws for
			// months outside 1 to 12. A February 29 in a year that isn't a leap year fails here
			// because that February has 28 days.
			if( year<1 || month<1 || month>12 || day<1 || day>DateTime.DaysInMonth( year , month ) || hour>23 || minute>59 || second>59 )
			{
				return false;
			}
			// The result has DateTimeKind.Unspecified.
			dateTime = new DateTime( year , month , day , hour , minute , second );
			return true;
		}
	}
}
