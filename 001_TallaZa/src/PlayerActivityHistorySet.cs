/*
 * Keeps the player's activity counts, one history row per activity type, indexed by ActivityId.
 * AddActivityHistory adds to an existing row or creates one, and GetCount reads it back. Both go
 * through FindByActivityId, which casts the enum to the int key that the lookup stores.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class PlayerActivityHistorySet : ChangeableEntitySetBase<StreetContext, PlayerActivityHistory> {
	private IEntityLookup<int, PlayerActivityHistory> lookupByActivityId;

    #region Initialize
    
    public PlayerActivityHistorySet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PlayerActivityHistorySet(StreetContext context, IEnumerable<PlayerActivityHistory> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PlayerActivityHistorySet(StreetContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        // The key is stored as an int, so every caller must cast ActivityType to int to match it.
        this.lookupByActivityId = this.MakeLookup<int>(
            "ActivityId",
            x => (int)x.ActivityId,
            null);
    }

    
    #endregion // Initialize
    
    #region generated look-ups
    
    public PlayerActivityHistory FindByActivityId(ActivityType key)
    {
        return this.lookupByActivityId[(int)key].FirstOrDefault();
    }
    
    public EntityLookupResult<PlayerActivityHistory> FindAllByActivityId(ActivityType key)
    {
        return this.lookupByActivityId[(int)key];
    }

    #endregion // generated look-ups

	/// <summary>
	/// アクティビティ履歴をカウントアップ
	/// </summary>
	/// <param name="activityId">
	/// ActivityType.xxx
	/// </param>
	/// <param name="count">
	/// カウントアップする数
	/// </param>
	public void AddActivityHistory(int activityId, int count)
	{
		// 取得作成
		PlayerActivityHistory history = this.FindByActivityId((ActivityType)activityId);
		// Adds to an existing row; for example, a stored 5 with count 3 becomes 8. When more than
		// one row exists for the activity, only the first one changes.
		if (history != null) {
			// 設定
			history.Count += count;
		}
		else {
			// プレイヤーに割り当てる
			// データ作成
			history = new PlayerActivityHistory();
			// A new row gets the next free Id and a Japan-time creation stamp, and starts at the
			// given count instead of zero.
			history.Id = this.GetNextId();
			history.ActivityId = (ActivityType)activityId;
			history.Count = count;
			history.Created = LSDateTime.JapanNow;
			
			// 保持データに加える
			this.AddInternal(history);
		}
	}

	/// <summary>
	/// アクティビティ履歴のカウントを取得
	/// </summary>
	/// <param name="activityId">
	/// ActivityType.xxx
	/// </param>
	/// <returns>
	/// 履歴がない場合は0
	/// </returns>
	public int GetCount(int activityId)
	{
		PlayerActivityHistory history = this.FindByActivityId((ActivityType)activityId);
		// An activity with no history row reads as 0, so callers need not tell "never recorded"
		// apart from a zero count.
		if (history == null) {
			return 0;
		} else {
			return history.Count;
		}
	}
}
