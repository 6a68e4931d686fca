/*
 * Entity set for SlotMachineOmenEffect rows with no lookups or helper methods. Each of the three
 * constructors forwards to the base and then calls an Initialize_Generated that is empty.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using UniLinq;

public class SlotMachineOmenEffectSet : DbEntitySet<GameContext, SlotMachineOmenEffect>
{

	public SlotMachineOmenEffectSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public SlotMachineOmenEffectSet(GameContext context, IEnumerable<SlotMachineOmenEffect> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public SlotMachineOmenEffectSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}

}
