/*
 * Holds JheonSettings rows and exposes them as one settings record; no lookups are built, so
 * Initialize_Generated is empty.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class JheonSettingsSet : DbEntitySet<GameContext, JheonSettings> {
	#region Constructors
	public JheonSettingsSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public JheonSettingsSet(GameContext context, IEnumerable<JheonSettings> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public JheonSettingsSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
	}

	#endregion
	
	/// <summary>
	/// Returns the entity only when exactly one is loaded; zero or several rows give null.
	/// </summary>
	public JheonSettings SingleOrDefault() {
		if (Entities.Count == 1) {
			return Entities[0];
		}
		return null;
	}

	
}
