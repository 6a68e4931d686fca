/*
 * Holds WorkshopSettings rows and exposes the single expected row through SingleOrDefault.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using UniLinq;

public class WorkshopSettingSet : DbEntitySet<GameContext, WorkshopSettings>
{

	public WorkshopSettingSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public WorkshopSettingSet(GameContext context, IEnumerable<WorkshopSettings> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public WorkshopSettingSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}

	/// <summary>
	/// Returns null both when the set is empty and when it holds two or more rows. LINQ
	/// SingleOrDefault would throw on several, so callers must treat null as "not exactly one".
	/// </summary>
	public WorkshopSettings SingleOrDefault()
	{
		if (base.Entities.Count == 1)
			return base.Entities[0];
		else
			return null;
	}

}
