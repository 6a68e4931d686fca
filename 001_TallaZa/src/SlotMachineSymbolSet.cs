/*
 * Entity set for SlotMachineSymbol rows with no lookups or helper methods. Each of the three
 * constructors forwards to the base and then calls an Initialize_Generated that is empty.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using UniLinq;

public class SlotMachineSymbolSet : DbEntitySet<GameContext, SlotMachineSymbol>
{

	public SlotMachineSymbolSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public SlotMachineSymbolSet(GameContext context, IEnumerable<SlotMachineSymbol> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public SlotMachineSymbolSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}

}
