/// <summary>
/// SS スプライト上のパーツレイヤー。並びは CharacterPartHelper のレイヤー名 (0001_sleeve_f ...) の順。
/// BuiltinAnimations はパーツではなく、SS に組み込まれたアニメーションのレイヤー。
/// </summary>
public enum CharacterPartOnSsSpriteType
{
	None = 0,
	SleeveFront,
	HandFront,
	Drop,
	Mask,
	FaceFront,
	Reserve,
	EarOrHatFront,
	EyeFront,
	EyeBack,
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
	BuiltinAnimations,
}
