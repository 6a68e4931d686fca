/*
 * Holds audio clip rows as a typed entity set with no queries of its own. All three constructors
 * fill it from a SQLite connection, a given entity list or nothing, then run an empty setup hook.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class AudioClipDataSet : DbEntitySet<GameContext, AudioClipData>
{
	public AudioClipDataSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public AudioClipDataSet(GameContext context, IEnumerable<AudioClipData> entities) : base(context, entities)
	{
		Initialize_Generated();
	}

	public AudioClipDataSet(GameContext context) : base(context)
	{
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
	}
}
