namespace TallaZa.Data.SQLite
{
	/// <summary>
	/// How a connection stores DateTime columns.
	/// </summary>
	public enum DateTimeStoreMode
	{
		/// <summary>DateTime.Ticks as an integer.</summary>
		Ticks,
		/// <summary>Text "yyyy-MM-dd HH:mm:ss".</summary>
		String,
		/// <summary>Whole seconds since 1970-01-01 09:00 (Japan time) as an integer.</summary>
		JapanTimeZoneTimeStamp,
	}
}
