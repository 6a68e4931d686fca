/*
 * Holds the player's mission library group rows, indexed by group id, with helpers to look up or
 * create the row for a given group.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

public class PlayerMissionLibraryGroupSet:ChangeableEntitySetBase<StreetContext,PlayerMissionLibraryGroup>{
    IEntityLookup<int,PlayerMissionLibraryGroup> lookupByMissionLibraryGroupId;
    public PlayerMissionLibraryGroupSet(StreetContext context,SQLiteConnection dbConnection) : base(context,dbConnection) {
        Initialize_Generated();
    }

    public PlayerMissionLibraryGroupSet(StreetContext context,IEnumerable<PlayerMissionLibraryGroup> entities) : base(context,entities) {
        Initialize_Generated();
    }

    public PlayerMissionLibraryGroupSet(StreetContext context) : base(context) {
        Initialize_Generated();
    }


    void Initialize_Generated() {
        // Every constructor builds this lookup, so the FindBy methods work on rows loaded from the
        // database or passed in.
        lookupByMissionLibraryGroupId = this.MakeLookup<int>("MissionLibraryGroupId",x => x.MissionLibraryGroupId);
    }

    public PlayerMissionLibraryGroup FindByMissionLibraryGroupId(int key) {
        return lookupByMissionLibraryGroupId[key].FirstOrDefault();
    }

    public EntityLookupResult<PlayerMissionLibraryGroup> FindAllByMissionLibraryGroupId(int key) {
        return lookupByMissionLibraryGroupId[key];
    }

    /// <summary>
    /// A null group gives null. Otherwise it returns the first row whose MissionLibraryGroupId
    /// matches the group's Id, or null when there is none.
    /// </summary>
    public PlayerMissionLibraryGroup Get(MissionLibraryGroup item){
        if(item == null){
            return null;
        }
        return FindByMissionLibraryGroupId(item.Id);
    }

    /// <summary>
    /// Adds a new row without checking for an existing one. Calling it twice for one group leaves
    /// two rows, and Get then returns the first one the lookup yields.
    /// </summary>
    public PlayerMissionLibraryGroup Create(MissionLibraryGroup item){
        if(item == null){
            return null;
        }
        var now = LSDateTime.LocalNow;
        // The publish, created and modified times share one timestamp, so they match exactly. The
        // player id comes from the global game context, not from this set's StreetContext.
        var playerMissionLibraryGroup = new PlayerMissionLibraryGroup{
            PlayerId = LSGameManager.GameContext.Player.Id,
            MissionLibraryGroupId = item.Id,
            PublishDatetime = now,
            Disabled = false,
            Created = now,
            Modified = now
        };
        AddInternal(playerMissionLibraryGroup);
        return playerMissionLibraryGroup;
    }
}
