using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;

/// <summary>
/// 占い。景品 (GachaItems) の中から当たりの重み (WinWeight) に比例して 1 つを引く。
/// ハートの支払いと履歴 (PlayerUranaiHistories) への記録は LSFortuneTellingRoomPanel が行う。
/// </summary>
public class FortuneTelling
{
	/// <summary>
	/// 当たりの珍しさ。景品のレアリティ (gacha_items_rarity_type) のうち、ノーマル以外はレア。
	/// </summary>
	public enum RareRank
	{
		normal,
		rare,
	}

	/// <summary>
	/// 占いを 1 回引く。
	/// 引けるのはプレイヤーの言語で有効な景品だけで、重みが null の景品は 1 として数える。
	/// </summary>
	public FortuneTellingResult DoFortuneTelling()
	{
		GameContext context = LSGameManager.GameContext;
		var language = context.Player.Language;

		var weights = new Dictionary<GachaItem, float>(new ReferenceEqualityComparer<GachaItem>());
		foreach (GachaItem item in context.GachaItems.OfLanguage(language).Where(x => x.IsValid)) {
			weights.Add(item, item.WinWeight ?? 1);
		}

		GachaItem won = new Gacha<GachaItem>(weights).DoGacha().giftKey;
		if (won == null) {
			throw new System.InvalidOperationException("no gacha item to draw");
		}

		return new FortuneTellingResult {
			gachaInfo = won,
			rareRank = won.RarityType == gacha_items_rarity_type.Normal ? RareRank.normal : RareRank.rare,
		};
	}
}
