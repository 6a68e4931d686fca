/*
 * Holds the player's stamp counter record. When the set loads empty it creates the record with
 * zero counts, so callers can expect SingleOrDefault to return it.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerStampCountSet : ChangeableEntitySetBase<StreetContext, PlayerStampCount>
{
	#region Mandatory
	public PlayerStampCountSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) { Initialize_Generated(); this.Initialize(); }
	public PlayerStampCountSet(StreetContext context, IEnumerable<PlayerStampCount> entities) : base(context, entities) { Initialize_Generated(); this.Initialize(); }
	public PlayerStampCountSet(StreetContext context) : base(context) { Initialize_Generated(); this.Initialize(); }
	private void Initialize_Generated() {}
	#endregion

	public PlayerStampCount SingleOrDefault()
	{
		// Returns null unless there is exactly one record.
		if (Entities.Count == 1) { return Entities[0]; }
		return null;
	}

	private void Initialize()
	{
		// Seeding needs Context.Player to be set already, for PlayerId. Id is fixed at 1 because
		// this is the only record.
		if (this.Count == 0)
		{
			var entity = new PlayerStampCount()
			{
				Id = 1,
				PlayerId = this.Context.Player.Id,
				StampCounts = 0,
				UnchargedStampCount = 0,
				LastReceivedRewardStampCounts = 0,
				Created = LSDateTime.JapanNow,
				Modified = LSDateTime.JapanNow,
			};
			AddInternal(entity);
		}
	}
}
