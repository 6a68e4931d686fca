/*
 * Counts how many clock dials the player has completed. A dial counts as completed when the player
 * holds that dial's item.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class ClockDialSet : DbEntitySet<GameContext, ClockDial>
{
	public ClockDialSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public ClockDialSet(GameContext context, IEnumerable<ClockDial> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public ClockDialSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	#region クロック取得用
	/// <summary>
	/// 時計を完成させた数を取得
	/// </summary>
	public int CountCompleted(StreetContext street)
	{
		int count = 0;

		if (this.Entities.Any())
		{
			foreach (var v in this.Entities)
			{
				// Membership is checked against the player items of this set's Context street.
				// With three dials whose items are 10, 11 and 12, and only 10 and 12 held, the
				// count is 2.
				if (this.Context.Street.PlayerItems.HasItem(v.ItemId))
				{
					count++;
				}
			}
		}

		return count;
	}
	#endregion

	private void Initialize_Generated()
	{
	}
}
