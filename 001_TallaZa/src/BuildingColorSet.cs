/*
 * Indexes building colour rows in two independent ways, by building id and by colour id. Both
 * lookups are built over the same entities in Initialize_Generated, and each has a single-result
 * and an all-results finder.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class BuildingColorSet : DbEntitySet<GameContext, BuildingColor>
{
	private IEntityLookup<int, BuildingColor> lookupByBuildingId;
	private IEntityLookup<int, BuildingColor> lookupByColorId;

	public BuildingColorSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public BuildingColorSet(GameContext context, IEnumerable<BuildingColor> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public BuildingColorSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		// Each row is filed under its BuildingId in this lookup and under its ColorId in the next
		// one. A row with BuildingId 3 and ColorId 7 is found by FindAllByBuildingId(3) and by
		// FindAllByColorId(7).
		lookupByBuildingId = this.MakeLookup<int>("BuildingId", x => x.BuildingId, null);
		lookupByColorId = this.MakeLookup<int>("ColorId", x => x.ColorId, null);
	}

	public BuildingColor FindByBuildingId(int key)
	{
		return lookupByBuildingId[key].FirstOrDefault();
	}

	public EntityLookupResult<BuildingColor> FindAllByBuildingId(int key)
	{
		return lookupByBuildingId[key];
	}

	public BuildingColor FindByColorId(int key)
	{
		return lookupByColorId[key].FirstOrDefault();
	}

	public EntityLookupResult<BuildingColor> FindAllByColorId(int key)
	{
		return lookupByColorId[key];
	}
}
