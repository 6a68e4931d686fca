/*
 * Converts between DateTime and whole seconds counted from a base time, 09:00 or midnight
 * depending on the flag; DateTime.Kind is ignored. Example: 1.5 seconds before the base gives -1,
 * since integer division truncates.
 */
using System;

namespace TallaZa.Support
{
	public static class DateTimeUtils
	{	
		public static long ToTimeStamp(this DateTime dateTime, bool useJapanTimeZoneBaseTime = true)
		{
			return (dateTime.Ticks - GetTimeStampBaseTime(useJapanTimeZoneBaseTime).Ticks) / 10000000;
		}

		public static DateTime TimeStampToDateTime(long timeStamp, bool useJapanTimeZoneBaseTime = true)
		{
			return new DateTime(GetTimeStampBaseTime(useJapanTimeZoneBaseTime).Ticks + (timeStamp * 10000000));
		}

		public static DateTime GetTimeStampBaseTime(bool useJapanTimeZone = true)
		{
			if(useJapanTimeZone)
			{
				return new DateTime(1970, 1, 1, 9, 0, 0, 0);
			}

			return new DateTime(1970, 1, 1, 0, 0, 0, 0);
		}

	}
}
