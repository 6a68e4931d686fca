/// <summary>
/// Success is zero and None aliases it, so both compare equal.
/// </summary>
public enum LSMarbleActionErrorType
{
    Success,
    Unknown,
    SystemError,
    RejectedOnApplicationLayer,
    Interrupted,
    TransactionSaveFailed,

    None = Success,
}
