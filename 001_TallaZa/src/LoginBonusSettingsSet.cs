/*
 * Typed set of LoginBonusSettings rows, read as a single settings record.
 */
using UniLinq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class LoginBonusSettingsSet : DbEntitySet<GameContext, LoginBonusSettings>
{
    public LoginBonusSettingsSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public LoginBonusSettingsSet(GameContext context, System.Collections.Generic.IEnumerable<LoginBonusSettings> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public LoginBonusSettingsSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
    }
    
    public LoginBonusSettings SingleOrDefault()
    {
        // Returns the row only when exactly one exists; zero rows or several both give null, where
        // the LINQ operator of this name would throw on several.
        if (Entities.Count == 1)
        {
            return Entities[0];
        }
        return null;
    }
}
