/*
 * Holds the single player record of a street context. On load, outside a friend's street, it
 * refreshes the player's region and takes the language from the device when none is set. Create
 * makes the first player from registration data and refuses to make a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerSet : ChangeableEntitySetBase<StreetContext, Player>
{
	private Player singleInstance;

	#region Mandatory
	public PlayerSet(StreetContext context, SQLiteConnection dbConnection) : base(context, dbConnection) { Initialize_Generated(); this.Initialize(); }
	public PlayerSet(StreetContext context, IEnumerable<Player> entities) : base(context, entities) { Initialize_Generated(); this.Initialize(); }
	public PlayerSet(StreetContext context) : base(context) { Initialize_Generated(); this.Initialize(); }
	#endregion

	/// <summary>
	/// This constructor skips Initialize, so region and language are not refreshed for a player
	/// passed in directly.
	/// </summary>
	public PlayerSet(StreetContext context, Player player) : base(context, new[] { player }) { }

	private void Initialize_Generated() {}
	
	private void Initialize()
	{
		if (!(this.Context is FriendStreetContext))
		{
			var player = this.Entities.SingleOrDefault();
			if (player != null)
			{
				player.UpdateRegion();
				//言語未設定の時のみ、端末設定から
				if (!player.Language.Initialized)
				{
					player.Language = LSUserLanguage.CurrentDeviceLanguage;
				}
			}
		}
	}

	#region Additional methods
	public Player SingleOrDefault()
	{
		// Returns null both for zero players and for more than one.
		if (Entities.Count == 1) { return Entities[0]; }
		return null;
	}

	public Player Create(PlayerRegistrationData registrationData)
	{
		if (registrationData == null) { throw new ArgumentNullException("registrationData"); }
		// Only one player may exist; a second call throws InvalidOperationException.
		if (this.Count >= 1) { throw new InvalidOperationException("Player already exists."); }

		// int.Parse throws FormatException when the registration playerID is not numeric.
		int id = int.Parse(registrationData.playerID);

		DateTime now = LSDateTime.JapanNow;
		var playerEntity = new Player()
		{
			Id = id,
			InitialLaunchDatetime = now,
			Created = now,
		};
		//レジストレーションから各データを持ってきてPlayerを作成する
		{
			// The coin balance starts through AddCoin with 0 and an "INITIAL" tag instead of being
			// set directly.
			playerEntity.AddCoin (0.ToProtectedInteger(), "INITIAL");
			playerEntity.UpdateRegion();

			playerEntity.Language = LSUserLanguage.CurrentDeviceLanguage;

		}
		AddInternal (playerEntity);

		return playerEntity;
	}
	#endregion
}
