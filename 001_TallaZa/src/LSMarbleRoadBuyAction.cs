using System.Collections.Generic;
using TallaZa.Data;
using System;
using Debug = UnityEngine.Debug;

/// <summary>
/// Buy building with marbles, not money.
/// </summary>
public class LSMarbleRoadBuyAction : LSMarbleRemoveAction
{
    /// <summary>
    /// <para>アイテムコード:<c>dreamgarden_coin_009、</c></para>
    /// </summary>
    public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

    /// <summary>
    /// Key name for SceneId in <c>GetDataDictionary</c> method. 
    /// </summary>
    private const string DATA_KEY_SCENE_ID = "sceneId";

    /// <summary>
    /// Key name for DecoBuildingId in <c>GetDataDictionary</c> method. 
    /// </summary>
    private const string DATA_KEY_DECO_ROAD_BUILDING_ID = "decoRoadBuildingId";

    /// <summary>
    /// Key name for LeftSection in <c>GetDataDictionary</c> method. 
    /// </summary>
    private const string DATA_KEY_LEFT_SECTION = "leftSection";

    /// <summary>
    /// Building Data to be sent.
    /// </summary>
    private int decoRoadBuildingId;

    /// <summary>
    /// Bought Building Data.
    /// </summary>
    private PlayerDecoBuilding boughtRoad;

    /// <summary>
    /// Buy the given road deco building with marbles.
    /// </summary>
    public LSMarbleRoadBuyAction(TallaZa.Data.GameContext context, int marbleAmount, scenes_id sceneId, Building decoRoadBuilding, int leftSection)
        : base(context, LSMarbleActionType.RoadBuy, marbleAmount, ITEM_TYPE_CODE)
    {
        this.SceneId = sceneId;
        this.LeftSection = leftSection;

        // With a null building the id stays 0, and ExecuteAction then does nothing if no building
        // has id 0.
        if (decoRoadBuilding != null)
        {
            this.decoRoadBuildingId = decoRoadBuilding.Id;
        }
    }

    /// <summary>
    /// Deserialize from data dictionary.
    /// </summary>
    public LSMarbleRoadBuyAction(TallaZa.Data.GameContext context, Dictionary<string, object> data)
        : base(context, data)
    {
        // Stored as int in GetDataDictionary, but read back as long, then narrowed to int and the
        // enum.
        this.SceneId = (scenes_id)((int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_SCENE_ID));
        this.decoRoadBuildingId = (int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_DECO_ROAD_BUILDING_ID);
        this.LeftSection = (int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_LEFT_SECTION);
    }

    public scenes_id SceneId
    {
        get;
        private set;
    }

    public Building DecoRoadBuilding
    {
        get { return this.Context.Buildings.Get(this.decoRoadBuildingId); }
    }

    public int LeftSection
    {
        get;
        private set;
    }

    /// <summary>
    /// Purchase a building.
    /// </summary>
    /// <param name="callback">Executed callback when processing has been finished.</param>
    public void Request(Action<LSMarbleActionResult, PlayerDecoBuilding> callback)
    {
        // A null callback becomes a no-op, so the wrapper below can always call it.
        callback = callback ?? SE9UnityTools.Noop;
        this.Request(delegate(LSMarbleActionResult baseResult)
        {
            // boughtRoad stays null when ExecuteAction returned early or has not run.
            callback(baseResult, this.boughtRoad);
        });
    }

    protected override void ExecuteAction()
    {
        if (this.DecoRoadBuilding == null) return;

        PlayerBuildingSet playerBuildings = LSGameManager.GameContext.ActiveStreet.PlayerBuildings;
        // The road is added without spending marbles here, since this action itself removes them.
        this.boughtRoad = playerBuildings.BuyRoadWithoutMarbles(this.SceneId, this.DecoRoadBuilding, this.LeftSection);
        // Log consumption for category.
        try
        {
            APISingletonModel<LogConsumptionAPI>.Instance.LogPayBuildingBuilt(
                this.MarbleAmount, LSGameManager.CurrentScene, this.DecoRoadBuilding);
        }
        catch (System.IO.IOException ex)
        {
            // In case where currently, there is no time to check deep inside what happend each case.
            Debug.LogWarning("An IOException thrown while logging cash payment: " + ex);
        }
        catch (Exception ex)
        {
            // Get full information of the error.
            Debug.LogException(ex);
            LSErrorReport.OnUnexpectedException(ex, LSErrorReportType.UnexpectedException);
        }
    }

    /// <summary>
    /// Get serialized dictionary to be restored in constructor as deserializing.
    /// </summary>
    public override Dictionary<string, object> GetDataDictionary()
    {
        Dictionary<string, object> result = base.GetDataDictionary();
        result[DATA_KEY_SCENE_ID] = (int)this.SceneId;
        result[DATA_KEY_DECO_ROAD_BUILDING_ID] = this.decoRoadBuildingId;
        result[DATA_KEY_LEFT_SECTION] = this.LeftSection;
        return result;
    }
}
