/*
 * Holds pet parameter pattern rows loaded from a connection, a given sequence or nothing, with no
 * extra lookups.
 */
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// Initialize_Generated is empty, so every constructor only runs the base setup.
/// </summary>
public class PetParameterPatternSet : DbEntitySet<GameContext, PetParameterPattern> {
    #region Initialize
    
    public PetParameterPatternSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetParameterPatternSet(GameContext context, IEnumerable<PetParameterPattern> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetParameterPatternSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
}
