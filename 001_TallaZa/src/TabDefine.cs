/*
 * Serializable settings for one shop tab: display name, on and off sprite names, tag name, menu
 * type (Scroll by default) and building class (Shop by default). TabItemScript and
 * shopMenuTabDefine are NonSerialized, so they hold runtime links and are not saved with the
 * asset.
 */
using System;
using UnityEngine;

[Serializable]
public class TabDefine
{
    public bool showResourceProductsInThis;

    public enum TabMenu
    {
        Gacha,
        House,
        Shop,
        Deco,
        Marble,
        Coin,
    }

    public enum TabMenuType
    {
        None,
        Scroll,
        Purchase,
        Exchange,
        Gacha
    }

    public string name = string.Empty;

    [NonSerialized]
    public LSShopTabItem TabItemScript;

    public string onSpriteName = string.Empty;
    public string offSpriteName = string.Empty;

    public string tabTagName = string.Empty;

    public TabMenuType menuType = TabMenuType.Scroll;

    public buildings_building_class building_class = buildings_building_class.Shop;

    [NonSerialized]
    public ShopMenuTabDefine shopMenuTabDefine;
}
