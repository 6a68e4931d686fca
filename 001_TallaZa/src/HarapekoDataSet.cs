/*
 * Holds HarapekoData entities indexed by HarapekoSeriesId, so the data of one series can be
 * fetched as a group or as its first entry. Every constructor calls Initialize_Generated after the
 * base constructor, so the lookup exists before either Find method reads it.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class HarapekoDataSet : DbEntitySet<GameContext, HarapekoData> {
	#region Lookups
	private IEntityLookup<int, HarapekoData> lookupByHarapekoSeriesId;
	
	#endregion

	#region Constructors
	public HarapekoDataSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public HarapekoDataSet(GameContext context, IEnumerable<HarapekoData> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public HarapekoDataSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
		lookupByHarapekoSeriesId = this.MakeLookup<int>("HarapekoSeriesId", x => x.HarapekoSeriesId);
	}

	#endregion
	

	/// <summary>
	/// FK制約用検索
	/// </summary>
	public HarapekoData FindByHarapekoSeriesId(int key) {
		// First entry the lookup yields for the series id, or null if it yields none.
		return lookupByHarapekoSeriesId[key].FirstOrDefault();
	}
	
	/// <summary>
	/// キー検索
	/// </summary>
	public EntityLookupResult<HarapekoData> FindAllByHarapekoSeriesId(int key) {
		// Returns the lookup result itself, so callers can enumerate every entry of the series.
		return lookupByHarapekoSeriesId[key];
	}

}
