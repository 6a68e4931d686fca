/*
 * Entity set for Tip rows with no lookups or helper methods. Each constructor forwards to the base
 * and then calls an Initialize_Generated that is empty.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using UniLinq;

public class TipSet : DbEntitySet<GameContext, Tip>
{

	public TipSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public TipSet(GameContext context, IEnumerable<Tip> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public TipSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}

}
