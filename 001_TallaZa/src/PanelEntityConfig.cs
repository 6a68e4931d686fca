/// <summary>
/// パネルに関する設定
/// </summary>
public static class PanelEntityConfig
{

    public const string NAME_A = "A";

    /// <summary>
    /// プレハブ名
    /// </summary>
    public const string BUILD_TIME = "LSPanelBuildTime";

    /// <summary>
    /// プレハブ名
    /// </summary>
    public const string GENERATE_ITEM_TIME = "LSPanelGenerateItemTime";

    /// <summary>
    /// PanelType has a member with the same text, LSBonusPanel, but most values here differ from
    /// their PanelType member, e.g. LSPanelFishing against FishingPanel, so neither can be made
    /// from the other by text.
    /// </summary>
    public const string BONUS_PANEL = "LSBonusPanel";

    /// <summary>
    /// さかな釣り
    /// </summary>
    public const string FISHING_PANEL = "LSPanelFishing";


    /// <summary>
    /// 水車
    /// </summary>
    public const string WATERWHEEL_PANEL = "WaterWheelPanel";

    /// <summary>
    /// WaterWheelPanel, WorkShopPanel, KeseranPasaranPanel, ResidentPanel, VehicleStationPanel and
    /// HousePanel lack the LS prefix that the other panel values carry.
    /// </summary>
    public const string WORKSHOP_PANEL = "WorkShopPanel";

    public const string KESERAN_PASARAN_PANEL = "KeseranPasaranPanel";

    public const string RESIDENT_PANEL = "ResidentPanel";

    /// <summary>
    /// ショップのパネル
    /// </summary>
    public const string SHOP_PANEL = "LSPanelShop";

    public const string VEHICLE_STATION_PANEL = "VehicleStationPanel";

    /// <summary>
    /// おうち
    /// </summary>
    public const string HOUSE_PANEL = "HousePanel";

    public const string GATE_PANEL = "LSGatePanel";

    public const string COLLECT_PANEL = "LSPanelCollect";

    public const string SWEETS_CATCH_PANEL = "LSSweetsCatchPanel";

    public const string CONTINUOUS_COLLECTION_PANEL = "LSPanelContinuousCollection";

    public const string FLOOR_PANEL = "LSPanelFloor";

    public const string WALLPAPER_PANEL = "LSPanelWallpaper";

    public const string PET_PANEL = "LSPanelPet";

    public const string PET_HOUSE_PANEL = "LSPanelPetHouse";

    public const string PET_HOTEL_PANEL = "LSPanelPetHotel";

    public const string BUILDING_UTILITY_PANEL = "LSPanelBuildingUtility";

    public const string MISSION_LIBRARY_PANEL = "LSPanelMissionLibrary";

    /// <summary>
    /// These two values, "Actor" and "StaticUI", are named as layers rather than panels, like
    /// UI_CAMERA_3D_LAYER below.
    /// </summary>
    public const string ENTITY_LAYER = "Actor";

    public const string ENTITY_PANEL_LAYER = "StaticUI";

    public const string FRIEND_BUILDING_PANEL = "LSPanelFriendBuilding";

    public const string PIN_PANEL = "LSPanelPin";

    public const string PIN_BUILD_PANEL = "LSPanelPinBuildTime";

    public const string TAKARAKUJI_SELLER_PANEL = "LSPanelTakarakujiSeller";

    /// <summary>
    /// The value spells COllector with a capital O, unlike the PanelType member
    /// LSPanelItemAutoCollector, so the two strings differ in case.
    /// </summary>
    public const string ITEM_AUTO_COLLECTOR_PANEL = "LSPanelItemAutoCOllector";
    
    /// <summary>
    /// 3DのCamera用のLayer名
    /// </summary>
    public const string UI_CAMERA_3D_LAYER = "UICamera3D";
}
