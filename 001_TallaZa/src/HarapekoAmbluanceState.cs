/// <summary>
/// 倒れたほかほかを運ぶ救急車の状態。
/// </summary>
public enum HarapekoAmbluanceState
{
	Loading,
	Ready,
	ComingIintoStreet,
	GoingAway,
	Finished,
}
