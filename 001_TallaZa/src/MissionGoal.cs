/*
 * Holds one mission goal row read from the "mission_goals" table, and exposes it to mission code
 * both as a plain entity and as an IMissionCondition. GoalType decides which optional columns
 * matter: activity goals are checked against the street's activity history, and object-existence
 * goals are checked against the items or buildings the player holds. The GetShort methods compare
 * Count with that progress to report what is still missing. They look up items and buildings
 * through Context, so Context must be set first. The nested provider gives the data layer a get
 * and set delegate for each mapped field.
 */
using System;
using UnityEngine;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// The attribute points the mapper at the nested MappedFieldAccessorProvider, so every column field
/// added below also needs a case in both of its switches.
/// </summary>
[Table("mission_goals", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MissionGoal.MappedFieldAccessorProvider))]
public class MissionGoal : IEntity, IIdAssignableEntity, IMissionCondition, IHasContext<GameContext>
{
	/// <summary>
	/// Null until the store assigns a key; the Id getter throws while it is null, and IdAssigned
	/// reports it.
	/// </summary>
	[Column("id")]
	[PrimaryKey]
	protected int? _id;
	
	[Column("mission_id")]
	protected int _missionId;

	/// <summary>
	/// Selects which of the nullable columns below describe the goal; ConditionType derives from
	/// its integer value.
	/// </summary>
	[Column("goal_type")]
	protected mission_goals_goal_type _goalType;

	[Column("activity_id")]
	protected int? _activityId;

	[Column("object_type")]
	protected mission_object_type? _objectType;

	/// <summary>
	/// Also read back as TakarakujiEventId, so this one column serves two meanings.
	/// </summary>
	[Column("object_state_id")]
	protected int? _objectStateId;

	[Column("building_id")]
	protected int? _buildingId;

	[Column("character_id")]
	protected int? _characterId;

	[Column("scene_id")]
	protected int? _sceneId;

	[Column("item_id")]
	protected int? _itemId;

	[Column("combo_id")]
	protected int? _comboId;

	/// <summary>
	/// Required quantity; the GetShort methods and GoalMissionMarbleCount treat null as 0.
	/// </summary>
	[Column("count")]
	protected int? _count;

	[Column("lose_item")]
	protected int? _loseItem;

	[Column("created")]
	protected DateTime _created;

	[Column("modified")]
	protected DateTime _modified;

	/// <summary>
	/// Null or 0 means the goal offers no marble alternative, per IsMarbleGoalPossible.
	/// </summary>
	[Column("number_of_marble_for_achieve")]
	protected int? _numberOfMarbleForAchieve;


	public MissionGoal()
	{
	}

	/// <summary>
	/// The explicit IMissionCondition members convert the raw int columns into the enum types the
	/// interface expects, keeping null as null.
	/// </summary>
	ActivityType? IMissionCondition.ActivityId {
		get { return ActivityId.HasValue ? (ActivityType)ActivityId.Value : (ActivityType?)null; }
	}

	mission_prerequiresites_object_state_id? IMissionCondition.ObjectStateId {
		get { return ObjectStateId.HasValue ? (mission_prerequiresites_object_state_id)ObjectStateId.Value : (mission_prerequiresites_object_state_id?)null; }
	}

	int? IMissionCondition.TakarakujiEventId {
		get { return ObjectStateId; }
	}

	/// <summary>
	/// Goals never depend on another mission, so this is always null.
	/// </summary>
	int? IMissionCondition.RequiredMissionId {
		get { return null; }
	}

	public MissionConditionType ConditionType {
		// Shifts by one: a GoalType whose underlying value is 0 maps to the MissionConditionType
		// with value 1.
		get { return (MissionConditionType)((int)GoalType + 1); }
	}

	public int? TakarakujiEventId {
		get { return ObjectStateId; }
	}
	
	public bool IsMarbleGoalPossible {
		get {
			if (NumberOfMarbleForAchieve.HasValue && NumberOfMarbleForAchieve != 0)
				return true;
			
			return false;
		}
	}

