/*
 * Holds passerby vehicle rows loaded from a connection, a given sequence or nothing, with no extra
 * lookups.
 */
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// Initialize_Generated is empty, so every constructor only runs the base setup.
/// </summary>
public class PasserbyVehicleSet : DbEntitySet<GameContext, PasserbyVehicle> {
    #region Initialize
    
    public PasserbyVehicleSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PasserbyVehicleSet(GameContext context, IEnumerable<PasserbyVehicle> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PasserbyVehicleSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
}
