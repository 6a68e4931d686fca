#pragma warning disable 1591

/// <summary>
/// There is no description for this table in the database.
/// </summary>
[global::TallaZa.Data.TableAttribute("save_data_version", OptIn=true)]
public class SaveDataVersion
{
	#region Abstract properties

	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("id")]
	public int Id { get; set; }
	/// <summary>
	/// There is no description for this column in the database.
	/// </summary>
	[global::TallaZa.Data.ColumnAttribute("version")]
	public string Version { get; set; }

	#endregion
}
#pragma warning restore 1591
