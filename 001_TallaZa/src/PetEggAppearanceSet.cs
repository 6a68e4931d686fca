/*
 * Holds pet egg appearance rows and indexes them by PetEventId, so a caller can fetch one or every
 * row for a pet event.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class PetEggAppearanceSet : DbEntitySet<GameContext, PetEggAppearance> {
	private IEntityLookup<int, PetEggAppearance> lookupByPetEventId;
    
    #region Initialize
    
    public PetEggAppearanceSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetEggAppearanceSet(GameContext context, IEnumerable<PetEggAppearance> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetEggAppearanceSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
		// Built in every constructor, so it is ready before any Find call.
		this.lookupByPetEventId = this.MakeLookup<int>(
			"PetEventId",
			x => x.PetEventId,
			null);
	}

    
    #endregion // Initialize
    
    #region generated look-ups
    
    public PetEggAppearance FindByPetEventId(int key)
    {
        // Returns the first row for the event, or the default when there is none;
        // FindAllByPetEventId returns every match.
        return this.lookupByPetEventId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<PetEggAppearance> FindAllByPetEventId(int key)
    {
        return this.lookupByPetEventId[key];
    }

    #endregion // generated look-ups
}
