/*
 * Holds ItemAutoCollector entities indexed by BuildingId, where one building can have several
 * entries that differ by Level. FindByBuildingAndLevel narrows a building's entries to one level.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class ItemAutoCollectorSet : DbEntitySet<GameContext, ItemAutoCollector> {
	#region Lookups
	private IEntityLookup<int, ItemAutoCollector> lookupByBuildingId;
	
	#endregion

	#region Constructors
	public ItemAutoCollectorSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public ItemAutoCollectorSet(GameContext context, IEnumerable<ItemAutoCollector> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public ItemAutoCollectorSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
		lookupByBuildingId = this.MakeLookup<int>("BuildingId", x => x.BuildingId);
	}

	#endregion
	

	/// <summary>
	/// FK制約用検索
	/// </summary>
	public ItemAutoCollector FindByBuildingId(int key) {
		return lookupByBuildingId[key].FirstOrDefault();
	}
	
	/// <summary>
	/// キー検索
	/// </summary>
	public EntityLookupResult<ItemAutoCollector> FindAllByBuildingId(int key) {
		return lookupByBuildingId[key];
	}
	
	/// <summary>
	/// Goes through Context.ItemAutoCollectors instead of this set's own lookup, and returns the
	/// first entry for the building whose Level equals level, or null when none does.
	/// </summary>
	public ItemAutoCollector FindByBuildingAndLevel(Building building, int level) {
		foreach(ItemAutoCollector entity in Context.ItemAutoCollectors.FindAllByBuildingId(building.Id)) {
			if(entity.Level == level) {
				return entity;
			}
		}
		return null;
	}
}
