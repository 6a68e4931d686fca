/*
 * Holds RewardItem entities and indexes them by RewardId. Every constructor builds that index, so
 * the Find methods can query it.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;
using System.Linq;

public class RewardItemSet : DbEntitySet<GameContext, RewardItem>
{
	private IEntityLookup<int, RewardItem> lookupByRewardId;

	public RewardItemSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection)
	{
		Initialize_Generated();
	}

	public RewardItemSet(GameContext context, IEnumerable<RewardItem> entities)
		: base(context, entities)
	{
		Initialize_Generated();
	}

	public RewardItemSet(GameContext context)
		: base(context)
	{
		Initialize_Generated();
	}
	
	private void Initialize_Generated()
	{
		// Each constructor calls this, so the lookup exists whichever way the set was built.
		lookupByRewardId = MakeLookup("RewardId", x => x.RewardId);
	}

	public RewardItem FindByRewardId(int key)
	{
		// Returns the first item with that RewardId, or null when none has it.
		return lookupByRewardId[key].FirstOrDefault();
	}

	public EntityLookupResult<RewardItem> FindAllByRewardId(int key)
	{
		// Returns all items sharing the RewardId.
		return lookupByRewardId[key];
	}

}
