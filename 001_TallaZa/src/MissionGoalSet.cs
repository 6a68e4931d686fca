/*
 * Holds MissionGoal rows and files them in a lookup keyed on MissionId, so the goals of a single
 * mission can be read without scanning the whole set.
 */
using UniLinq;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class MissionGoalSet : DbEntitySet<GameContext, MissionGoal>
{
    private IEntityLookup<int, MissionGoal> lookupByMissionId;

    public MissionGoalSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public MissionGoalSet(GameContext context, System.Collections.Generic.IEnumerable<MissionGoal> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public MissionGoalSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
        // Every constructor builds this after its base constructor has run; the lambda supplies
        // each goal's mission id as the key.
        lookupByMissionId = MakeLookup("MissionId", x => x.MissionId);
    }
    
    public MissionGoal FindByMissionId(int key)
    {
            // When a mission has several goals, only the first the lookup yields comes back, or
            // the default if there are none.
            return lookupByMissionId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<MissionGoal> FindAllByMissionId(int key)
    {
        return lookupByMissionId[key];
    }
    
}
