/*
 * Typed set of LineAdsActionEvent rows over the game context that adds no lookups or queries to
 * its base. It can be built from a SQLite connection, from a given sequence of entities, or from
 * the context alone.
 */
using UniLinq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class LineAdsActionEventSet : DbEntitySet<GameContext, LineAdsActionEvent>
{

    public LineAdsActionEventSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public LineAdsActionEventSet(GameContext context, System.Collections.Generic.IEnumerable<LineAdsActionEvent> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public LineAdsActionEventSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    /// <summary>
    /// Left empty because this set defines no keyed lookups, yet each constructor still calls it.
    /// </summary>
    void Initialize_Generated()
    {
    }
}
