/*
 * Holds LoginBonus rows and files them in a lookup keyed on LoginBonusSeriesId, so the bonuses of
 * one series can be fetched without scanning every row.
 */
using UniLinq;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class LoginBonusSet : DbEntitySet<GameContext, LoginBonus>
{
    private IEntityLookup<int, LoginBonus> lookupByLoginBonusSeriesId;

    public LoginBonusSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public LoginBonusSet(GameContext context, System.Collections.Generic.IEnumerable<LoginBonus> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public LoginBonusSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
        // Built after the base constructor in every constructor; the lambda picks the series id
        // each bonus is filed under.
        lookupByLoginBonusSeriesId = MakeLookup("LoginBonusSeriesId", x => x.LoginBonusSeriesId);
    }
    
    public LoginBonus FindByLoginBonusSeriesId(int key)
    {
            // Returns one bonus of the series, the first the lookup yields, or the default when
            // the series has none.
            return lookupByLoginBonusSeriesId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<LoginBonus> FindAllByLoginBonusSeriesId(int key)
    {
        // Gives every bonus filed under that series id, for callers that need the full series.
        return lookupByLoginBonusSeriesId[key];
    }
    
}
