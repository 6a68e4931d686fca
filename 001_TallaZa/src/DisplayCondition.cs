/*
 * Decides whether one stored display rule is met by the current player's street state, and builds
 * the localized text that explains an unmet rule. IsValid selects a lookup through Context by
 * TargetType and then applies IsNot, and GetErrorMessage uses the same TargetType to pick a
 * message and a name from Context's master data. The nested accessor provider gives the data layer
 * a getter and a setter per mapped column, so each row's values flow into the protected fields by
 * name. Context must be set before either IsValid or GetErrorMessage is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("display_conditions", OptIn = true, MappedFieldAccessorProviderType = typeof(DisplayCondition.MappedFieldAccessorProvider))]
public class DisplayCondition : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>
	/// Null until the data layer or the Id setter assigns it; the Id getter throws while it is
	/// null, and IdAssigned reports which state holds.
	/// </summary>
	[Column("id")][PrimaryKey] protected int? _id;
	[Column("display_condition_group_id")] protected int _displayConditionGroupId;
	/// <summary>
	/// Chooses the branch in IsValid and GetErrorMessage; _targetValue is read as a mission,
	/// building or item id, or as a level, depending on this value.
	/// </summary>
	[Column("target_type")] protected display_conditions_target_type _targetType;
	[Column("target_value")] protected int _targetValue;
	/// <summary>
	/// When true, IsValid returns the negation of whether the target is met, so the rule holds only
	/// while the player does not have it.
	/// </summary>
	[Column("is_not")] protected bool _isNot;
	[Column("created")] protected DateTime _created;
	[Column("modified")] protected DateTime _modified;

	public DisplayCondition()
	{
	}

	#region additional

	/// <summary>
	/// Each branch returns !IsNot as soon as the target is found to be met, and any unmet or
	/// unlisted type falls through to return IsNot. For example, with IsNot false and an unmet
	/// target the result is false, while with IsNot true the same unmet target yields true.
	/// </summary>
	public bool IsValid()
	{
		switch (this.TargetType) {
		case display_conditions_target_type.Mission:
			// Only the first player mission with this mission id is checked; none found leaves the
			// target unmet.
			PlayerMission playerMission = this.Context.Street.PlayerMissions.GetPlayerMissionsByMissionId(this.TargetValue).FirstOrDefault();
			if (playerMission != null && playerMission.IsCompleted(true)) {
				return !this.IsNot;
			}
			break;
		case display_conditions_target_type.Building:
			// A building counts as met if the player owns one now or, through the
			// PlayerHadBuildings lookup below, has had one before.
			List<PlayerBuilding> playerBuildingList = this.Context.Street.PlayerBuildings.GetByBuildingId(this.TargetValue, true, true, false).ToList();
			if (playerBuildingList != null && playerBuildingList.Any()) {
				return !this.IsNot;
			}

			PlayerHadBuilding playerHadBuilding = this.Context.Street.PlayerHadBuildings.FindByBuildingId(this.TargetValue);
			if (playerHadBuilding != null) {
				return !this.IsNot;
			}
			break;
		case display_conditions_target_type.PlayerLevel:
			// Met when the player has reached the level: TargetValue 10 with player level 12
			// passes, and with level 9 it does not.
			if (this.TargetValue <= (int)this.Context.Street.Player.Level) {
				return !this.IsNot;
			}
			break;
		case display_conditions_target_type.Item:
			PlayerItem playerItem = this.Context.Street.PlayerItems.GetItem(this.TargetValue);
			if (playerItem != null) {
				return !this.IsNot;
			}

			// As with buildings, an item that was held before counts even when it is not held now.
			PlayerHadItem playerHadItem = this.Context.Street.PlayerHadItems.FindByItemId(this.TargetValue);
			if (playerHadItem != null) {
				return !this.IsNot;
			}
			break;
		}
		return this.IsNot;
	}

	/// <summary>
	/// The message describes only the positive requirement and ignores IsNot; a TargetType outside
	/// the four cases returns an empty string.
	/// </summary>
	public string GetErrorMessage()
	{
		Localization localization = Localization.instance;
		string result = string.Empty;

		switch (this.TargetType) {
		case display_conditions_target_type.Mission:
			Mission mission = this.Context.Missions.Get(this.TargetValue);
			result = string.Format(localization.Get("Condition_ErrorMessage_Mission"), mission.Title);
			break;

		case display_conditions_target_type.Building:
			Building building = this.Context.Buildings.Get(this.TargetValue);
			result = string.Format(localization.Get("Condition_ErrorMessage_Building"), building.Name);
			break;

		case display_conditions_target_type.PlayerLevel:
			// The level message formats the raw TargetValue, because no master-data lookup is
			// needed for a level.
			result = string.Format(localization.Get("Condition_ErrorMessage_Level"), this.TargetValue);
			break;

		case display_conditions_target_type.Item:
			Item item = this.Context.Items.Get(this.TargetValue);
			result = string.Format(localization.Get("Condition_ErrorMessage_Item"), item.Name);
			break;
		}

		return result;
	}

	#endregion

	#region "IHasIdAssigned" impl.

	public virtual int Id {
		get {
			if (!this._id.HasValue) throw new InvalidOperationException("Id not yet assigned.");
			return this._id.Value;
		}
		set {
			this._id = value;
		}
	}

	public bool IdAssigned {
		get {
			return this._id.HasValue;
		}
	}

	#endregion

	#region GameContext impl.

	public GameContext Context { get; set; }

	#endregion

	public int DisplayConditionGroupId
	{
		get {
			return this._displayConditionGroupId;
		}
		set {
			this._displayConditionGroupId = value;
		}
	}

	public display_conditions_target_type TargetType
	{
		get {
			return this._targetType;
		}
		set {
			this._targetType = value;
		}
	}

	public int TargetValue
	{
		get {
			return this._targetValue;
		}
		set {
			this._targetValue = value;
		}
	}

	public bool IsNot
	{
		get {
			return this._isNot;
		}
		set {
			this._isNot = value;
		}
	}

	public DateTime Created
	{
		get {
			return this._created;
		}
		set {
			this._created = value;
		}
	}

	public DateTime Modified
	{
		get {
			return this._modified;
		}
		set {
			this._modified = value;
		}
	}

	/// <summary>
	/// Only an exact DisplayCondition type can be equal, and the comparison covers every mapped
	/// column, including the timestamps, but not Context.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null) {
			return false;
		}

		if (object.ReferenceEquals(this, obj)) {
			return true;
		}

		if (obj.GetType() != typeof(DisplayCondition)) {
			return false;
		}

		DisplayCondition other = (DisplayCondition) obj;
		return
				this._id == other._id &&
				this._displayConditionGroupId == other._displayConditionGroupId &&
				this._targetType == other._targetType &&
				this._targetValue == other._targetValue &&
				this._isNot == other._isNot &&
				this._created == other._created &&
				this._modified == other._modified &&
				true;
	}

	/// <summary>
	/// XOR over the same fields that Equals compares keeps equal objects at equal hash codes.
	/// </summary>
	public override int GetHashCode()
	{
		return
				this._id.GetHashCode() ^
				this._displayConditionGroupId.GetHashCode() ^
				this._targetType.GetHashCode() ^
				this._targetValue.GetHashCode() ^
				this._isNot.GetHashCode() ^
				this._created.GetHashCode() ^
				this._modified.GetHashCode() ^
				0;
	}

	public override string ToString()
	{
		return string.Format ("[DisplayCondition:  _id={0}, _displayConditionGroupId={1}, _targetType={2}, _targetValue={3}, _isNot={4}, _created={5}, _modified={6}]", this._id, this._displayConditionGroupId, this._targetType, this._targetValue, this._isNot, this._created, this._modified);
	}

	/// <summary>
	/// Maps each column field name to delegates that read or write that field on a
	/// DisplayCondition; any other name throws NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((DisplayCondition) obj)._id;
			case "_displayConditionGroupId":
				return obj => ((DisplayCondition) obj)._displayConditionGroupId;
			case "_targetType":
				return obj => ((DisplayCondition) obj)._targetType;
			case "_targetValue":
				return obj => ((DisplayCondition) obj)._targetValue;
			case "_isNot":
				return obj => ((DisplayCondition) obj)._isNot;
			case "_created":
				return obj => ((DisplayCondition) obj)._created;
			case "_modified":
				return obj => ((DisplayCondition) obj)._modified;
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}		
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				// The boxed value must be an int, since unboxing to another numeric type throws
				// InvalidCastException.
				return (obj, val) => ((DisplayCondition) obj)._id = (int) val;
			case "_displayConditionGroupId":
				return (obj, val) => ((DisplayCondition) obj)._displayConditionGroupId = (int) val;
			case "_targetType":
				// The value arrives as a boxed int and is unboxed first, then converted to the
				// enum.
				return (obj, val) => ((DisplayCondition) obj)._targetType = (display_conditions_target_type) (int) val;
			case "_targetValue":
				return (obj, val) => ((DisplayCondition) obj)._targetValue = (int) val;
			case "_isNot":
				return (obj, val) => ((DisplayCondition) obj)._isNot = (bool) val;
			case "_created":
				return (obj, val) => ((DisplayCondition) obj)._created = (DateTime) val;
			case "_modified":
				return (obj, val) => ((DisplayCondition) obj)._modified = (DateTime) val;
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}		
		}
	}
}
