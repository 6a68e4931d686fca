/*
 * Marble-spending action that buys a new building in a given scene. It records the scene and
 * building id, so it can be saved through GetDataDictionary and rebuilt from that dictionary.
 * ExecuteAction buys on the active street without charging marbles again and keeps the new player
 * building. Request passes that building to its callback along with the base result.
 */
using TallaZa.Data;
using System;
using System.IO;
using System.Collections.Generic;

public class LSMarbleBuildingBuyAction : LSMarbleRemoveAction
{
    #region キー

    public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";

    private const string DATA_KEY_SCENE_ID              = "sceneId";
    private const string DATA_KEY_BUILDING_ID           = "buildingId";

    #endregion // キー



    #region メンバ変数

    /// <summary>
    /// Id of the master Building, resolved through Context.Buildings on each access.
    /// </summary>
    private int buildingId;

    #endregion // メンバ変数



    #region コンストラクタ

    public LSMarbleBuildingBuyAction(GameContext context,int marbleAmount,scenes_id sceneId,Building building)
        :base(context,LSMarbleActionType.BuildingBuy,marbleAmount,ITEM_TYPE_CODE)
    {
        this.SceneId = sceneId;
        this.buildingId = building.Id;
    }


    public LSMarbleBuildingBuyAction(GameContext context,Dictionary<string,object> data)
        :base(context,data)
    {
        // Both values are read as long and narrowed, while GetDataDictionary writes them as int.
        this.SceneId = (scenes_id)GetSafely<long>(data,DATA_KEY_SCENE_ID);
        this.buildingId = (int)GetSafely<long>(data,DATA_KEY_BUILDING_ID);
    }

    #endregion // コンストラクタ



    #region プロパティ

    public scenes_id SceneId
    {
        get;
        private set;
    }


    public Building Building
    {
        get
        {
            return Context.Buildings.Get(buildingId);
        }
    }


    /// <summary>
    /// Set by ExecuteAction. It stays null until the purchase has run, or when the building id does
    /// not resolve.
    /// </summary>
    public PlayerBuilding BoughtPlayerBuilding
    {
        get;
        private set;
    }


    #endregion // プロパティ



    #region メソッド

    /// <summary>
    /// A null callback becomes a no-op. The lambda reads BoughtPlayerBuilding when the base request
    /// completes, not when Request is called.
    /// </summary>
    public void Request(Action<LSMarbleActionResult,PlayerBuilding> callback)
    {
        callback = callback ?? new Action<LSMarbleActionResult,PlayerBuilding>(SE9UnityTools.Noop);

        Request(
            baseResult =>
            {
                callback(baseResult,BoughtPlayerBuilding);
            });
    }


    protected override void ExecuteAction()
    {
        if(Building == null)
        {
            return;
        }

        PlayerBuildingSet playerBuildings = Context.ActiveStreet.PlayerBuildings;

        BoughtPlayerBuilding = playerBuildings.BuyBuildingWithoutMarbles(SceneId,Building);

        // Logging errors are reported but not rethrown, so the purchase above stands even if the
        // log cannot be sent.
        try
        {
            APISingletonModel<LogConsumptionAPI>.Instance.LogPayBuildingBuilt(
                MarbleAmount,
                LSGameManager.CurrentScene,
                Building
            );
        }
        catch(IOException exception)
        {
            UnityEngine.Debug.LogWarning("An IOException thrown while logging cash payment: " + exception);
        }
        catch(System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
            LSErrorReport.OnUnexpectedException(e,LSErrorReportType.UnexpectedException);
        }
    }


    public override Dictionary<string,object> GetDataDictionary()
    {
        Dictionary<string,object> dictionary = base.GetDataDictionary();

        dictionary[DATA_KEY_SCENE_ID] = (int)SceneId;
        dictionary[DATA_KEY_BUILDING_ID] = buildingId;

        return dictionary;
    }

    #endregion // メソッド
}
