/*
 * Indexes building/body/cloth-set rows by building id. Each constructor builds the lookup, and
 * FindByBuildingId and FindAllByBuildingId read it, the first returning only the first entry for
 * the key.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class BuildingBodyClothSetDataSet : DbEntitySet<GameContext, BuildingBodyClothSetData>
{
	private IEntityLookup<int, BuildingBodyClothSetData> lookupByBuildingId;

	public BuildingBodyClothSetDataSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public BuildingBodyClothSetDataSet(GameContext context, IEnumerable<BuildingBodyClothSetData> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public BuildingBodyClothSetDataSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		// The lookup is built right after the base constructor has filled the entities. A Find
		// call on a set whose hook never ran would hit a null field.
		lookupByBuildingId = this.MakeLookup<int>("BuildingId", x => x.BuildingId, null);
	}

	public BuildingBodyClothSetData FindByBuildingId(int key)
	{
		return lookupByBuildingId[key].FirstOrDefault();
	}

	public EntityLookupResult<BuildingBodyClothSetData> FindAllByBuildingId(int key)
	{
		return lookupByBuildingId[key];
	}
}
