/*
 * Tracks one record per notice for the game context, indexed by NoticeId. Get and Create accept
 * the master Notice, and both return null for a null notice.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class PlayerNoticeSet : ChangeableEntitySetBase<GameContext, PlayerNotice> {
	private IEntityLookup<int, PlayerNotice> lookupByNoticeId;

	public PlayerNoticeSet(GameContext context, SQLiteConnection dbConnection) : base(context, dbConnection) {
		Initialize_Generated();
	}

	public PlayerNoticeSet(GameContext context, IEnumerable<PlayerNotice> entities) : base(context, entities) {
		Initialize_Generated();
	}

	public PlayerNoticeSet(GameContext context) : base(context) {
		Initialize_Generated();
	}

	private void Initialize_Generated()
	{
		this.lookupByNoticeId = this.MakeLookup<int>("NoticeId", (PlayerNotice x) => x.NoticeId, null);
	}
	public PlayerNotice FindByNoticeId(int key) {
		return lookupByNoticeId[key].FirstOrDefault();
	}

	public EntityLookupResult<PlayerNotice> FindAllByNoticeId(int key) {
		return lookupByNoticeId[key];
	}

	/// <summary>
	/// Looks up by the notice's Id and returns the first match or null.
	/// </summary>
	public PlayerNotice Get(Notice notice) {
		if (notice == null) {
			return null;
		}

		return FindByNoticeId(notice.Id);
	}

	/// <summary>
	/// Adds a new record without looking for an existing one, so two calls for one notice give two
	/// records, and FindByNoticeId returns the first. New records start with ReceivedIncentive set
	/// to false.
	/// </summary>
	public PlayerNotice Create(Notice notice) {
		if (notice == null) {
			return null;
		}

		var entity = new PlayerNotice {
			Id = GetNextId(),
			NoticeId = notice.Id,
			ReceivedIncentive = false,
		};

		this.AddInternal(entity);
		return entity;
	}
}
