/// <summary>
/// Starts at Marble = 1, so Coin is 4 and zero matches no member.
/// </summary>
public enum LSRewardAcquisitionDialogRewardType
{
	Marble = 1,
	Item,
	Heart,
	Coin
}
