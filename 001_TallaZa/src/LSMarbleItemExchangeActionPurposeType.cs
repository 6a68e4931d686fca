/// <summary>
/// Purposes for an item exchange action, with Unknown as the zero default.
/// </summary>
public enum LSMarbleItemExchangeActionPurposeType
{
    Unknown,
    BuyBuilding,
    UpgradeBuilding,
    GetRequestedItem,
    BuyStoryTicket,
    GetMealItem
}
