/// <summary>
/// Kinds of marble action, numbered from Add at 1 in declaration order, so BuyReservation is 28 and
/// zero matches no member; inserting or reordering entries shifts every later value.
/// </summary>
public enum LSMarbleActionType
{
    Add = 1,
    SectionExtension,
    ItemExchange,
    CoinExchange,
    BuildTimeShortening,
    ShoppingAll,
    ItemGeneration,
    ItemGenerationTimeShortening,
    KeseranPasaran,
    Fishing,
    RecoveryTimeShortening,
    BuildingBuy,
    BuildingUpgrade,
    RoadBuy,
    PremiumGacha,
    Noop,
    MissionItemExchange,
    ClothChange,
    MissionExpendTime,
    MissionGoal,
    Confiscation,
    PetEvolveTimeShortening,
    PetBuyEgg,
    PetGoOutTimeShortening,
    PetActionTimeShortening,
    ReviewReward,
    MissionActivityExchange,
    BuyReservation
}
