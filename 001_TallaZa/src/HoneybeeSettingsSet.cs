/*
 * Holds HoneybeeSettings rows and exposes them as one settings record; no lookups are built, so
 * Initialize_Generated is empty.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class HoneybeeSettingsSet : DbEntitySet<GameContext, HoneybeeSettings> {
	#region Constructors
	public HoneybeeSettingsSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public HoneybeeSettingsSet(GameContext context, IEnumerable<HoneybeeSettings> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public HoneybeeSettingsSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	
	/// <summary>
	/// Gives the entity only when exactly one is loaded; zero or several rows both give null
	/// instead of throwing.
	/// </summary>
	public HoneybeeSettings SingleOrDefault() {
		if (Entities.Count == 1) {
			return Entities[0];
		}
		return null;
	}

	
}
