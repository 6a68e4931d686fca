/*
 * Entity set for Reward rows with no lookups or helpers. Each constructor forwards to the base and
 * then calls an Initialize_Generated that is empty.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using UniLinq;

public class RewardSet : DbEntitySet<GameContext, Reward>
{

	public RewardSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public RewardSet(GameContext context, IEnumerable<Reward> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public RewardSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	/// <summary>
	/// Empty, but all three constructors call it.
	/// </summary>
	private void Initialize_Generated()
	{
	}

}
