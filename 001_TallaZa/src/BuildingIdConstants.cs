/// <summary>
/// コードで特別扱いする建物の ID。
/// </summary>
public static class BuildingIdConstants
{
	/// <summary>
	/// チュートリアル用ゲートの床デコ。置いたあと同じオブジェクトのまま続けて配置する (FloorController)。
	/// </summary>
	public const int DECO_FLOOR_ID_TUTORIALGATE = 43;
}
