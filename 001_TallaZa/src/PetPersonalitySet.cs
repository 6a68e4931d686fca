/*
 * Holds pet personality rows loaded from a connection, a given sequence or nothing, with no extra
 * lookups.
 */
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// Initialize_Generated is empty, so the constructors add nothing beyond the base setup.
/// </summary>
public class PetPersonalitySet : DbEntitySet<GameContext, PetPersonality> {
    #region Initialize
    
    public PetPersonalitySet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetPersonalitySet(GameContext context, IEnumerable<PetPersonality> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetPersonalitySet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
}
