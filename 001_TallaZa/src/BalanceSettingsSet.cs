/*
 * Holds balance settings rows and offers one accessor, SingleOrDefault. It treats the table as
 * meant to hold a single settings row.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class BalanceSettingsSet : DbEntitySet<GameContext, BalanceSettings>
{
	public BalanceSettingsSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public BalanceSettingsSet(GameContext context, IEnumerable<BalanceSettings> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public BalanceSettingsSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
	}

	/// <summary>
	/// Returns the row only when the set holds exactly one. An empty set gives null, and so does a
	/// set with two or more rows, instead of picking one of them.
	/// </summary>
	public BalanceSettings SingleOrDefault()
	{
		if (this.Entities.Count == 1) {
			return this.Entities[0];
		}
		return null;
	}
}
