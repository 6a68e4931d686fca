/*
 * Derives stamp-point thresholds from StampReward rows by sorting them on StampCounts. The methods
 * answer the top threshold, the next and previous threshold around a point count, and the points
 * gained past the previous threshold.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Linq;
using System.Collections.Generic;

public class StampRewardSet : DbEntitySet<GameContext, StampReward>
{

	public StampRewardSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public StampRewardSet(GameContext context, IEnumerable<StampReward> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public StampRewardSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
	}
	
	public int GetAllPointNum()
	{
		// An empty set yields 0, because MaxBy has no element to return.
		if (!this.Any()){
			return 0;
		}

		StampReward result = this.MaxBy(val => val.StampCounts);
		return result.StampCounts;
	}
	
	public int GetNextRewardPointNum(int point)
	{
		// Scans in ascending order and returns the first threshold strictly above point, or 0 once
		// point reaches the top. For thresholds 5, 10 and 20, point 7 gives 10.
		foreach (var val in GetStampRewards(false)) {
			if (point < val.StampCounts) {
				return val.StampCounts;
			}
		}
		return 0;
	}
	
	public int GetPreviousRewardPointNum(int point)
	{
		// Scans in descending order for the first threshold strictly below point. With 5, 10 and
		// 20, point 7 gives 5, and point 5 gives 0.
		foreach (var val in GetStampRewards(true)) {
			if (point > val.StampCounts) {
				return val.StampCounts;
			}
		}
		return 0;
	}
	
	public int GetRewardPointNum(int point)
	{
		// Points past the previous threshold. Point 7 gives 7 - 5 = 2, and point 5 gives 5 - 0 =
		// 5.
		return point - GetPreviousRewardPointNum(point);
	}
	
	/// <summary>
	/// Builds a new sorted list on every call.
	/// </summary>
	public List<StampReward> GetStampRewards(bool isDescending = false)
	{
		if (isDescending) {
			return this.OrderByDescending(val => val.StampCounts).ToList();
		}
		
		return this.OrderBy(val => val.StampCounts).ToList();
	}

}
