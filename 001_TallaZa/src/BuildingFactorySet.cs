/*
 * Indexes building factory rows by building id. The lookup is built in every constructor through
 * Initialize_Generated, and the two finders read it.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class BuildingFactorySet : DbEntitySet<GameContext, BuildingFactory>
{
	private IEntityLookup<int, BuildingFactory> lookupByBuildingId;

	public BuildingFactorySet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public BuildingFactorySet(GameContext context, IEnumerable<BuildingFactory> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public BuildingFactorySet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		lookupByBuildingId = this.MakeLookup<int>("BuildingId", x => x.BuildingId, null);
	}

	/// <summary>
	/// Gives only the first entry stored for the building, so any further factory rows for that id
	/// need FindAllByBuildingId.
	/// </summary>
	public BuildingFactory FindByBuildingId(int key)
	{
		return lookupByBuildingId[key].FirstOrDefault();
	}

	public EntityLookupResult<BuildingFactory> FindAllByBuildingId(int key)
	{
		return lookupByBuildingId[key];
	}
}
