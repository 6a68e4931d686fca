/*
 * Typed set of MissionLibraryRequire rows over the game context; it defines no lookups, so queries
 * go through the base set. It can be built from a SQLite connection, given entities, or the
 * context alone.
 */
using UniLinq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class MissionLibraryRequireSet : DbEntitySet<GameContext, MissionLibraryRequire>
{

    public MissionLibraryRequireSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public MissionLibraryRequireSet(GameContext context, System.Collections.Generic.IEnumerable<MissionLibraryRequire> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public MissionLibraryRequireSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
}
