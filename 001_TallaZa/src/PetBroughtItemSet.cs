/*
 * Holds pet brought item rows loaded from a connection, a given sequence or nothing, with no extra
 * lookups.
 */
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// Initialize_Generated is empty, so every constructor only runs the base setup.
/// </summary>
public class PetBroughtItemSet : DbEntitySet<GameContext, PetBroughtItem> {
    #region Initialize
    
    public PetBroughtItemSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetBroughtItemSet(GameContext context, IEnumerable<PetBroughtItem> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetBroughtItemSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
}
