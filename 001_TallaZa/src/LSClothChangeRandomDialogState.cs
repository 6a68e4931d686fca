/// <summary>
/// Three states of the random cloth change dialog; ChoosingClothClass is zero.
/// </summary>
public enum LSClothChangeRandomDialogState
{
    ChoosingClothClass,
    ConfirmingBuyWhenOnlyOneClothClass,
    ConfirmingFix
}
