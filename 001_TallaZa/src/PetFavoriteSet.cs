/*
 * Holds pet favorite rows loaded from a connection, a given sequence or nothing, with no extra
 * lookups.
 */
using System.Collections.Generic;

using TallaZa.Data.SQLite;
using TallaZa.Data;

/// <summary>
/// Initialize_Generated is empty, so every constructor only runs the base setup.
/// </summary>
public class PetFavoriteSet : DbEntitySet<GameContext, PetFavorite> {
    #region Initialize
    
    public PetFavoriteSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetFavoriteSet(GameContext context, IEnumerable<PetFavorite> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetFavoriteSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
}
