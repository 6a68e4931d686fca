/*
 * Holds SlotMachineSettings rows and exposes the single expected row through SingleOrDefault.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using UniLinq;

public class SlotMachineSettingSet : DbEntitySet<GameContext, SlotMachineSettings>
{

	public SlotMachineSettingSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public SlotMachineSettingSet(GameContext context, IEnumerable<SlotMachineSettings> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public SlotMachineSettingSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}
	
	/// <summary>
	/// Returns null both when the set is empty and when it holds two or more rows. Standard LINQ
	/// SingleOrDefault throws on several, so callers must treat null as "not exactly one".
	/// </summary>
	public SlotMachineSettings SingleOrDefault()
	{
		if (base.Entities.Count == 1)
			return base.Entities[0];
		else
			return null;
	}

}
