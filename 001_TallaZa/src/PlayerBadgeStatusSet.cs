/*
 * Holds a context's player badge statuses, indexed by badge id, and returns one status per badge.
 * Every constructor builds the lookup before any finder can run. GetStatus tries FindByBadgeId
 * first and falls back to CreateStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerBadgeStatusSet : ChangeableEntitySetBase<StreetContext, PlayerBadgeStatus>
{

    #region Lookups
    private IEntityLookup<int, PlayerBadgeStatus> lookupByBadgeId;
    #endregion

    // Constructors
    public PlayerBadgeStatusSet(StreetContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        this.Initialize_Generated();
    }

    public PlayerBadgeStatusSet(StreetContext context, IEnumerable<PlayerBadgeStatus> entities)
        : base(context, entities)
    {
        this.Initialize_Generated();
    }

    public PlayerBadgeStatusSet(StreetContext context)
        : base(context)
    {
        this.Initialize_Generated();
    }

    private void Initialize_Generated()
    {
        // Index keyed on each status's BadgeId. Both finders read only this lookup.
        this.lookupByBadgeId = MakeLookup<int>("BadgeId", (x) => x.BadgeId);
    }

    #region Finders

    public PlayerBadgeStatus FindByBadgeId(int key)
    {
        // Takes the first status with this badge id, or null when there is none.
        return lookupByBadgeId[key].FirstOrDefault();
    }
    
    public EntityLookupResult<PlayerBadgeStatus> FindAllByBadgeId(int key)
    {
        return lookupByBadgeId[key];
    }
    #endregion
    
    // Methods
    public PlayerBadgeStatus GetStatus(Badge badgeData)
    {
        if (badgeData == null)
        {
            throw new ArgumentNullException("badgeData");
        }

        // When no status matches badgeData.Id, a new status is created with IsOnceDisplayed false
        // and added to the set.
        return FindByBadgeId(badgeData.Id) ?? CreateStatus(badgeData, false);
    }

    public PlayerBadgeStatus CreateStatus(Badge badgeData, bool isOnceDisplayed)
    {
        PlayerBadgeStatus status = new PlayerBadgeStatus { Badge = badgeData, IsOnceDisplayed = isOnceDisplayed };
        // Nothing here checks whether a status for the same badge already exists, so calling this
        // directly can add a duplicate.
        AddInternal(status);
        return status;
    } 
}
