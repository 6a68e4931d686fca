/*
 * Names the target types of tutorial navigation entries, marked with the
 * CodeGenerator_EntityFieldType attribute from TallaZa.CodeGenerator.
 */
using TallaZa.CodeGenerator;

[CodeGenerator_EntityFieldType]
public enum tutorial_navigations_target_type
{
    /// <summary>
    /// Zero is the enum's default value, so an unset field reads as None.
    /// </summary>
    None                              = 0,
    /// <summary>
    /// Object targets occupy 1 to 12; values 13 to 99 are unused.
    /// </summary>
    ObjectBuilding                    = 1,
    ObjectFieldItem                   = 2,
    ObjectFish                        = 3,
    ObjectLeftScroll                  = 4,
    ObjectRightScroll                 = 5,
    ObjectTappablePasserby            = 6,
    ObjectKesaranPasaran              = 7,
    ObjectNpc                         = 8,
    ObjectFloor                       = 9,
    ObjectWallpaper                   = 10,
    ObjectPin                         = 11,
    ObjectBuildingLevelChange         = 12,
    /// <summary>
    /// UI targets run without gaps from 100 to 135.
    /// </summary>
    UIMainMenuTrigger                 = 100,
    UIMainMenuShopIcon                = 101,
    UIMainMenuFriendIcon              = 102,
    UIMainMenuItemIcon                = 103,
    UIShopTab                         = 104,
    UIShopListItemBuilding            = 105,
    UIShopBuyQuestion                 = 106,
    UISidePanelMove                   = 107,
    UISidePanelReplace                = 108,
    UISidePanelSell                   = 109,
    UISidePanelUpgrade                = 110,
    UISidePanelProduce                = 111,
    UISidePanelUrikiri                = 112,
    UISidePanelPump                   = 113,
    UIWorkShopListItem                = 114,
    UIVisitFriendListItemNPC          = 115,
    UIBuildingIconUpgrade             = 116,
    UIBuildingIconCollect             = 117,
    UIBuildingIconFortuneTelling      = 118,
    UIBuildingIconHelpFriend          = 119,
    UITopBarCarnivalButton            = 120,
    UISidePanelClock                  = 121,
    UIClockPanelNumber                = 122,
    UIDecoDeployButton                = 123,
    UISidePanelPinMove                = 124,
    UISidePanelLevelChange            = 125,
    UILevelChangesDialogChangeButton  = 126,
    UISidePanelMissionLibrary         = 127,
    UIMissionLibrariesPanelGroupButton= 128,
    UIMissionLibrariesPanelStartButton= 129,
    UISidePanelDetailButton           = 130,
    UISidePanelUtilityButton          = 131,
    UISidePanelInsert                 = 132,
    UISidePanelRangeSelection         = 133,
    UISidePanelWarehouse              = 134,
    /// <summary>
    /// Every member has an explicit number, so reordering the lines leaves each stored value
    /// unchanged.
    /// </summary>
    UICharacterQuestIcon              = 135,
}
