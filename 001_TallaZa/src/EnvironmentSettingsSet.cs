/*
 * Holds EnvironmentSettings rows and exposes them as one settings record; no lookups are built, so
 * Initialize_Generated is empty.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class EnvironmentSettingsSet : DbEntitySet<GameContext, EnvironmentSettings> {
	#region Constructors
	public EnvironmentSettingsSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public EnvironmentSettingsSet(GameContext context, IEnumerable<EnvironmentSettings> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public EnvironmentSettingsSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	
	/// <summary>
	/// Returns the entity only when exactly one is loaded; zero rows or several rows both give null
	/// instead of an exception.
	/// </summary>
	public EnvironmentSettings SingleOrDefault() {
		if (Entities.Count == 1) {
			return Entities[0];
		}
		return null;
	}

	
}
