/*
 * Keeps the history of buildings the player has owned, one record per Create call, found by master
 * building id. Create stamps a new id, the given starting counts and a zero sales count, then
 * saves through the game context at once.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using EVVEVEX;
using UnityEngine;

/// <summary>
/// 建物所持履歴クラス
/// </summary>
public class PlayerHadBuildingSet : ChangeableEntitySetBase<StreetContext, PlayerHadBuilding>
{
    private IEntityLookup<int, PlayerHadBuilding> lookupByBuildingId;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PlayerHadBuildingSet(StreetContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PlayerHadBuildingSet(StreetContext context, IEnumerable<PlayerHadBuilding> entities)
        : base(context, entities)
    {
        Initialize_Generated();
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PlayerHadBuildingSet(StreetContext context)
        : base(context)
    {
        Initialize_Generated();
    }

    private void Initialize_Generated()
    {
        // Create does not check for an existing record, so several records can share a BuildingId.
        // FindByBuildingId returns only the first match, and FindAllByBuildingId returns all of
        // them.
        lookupByBuildingId = this.MakeLookup<int>("BuildingId", x => x.BuildingId);
    }

    /// <summary>
    /// 主キー検索
    /// </summary>
    /// <param name="key">建物ID</param>
    /// <returns>該当するデータ</returns>
    public PlayerHadBuilding FindByBuildingId(int key)
    {
        return lookupByBuildingId[key].FirstOrDefault();
    }
    
    /// <summary>
    /// 主キー検索
    /// </summary>
    /// <param name="key">建物ID</param>
    /// <returns>該当するデータ</returns>
    public EntityLookupResult<PlayerHadBuilding> FindAllByBuildingId(int key)
    {
        return lookupByBuildingId[key];
    }

    /// <summary>
    /// 建物所持履歴作成
    /// </summary>
    /// <param name="buildingId">建物ID</param>
    /// <param name="NumberOfConstructionBuilding">建築中いくつか</param>
    /// <param name="numberOfFirstPossession">最初から持っていた数</param>
    public void Create(int buildingId, int NumberOfConstructionBuilding, int numberOfFirstPossession)
    {
        // One timestamp is used for both Created and Modified, so a new record shows equal values
        // for the two.
        var now = LSDateTime.JapanNow;

        PlayerHadBuilding hadBuilding = new PlayerHadBuilding {
        	Id = GetNextId(),
        	BuildingId = buildingId,
			NumberOfFirstPossession = numberOfFirstPossession,
			NumberOfConstructionBuilding = NumberOfConstructionBuilding,
			NumberOfSales = 0,
			Modified = now,
			Created = now,
		};
        AddInternal(hadBuilding);
        // Saving here writes the new record at once rather than at a later save.
        this.Context.GameContext.SaveChanges();
    }
}
