/*
 * Gathers what a shop list entry needs: name, description and warning text, an optional display
 * end time, coin and marble prices, required items, experience and bonus, building class and type,
 * possession limits and display flags. It also loads the menu image into a UISprite and reacts to
 * item selection and navigation clicks on the main shop panel.
 */
using TallaZa.Data;
using System;
using System.Collections.Generic;

public interface IShopListItemDescription
{
    string Name { get; }
    string Description { get; }
    string WarningText { get; }
    DateTime? DisplayToDatetime { get; }
    int RequiredCoin { get; }
    int RequiredMarble { get; }
    IEnumerable<RequiredItemsToBuild> RequiredItems { get; }
    int ShoppingExperience { get; }
    int ShoppingBonus { get; }
    buildings_building_class BuildingClass { get; }
    buildings_building_type BuildingType { get; }
    bool IsPRItem { get; }
    int MaxPossesions { get; }
    int CurrentPosessions { get; }
    bool ShouldBeShaded { get; }
    bool ShouldShowMaxBuildingsUI { get; }
    bool ShouldShowNewBadge { get; }

    void LoadShopMenuImageSpriteTo(UISprite uiSprite);
    void OnItemSelect(LSShopScrollListViewItem listViewItem, LSShopMenuMainPanel shopMenuMainPanel);
    void OnNavigationAreaClick(LSShopMenuMainPanel shopMenuMainPanel);
}
