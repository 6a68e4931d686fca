/*
 * Marble-spending action that shortens the build or upgrade time of one player building. It is
 * created from a building or rebuilt from the dictionary written by GetDataDictionary, which
 * stores only the building id. Execution does nothing when the building is gone or already
 * constructed; otherwise it sends a consumption log and then shortens the time.
 */
using TallaZa.Data;
using System.IO;
using System.Collections.Generic;

public class LSMarbleBuildTimeShorteningAction : LSMarbleRemoveAction
{
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_012";
    private const string DATA_KEY_TARGET_PLAYER_BUILDING_ID = "targetPlayerBuildingId";

    /// <summary>
    /// Only the id is kept, so the action can be saved and the building resolved again against the
    /// current street.
    /// </summary>
    private int targetPlayerBuildingId;

    public LSMarbleBuildTimeShorteningAction(GameContext context, int marbleAmount, PlayerBuilding targetPlayerBuilding)
        : base(context, LSMarbleActionType.BuildTimeShortening, marbleAmount, ITEM_TYPE_CODE)
    {
        targetPlayerBuildingId = targetPlayerBuilding.Id;
    }

    public LSMarbleBuildTimeShorteningAction(GameContext context, Dictionary<string, object> data)
        : base(context, data)
    {
        // The id is read back as a long and narrowed to int.
        targetPlayerBuildingId = (int)GetSafely<long>(data, DATA_KEY_TARGET_PLAYER_BUILDING_ID);
    }

    public PlayerBuilding TargetPlayerBuilding
    {
        get
        {
            // Looked up on every access, so this returns null once the building no longer exists.
            return Context.Street.PlayerBuildings.Get(targetPlayerBuildingId);
        }
    }

    protected override void ExecuteAction()
    {
        if (TargetPlayerBuilding == null || TargetPlayerBuilding.IsConstructed)
        {
            return;
        }

        // ログ送信失敗しててもアクション実行は完了として持ってく
        try
        {
            SendConsumptionLog();
        }
        catch (IOException exception)
        {
            UnityEngine.Debug.LogWarning("An IOException thrown while logging cash payment: " + exception);
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
            LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
        }

        TargetPlayerBuilding.ShortenBuildTime();
    }

    /// <summary>
    /// Chooses the log call by status; any other status sends no log.
    /// </summary>
    private void SendConsumptionLog()
    {
        if (TargetPlayerBuilding.Status == player_buildings_status.UnderConstructing)
        {
            APISingletonModel<LogConsumptionAPI>.Instance.LogBuildingWaitTimeShorten(
                MarbleAmount,
                LSGameManager.CurrentScene,
                (buildings_id)TargetPlayerBuilding.BuildingId);
        }
        else if (TargetPlayerBuilding.Status == player_buildings_status.UnderUpgrading)
        {
            APISingletonModel<LogConsumptionAPI>.Instance.LogBuildingUpgradingWaitTimeShorten(
                MarbleAmount,
                LSGameManager.CurrentScene,
                (buildings_id)TargetPlayerBuilding.BuildingId);
        }
    }

    /// <summary>
    /// Adds the building id under the same key the dictionary constructor reads.
    /// </summary>
    public override Dictionary<string, object> GetDataDictionary()
    {
        Dictionary<string, object> dictionary = base.GetDataDictionary();

        dictionary[DATA_KEY_TARGET_PLAYER_BUILDING_ID] = targetPlayerBuildingId;

        return dictionary;
    }
}
