/*
 * Holds NewsBadgeCount rows and picks the one that should be shown now.
 */
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class NewsBadgeCountSet : DbEntitySet<GameContext, NewsBadgeCount>
{
    public NewsBadgeCountSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public NewsBadgeCountSet(GameContext context, System.Collections.Generic.IEnumerable<NewsBadgeCount> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public NewsBadgeCountSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
    
    public NewsBadgeCount GetActiveEntity()
    {
        // Sorts by Id ascending, keeps rows within their display term, then takes the last, giving
        // the highest Id in term. Example: ids 3, 5 and 8 with only 3 and 5 in term give 5; none
        // in term gives null.
        return this.OrderBy(b => b.Id).Where(b => b.IsWithinDisplayTerm()).LastOrDefault();
    }
}
