/*
 * Holds building reservation records for the player, indexed by PlayerBuildingId. Create builds a
 * record for the context's player, adds it and saves the whole game context at once, so the
 * reservation is written without waiting for a later save.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerReservationBuildingSet : ChangeableEntitySetBase<StreetContext, PlayerReservationBuilding>
{
	private IEntityLookup<int, PlayerReservationBuilding> lookupByPlayerBuildingId;

	#region Mandatory
	public PlayerReservationBuildingSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) { Initialize_Generated(); }
	public PlayerReservationBuildingSet(StreetContext context, IEnumerable<PlayerReservationBuilding> entities) : base(context, entities) { Initialize_Generated(); }
	public PlayerReservationBuildingSet(StreetContext context) : base(context) { Initialize_Generated(); }
	private void Initialize_Generated()
	{
		lookupByPlayerBuildingId = MakeLookup<int>("PlayerBuildingId", x => x.PlayerBuildingId);
	}
	#endregion

	/// <summary>
	/// Returns null when the building has no reservation.
	/// </summary>
	public PlayerReservationBuilding FindByPlayerBuildingId(int key) { return lookupByPlayerBuildingId[key].FirstOrDefault(); }
	public EntityLookupResult<PlayerReservationBuilding> FindAllByPlayerBuildingId(int key) { return lookupByPlayerBuildingId[key]; }

	public PlayerReservationBuilding Create(int playerBuildingId)
	{
		// The time is read once, so Created and Modified are equal on a new record.
		var now = LSDateTime.JapanNow;
		var entity = new PlayerReservationBuilding()
		{
			Id = GetNextId(),
			PlayerId = Context.Player.Id,
			PlayerBuildingId = playerBuildingId,
			Modified = now,
			Created = now,
		};
		AddInternal(entity);
		Context.GameContext.SaveChanges(true);
		return entity;
	}
}
