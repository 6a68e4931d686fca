/*
 * Holds LevelBuilding entities keyed by a nullable BuildingId, with lookup-based Find methods and
 * two LINQ scans that fetch the level rows of one building.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class LevelBuildingSet : DbEntitySet<GameContext, LevelBuilding> {
	#region Lookups
	/// <summary>
	/// The key is int? because BuildingId can be null; both Find methods take int? to match.
	/// </summary>
	private IEntityLookup<int?, LevelBuilding> lookupByBuildingId;
	
	#endregion

	#region Constructors
	public LevelBuildingSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public LevelBuildingSet(GameContext context, IEnumerable<LevelBuilding> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public LevelBuildingSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
		lookupByBuildingId = this.MakeLookup<int?>("BuildingId", x => x.BuildingId);
	}

	#endregion
	

	/// <summary>
	/// FK制約用検索
	/// </summary>
	public LevelBuilding FindByBuildingId(int? key) {
		// First row the lookup yields for key, or null if it yields none.
		return lookupByBuildingId[key].FirstOrDefault();
	}
	
	/// <summary>
	/// キー検索
	/// </summary>
	public EntityLookupResult<LevelBuilding> FindAllByBuildingId(int? key) {
		return lookupByBuildingId[key];
	}
	
	/// <summary>
	/// Scans the whole set instead of using the lookup; rows with a null BuildingId never equal
	/// building_id.
	/// </summary>
	public List<LevelBuilding> GetBuildingLevelsDataList(int building_id) {
		return this.Where(val => val.BuildingId == building_id).ToList<LevelBuilding>();
	}

	/// <summary>
	/// First row matching both building and level, or null.
	/// </summary>
	public LevelBuilding GetByLevel(int level, int building_id) {
		return this.FirstOrDefault(item => item.BuildingId == building_id && item.Level == level);
	}
}
