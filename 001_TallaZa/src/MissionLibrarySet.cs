/*
 * Holds MissionLibrary rows and files them in a lookup keyed on MissionLibraryGroupId, which lets
 * a caller take every library entry of one group or just one of them.
 */
using UniLinq;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
public class MissionLibrarySet : DbEntitySet<GameContext, MissionLibrary>
{
    private IEntityLookup<int, MissionLibrary> lookupByMissionLibraryGroupId;

    public MissionLibrarySet(GameContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public MissionLibrarySet(GameContext context, System.Collections.Generic.IEnumerable<MissionLibrary> entities)
        : base (context, entities)
    {
        Initialize_Generated();
    }

    public MissionLibrarySet(GameContext context)
        : base (context)
    {
        Initialize_Generated();
    }
    
    void Initialize_Generated()
    {
        // Built in each constructor after the base constructor; the lambda supplies the group id
        // each entry is filed under.
        lookupByMissionLibraryGroupId = MakeLookup("MissionLibraryGroupId", x => x.MissionLibraryGroupId);
    }
    
    public MissionLibrary FindByMissionLibraryGroupId(int key)
    {
            // Returns the first entry the lookup yields for the group, or the default when the
            // group id has no entries.
            return lookupByMissionLibraryGroupId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<MissionLibrary> FindAllByMissionLibraryGroupId(int key)
    {
        // Returns every entry filed under the group id; use this when a group holds more than one
        // entry.
        return lookupByMissionLibraryGroupId[key];
    }
    
}
