/*
 * Entity set of item auto-collections, with a lookup keyed by PlayerBuildingId. Each constructor
 * builds that lookup and then runs the partial file's Initialize, which registers the post-load
 * integrity check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public partial class PlayerItemAutoCollectionSet : ChangeableEntitySetBase<StreetContext, PlayerItemAutoCollection>
{
    /// <summary>
    /// Maps a building id to its collections; Start keeps this to at most one per building.
    /// </summary>
    private IEntityLookup<int, PlayerItemAutoCollection> lookupByPlayerBuildingId;
    
    public PlayerItemAutoCollectionSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
    {
        Initialize_Generated();

        this.Initialize();
    }

    public PlayerItemAutoCollectionSet(StreetContext context, IEnumerable<PlayerItemAutoCollection> entities) : base(context, entities)
    {
        Initialize_Generated();

        this.Initialize();
    }

    public PlayerItemAutoCollectionSet(StreetContext context) : base(context)
    {
        Initialize_Generated();

        this.Initialize();
    }

    private void Initialize_Generated()
    {
        lookupByPlayerBuildingId = MakeLookup("PlayerBuildingId", x => x.PlayerBuildingId);
    }
    
    public PlayerItemAutoCollection FindByPlayerBuildingId(int key)
    {
        // Used by FindByPlayerBuilding and Start's duplicate check; returns null when the building
        // has no collection.
        return lookupByPlayerBuildingId[key].FirstOrDefault();
    }

    public EntityLookupResult<PlayerItemAutoCollection> FindAllByPlayerBuildingId(int key)
    {
        return lookupByPlayerBuildingId[key];
    }
}
