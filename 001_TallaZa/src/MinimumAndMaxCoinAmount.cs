/// <summary>
/// Pairs a lower and an upper coin amount; a default struct sets both to zero.
/// </summary>
public struct MinimumAndMaxCoinAmount
{
    public int minimumCoinAmount;

    public int maxCoinAmount;
}
