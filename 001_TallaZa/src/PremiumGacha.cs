/*
 * Draws one building from a gacha series in two stages. The first stage picks a building type from
 * the series' per-type weights, and the second picks one building of that type by its own weight.
 * The building recorded as the street's last gacha prize is removed from the candidates. If that
 * removal leaves its type with no candidates, the type's weight is dropped so the first stage
 * cannot land on an empty type. The None key stands for every building whose type is not House,
 * Shop or Deco, and it uses the series' special weight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PremiumGacha
{
    private Dictionary<buildings_building_type, float> buildingTypeWinWeights;

    // 対象のガチャシリーズ
    private GachaSeries gachaSeriesItem;

    /// <summary>
    /// Indexes LSGachaSeriesManager's series list by position.
    /// </summary>
    public PremiumGacha(int seriesNumber) : this(LSGachaSeriesManager.Instance.gachaSeriesList[seriesNumber])
    {
    }

    public PremiumGacha(GachaSeries gachaSeriesItem)
    {
        this.gachaSeriesItem = gachaSeriesItem;
        this.buildingTypeWinWeights = new Dictionary<buildings_building_type, float>
        {
            { buildings_building_type.House, gachaSeriesItem.WeightOfHouse },
            { buildings_building_type.Shop, gachaSeriesItem.WeightOfShop },
            { buildings_building_type.Deco, gachaSeriesItem.WeightOfDeco },
            { buildings_building_type.None, gachaSeriesItem.WeightOfSpecial }
        };
    }

    /// <summary>
    /// 建物種別を抽選し、その種別の建物の中から1つを抽選する。
    /// 前回引いた建物は抽選対象から除外する。
    /// </summary>
    /// <returns></returns>
    public GachaSeriesBuilding DoGacha()
    {
        var lastGachaSeriesBuildingId = LSGameManager.GameContext.Street.OtherStatus.LastGachaSeriesBuildingId;
        // Null when the last prize is not in this series; then nothing is excluded and no type
        // weight is dropped.
        var lastItem = gachaSeriesItem.GachaSeriesBuildings.Where(f => f.BuildingId == lastGachaSeriesBuildingId).FirstOrDefault();

        var excludeLastResultList = GetExcludeLastResultList(lastItem);
        var weights = GetWeights(excludeLastResultList, lastItem);
        Gacha<buildings_building_type> earthGacha = new Gacha<buildings_building_type>(weights);
        GachaResult<buildings_building_type> result = earthGacha.DoGacha();
        
        var typeDict = new Dictionary<GachaSeriesBuilding, float>(new ReferenceEqualityComparer<GachaSeriesBuilding>());

        foreach (var it in excludeLastResultList)
        {
            // Zero-weight buildings are skipped with a warning and never become candidates.
            if (it.weight == 0)
            {
                SE9Logger.LogWarning("building id:" + it.BuildingId + " is not set.");
            }
            else if (result.giftKey != buildings_building_type.None)
            {
                if (it.BuildingType == (int)result.giftKey)
                {
                    typeDict.Add(it, it.weight);
                }
            }
            else if (GetBuildingType(it.BuildingType) == buildings_building_type.None)
            {
                typeDict.Add(it, it.weight);
            }
        }

        Gacha<GachaSeriesBuilding> bGacha = new Gacha<GachaSeriesBuilding>(typeDict);
        return bGacha.DoGacha().giftKey;
    }

    //さっき出たtypeの建物タイプがなければ、typeをなしにする
    private Dictionary<buildings_building_type, float> GetWeights(List<GachaSeriesBuilding> excludeLastResultList, GachaSeriesBuilding lastItem)
    {
        // Copies the constructor's weights so removing a type affects only this draw.
        var weights = new Dictionary<buildings_building_type, float>(this.buildingTypeWinWeights);
        if (lastItem != null)
        {
            var lastType = GetBuildingType(lastItem.BuildingType);
            var existCount = 0;
            foreach (var g in excludeLastResultList)
            {
                if (GetBuildingType(g.BuildingType) == lastType)
                {
                    existCount++;
                }
            }
        
            // For example, if a series' only Deco building was the last prize, no Deco remains in
            // the list, so Deco is removed from the type weights.
            if (existCount == 0)
            {
                var removed = weights.Remove(lastType);
                Debug.Log("remove = " + removed);
            }
        }
        
        return weights;
    }
    
    //さっき出た建物は、次回対象から除外する（同じ建物が出ないように次回用「外」の対象の抽選用リスト）
    private List<GachaSeriesBuilding> GetExcludeLastResultList(GachaSeriesBuilding lastItem)
    {
        var excludeLastResultList = new List<GachaSeriesBuilding>(gachaSeriesItem.GachaSeriesBuildings);
        if (lastItem != null)
        {
            // Iterates backwards so RemoveAt does not shift entries still to be visited; every
            // entry with the last prize's building id is removed, not just the first.
            for (var i = excludeLastResultList.Count - 1; i >= 0; i--)
            {
                if (excludeLastResultList[i].BuildingId == lastItem.BuildingId)
                {
                    excludeLastResultList.RemoveAt(i);
                }
            }
        }

        return excludeLastResultList;
    }

    /// <summary>
    ///  数値から建物種別[house or shop or deco or None(それ以外)]のenumを返す
    /// </summary>
    private buildings_building_type GetBuildingType(int buildingType)
    {
        var result = buildings_building_type.None;
        // Any number outside House, Shop and Deco maps to None, the special group.
        switch ((buildings_building_type)buildingType)
        {
            case buildings_building_type.House:
                result = buildings_building_type.House;
                break;
            case buildings_building_type.Shop:
                result = buildings_building_type.Shop;
                break;
            case buildings_building_type.Deco:
                result = buildings_building_type.Deco;
                break;
            default:
                result = buildings_building_type.None;
                break;
        }

        return result;
    }
}