	/// <summary>
	/// Returns the goal's item only while the player is still short of it, and reports the
	/// shortfall through shortQuantity. Example: Count 5 with 3 counted gives shortQuantity 2 and
	/// returns the item; with 6 counted, shortQuantity is 0 and null is returned.
	/// </summary>
	public Item GetShortItem(StreetContext street, PlayerMission playerMission, out int shortQuantity)
	{
		int required = (Count.HasValue ? Count.Value : 0);
		int count = 0;
		Item miss = null;
		
		if (GoalType == mission_goals_goal_type.Activity) {
			// Activity goals require ActivityId; .Value throws if it is null.
			ActivityType at = (ActivityType)ActivityId.Value;
			switch (at) {
			// Only the two item-getting activity types are counted. For any other activity, miss
			// stays null, so the result is null while shortQuantity still equals the full required
			// count.
			case ActivityType.GetItem:
			case ActivityType._GetItem:
				miss = (ItemId.HasValue ? Context.Items.Get(ItemId.Value) : null);
				PlayerActivityMatchCondition match = GetMatchConditionFor(playerMission);
				// Counts the matching history entries for this player mission, using the filters
				// built from this goal.
				count = street.PlayerActivities.CountHistoryOfActivityNum(match, playerMission);
				break;
			}
		}
		else if (GoalType == mission_goals_goal_type.ObjectExistance) {
			if (ObjectType == mission_object_type.Item && ObjectType != null) {
				miss = (ItemId.HasValue ? Context.Items.Get(ItemId.Value) : null);
				// Existence goals measure what the player holds now, not how many times the
				// activity happened.
				count = street.PlayerItems.GetQuantityOf(miss);
			}
		}
		
		// Clamped at zero so that exceeding the goal never produces a negative shortfall.
		shortQuantity = Mathf.Max(required - count, 0);
		
		return (miss != null && shortQuantity > 0 ? miss : null);
	}
	
	/// <summary>
	/// Works out how many marbles finish the remaining part of the goal, proportional to what is
	/// left and rounded up. Example: Count 10, nowActivityCount 3, NumberOfMarbleForAchieve 5 gives
	/// 7 * 5 / 10 = 3.5, so 4. NumberOfMarbleForAchieve must have a value.
	/// </summary>
	public int GoalMissionMarbleCount(int nowActivityCount)
	{
		int goal = (Count.HasValue ? Count.Value : 0);
		int nokori = goal - nowActivityCount;
		int marbleNum = Mathf.CeilToInt((float)(nokori * NumberOfMarbleForAchieve.Value) / goal);
		
		return marbleNum;
	}
	
	/// <summary>
	/// Mirrors GetShortItem for buildings. Only the ConstructBuilding activity is counted, and for
	/// existence goals the player's current buildings are counted.
	/// </summary>
	public Building GetShortBuilding(StreetContext street, PlayerMission playerMission, out int shortQuantity)
	{
		int required = (Count.HasValue ? Count.Value : 0);
		int count = 0;
		Building miss = null;
		
		if (GoalType == mission_goals_goal_type.Activity) {
			
			switch((ActivityType)ActivityId.Value){
			case ActivityType.ConstructBuilding: {
				miss = (BuildingId.HasValue ? Context.Buildings.Get(BuildingId.Value) : null);
				PlayerActivityMatchCondition match = GetMatchConditionFor(playerMission);
				count =street.PlayerActivities.CountHistoryOfActivityNum(match,playerMission);
			}
				break;
			}
		}
		else if (GoalType == mission_goals_goal_type.ObjectExistance) {
			if (ObjectType == mission_object_type.Building && ObjectType != null) {
				miss = (BuildingId.HasValue ? Context.Buildings.Get(BuildingId.Value) : null);
				// The count query needs the resolved building's Id, so it is skipped when the
				// lookup fails, which leaves count at 0.
				if (miss != null) {
					count = street.PlayerBuildings.CountByBuildingId(miss.Id, false, true, false, null);
				}
			}
		}
		
		shortQuantity = Mathf.Max(required - count, 0);
		
		return (miss != null && shortQuantity > 0 ? miss : null);
	}
	
	/// <summary>
	/// Builds the filter that activity history is matched against. Each id column of the goal is
	/// copied as is, a null ActivityId becomes 0, and playerMissionId limits matches to this player
	/// mission.
	/// </summary>
	public PlayerActivityMatchCondition GetMatchConditionFor(PlayerMission playerMission)
	{
		// A null mission gets an empty condition and a warning rather than an exception.
		if (playerMission == null) {
			Debug.LogWarning("playerMission is null.");
			return new PlayerActivityMatchCondition();
		}
		
		PlayerActivityMatchCondition match = new PlayerActivityMatchCondition ();
		match.activityId = ActivityId.HasValue ? ActivityId.Value : 0;
		match.buildingId = BuildingId;
		match.characterId = CharacterId;
		match.comboId = ComboId;
		match.itemId = ItemId;
		match.sceneId = SceneId;
		match.playerMissionId = playerMission.Id;
		
		return match;	// 条件オブジェクトを返す
	}

