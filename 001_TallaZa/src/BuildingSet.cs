/*
 * Answers building queries that combine a release-level filter with per-street display checks.
 * Level filtering runs first, through GetBuildingsDataToReleaseLevel or the player's current
 * level, and each Building's own IsDisplayable and IsDisplay checks then decide what is kept.
 * Every query has an overload that takes the current time, and the shorter overloads pass
 * LSDateTime.LocalNow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// 建物テーブルの集合
/// </summary>
public class BuildingSet : DbEntitySet<GameContext, Building>
{
	public BuildingSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public BuildingSet(GameContext context, IEnumerable<Building> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public BuildingSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	#region 検索メソッド

	/// <summary>
	/// Casts the buildings_id enum to its int key and uses the base Get by id.
	/// </summary>
	public Building Get(buildings_id buildingId)
	{
		return this.Get((int)buildingId);
	}

	public IEnumerable<Building> GetBuildingsDataToReleaseLevel(int pToReleaseLevel)
	{
		// The bound is inclusive: with pToReleaseLevel 5, buildings released at levels 1 to 5 pass
		// and level 6 does not. The result is lazy.
		return this.Where((val) => (val.ReleaseLevel <= pToReleaseLevel));
	}

	/// <summary>
	/// 建設可能な建物リストを取得
	/// NOTE : 専用空間（商品/レシピ）用
	/// </summary>
	public List<Building> GetBuildableBuildings(StreetContext street, int toReleaseLevel)
	{
		return this.GetBuildableBuildings(street, toReleaseLevel, LSDateTime.LocalNow);
	}
	public List<Building> GetBuildableBuildings(StreetContext street, int toReleaseLevel, DateTime now)
	{
		var buildings = new List<Building>();

		var filteredBuildings = this.GetBuildingsDataToReleaseLevel(toReleaseLevel);

		foreach (Building val in filteredBuildings)
		{
			// The time passed in (now) is forwarded, and true is given as the third argument,
			// unlike the collection-item query below.
			if (val.IsDisplayable(street, now, true))
			{
				// After the display check, a building is kept either when IsDisplay passes (it is
				// told whether a release mission id is set) or when IsInactive is true.
				if (val.IsDisplay(val.ReleaseMissionId != null) || val.IsInactive == true)
				{
					buildings.Add(val);
				}
			}
		}

		return buildings;
	}

	/// <summary>
	/// シルエット建物を取得
	/// </summary>
	public IEnumerable<Building> GetSilhouetteBuildings(StreetContext street,
		buildings_building_class building_class, int silhouetteCount)
	{
		return GetSilhouetteBuildings(street, building_class, silhouetteCount, LSDateTime.LocalNow);
	}
	public IEnumerable<Building> GetSilhouetteBuildings(StreetContext street,
		buildings_building_class building_class, int silhouetteCount, DateTime now)
	{
		// The level comes from the global game manager's player, not from this set's Context.
		var currentLevel = (int)LSGameManager.GameContext.Player.Level;

		// Keeps only buildings released above the current level: at level 10, ReleaseLevel 11 and
		// up. It orders by release level, then by id, and takes the first silhouetteCount. The
		// query is lazy, so IsDisplayable runs when the caller enumerates.
		return this.Where((val) => (currentLevel < val.ReleaseLevel && val.BuildingClass == building_class))
			.Where((x) => x.IsDisplayable(street, now, true))
			.OrderBy((x) => x.ReleaseLevel).ThenBy((x) => x.Id)
			.Take(silhouetteCount);
	}

	/// <summary>
	/// 収集アイテムを取得
	/// NOTE : 収集アイテム獲得用
	/// </summary>
	public List<Building> GetCollectionItemBuildings(StreetContext street)
	{
		return GetCollectionItemBuildings(street, LSDateTime.LocalNow);
	}
	public List<Building> GetCollectionItemBuildings(StreetContext street, DateTime now)
	{
		var buildings = new List<Building>();

		foreach (Building val in this)
		{
			// The third argument is false here, and the check runs over every building, not over a
			// release-level subset.
			if (val.IsDisplayable(street, now, false) && val.CollectorItem)
			{
				buildings.Add(val);
			}
		}

		return buildings;
	}
	#endregion

	private void Initialize_Generated()
	{
	}
}
