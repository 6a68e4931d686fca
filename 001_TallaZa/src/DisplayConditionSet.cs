/*
 * Holds DisplayCondition entities, loaded from a SQLite connection, from a given sequence, or left
 * empty, and indexes them by DisplayConditionGroupId so callers can fetch either the first match
 * or all matches for a group id. Each constructor runs Initialize_Generated after the base
 * constructor, so the lookup exists before any Find call reads it.
 */
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

public class DisplayConditionSet : DbEntitySet<GameContext, DisplayCondition> {
	#region Lookups
	private IEntityLookup<int, DisplayCondition> lookupByDisplayConditionGroupId;
	
	#endregion

	#region Constructors
	public DisplayConditionSet(GameContext context, SQLiteConnection dbConnection)
		: base(context, dbConnection) {
		Initialize_Generated();
	}
	
	public DisplayConditionSet(GameContext context, IEnumerable<DisplayCondition> entities)
		: base(context, entities) {
		Initialize_Generated();
	}
	
	public DisplayConditionSet(GameContext context)
		: base(context) {
		Initialize_Generated();
	}
	

	#endregion

	#region Generated

	private void Initialize_Generated() {
		lookupByDisplayConditionGroupId = this.MakeLookup<int>("DisplayConditionGroupId", x => x.DisplayConditionGroupId);
	}

	#endregion
	

	/// <summary>
	/// FK制約用検索
	/// </summary>
	public DisplayCondition FindByDisplayConditionGroupId(int key) {
		// Takes the first entity the lookup yields for key, or null when it yields none.
		return lookupByDisplayConditionGroupId[key].FirstOrDefault();
	}
	
	/// <summary>
	/// キー検索
	/// </summary>
	public EntityLookupResult<DisplayCondition> FindAllByDisplayConditionGroupId(int key) {
		return lookupByDisplayConditionGroupId[key];
	}

}
