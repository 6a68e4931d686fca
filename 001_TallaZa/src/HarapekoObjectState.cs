/// <summary>
/// 街に現れたほかほか (Harapeko) の状態。
/// </summary>
public enum HarapekoObjectState
{
	NoHarapeko,						// いない
	Ready,							// 登場準備
	ComingIntoStreet,				// 街に入ってくる
	Staying,						// 滞在中
	FallingDown,					// 倒れている
	TimeUp,							// 時間切れ
	GoingAwayWithFilledStomach,		// 満腹で帰る
	GoingAwayWithUnfilledStomach,	// 空腹のまま帰る
}
