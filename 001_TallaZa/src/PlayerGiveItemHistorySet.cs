/*
 * Keeps one give-item record per player id, holding the time the last give was recorded.
 * AddGiveItem either refreshes the existing record's timestamp or adds a new record, and
 * GetModified reads the timestamp back through the PlayerId lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using EVVEVEX;
using UnityEngine;

public class PlayerGiveItemHistorySet
        : ChangeableEntitySetBase<StreetContext, PlayerGiveItemHistory>
{
    private IEntityLookup<int, PlayerGiveItemHistory> lookupByPlayerId;

    public PlayerGiveItemHistorySet(StreetContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public PlayerGiveItemHistorySet(StreetContext context, IEnumerable<PlayerGiveItemHistory> entities)
        : base(context, entities)
    {
        Initialize_Generated();
    }

    public PlayerGiveItemHistorySet(StreetContext context)
        : base(context)
    {
        Initialize_Generated();
    }

    private void Initialize_Generated()
    {
        lookupByPlayerId = this.MakeLookup<int>("PlayerId", x => x.PlayerId);
    }

    public PlayerGiveItemHistory FindByPlayerId(int key)
    {
        return lookupByPlayerId[key].FirstOrDefault();
    }

    public EntityLookupResult<PlayerGiveItemHistory> FindAllByPlayerId(int key)
    {
        return lookupByPlayerId[key];
    }

    public void AddGiveItem(int playerId)
    {
		// The lookup returns this player's first record. If one exists, only its Modified time is
		// refreshed, so repeated calls add no duplicates.
		PlayerGiveItemHistory paletteItem = FindByPlayerId(playerId);
		if (paletteItem != null) {
			paletteItem.Modified = LSDateTime.JapanNow;
		} else {
			var data = new PlayerGiveItemHistory {
				PlayerId = playerId,
				Modified = LSDateTime.JapanNow,
			};
			AddInternal(data);
		}
    }

    public DateTime GetModified(int playerId)
    {
        PlayerGiveItemHistory paletteItem = FindByPlayerId(playerId);
        if (paletteItem != null && paletteItem.Modified != null)
        {
            return paletteItem.Modified.Value;
        }
        // When there is no record or no timestamp, this returns DateTime.MinValue, which is
        // earlier than any real time.
        return DateTime.MinValue;
    }
}
