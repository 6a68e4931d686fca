/*
 * Holds Firework entities and indexes them by FireworkSetId, so the fireworks of one set can be
 * fetched together, or just the first of them. Initialize_Generated runs in each constructor after
 * the base constructor, building the lookup that both Find methods read.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class FireworkSet : DbEntitySet<GameContext, Firework> {
	#region Lookups
	private IEntityLookup<int, Firework> lookupByFireworkSetId;
	
	#endregion

	#region Constructors
	public FireworkSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public FireworkSet(GameContext context, IEnumerable<Firework> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public FireworkSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
		lookupByFireworkSetId = this.MakeLookup<int>("FireworkSetId", x => x.FireworkSetId);
	}

	#endregion
	

	/// <summary>
	/// FK制約用検索
	/// </summary>
	public Firework FindByFireworkSetId(int key) {
		// First firework the lookup yields for the set id, or null when it yields none.
		return lookupByFireworkSetId[key].FirstOrDefault();
	}
	
	/// <summary>
	/// キー検索
	/// </summary>
	public EntityLookupResult<Firework> FindAllByFireworkSetId(int key) {
		return lookupByFireworkSetId[key];
	}

}
