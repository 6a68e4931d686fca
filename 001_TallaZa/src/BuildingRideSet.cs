/*
 * Holds the characters that can join a building, indexed by building id. The lookup is made once
 * in Initialize_Generated, and the two finders give the first match or all matches.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// 建物に参加、行動可能なキャラクターの集合
/// </summary>
public class BuildingRideSet : DbEntitySet<GameContext, BuildingRide>
{
	private IEntityLookup<int, BuildingRide> lookupByBuildingId;

	public BuildingRideSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public BuildingRideSet(GameContext context, IEnumerable<BuildingRide> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public BuildingRideSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		lookupByBuildingId = this.MakeLookup<int>("BuildingId", x => x.BuildingId, null);
	}

	public BuildingRide FindByBuildingId(int key)
	{
		return lookupByBuildingId[key].FirstOrDefault();
	}

	/// <summary>
	/// One building can have several ride rows, so this is the finder to use when all of them
	/// matter.
	/// </summary>
	public EntityLookupResult<BuildingRide> FindAllByBuildingId(int key)
	{
		return lookupByBuildingId[key];
	}
}
