/// <summary>
/// Member order fixes the numeric values; append rather than insert.
/// </summary>
public enum LoadingAnimationType
{
    ModalLewis,
    ModelessSmallLewis,
    Wait,
    Save,
}
