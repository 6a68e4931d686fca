/*
 * Holds obake rows and indexes them by ObakeSetId, so a caller can fetch one row or every row of a
 * given set.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class ObakeSet : DbEntitySet<GameContext, Obake> {
    private IEntityLookup<int, Obake> lookupByObakeSetId;
    
    #region Initialize
    
    public ObakeSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public ObakeSet(GameContext context, IEnumerable<Obake> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public ObakeSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        // Built in each constructor, so it is ready before any Find call.
        this.lookupByObakeSetId = this.MakeLookup<int>(
            "ObakeSetId",
            x => x.ObakeSetId,
            null);
    }

    
    #endregion // Initialize
    
    #region generated look-ups
    
    public Obake FindByObakeSetId(int key)
    {
        // Returns the first row with this set id, or the default when none matches;
        // FindAllByObakeSetId returns every match.
        return this.lookupByObakeSetId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<Obake> FindAllByObakeSetId(int key)
    {
        return this.lookupByObakeSetId[key];
    }

    #endregion // generated look-ups
}
