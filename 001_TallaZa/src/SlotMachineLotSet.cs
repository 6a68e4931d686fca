/*
 * Entity set for SlotMachineLot rows with no lookups or helper methods. Each constructor forwards
 * its arguments to the base and then calls an Initialize_Generated that is empty.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using UniLinq;
using System.Collections.Generic;

public class SlotMachineLotSet : DbEntitySet<GameContext, SlotMachineLot>
{

	public SlotMachineLotSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public SlotMachineLotSet(GameContext context, IEnumerable<SlotMachineLot> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public SlotMachineLotSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}

}
