/*
 * Holds LevelCharacter rows for the game context and files them in a lookup keyed on each row's
 * Level, so a caller can fetch one row or every row for a level.
 */
using UniLinq;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class LevelCharacterSet : DbEntitySet<GameContext, LevelCharacter>
{
    private IEntityLookup<int, LevelCharacter> lookupByLevel;

    public LevelCharacterSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public LevelCharacterSet(GameContext context, System.Collections.Generic.IEnumerable<LevelCharacter> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public LevelCharacterSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
        // Built in every constructor after the base constructor has run; the lambda supplies the
        // int key each row is filed under.
        lookupByLevel = MakeLookup("Level", x => x.Level);
    }
    
    public LevelCharacter FindByLevel(int key)
    {
            // Gives the first row the lookup yields for the level, or the default when no row has
            // it.
            return lookupByLevel[key].FirstOrDefault();
    }
    
    public EntityLookupResult<LevelCharacter> FindAllByLevel(int key)
    {
        return lookupByLevel[key];
    }
    
}
