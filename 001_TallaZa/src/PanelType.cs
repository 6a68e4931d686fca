/// <summary>
/// Panel kinds are numbered implicitly from None = 0 in declaration order.
/// </summary>
public enum PanelType
{
    None,
    BuildTime,
    LSBonusPanel,
    FishingPanel,
    WaterWheelPanel,
    GenerateItemTime,
    SweetsCatchPanel,
    WorkShopPanel,
    KeseranPasaranPanel,
    ResidentPanel,
    LSPanelShop,
    BusStopPanel,
    HousePanel,
    LSGatePanel,
    VehicleStationPanel,
    Collect,
    LSPanelContinuousCollection,
    /// <summary>
    /// Missing1, Missing2 and Missing hold their slots. Inserting or removing any member renumbers
    /// every member after it; for example, LSPanelPet is 19.
    /// </summary>
    Missing1,
    Missing2,

    LSPanelPet,
    LSPanelPetHouse,
    LSPanelPetEvolution,
    Missing,
    LSPanelMissionLibrary,
    LSPanelFriendBuilding,
    Pin,
    PinBuildTime,
    LSPanelBuildingUtility,
    LSPanelTakarakujiSeller,
    LSPanelItemAutoCollector,
    ItemsListPanel,
}
