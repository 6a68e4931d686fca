/*
 * Typed set of NonThemeBodyClothSetData rows over the game context with no lookups or queries of
 * its own. It can be built from a SQLite connection, from a given sequence of entities, or from
 * the context alone.
 */
using UniLinq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class NonThemeBodyClothSetDataSet : DbEntitySet<GameContext, NonThemeBodyClothSetData>
{

    public NonThemeBodyClothSetDataSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public NonThemeBodyClothSetDataSet(GameContext context, System.Collections.Generic.IEnumerable<NonThemeBodyClothSetData> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public NonThemeBodyClothSetDataSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
}
