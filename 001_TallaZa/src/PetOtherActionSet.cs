using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// Master rows for other pet actions, with no extra lookups.
/// </summary>
public class PetOtherActionSet : DbEntitySet<GameContext, PetOtherAction> {
    #region Initialize
    
    public PetOtherActionSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetOtherActionSet(GameContext context, IEnumerable<PetOtherAction> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetOtherActionSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
}
