/*
 * Holds pet parameter level rows and looks up one row by level and parameter id.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class PetParameterLevelSet : DbEntitySet<GameContext, PetParameterLevel> {
    #region Initialize
    
    public PetParameterLevelSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetParameterLevelSet(GameContext context, IEnumerable<PetParameterLevel> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetParameterLevelSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize

	public PetParameterLevel GetPetParameterLevel(pet_status state, int level, int parameter_id)
	{
		// Keeps rows whose PetState equals WalkInStreet, whose Level matches and whose
		// PetParameterId matches. It returns the first such row, or null when none matches.
		return this.Where(pl => pl.PetState == (int)pet_status.WalkInStreet).Where( pl => pl.Level == level).Where( pl => pl.PetParameterId == parameter_id).FirstOrDefault();
	}
}
