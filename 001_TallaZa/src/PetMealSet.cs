/*
 * Holds pet meal rows and splits them by whom the meal targets.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class PetMealSet : DbEntitySet<GameContext, PetMeal> {
    #region Initialize
    
    public PetMealSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetMealSet(GameContext context, IEnumerable<PetMeal> entities) : base(context, entities) {
        
        Initialize_Generated();
    }
    
    public PetMealSet(GameContext context) : base(context) {
        
        Initialize_Generated();
    }
    
    
    void Initialize_Generated()
    {
        
    }

    
    #endregion // Initialize

	public IEnumerable<PetMeal> GetMyPet(bool isMyPet)
	{
		// true selects MY_PET and false selects OTHER_PET. The enum is cast to int because
		// TargetType is compared as an int.
		int targetType = (int)PetMeal.MEAL_TARGET_TYPE.MY_PET;
		if (!isMyPet) {
			targetType = (int)PetMeal.MEAL_TARGET_TYPE.OTHER_PET;
		}

		// Lazy filter, evaluated each time the result is enumerated.
		return this.Where(i => i.TargetType == targetType);
	}
}
