/*
 * Typed set of LevelPlayer rows over the game context. Every constructor builds a lookup on the
 * Level column, which then answers single-row and all-rows queries by level number.
 */
using UniLinq;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class LevelPlayerSet : DbEntitySet<GameContext, LevelPlayer>
{
    private IEntityLookup<int, LevelPlayer> lookupByLevel;

    public LevelPlayerSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public LevelPlayerSet(GameContext context, System.Collections.Generic.IEnumerable<LevelPlayer> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public LevelPlayerSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
        // Every constructor builds this after its base constructor, so the lookup exists before
        // any FindBy call.
        lookupByLevel = MakeLookup("Level", x => x.Level);
    }
    
    public LevelPlayer FindByLevel(int key)
    {
            // For a level with several rows only the first one the lookup yields comes back;
            // FindAllByLevel returns them all.
            return lookupByLevel[key].FirstOrDefault();
    }
    
    public EntityLookupResult<LevelPlayer> FindAllByLevel(int key)
    {
        return lookupByLevel[key];
    }
    
}
