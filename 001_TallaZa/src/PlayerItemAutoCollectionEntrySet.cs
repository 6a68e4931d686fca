/*
 * Entity set of auto-collection entries, indexed by the id of their parent collection. Each
 * constructor builds the lookup first and then calls Initialize from the partial file, which hooks
 * the post-load integrity repair. That order means the lookup already exists when any later
 * handler uses FindAllByPlayerItemAutoCollectionId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public partial class PlayerItemAutoCollectionEntrySet : ChangeableEntitySetBase<StreetContext, PlayerItemAutoCollectionEntry>
{
    /// <summary>
    /// Maps a collection id to all of its entries; one collection can have several.
    /// </summary>
    private IEntityLookup<int, PlayerItemAutoCollectionEntry> lookupByPlayerItemAutoCollectionId;
    
    public PlayerItemAutoCollectionEntrySet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
    {
        Initialize_Generated();

        this.Initialize();
    }

    public PlayerItemAutoCollectionEntrySet(StreetContext context, IEnumerable<PlayerItemAutoCollectionEntry> entities) : base(context, entities)
    {
        Initialize_Generated();

        this.Initialize();
    }

    public PlayerItemAutoCollectionEntrySet(StreetContext context) : base(context)
    {
        Initialize_Generated();

        this.Initialize();
    }
     
    private void Initialize_Generated()
    {
        lookupByPlayerItemAutoCollectionId = MakeLookup("PlayerItemAutoCollectionId", x => x.PlayerItemAutoCollectionId);
    }
    
    public PlayerItemAutoCollectionEntry FindByPlayerItemAutoCollectionId(int key)
    {
        // Returns only the first of possibly several entries for the collection, or null when
        // there are none.
        return lookupByPlayerItemAutoCollectionId[key].FirstOrDefault();
    }

    public EntityLookupResult<PlayerItemAutoCollectionEntry> FindAllByPlayerItemAutoCollectionId(int key)
    {
        return lookupByPlayerItemAutoCollectionId[key];
    }
}
