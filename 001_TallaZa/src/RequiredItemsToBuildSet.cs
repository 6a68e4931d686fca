/*
 * Holds build requirements in a set indexed by BuildingId. Each constructor builds that lookup and
 * the two finders read it, while FindBuildingsFromItem scans the whole set instead.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;

public class RequiredItemsToBuildSet : DbEntitySet<GameContext, RequiredItemsToBuild>
{
	IEntityLookup<int, RequiredItemsToBuild> lookupByBuildingId;

	
	public RequiredItemsToBuildSet(GameContext context, TallaZa.Data.SQLite.SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		this.Initialize_Generated();
	}

	public RequiredItemsToBuildSet(GameContext context, IEnumerable<RequiredItemsToBuild> entities) : base(context, entities)
	{
		this.Initialize_Generated();
	}

	public RequiredItemsToBuildSet(GameContext context) : base(context)
	{
		this.Initialize_Generated();
	}



	/// <summary>
	/// アイテムが建築に必要な建築物を全て見つけます。
	/// </summary>
	/// <returns>建築物の集合</returns>
	public IEnumerable<Building> FindBuildingsFromItem(Item item)
	{
		// Linear scan comparing each row's ItemId with item.Id, taking the Building of each match
		// before Compact.
		return (from n in this where n.ItemId == item.Id select n.Building).Compact();
	}
	
	private void Initialize_Generated()
	{
		lookupByBuildingId = this.MakeLookup("BuildingId", x => x.BuildingId);
	}

	public RequiredItemsToBuild FindByBuildingId(int key)
	{
		// Several rows can share a BuildingId; this returns only the first, or default when none
		// matches.
		return lookupByBuildingId[key].FirstOrDefault();
	}

	public EntityLookupResult<RequiredItemsToBuild> FindAllByBuildingId(int key)
	{
		return lookupByBuildingId[key];
	}
}
