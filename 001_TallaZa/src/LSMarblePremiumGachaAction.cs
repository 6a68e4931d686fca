/*
 * Marble-spending action that builds a pre-chosen premium gacha prize building in the Loft scene
 * when it executes. It is created either from a series and building, which passes the marble
 * amount and fixed item type code to the base, or rebuilt from a data dictionary.
 * GetDataDictionary writes the two ids under the same keys that the dictionary constructor reads.
 * ExecuteAction stores the built building in PrizePlayerBuilding, and Request hands it to its
 * callback on success.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TallaZa.Data;

public class LSMarblePremiumGachaAction : LSMarbleRemoveAction
{
    /// <summary>
    /// Item type code of premium gacha
    /// </summary>
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_015";

    private const string DATA_KEY_GACHA_SERIES_ID = "gachaSeriesId";
    private const string DATA_KEY_PRIZE_BUILDING_ID = "prizeBuildingId";

    /// <summary>
    /// Id of GachaSeries master
    /// </summary>
    private int gachaSeriesId;
    
    /// <summary>
    /// Id of prize building
    /// </summary>
    private int prizeBuildingId;

    public LSMarblePremiumGachaAction(GameContext context, int marbleAmount, GachaSeries gachaSeries, Building prizeBuilding)
		: base(context, LSMarbleActionType.PremiumGacha, marbleAmount, LSMarblePremiumGachaAction.ITEM_TYPE_CODE)
	{
        gachaSeriesId = gachaSeries.Id;
        prizeBuildingId = prizeBuilding.Id;
    }

    public LSMarblePremiumGachaAction(GameContext context, Dictionary<string, object> data)
		: base(context, data)
	{
        // Values are read back as long and cast to int; GetDataDictionary writes these ints under
        // the same keys.
        prizeBuildingId = (int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_PRIZE_BUILDING_ID);
        gachaSeriesId = (int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_GACHA_SERIES_ID);
    }

    public Building PrizeBuilding
    {
        get
        {
            // Looked up from the context by id on every access, so only the id needs to be stored
            // and restored.
            return this.Context.Buildings.Get(prizeBuildingId);
        }
    }

    public PlayerBuilding PrizePlayerBuilding { get; private set; }

    public void Request(Action<LSMarbleActionResult, PlayerBuilding> callback, int remainRetryCount)
    {
        // A null callback becomes a no-op so the result lambda can call it unconditionally;
        // failures pass null instead of the prize.
        callback = callback ?? SE9UnityTools.Noop<LSMarbleActionResult, PlayerBuilding>;

        Request(result =>
        {
            if (result.IsSucceeded)
            {
                callback(result, PrizePlayerBuilding);
            }
            else
            {
                callback(result, null);
            }
        });
    }

    protected override void ExecuteAction()
    {
        // With no matching building nothing is built and PrizePlayerBuilding keeps its previous
        // value.
        if (PrizeBuilding == null) { return; }

        var activeStreet = LSGameManager.GameContext.ActiveStreet;
        var playerBuildings = activeStreet.PlayerBuildings;

        // The prize always goes into the Loft scene of the active street, whatever scene is
        // current.
        this.PrizePlayerBuilding = playerBuildings.BuildBuilding(scenes_id.Loft, PrizeBuilding);

        // Logging is wrapped so its failures do not undo the build above. An IOException is only
        // logged as a warning; any other exception is also sent to the error report.
        try
        {
            APISingletonModel<LogConsumptionAPI>.Instance.LogPremiumGachaExecuted(this.MarbleAmount,
                                                                scenes_id.Loft,
                                                                (buildings_id)this.prizeBuildingId,
                                                                this.gachaSeriesId);
        }
        catch (IOException e)
        {
            UnityEngine.Debug.LogWarning("An IOException thrown while logging cash payment: " + e);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
            LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
        }
    }

    public override Dictionary<string, object> GetDataDictionary()
    {
        Dictionary<string, object> dict = base.GetDataDictionary();
        dict[DATA_KEY_GACHA_SERIES_ID] = gachaSeriesId;
        dict[DATA_KEY_PRIZE_BUILDING_ID] = prizeBuildingId;
        return dict;
    }

}
