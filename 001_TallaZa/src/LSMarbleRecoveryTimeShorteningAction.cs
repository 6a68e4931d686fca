/*
 * Remove action that pays marbles to move a player building's next recovery time to the current
 * Japan time. Only the building id is kept: the target is looked up in Context.Street on each
 * access, and the id is what gets serialized.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;

public class LSMarbleRecoveryTimeShorteningAction : LSMarbleRemoveAction {
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_014";

    private const string DATA_KEY_TARGET_PLAYER_BUILDING_ID = "targetPlayerBuildingId";

    private int targetPlayerBuildingId;

    public LSMarbleRecoveryTimeShorteningAction(GameContext context, int marbleAmount, PlayerBuilding targetPlayerBuilding) :
    base(context, LSMarbleActionType.RecoveryTimeShortening, marbleAmount, ITEM_TYPE_CODE) {
        targetPlayerBuildingId = targetPlayerBuilding.Id;
    }

    public LSMarbleRecoveryTimeShorteningAction(GameContext context, Dictionary<string, object> data) : base(context, data) {
        // A missing id key reads as 0.
        targetPlayerBuildingId = (int) GetSafely<long>(data, DATA_KEY_TARGET_PLAYER_BUILDING_ID);
    }

    public PlayerBuilding TargetPlayerBuilding {
        get {
            return Context.Street.PlayerBuildings.Get(targetPlayerBuildingId);
        }
    }

    protected override void ExecuteAction() {
        // If the building no longer exists, the charge still completes but has no effect.
        if(TargetPlayerBuilding == null) return;

        TargetPlayerBuilding.NextRecoveredTime = LSDateTime.JapanNow;

        // Logging errors are caught so they cannot escape ExecuteAction, which
        // LSMarbleRemoveAction.ProcessResult runs before completing the transaction.
        try {
            APISingletonModel<LogConsumptionAPI>.Instance.LogRecoveryTimeShortened(MarbleAmount, LSGameManager.CurrentScene, TargetPlayerBuilding.BuildingData);
        }
        catch(System.IO.IOException e) {
            UnityEngine.Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
        }
        catch(Exception e) {
            UnityEngine.Debug.LogException(e);
            LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
        }
    }

    /// <summary>
    /// Adds the building id to the base map so the data constructor can restore the target.
    /// </summary>
    public override Dictionary<string, object> GetDataDictionary () {
        Dictionary<string, object> dataDictionary = base.GetDataDictionary();
        dataDictionary[DATA_KEY_TARGET_PLAYER_BUILDING_ID] = targetPlayerBuildingId;
        return dataDictionary;
    }
}
