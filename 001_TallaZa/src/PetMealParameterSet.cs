/*
 * Holds pet meal parameter rows loaded from a connection, a given sequence or nothing, with no
 * extra lookups.
 */
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// Initialize_Generated is empty, so the constructors add nothing beyond the base setup.
/// </summary>
public class PetMealParameterSet : DbEntitySet<GameContext, PetMealParameter> {
    #region Initialize
    
    public PetMealParameterSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetMealParameterSet(GameContext context, IEnumerable<PetMealParameter> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetMealParameterSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
}
