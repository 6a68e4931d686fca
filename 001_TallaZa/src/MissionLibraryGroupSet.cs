/*
 * Typed set of MissionLibraryGroup rows over the game context, adding nothing to its base. It can
 * be built from a SQLite connection, from given entities, or from the context alone.
 */
using UniLinq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class MissionLibraryGroupSet : DbEntitySet<GameContext, MissionLibraryGroup>
{

    public MissionLibraryGroupSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public MissionLibraryGroupSet(GameContext context, System.Collections.Generic.IEnumerable<MissionLibraryGroup> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public MissionLibraryGroupSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
}
