/*
 * Links a gacha series to one building with a draw weight; Building looks the building up by
 * BuildingId in the shared game context on every read, and BuildingType reports 0 when that lookup
 * finds nothing.
 */
using TallaZa;
using TallaZa.Data;
using TallaZa.CodeGenerator;

// ガチャシリーズのビルディング抽選の重み
public class GachaSeriesBuilding
{
    // ガチャシリーズID
    [Column("gacha_series_id")]
    public int GachaSeriesId;
    // ビルディングID
    [Column("building_id")]
    public int BuildingId;
    // 抽選テーブルの重み
    [Column("weight")]
    public int weight;

    // ガチャシリーズのビルディングID
    [Column("id")]
    public int Id { get; set; }
    // ビルディングデータ
    public Building Building {
        get {
            return ((EntitySet<GameContext, Building>)LSGameManager.GameContext.Buildings).Get(BuildingId);
        }
    }
    // ビルディングタイプ
    public int BuildingType {
        get {
            var b = Building;
            if (b == null) return 0;
            return (int)b.BuildingType;
        }
    }
}
