/*
 * Holds pet event rows and picks the event that is currently inside its valid period.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class PetEventSet : DbEntitySet<GameContext, PetEvent> {

    #region Initialize
    
    public PetEventSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetEventSet(GameContext context, IEnumerable<PetEvent> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetEventSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize
    
    public PetEvent GetActiveEvent()
    {
        // When more than one event is in its period, the first in the set's order wins; with none
        // it returns null.
        return this.Where(petEvent => petEvent.WithinValidPeriod).FirstOrDefault();
    }
}
