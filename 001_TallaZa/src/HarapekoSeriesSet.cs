/*
 * Holds HarapekoSeries entities and picks the series that is currently live for a language.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class HarapekoSeriesSet : DbEntitySet<GameContext, HarapekoSeries> {
	#region Constructors
	public HarapekoSeriesSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public HarapekoSeriesSet(GameContext context, IEnumerable<HarapekoSeries> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public HarapekoSeriesSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	
	/// <summary>
	/// Returns the first series, in enumeration order, that is active for lang, whose required
	/// mission, if it has one, is complete for the player, and that is within its valid period;
	/// null if none pass. Player missions are read through the static LSGameManager.GameContext,
	/// not this set's Context.
	/// </summary>
	public HarapekoSeries GetActiveHarapekoSeries(LSUserLanguage lang) {
		var playerMissions = LSGameManager.GameContext.Street.PlayerMissions;
		
		return this
			.Where(series => series.IsActiveWithLanguage(lang))
			.Where(series => !series.HasRequiredMission || playerMissions.IsPlayerMissionsComplete(series.RequiredMission, true))
			.Where(series => series.WithinValidPeriod)
			.FirstOrDefault();
	}

}
