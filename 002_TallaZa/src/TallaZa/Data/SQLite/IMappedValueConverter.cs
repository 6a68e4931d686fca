using System;

namespace TallaZa.Data.SQLite
{
	/// <summary>
	/// Turns a raw value of a row view (a dictionary or a list from the server) into the column's mapped type.
	/// </summary>
	public interface IMappedValueConverter
	{
		object ConvertToMappedType(object obj, Type mappedType);
	}
}