	public bool IsSatisfied(StreetContext context, PlayerMission activityPlayerMission, DateTime? checkAsAt)
	{
		// Delegates to the shared condition check, passing this goal as the IMissionCondition.
		return Mission.IsConditionSatisfied(this, context, activityPlayerMission, checkAsAt);
	}

	#region IHasContext<GameContext> Members

	/// <summary>
	/// Supplies the item and building lookups used by the GetShort methods; it has to be set before
	/// they run.
	/// </summary>
	public GameContext Context {
		get;
		set;
	}


	#endregion

	#region IIdAssignableEntity Members

	public virtual int Id {
		
		get {
			if (!_id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			
		return _id.Value;

		}
		
		// Setting a value marks the id as assigned; nothing here resets it to null afterwards.
		set { _id = value; }
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}


	#endregion

	#region Property Accessors
	
	public int MissionId {
		get { return _missionId; }
		set { _missionId = value; }
	}

	public mission_goals_goal_type GoalType {
		get { return _goalType; }
		set { _goalType = value; }
	}

	public int? ActivityId {
		get { return _activityId; }
		set { _activityId = value; }
	}

	public mission_object_type? ObjectType {
		get { return _objectType; }
		set { _objectType = value; }
	}

	public int? ObjectStateId {
		get { return _objectStateId; }
		set { _objectStateId = value; }
	}

	public int? BuildingId {
		get { return _buildingId; }
		set { _buildingId = value; }
	}

	public int? CharacterId {
		get { return _characterId; }
		set { _characterId = value; }
	}

	public int? SceneId {
		get { return _sceneId; }
		set { _sceneId = value; }
	}

	public int? ItemId {
		get { return _itemId; }
		set { _itemId = value; }
	}

	public int? ComboId {
		get { return _comboId; }
		set { _comboId = value; }
	}

	public int? Count {
		get { return _count; }
		set { _count = value; }
	}

	public int? LoseItem {
		get { return _loseItem; }
		set { _loseItem = value; }
	}

	public DateTime Created {
		get { return _created; }
		set { _created = value; }
	}

	public DateTime Modified {
		get { return _modified; }
		set { _modified = value; }
	}

	public int? NumberOfMarbleForAchieve {
		get { return _numberOfMarbleForAchieve; }
		set { _numberOfMarbleForAchieve = value; }
	}



	
	#endregion

	/// <summary>
	/// Equality is field by field over every mapped column. The exact-type check means an instance
	/// of a subclass never equals a MissionGoal.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		
		if (ReferenceEquals(this, obj))
			return true;
		
		if (obj.GetType() != typeof(MissionGoal))
			return false;
		
		MissionGoal other = (MissionGoal)obj;
		return _id == other._id && 
			_missionId == other._missionId &&
			_goalType == other._goalType &&
			_activityId == other._activityId &&
			_objectType == other._objectType &&
			_objectStateId == other._objectStateId &&
			_buildingId == other._buildingId &&
			_characterId == other._characterId &&
			_sceneId == other._sceneId &&
			_itemId == other._itemId &&
			_comboId == other._comboId &&
			_count == other._count &&
			_loseItem == other._loseItem &&
			_created == other._created &&
			_modified == other._modified &&
			_numberOfMarbleForAchieve == other._numberOfMarbleForAchieve;
	}
		
	public override int GetHashCode()
	{
		// XORs the hashes of the same fields that Equals compares, so equal goals get equal hash
		// codes.
		return _id.GetHashCode() ^ 
			_missionId.GetHashCode() ^
			_goalType.GetHashCode() ^
			_activityId.GetHashCode() ^
			_objectType.GetHashCode() ^
			_objectStateId.GetHashCode() ^
			_buildingId.GetHashCode() ^
			_characterId.GetHashCode() ^
			_sceneId.GetHashCode() ^
			_itemId.GetHashCode() ^
			_comboId.GetHashCode() ^
			_count.GetHashCode() ^
			_loseItem.GetHashCode() ^
			_created.GetHashCode() ^
			_modified.GetHashCode() ^
			_numberOfMarbleForAchieve.GetHashCode();
	}
		
