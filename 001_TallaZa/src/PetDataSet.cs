/*
 * Holds pet data rows, indexes them by PetTribeId and offers filters by growth state. The lookup
 * is built in each constructor; the three Get methods each select one PetState value.
 */
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data.SQLite;
using TallaZa.Data;

public class PetDataSet : DbEntitySet<GameContext, PetData> {
	private IEntityLookup<int, PetData> lookupByPetTribeId;

    #region Initialize
    
    public PetDataSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
        Initialize_Generated();
    }
    
    public PetDataSet(GameContext context, IEnumerable<PetData> entities) : base(context, entities) {

        Initialize_Generated();
    }
    
    public PetDataSet(GameContext context) : base(context) {

        Initialize_Generated();
    }


    void Initialize_Generated()
    {
        // Built in every constructor, so both Find methods can use it at once.
        this.lookupByPetTribeId = this.MakeLookup<int>(
            "PetTribeId",
            x => x.PetTribeId,
            null);
    }


    #endregion // Initialize

    #region generated look-ups

    public PetData FindByPetTribeId(int key) {
        // Returns the first row for the tribe, or the default when there is none.
        return this.lookupByPetTribeId[key].FirstOrDefault();
    }

    public EntityLookupResult<PetData> FindAllByPetTribeId(int key) {
        return this.lookupByPetTribeId[key];
    }

    #endregion // generated look-ups

    public IEnumerable<PetData> GetEggs(){
        // Lazy filter, so the states are read when the result is enumerated; GetLarvas and GetPets
        // work the same way with other state values.
        return this.Where(pet => pet.PetState == pet_status.Egg);
    }

    public IEnumerable<PetData> GetLarvas(){
        return this.Where(pet => pet.PetState == pet_status.Larva);
    }

    public IEnumerable<PetData> GetPets(){
        return this.Where(pet => pet.PetState == pet_status.WalkInStreet);
    }
}
