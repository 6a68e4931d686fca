/*
 * Typed set of Mission rows over the game context with no lookups of its own. It is built from a
 * SQLite connection, from given entities, or from the context alone.
 */
using UniLinq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class MissionSet : DbEntitySet<GameContext, Mission>
{

    public MissionSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public MissionSet(GameContext context, System.Collections.Generic.IEnumerable<Mission> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public MissionSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
}
