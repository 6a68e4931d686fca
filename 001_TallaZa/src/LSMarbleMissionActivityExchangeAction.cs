/*
 * Records marbles spent to exchange for a mission activity and, when executed, credits that
 * activity to the player. An instance is built either from live objects or from a saved
 * dictionary. GetDataDictionary writes the same four keys the dictionary constructor reads, so an
 * action survives a save and load. ExecuteAction resolves the goal from its stored ids, adds the
 * activity, then logs consumption, catching logging exceptions so the action still completes.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;


public class LSMarbleMissionActivityExchangeAction : LSMarbleRemoveAction
{
    /// <summary>
    /// このアクションのマーブルのアイテムタイプコードを表します。
    /// </summary>
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

    /// <summary>
    /// Dictionary keys shared by GetDataDictionary and the dictionary constructor. Renaming one
    /// stops previously saved actions from loading.
    /// </summary>
    public const string DATA_KEY_ACTIVITY_COUNT = "activityCount";

    public const string DATA_KEY_ACTIVITY_ID = "activityId";
    public const string DATA_KEY_MISSION_ID = "missionId";
    public const string DATA_KEY_MISSION_GOAL_ID = "missionGoalId";

    private int activityId;
    private int activityCount;
    private int missionGoalId;
    private int missionId;

    /// <summary>
    /// LSMarbleMissionActivityExchangeActionクラスのインスタンスを生成します。
    /// </summary>
    /// <exception cref="System.ArgumentNullException"><paramref name="conext"/> または <paramref name="goalItem"/> が null 参照です。</exception>
    public LSMarbleMissionActivityExchangeAction(
        GameContext context,
        int removedMarbles,
        MissionGoal goalItem,
        int activityCount,
        int activityId,
        Mission mission)
        : base(context, LSMarbleActionType.MissionActivityExchange, removedMarbles, ITEM_TYPE_CODE)
    {
        this.activityCount = activityCount;
        this.activityId = activityId;
        // Only the goal's id is kept. A null mission leaves missionId at its default of 0.
        this.missionGoalId = goalItem.Id;

        if (mission != null)
            this.missionId = mission.Id;
    }

    /// <summary>
    /// 指定されたデータ Dictionary から LSMarbleMissionActivityExchangeAction クラスのインスタンスを初期化します。
    /// </summary>
    /// <exception cref="System.ArgumentNullException"><paramref name="conext"/> または <paramref name="data"/> が null 参照です。</exception>
    /// <exception cref="System.Collections.Generic.KeyNotFoundException">必要な情報がデータ辞書に含まれていません。</exception>
    public LSMarbleMissionActivityExchangeAction(GameContext context, Dictionary<string, object> data)
        : base(context, data)
    {
        // Each value is read as long and then cast to int.
        this.activityCount = (int)GetSafely<long>(data, DATA_KEY_ACTIVITY_COUNT);
        this.activityId = (int)GetSafely<long>(data, DATA_KEY_ACTIVITY_ID);
        this.missionId = (int)GetSafely<long>(data, DATA_KEY_MISSION_ID);
        this.missionGoalId = (int)GetSafely<long>(data, DATA_KEY_MISSION_GOAL_ID);
    }

    /// <summary>
    /// ミッション目標を取得します。
    /// </summary>
    /// <exception cref="System.InvalidOperationException">JSON データからインスタンスが作られた場合、データベースローディングの前に呼び出される実行できる処理です。</exception>
    public MissionGoal GoalItem
    {
        get
        {
            // The goal id is tried first. If that goal is gone, the mission's goals are searched
            // by the stored activityId, and null is returned when the mission is missing as well.
            var item = Context.MissionGoals.Get(this.missionGoalId);

            if (item == null)
            {
                var mission = Context.Missions.Get(this.missionId);

                if (mission == null)
                    return null;

                // Only goals that have an ActivityId can match, and the first match is used.
                item = mission.MissionGoals.FirstOrDefault((x) => (x.ActivityId == this.activityId) && x.ActivityId.HasValue);
            }

            return item;
        }
    }

    /// <summary>
    /// ミッション目標のアクティビティ数を取得します。
    /// </summary>
    public int ActivityCount
    {
        get { return this.activityCount; }
    }

    /// <summary>
    /// ミッション目標のアクティビティの ID を取得します。
    /// </summary>
    public int ActivityId
    {
        get { return this.activityId; }
    }

    public override Dictionary<string, object> GetDataDictionary()
    {
        var dictionary = base.GetDataDictionary();
        dictionary[DATA_KEY_ACTIVITY_COUNT] = this.activityCount;
        dictionary[DATA_KEY_ACTIVITY_ID] = this.activityId;
        dictionary[DATA_KEY_MISSION_ID] = this.missionId;
        dictionary[DATA_KEY_MISSION_GOAL_ID] = this.missionGoalId;
        return dictionary;
    }

    protected override void ExecuteAction()
    {
        // If the goal cannot be resolved, the action does nothing, and the consumption log is
        // skipped as well.
        if(this.GoalItem == null)
        {
            return;
        }

        // Starts as null. Only activity ids 31, 30 and 43 change it to 2 before it is passed to
        // AddActivity.
        int? additionalOperation = new int?();
        if(this.GoalItem.ActivityId == 31 || this.GoalItem.ActivityId == 30 || this.GoalItem.ActivityId == 43){

            additionalOperation = new int?(2);//代表使用道具
        }

        UnityEngine.Debug.Log(this.GoalItem);
        // activityCount is passed on as the number of activities to add.
        Context.Street.PlayerActivities.AddActivity(this.GoalItem, additionalOperation, activityCount);
        // The activity has already been added when logging runs, so any exception here is logged
        // and reported but not rethrown.
        try
        {
            APISingletonModel<LogConsumptionAPI>.Instance.LogMissionMarbleGoal(this.MarbleAmount, LSGameManager.CurrentScene, (missions_id)this.missionId, this.ActivityId,this.ActivityCount);
        }
        catch (System.IO.IOException e)
        {
            UnityEngine.Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
        }
        catch (System.Exception e)//SET-3477　例外が発生しても処理を継続する
        {
            UnityEngine.Debug.LogException(e);
            LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException, -1f);
        }
    }
}
