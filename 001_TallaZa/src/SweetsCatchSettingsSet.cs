using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using UniLinq;

/// <summary>
/// Settings table that is expected to hold one row.
/// </summary>
public class SweetsCatchSettingsSet : DbEntitySet<GameContext, SweetsCatchSettings>
{

	public SweetsCatchSettingsSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public SweetsCatchSettingsSet(GameContext context, IEnumerable<SweetsCatchSettings> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public SweetsCatchSettingsSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}
	
	/// <summary>
	/// Null unless exactly one row exists, so duplicates read as missing.
	/// </summary>
	public SweetsCatchSettings SingleOrDefault()
	{
		if (base.Entities.Count == 1)
			return base.Entities[0];
		else
			return null;
	}

}
