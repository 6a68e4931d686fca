/*
 * Holds MissionPrerequisite rows and files them in a lookup keyed on MissionId, so the
 * prerequisites of one mission can be fetched directly instead of by a scan.
 */
using UniLinq;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class MissionPrerequisiteSet : DbEntitySet<GameContext, MissionPrerequisite>
{
    private IEntityLookup<int, MissionPrerequisite> lookupByMissionId;

    public MissionPrerequisiteSet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public MissionPrerequisiteSet(GameContext context, System.Collections.Generic.IEnumerable<MissionPrerequisite> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public MissionPrerequisiteSet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
        // Made in every constructor after the base constructor has run, so the lookup exists
        // before any FindBy call.
        lookupByMissionId = MakeLookup("MissionId", x => x.MissionId);
    }
    
    public MissionPrerequisite FindByMissionId(int key)
    {
            // Returns only the first prerequisite the lookup yields for the mission, or the
            // default when it has none; use FindAllByMissionId when a mission can have several.
            return lookupByMissionId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<MissionPrerequisite> FindAllByMissionId(int key)
    {
        return lookupByMissionId[key];
    }
    
}
