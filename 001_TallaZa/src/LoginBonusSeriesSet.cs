/*
 * Holds login bonus series rows and picks the series that applies today or tomorrow by asking each
 * row whether it is active. Both queries scan the whole set in enumeration order.
 */
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class LoginBonusSeriesSet : DbEntitySet<GameContext, LoginBonusSeries>
{
    public LoginBonusSeriesSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public LoginBonusSeriesSet(GameContext context, System.Collections.Generic.IEnumerable<LoginBonusSeries> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public LoginBonusSeriesSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
    
    public LoginBonusSeries GetActiveSeries()
    {
        // If several series report active, the first in enumeration order wins; none gives null.
        return this.Where(x => x.IsActive()).FirstOrDefault();
    }
    
    public LoginBonusSeries GetNextDaySeries()
    {
        // Same rule as GetActiveSeries, but with each row's IsActiveTomorrow check.
        return this.Where(x => x.IsActiveTomorrow()).FirstOrDefault();
    }
}
