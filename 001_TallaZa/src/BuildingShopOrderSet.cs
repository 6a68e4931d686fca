/*
 * Holds shop order rows for buildings and decides, per building, whether its orders are met.
 * AchieveOrders scans the whole set, while the generated finders go through a building-id lookup
 * built at construction.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class BuildingShopOrderSet : DbEntitySet<GameContext, BuildingShopOrder>
{
	private IEntityLookup<int, BuildingShopOrder> lookupByBuildingId;

	public BuildingShopOrderSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public BuildingShopOrderSet(GameContext context, IEnumerable<BuildingShopOrder> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public BuildingShopOrderSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	/// <summary>
	/// 注文数が足りているか判定
	/// </summary>
	public bool AchieveOrders(int buildingId)
	{
		var entity = this.Where((a) => a.BuildingId == buildingId);

		// A building with no order rows at all counts as not achieved.
		if (entity == null || entity.Count() == 0)
		{
			return false;
		}

		// One achieved order is enough for true. If none of the building's orders report
		// IsAchieved, the method returns false.
		foreach (var v in entity)
		{
			if (v.IsAchieved() == true)
			{
				return true;
			}
		}

		return false;
	}

	private void Initialize_Generated()
	{
		// The lookup covers the same BuildingId as AchieveOrders, which filters with Where
		// instead.
		lookupByBuildingId = this.MakeLookup<int>("BuildingId", x => x.BuildingId, null);
	}

	public BuildingShopOrder FindByBuildingId(int key)
	{
		return lookupByBuildingId[key].FirstOrDefault();
	}

	public EntityLookupResult<BuildingShopOrder> FindAllByBuildingId(int key)
	{
		return lookupByBuildingId[key];
	}
}
