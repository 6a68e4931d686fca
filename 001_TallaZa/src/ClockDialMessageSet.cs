/*
 * Picks the hint text shown for a clock dial. It reads the player's completed missions from the
 * global game context and falls back to a localized "no hint" string.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class ClockDialMessageSet : DbEntitySet<GameContext, ClockDialMessage>
{
	public ClockDialMessageSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public ClockDialMessageSet(GameContext context, IEnumerable<ClockDialMessage> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public ClockDialMessageSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	/// <summary>
	/// ヒントメッセージを取得
	/// NOTE : 見つからなかった場合、ヒント無しのメッセージを返す
	/// </summary>
	public string GetHintMessage(int clockDialId)
	{
		string message = null;
		// An empty set skips the query, so message stays null and the fallback below applies.
		if (this.Any())
		{
			//NOTE:よく使うのでこでControllを捕まえる
			PlayerMissionSet missions = LSGameManager.GameContext.Street.PlayerMissions;

			// Sorts the dial's messages by Priority, highest first, then takes the first whose
			// RequiredMissionId is complete. With priorities 3 and 1, the 3 wins only if its
			// mission is done, or else the 1 is tried.
			ClockDialMessage c = (
				from mi in this
				where mi.ClockDialId == clockDialId
				orderby mi.Priority descending
				select mi
				).FirstOrDefault(mi => missions.IsPlayerMissionsCompleteByMissionId(mi.RequiredMissionId, false));

			if (c != null)
			{
				message = c.HintMessage;
			}
		}

		// Covers no rows, no message for the dial, no completed required mission, and a matched
		// row whose HintMessage is null.
		if (message == null)
		{
			message = Localization.instance.Get("LewisClock_TegakariNasi");
		}

		return message;
	}

	private void Initialize_Generated()
	{
	}
}
