/// <summary>
/// キャラクターのパーツ。CharacterPartHelper が SS のレイヤー (CharacterPartOnSsSpriteType) と相互に変換する。
/// 目と顔は開閉・表情ごとに分かれ、同じレイヤーに載る。
/// </summary>
public enum CharacterPartType
{
	Undefined = -1,	// スプライトが存在しない
	/// <summary>
	/// Only Undefined has an explicit value other than None; members after None are numbered 1, 2,
	/// 3 and so on in declaration order, so reordering or inserting members changes their integer
	/// values.
	/// </summary>
	None = 0,
	SleeveFront,
	HandFront,
	Drop,
	Mask,
	FaceFront,
	FaceFrontSad,
	Reserve,
	EarOrHatFront,
	EyeFrontOpened,
	EyeFrontClosed,
	EyeBackOpened,
	EyeBackClosed,
	Head,
	FaceBack,
	ShirtFront,
	Pants,
	ShoesFront,
	FootFront,
	BottomFront,
	LegFront,
	Body,
	EarOrHatBack,
	ShirtBack,
	ShoesBack,
	FootBack,
	BottomBack,
	LegBack,
	Tail,
	Item,
	SleeveBack,
	HandBack,
}
