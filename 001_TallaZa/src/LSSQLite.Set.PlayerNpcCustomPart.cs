/*
 * Holds per-character NPC customisation records, indexed by CharacterId. GetOrCreate returns the
 * existing record for a character or adds an empty one.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerNpcCustomPartSet : ChangeableEntitySetBase<StreetContext, PlayerNpcCustomPart> {
	private IEntityLookup<int, PlayerNpcCustomPart> lookupByCharacterId;

	public PlayerNpcCustomPartSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
		Initialize_Generated();
	}

	public PlayerNpcCustomPartSet(StreetContext context, IEnumerable<PlayerNpcCustomPart> entities) : base(context, entities) {
		Initialize_Generated();
	}

	public PlayerNpcCustomPartSet(StreetContext context) : base(context) {
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		this.lookupByCharacterId = this.MakeLookup<int>("CharacterId", (PlayerNpcCustomPart x) => x.CharacterId, null);
	}
	/// <summary>
	/// Returns the first record for the character id, or null when none exists.
	/// </summary>
	public PlayerNpcCustomPart FindByCharacterId(int key) {
		return lookupByCharacterId[key].FirstOrDefault();
	}

	public EntityLookupResult<PlayerNpcCustomPart> FindAllByCharacterId(int key) {
		return lookupByCharacterId[key];
	}

	/// <summary>
	/// The enum character id is cast to int to match the index key. A new record gets only
	/// CharacterId; unlike the other sets, no Id is assigned here before AddInternal.
	/// </summary>
	public PlayerNpcCustomPart GetOrCreate(characters_id characterId) {
		var playerNpcCustomPart = FindByCharacterId((int)characterId);
		if (playerNpcCustomPart == null) {
			playerNpcCustomPart = new PlayerNpcCustomPart();
			playerNpcCustomPart.CharacterId = (int)characterId;
			AddInternal(playerNpcCustomPart);
		}
		return playerNpcCustomPart;
	}
}
