/*
 * Typed set of Name rows over the game context, adding nothing to its base; it is built from a
 * SQLite connection, given entities, or the context alone.
 */
using UniLinq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class NameSet : DbEntitySet<GameContext, Name>
{

    public NameSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public NameSet(GameContext context, System.Collections.Generic.IEnumerable<Name> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public NameSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
}
