/*
 * Holds pet tribe rows and selects those shown in the picture book.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class PetTribeSet : DbEntitySet<GameContext, PetTribe> {
    #region Initialize
    
    public PetTribeSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetTribeSet(GameContext context, IEnumerable<PetTribe> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetTribeSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
    

    public IEnumerable<PetTribe> GetPictureBookTribes() {
        // The bound is strict, so Id 100 is excluded and Id 101 is included; the filter is lazy.
        return this.Where(item => 100 < item.Id);
    }
}
