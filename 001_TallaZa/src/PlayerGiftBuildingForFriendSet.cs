/*
 * Creates records of a building gift to a friend, keyed by that player's id. Each record gets the
 * next id and the same JapanNow timestamp for both Created and Modified. It is saved through the
 * game context at once rather than at a later save.
 */
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using EVVEVEX;
using UnityEngine;

public class PlayerGiftBuildingForFriendSet
        : ChangeableEntitySetBase<StreetContext, PlayerGiftBuildingForFriend>
{
    public PlayerGiftBuildingForFriendSet(StreetContext context, SQLiteConnection dbConnection)
        : base(context, dbConnection)
    {
        Initialize_Generated();
    }

    public PlayerGiftBuildingForFriendSet(StreetContext context, IEnumerable<PlayerGiftBuildingForFriend> entities)
        : base(context, entities)
    {
        Initialize_Generated();
    }

    public PlayerGiftBuildingForFriendSet(StreetContext context)
        : base(context)
    {
        Initialize_Generated();
    }

    private void Initialize_Generated()
    {
    }

    public PlayerGiftBuildingForFriend Create(int playerId)
    {
		var datetime = LSDateTime.JapanNow;
		PlayerGiftBuildingForFriend entity = new PlayerGiftBuildingForFriend() {
			Id = GetNextId(),
			PlayerId = playerId,
			Modified = datetime,
			Created = datetime,
		};
        AddInternal(entity);
        this.Context.GameContext.SaveChanges();
        return entity;
    }
}
