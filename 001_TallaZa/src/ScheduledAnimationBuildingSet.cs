/*
 * Holds ScheduledAnimationBuilding entities indexed by BuildingId, with Find methods that read
 * from that index. The index is built in every constructor.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

public class ScheduledAnimationBuildingSet : DbEntitySet<GameContext, ScheduledAnimationBuilding>
{
	private IEntityLookup<int, ScheduledAnimationBuilding> lookupByBuildingId;

	public ScheduledAnimationBuildingSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public ScheduledAnimationBuildingSet(GameContext context, IEnumerable<ScheduledAnimationBuilding> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public ScheduledAnimationBuildingSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
		// Uses MakeLookupIgnoringNull with an explicit int key type, not the plain MakeLookup that
		// the other sets use.
		lookupByBuildingId = MakeLookupIgnoringNull<int>("BuildingId", x => x.BuildingId);
	}

	public ScheduledAnimationBuilding FindByBuildingId(int key)
	{
		// Returns the first entity for that building, or null when the index has none.
		return lookupByBuildingId[key].FirstOrDefault();
	}

	public EntityLookupResult<ScheduledAnimationBuilding> FindAllByBuildingId(int key)
	{
		// Returns every entity stored under that BuildingId.
		return lookupByBuildingId[key];
	}

}
