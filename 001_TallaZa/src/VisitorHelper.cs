/*
 * Picks a shop for a visitor at random, weighted toward shops near the visitor's current section.
 * Returns null when the game manager is missing or switching scenes, or when no shop in the
 * current scene is available.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// お客さん(ゲストと住人)関係ユーティリティ
/// </summary>
public static class VisitorHelper
{
    /// <summary>
    /// お店の抽選
    /// </summary>
    public static PlayerShopBuilding ChooseTargetShop(GameObject visitor)
    {
        var gm = LSGameManager.Instance;
        if (gm == null || gm.IsSwitchingScene) { return null; }

        // 候補リストの店
        var street = LSGameManager.GameContext.ActiveStreet;
        var pbs = street.PlayerBuildings;
        var shops = pbs.GetAllInScene<PlayerShopBuilding>(LSGameManager.CurrentScene);
        var avaShops = shops.Where(s => s.IsAvailable(LSGameManager.IsPlayerScene));
        if (!avaShops.Any()) return null;

        // 現在いるセクション番号
        float currentSection = LSMoveObjectUtil.CalcSectionNumberOf(visitor);

        // The weight is 1 / (distance + 1) from the shop's center section, e.g. a visitor at 10
        // and a shop with LeftSection 12 and Width 4 give center 14 and weight 0.2. ToDictionary
        // throws if EntityIdEqualityComparer finds two shops equal.
        var shopWeightMap = avaShops.ToDictionary<PlayerShopBuilding, PlayerShopBuilding, float>(
            shop => shop,
            shop =>
            {
                // 建物中心のセクション番号
                var shopCenterSection = shop.LeftSection + shop.Width / 2.0f;
                // 距離
                var divergence = Mathf.Abs(currentSection - shopCenterSection);
                // 重み付け
                return 1.0f / (divergence + 1.0f);
            }, new TallaZa.Data.EntityIdEqualityComparer<PlayerShopBuilding>());
        return SE9Utility.PickRandomWithWeight(shopWeightMap);
    }
}
