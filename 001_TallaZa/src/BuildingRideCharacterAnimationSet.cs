/*
 * Holds the character animation rows used while a building is joined, indexed by building-ride id.
 * The lookup is built once at construction, and FindAllByBuildingRideId returns every animation
 * row for one ride.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// 建物参加中のキャラクターの集合
/// </summary>
public class BuildingRideCharacterAnimationSet : DbEntitySet<GameContext, BuildingRideCharacterAnimation>
{
	private IEntityLookup<int, BuildingRideCharacterAnimation> lookupByBuildingRideId;

	public BuildingRideCharacterAnimationSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public BuildingRideCharacterAnimationSet(GameContext context, IEnumerable<BuildingRideCharacterAnimation> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public BuildingRideCharacterAnimationSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		// Keyed on BuildingRideId, not on a building id, so callers must pass the id of a
		// BuildingRide row.
		lookupByBuildingRideId = this.MakeLookup<int>("BuildingRideId", x => x.BuildingRideId, null);
	}

	public BuildingRideCharacterAnimation FindByBuildingRideId(int key)
	{
		return lookupByBuildingRideId[key].FirstOrDefault();
	}

	public EntityLookupResult<BuildingRideCharacterAnimation> FindAllByBuildingRideId(int key)
	{
		return lookupByBuildingRideId[key];
	}
}
