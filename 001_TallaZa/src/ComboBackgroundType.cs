/// <summary>
/// コンボの背景の種類 (Combo.BackgroundType)。
/// </summary>
public enum ComboBackgroundType
{
	Static,
	Animation,
}
