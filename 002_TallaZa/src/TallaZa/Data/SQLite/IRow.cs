namespace TallaZa.Data.SQLite
{
	/// <summary>
	/// A mapped row that also wants the names of every result column of the query that built it.
	/// </summary>
	public interface IRow
	{
		void BuildRow(string[] columnNames);
	}
}
