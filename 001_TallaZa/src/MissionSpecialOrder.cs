/*
 * For each player building that is a shop, calls ShoppingAll with true and with whether the player
 * scene is active, so that items ordered during a mission can be made right away. Buildings that
 * are not shops are skipped by the as cast.
 */
using UnityEngine;
using TallaZa.Data;

/// <summary>
/// ミッションに依る特殊処理
/// </summary>
public class MissionSpecialOrder
{
    /// <summary>
    /// ミッション中に注文した商品がすぐ作れるようにする
    /// </summary>
    public static void MakeShopFillCountToZero()
    {
        var buildings = LSGameManager.GameContext.Street.PlayerBuildings;
        var shopArray = buildings.GetAllWithoutSpecialDeco(false, false);
        foreach (PlayerBuilding building in shopArray)
        {
            var shopBuilding = building as PlayerShopBuilding;
            if (shopBuilding != null)
            {
                //ショーケースが作る最大数を0にする
                shopBuilding.ShoppingAll(true, LSGameManager.IsPlayerScene);
            }
        }
    }
}