	public override string ToString()
	{
		return string.Format("[MissionGoal:  _id={0}, _missionId={1}, _goalType={2}, _activityId={3}, _objectType={4}, _objectStateId={5}, _buildingId={6}, _characterId={7}, _sceneId={8}, _itemId={9}, _comboId={10}, _count={11}, _loseItem={12}, _created={13}, _modified={14}, _numberOfMarbleForAchieve={15}]", _id, _missionId, _goalType, _activityId, _objectType, _objectStateId, _buildingId, _characterId, _sceneId, _itemId, _comboId, _count, _loseItem, _created, _modified, _numberOfMarbleForAchieve);

	}

	#region MappedFieldAccessorProvider
	/// <summary>
	/// Maps each column field name to a delegate that reads or writes that field on a MissionGoal
	/// passed as object.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		#region IMappedFieldAccessorProvider Members

		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				
			case "_id":
				return (obj) => ((MissionGoal)obj)._id;
				
			case "_missionId":
				return (obj) => ((MissionGoal)obj)._missionId;
				
			case "_goalType":
				return (obj) => ((MissionGoal)obj)._goalType;
				
			case "_activityId":
				return (obj) => ((MissionGoal)obj)._activityId;
				
			case "_objectType":
				return (obj) => ((MissionGoal)obj)._objectType;
				
			case "_objectStateId":
				return (obj) => ((MissionGoal)obj)._objectStateId;
				
			case "_buildingId":
				return (obj) => ((MissionGoal)obj)._buildingId;
				
			case "_characterId":
				return (obj) => ((MissionGoal)obj)._characterId;
				
			case "_sceneId":
				return (obj) => ((MissionGoal)obj)._sceneId;
				
			case "_itemId":
				return (obj) => ((MissionGoal)obj)._itemId;
				
			case "_comboId":
				return (obj) => ((MissionGoal)obj)._comboId;
				
			case "_count":
				return (obj) => ((MissionGoal)obj)._count;
				
			case "_loseItem":
				return (obj) => ((MissionGoal)obj)._loseItem;
				
			case "_created":
				return (obj) => ((MissionGoal)obj)._created;
				
			case "_modified":
				return (obj) => ((MissionGoal)obj)._modified;
				
			case "_numberOfMarbleForAchieve":
				return (obj) => ((MissionGoal)obj)._numberOfMarbleForAchieve;

			}
			// A field name with no case here fails as soon as its accessor is requested.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name); 		
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				
			case "_id":
				return (obj, val) => ((MissionGoal)obj)._id = (int)val;
				
			case "_missionId":
				return (obj, val) => ((MissionGoal)obj)._missionId = (int)val;
				
			case "_goalType":
				// The stored value is unboxed as an int and then converted to the enum.
				return (obj, val) => ((MissionGoal)obj)._goalType = (mission_goals_goal_type)(int)val;
				
			case "_activityId":
				// The nullable casts accept a null stored value, so empty columns load as null.
				return (obj, val) => ((MissionGoal)obj)._activityId = (int?)val;
				
			case "_objectType":
				return (obj, val) => ((MissionGoal)obj)._objectType = (mission_object_type?)val;
				
			case "_objectStateId":
				return (obj, val) => ((MissionGoal)obj)._objectStateId = (int?)val;
				
			case "_buildingId":
				return (obj, val) => ((MissionGoal)obj)._buildingId = (int?)val;
				
			case "_characterId":
				return (obj, val) => ((MissionGoal)obj)._characterId = (int?)val;
				
			case "_sceneId":
				return (obj, val) => ((MissionGoal)obj)._sceneId = (int?)val;
				
			case "_itemId":
				return (obj, val) => ((MissionGoal)obj)._itemId = (int?)val;
				
			case "_comboId":
				return (obj, val) => ((MissionGoal)obj)._comboId = (int?)val;
				
			case "_count":
				return (obj, val) => ((MissionGoal)obj)._count = (int?)val;
				
			case "_loseItem":
				return (obj, val) => ((MissionGoal)obj)._loseItem = (int?)val;
				
			case "_created":
				return (obj, val) => ((MissionGoal)obj)._created = (DateTime)val;
				
			case "_modified":
				return (obj, val) => ((MissionGoal)obj)._modified = (DateTime)val;
				
			case "_numberOfMarbleForAchieve":
				return (obj, val) => ((MissionGoal)obj)._numberOfMarbleForAchieve = (int?)val;

			}
			// Unknown field names fail the same way as in GetGetFunc.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name); 
		}
		

		#endregion
	}
	#endregion
}
