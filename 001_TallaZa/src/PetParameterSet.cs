/*
 * Holds pet parameter rows loaded from a connection, a given sequence or nothing, with no extra
 * lookups.
 */
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// Initialize_Generated is empty, so every constructor only runs the base setup.
/// </summary>
public class PetParameterSet : DbEntitySet<GameContext, PetParameter> {
    #region Initialize
    
    public PetParameterSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetParameterSet(GameContext context, IEnumerable<PetParameter> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetParameterSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
}
