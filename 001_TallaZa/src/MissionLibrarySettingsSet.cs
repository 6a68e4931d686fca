/*
 * Typed set of MissionLibrarySettings rows, read as one settings record.
 */
using UniLinq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class MissionLibrarySettingsSet : DbEntitySet<GameContext, MissionLibrarySettings>
{
    public MissionLibrarySettingsSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public MissionLibrarySettingsSet(GameContext context, System.Collections.Generic.IEnumerable<MissionLibrarySettings> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public MissionLibrarySettingsSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
    
    public MissionLibrarySettings SingleOrDefault()
    {
        // Only a set with exactly one row yields it; an empty set or several rows return null,
        // with no exception for the duplicate case.
        if (Entities.Count == 1)
        {
            return Entities[0];
        }
        return null;
    }
}
