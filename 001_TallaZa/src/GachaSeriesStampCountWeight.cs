/// <summary>
/// Pairs a stamp count with its draw weight for GachaSeries.GetStampCountLot.
/// </summary>
public class GachaSeriesStampCountWeight
{
	[TallaZa.Data.ColumnAttribute("stamp_counts")]
	public int StampCounts { get; set; }
	[TallaZa.Data.ColumnAttribute("weight")]
	public int Weight { get; set; }
}
