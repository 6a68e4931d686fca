/*
 * Holds one gacha series row together with its building and stamp-count weight lists, which carry
 * no Column attribute and are assigned from outside. Derived properties resolve sprite and ticket
 * ids through the shared LSGameManager.GameContext on each read. GetStampCountLot draws a stamp
 * count from the weight list, and the static GetSlideImageSprites merges slide sprites across
 * several series.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TallaZa;
using TallaZa.Data;
using TallaZa.CodeGenerator;

// ガチャシリーズ
public class GachaSeries
{
    // スライド画像のスプライトIDリスト(,区切り)
    [Column("slide_image_sprite_ids")]
    string _slideImageSpriteIds;
    // ID
    [Column("id")]
    public int Id { get; set; }
    // 表示名
    [Column("label_name")]
    public string LabelName { get; set; }
    // 画像ファイル名
    [Column("series_image_sprite_id")]
    public int SeriesImageSpriteId { get; set; }
    // ショップの出現比重
    [Column("weight_of_shop")]
    public int WeightOfShop { get; set; }
    // 家の出現比重
    [Column("weight_of_house")]
    public int WeightOfHouse { get; set; }
    // 飾りビルディングの出現比重
    [Column("weight_of_deco")]
    public int WeightOfDeco { get; set; }
    // 特殊ビルディングの出現比重
    [Column("weight_of_special")]
    public int WeightOfSpecial { get; set; }
    // 必要ビー玉
    [Column("required_marble")]
    public int RequiredMarble { get; set; }
    // 利用できるガチャチケットID
    [Column("required_gacha_ticket_id")]
    public int? RequiredGachaTicketId { get; set; }
    // ガチャチケット消費量
    [Column("required_gacha_ticket_quantity")]
    public int? RequiredGachaTicketQuantity { get; set; }
    // ガチャボタンにビー玉の数を表示するかどうか
    [Column("display_marble_price")]
    public bool DisplayMarblePrice { get; set; }

	// ガチャシリーズのビルディング
    public List<GachaSeriesBuilding> GachaSeriesBuildings { get; set; }
		
	// スタンプ回数の重み
	public List<GachaSeriesStampCountWeight> GachaSeriesStampCountWeights { get; set; }

    // ガチャのバナー画像のスプライト
    public Sprite BannerSprite {
        get {
            return LSGameManager.GameContext.Sprites.Get(SeriesImageSpriteId);
        }
    }
    // ガチャチケット消費を使用するとき、ガチャチケットデータ
    public GachaTicket RequiredGachaTicket {
        get {
            if (RequiredGachaTicketId.HasValue)
                return LSGameManager.GameContext.GachaTickets.Get(RequiredGachaTicketId.Value);
            return null;
        }
    }
    // ガチャチケットで回せるかどうか
    public bool IsPlayableByGachaTicket {
        // Needs the ticket to exist in the context and a quantity to be set; an id that finds no
        // ticket gives false.
        get { return RequiredGachaTicket != null && RequiredGachaTicketQuantity != null; }
    }
    // スライド表示用の画像IDリスト
    public IEnumerable<int> SlideImageSpriteIds {
        get {
            // Splits on both ',' and '_' and parses anew on each enumeration; a piece that fails
            // to parse becomes 0 because TryParse writes 0 on failure, so "3,5_x" yields 3, 5, 0.
            return _slideImageSpriteIds.Split(',', '_').Select(idStr => {
                int id;
                int.TryParse(idStr, out id);
                return id;
            });
        }
    }
    // スライド表示用の画像リスト
    public IEnumerable<Sprite> SlideImageSprites {
        get {
            // Drops ids for which the context returns no sprite, so this can be shorter than
            // SlideImageSpriteIds.
            return SlideImageSpriteIds.Select(id => LSGameManager.GameContext.Sprites.Get(id)).Where(sprite => sprite != null);
        }
    }

    // ガチャシリーズのビルディングのマスターデータがすべて揃っているかどうか
    public bool ExistsRequiredMasterData {
        get {
            if (GachaSeriesBuildings == null) return false;
            // An unset list gives false, but an empty list gives true, since All holds over no
            // elements.
            return GachaSeriesBuildings.All(sb => sb.Building != null);
        }
    }

	// 景品となるビルディングのリスト
    public IEnumerable<Building> PrizeBuildings {
        get {
            // Returns null, not an empty sequence, when the list is unset, so callers must check
            // before enumerating.
            if (GachaSeriesBuildings == null) return null;
            return GachaSeriesBuildings.Select(g => g.Building).Compact();
        }
    }
		
	// ガチャスタンプ回数を抽選する
	public int GetStampCountLot() {
		// Each entry's integer Weight becomes its float weight in the draw; with no entries, or a
		// null pick, the result is 0 stamps.
		if(GachaSeriesStampCountWeights.Count > 0) {
			var weights = GachaSeriesStampCountWeights.ToDictionary(weight => weight, weight => (float)weight.Weight);
			var stampCountWeight = SE9Utility.PickRandomWithWeight(weights);
			if(stampCountWeight != null) {
				return stampCountWeight.StampCounts;
			}
		}
		return 0;
	}

    public static IEnumerable<Sprite> GetSlideImageSprites(IEnumerable<GachaSeries> series)
    {
        // Yields each sprite once, in first-seen order across the series, skipping any that
        // EntityIdEqualityComparer treats as equal to one already yielded.
        var set = new HashSet<Sprite>(new EntityIdEqualityComparer<Sprite>());
        foreach (var s in series)
        {
            foreach (var sprite in s.SlideImageSprites)
            {
                if (set.Contains(sprite))
                    continue;

                yield return sprite;
                set.Add(sprite);
            }
        }
    }
}
