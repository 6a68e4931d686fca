/*
 * Holds NPC cloth change rows and indexes them by CharacterId. Each constructor builds that index,
 * and the two Find methods read it.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class NpcClothChangeSet : DbEntitySet<GameContext, NpcClothChange> {
    private IEntityLookup<int, NpcClothChange> lookupByCharacterId;
    
    #region Initialize
    
    public NpcClothChangeSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public NpcClothChangeSet(GameContext context, IEnumerable<NpcClothChange> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public NpcClothChangeSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        // The lookup is built in every constructor, so both Find methods can rely on it from the
        // first call.
        this.lookupByCharacterId = this.MakeLookup<int>(
            "CharacterId",
            x => x.CharacterId,
            null);
    }

    
    #endregion // Initialize
    
    #region generated look-ups
    
    public NpcClothChange FindByCharacterId(int key)
    {
        // Returns the first row for the character, or the default when there is none; any other
        // rows are only reachable through FindAllByCharacterId.
        return this.lookupByCharacterId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<NpcClothChange> FindAllByCharacterId(int key)
    {
        return this.lookupByCharacterId[key];
    }

    #endregion // generated look-ups
}
