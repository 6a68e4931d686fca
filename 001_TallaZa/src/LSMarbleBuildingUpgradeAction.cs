/*
 * Marble-spending action that upgrades a player building to a target level. The building id and
 * level are saved through GetDataDictionary and read back by the dictionary constructor.
 * ExecuteAction resolves the building on the current street and upgrades it without charging
 * marbles again. It then logs the consumption, reporting but not rethrowing logging errors.
 */
using TallaZa.Data;
using System.IO;
using System.Collections.Generic;

public class LSMarbleBuildingUpgradeAction : LSMarbleRemoveAction
{
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";
    private const string DATA_KEY_PLAYER_BUILDING_ID = "playerBuildingId";
    private const string DATA_KEY_TO_LEVEL = "toLevel";

    /// <summary>
    /// Stays 0 when the constructor receives a null building; ExecuteAction returns early if no
    /// building has the stored id.
    /// </summary>
    private int playerBuildingId;

    public LSMarbleBuildingUpgradeAction(GameContext context, int marbleAmount,
        PlayerBuilding playerBuilding, int toLevel)
        : base(context, LSMarbleActionType.BuildingUpgrade, marbleAmount, ITEM_TYPE_CODE)
    {
        ToLevel = toLevel;
        if (playerBuilding != null)
        {
            playerBuildingId = playerBuilding.Id;
        }
    }

    public LSMarbleBuildingUpgradeAction(GameContext context, Dictionary<string, object> data)
        : base(context, data)
    {
        playerBuildingId = (int)GetSafely<long>(data, DATA_KEY_PLAYER_BUILDING_ID);
        ToLevel = (int)GetSafely<long>(data, DATA_KEY_TO_LEVEL);
    }

    /// <summary>
    /// Target level, passed as is to PayAndUpgradeBuildingWithoutMarbles.
    /// </summary>
    public int ToLevel { get; private set; }

    protected override void ExecuteAction()
    {
        PlayerBuildingSet playerBuildings = Context.Street.PlayerBuildings;

        PlayerBuilding playerBuilding
            = playerBuildings.GetPlayerBuilding(playerBuildingId);
        
        if (playerBuilding == null)
        {
            return;
        }

        // The upgrade happens before logging, so a failed log does not undo it.
        playerBuildings.PayAndUpgradeBuildingWithoutMarbles(playerBuilding, ToLevel);

        try
        {
            APISingletonModel<LogConsumptionAPI>.Instance.LogPayBuildingBuilt(
                MarbleAmount,
                LSGameManager.CurrentScene,
                playerBuilding.BuildingData);
        }
        catch (IOException exception)
        {
            UnityEngine.Debug.LogWarning("An IOException thrown while logging cash payment: " + exception);
        }
        catch(System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
            LSErrorReport.OnUnexpectedException(e,LSErrorReportType.UnexpectedException);
        }
    }

    public override Dictionary<string, object> GetDataDictionary()
    {
        Dictionary<string, object> dictionary = base.GetDataDictionary();

        dictionary[DATA_KEY_PLAYER_BUILDING_ID] = playerBuildingId;
        dictionary[DATA_KEY_TO_LEVEL] = ToLevel;

        return dictionary;
    }
}
