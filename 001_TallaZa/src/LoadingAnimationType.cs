/// <summary>
/// Member order fixes the numeric values; append rather than insert.
/// </summary>
public enum LoadingAnimationType
{
    ModalLewis,
    ModelessSmallLewis,
    Wait,
    Save,

    // Aliases: the loading character's newer name, and the launch screens that use the modal one.
    ModalLariette = ModalLewis,
    ExtraDarkLariette = ModalLewis,
    ModalFirstStart = ModalLewis,
}
