/*
 * Holds display condition group rows as a plain entity set, with no lookups or queries of its own.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// 表示条件グループセット
/// </summary>
public class DisplayConditionGroupSet : DbEntitySet<GameContext, DisplayConditionGroup>
{
	public DisplayConditionGroupSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public DisplayConditionGroupSet(GameContext context, IEnumerable<DisplayConditionGroup> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public DisplayConditionGroupSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	/// <summary>
	/// Left empty, so the three constructors only load the entities through the base class.
	/// </summary>
	private void Initialize_Generated()
	{
	}
}
