/*
 * Filters cloth rows down to what the player may pick. Each query combines the player's language,
 * a selection situation, a theme-or-not type and a cloth class.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// 着せ替えテーブルの集合
/// </summary>
public class ClothSet : DbEntitySet<GameContext, Cloth>
{
	public ClothSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public ClothSet(GameContext context, IEnumerable<Cloth> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public ClothSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	#region 検索メソッド

	/// <summary>
	/// 指定した状態で ユーザーが選択可能なテーマ外の着せ替えを取得（未選択(表示上の Default)を除く）
	/// （表示上の Base は含まれるので Default工程が必要）
	/// </summary>
	public IEnumerable<Cloth> GetAvailableNonThemeClothes(clothes_clothes_class class_, Cloth.SelectionSituation situation)
	{
		// The language is read once, when the call is made. The returned query is lazy and runs
		// its checks only when it is enumerated.
		var lang = Context.Player.Language;
		// Rows typed All count as non-theme too. Only rows that are active for the language,
		// available in the situation and of the requested class are kept.
		return Entities.Where(x => x.IsActiveWithLanguage(lang) && x.IsAvailableWith(situation) &&
								(x.ClothesType == clothes_clothes_type.All ||
								 x.ClothesType == clothes_clothes_type.NoTheme) &&
								 x.ClothClass == class_
		);
	}

	/// <summary>
	/// 指定した状態で ユーザーが選択可能なテーマの靴を取得
	/// </summary>
	public IEnumerable<Cloth> GetAvailableThemeShoes(Cloth.SelectionSituation situation)
	{
		var lang = Context.Player.Language;
		// Keeps Shoes-class rows typed All or Theme, so All-typed shoes appear here and also in
		// the non-theme query for Shoes.
		return Entities.Where(x => x.IsActiveWithLanguage(lang) && x.IsAvailableWith(situation) &&
								(x.ClothesType == clothes_clothes_type.All ||
								 x.ClothesType == clothes_clothes_type.Theme) &&
								 x.ClothClass == clothes_clothes_class.Shoes);
	}

	#endregion

	private void Initialize_Generated()
	{
	}
}
