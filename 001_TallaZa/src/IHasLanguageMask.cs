/// <summary>
/// 言語ごとに有効・無効が決まるマスターデータ。判定は LSLocalization.IsActiveWithLanguage。
/// </summary>
public interface IHasLanguageMask
{
	/// <summary>有効な言語</summary>
	LSLanguageMask LanguageMask { get; }
}
