/*
 * Entity set for SlotMachineLayoutGroup rows with no lookups or helper methods. Each of the three
 * constructors forwards its arguments to the base and then calls an Initialize_Generated that is
 * empty.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using UniLinq;
using System.Collections.Generic;

public class SlotMachineLayoutGroupSet : DbEntitySet<GameContext, SlotMachineLayoutGroup>
{

	public SlotMachineLayoutGroupSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public SlotMachineLayoutGroupSet(GameContext context, IEnumerable<SlotMachineLayoutGroup> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public SlotMachineLayoutGroupSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}

}
