/// <summary>
/// キャラクターの色。値は CharacterColors テーブルの id と一致する (CharacterColorSet.Get)。
/// 色の名前は CharacterColor.Name にあり、ここでは id だけを並べる。
/// </summary>
public enum CharacterColorType
{
	Color1	= 1,
	Color2	= 2,
	Color3	= 3,
}
