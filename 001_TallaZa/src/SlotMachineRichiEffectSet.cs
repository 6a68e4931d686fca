/*
 * Entity set for SlotMachineRichiEffect rows with no lookups or helper methods. Each of the three
 * constructors forwards its arguments to the base and then calls an Initialize_Generated that is
 * empty.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using UniLinq;

public class SlotMachineRichiEffectSet : DbEntitySet<GameContext, SlotMachineRichiEffect>
{

	public SlotMachineRichiEffectSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public SlotMachineRichiEffectSet(GameContext context, IEnumerable<SlotMachineRichiEffect> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public SlotMachineRichiEffectSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}

}
