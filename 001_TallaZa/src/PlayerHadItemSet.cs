/*
 * Holds the player's per-item history records, indexed by ItemId, and creates new ones. Item stock
 * code reaches it through Context.PlayerHadItems: it looks a record up with FindByItemId and calls
 * Create on the first gain of an item. Create persists immediately through the game context.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public partial class PlayerHadItemSet : ChangeableEntitySetBase<StreetContext, PlayerHadItem>
{
    /// <summary>
    /// Despite its name, this lookup is keyed by ItemId, as set up in Initialize_Generated.
    /// </summary>
    private IEntityLookup<int, PlayerHadItem> lookupByPlayerId;
    
    
    public PlayerHadItemSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public PlayerHadItemSet(StreetContext context, IEnumerable<PlayerHadItem> entities) : base(context, entities)
    {
        Initialize_Generated();
    }

    public PlayerHadItemSet(StreetContext context) : base(context)
    {
        Initialize_Generated();
    }

    private void Initialize_Generated()
    {
        lookupByPlayerId = MakeLookup("ItemId", x => x.ItemId);
    }
    
    public PlayerHadItem FindByItemId(int key)
    {
        // Returns the first record of the lookup result, or null when that result is empty.
        return lookupByPlayerId[key].FirstOrDefault();
    }

    public EntityLookupResult<PlayerHadItem> FindAllByItemId(int key)
    {
        return lookupByPlayerId[key];
    }

    public void Create(int itemId, int numberOfGet, int numberOfFirstPossession)
    {
        // One timestamp is taken, so Created and Modified are equal on a new record.
        var now = LSDateTime.JapanNow;
        PlayerHadItem entity = new PlayerHadItem
        {
            Id = GetNextId(),
            ItemId = itemId,
            NumberOfFirstPossession = numberOfFirstPossession,
            NumberOfGet = numberOfGet,
            NumberOfUsedMission = 0,
            NumberOfUsedConstructionBuilding = 0,
            NumberOfUsedOther = 0,
            NumberOfSales = 0,
            Modified = now,
            Created = now
        };        

        AddInternal(entity);
        // Saves straight away, so the new record is written without waiting for a later save.
        Context.GameContext.SaveChanges(true);
    }
}
