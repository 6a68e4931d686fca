/// <summary>
/// Explicit item codes 10000 to 10002, so the value 0 matches no member.
/// </summary>
public enum PaymentItemCode {
    COIN = 10000,
    MARBLE = 10001,
    HEART = 10002,
}
