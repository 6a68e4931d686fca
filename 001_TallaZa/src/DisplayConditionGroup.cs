/*
 * Groups display rules under one validity window and decides whether the group's content should be
 * shown to the player, in general or in the shop. IsValid checks the group's start, end and
 * registration dates against the local clock and the player's first launch. IsDisplay and
 * IsDisplayForShop then require each relevant DisplayCondition to pass. GetShopErrorMessage and
 * GetAllErrorMessage turn failing conditions into localized text. The conditions are loaded lazily
 * through Context by the group id and are cached, so Context and the id must be set before the
 * first access.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("display_condition_groups", OptIn = true, MappedFieldAccessorProviderType = typeof(DisplayConditionGroup.MappedFieldAccessorProvider))]
public class DisplayConditionGroup : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	/// <summary>
	/// Cache filled on first access to DisplayConditionList and never reloaded, so conditions
	/// stored afterwards are not seen by this instance.
	/// </summary>
	private List<DisplayCondition> _displayConditionList;

	[PrimaryKey][Column("id")] protected int? _id;
	[Column("registration_datetime")] protected DateTime? _registrationDatetime;
	[Column("start_datetime")] protected DateTime? _startDatetime;
	[Column("end_datetime")] protected DateTime? _endDatetime;
	[Column("created")] protected DateTime _created;
	[Column("modified")] protected DateTime _modified;

	public DisplayConditionGroup()
	{
	}

	#region additional

	/// <summary>
	/// Needs Context and an assigned Id, because the Id getter throws InvalidOperationException
	/// before one is set.
	/// </summary>
	public List<DisplayCondition> DisplayConditionList
	{
		get {
			if (this._displayConditionList == null) {
				this._displayConditionList = this.Context.DisplayConditions.FindAllByDisplayConditionGroupId(this.Id).ToList();
			}
			return this._displayConditionList;
		}
	}

	/// <summary>
	/// Each date that is null is skipped, so a group with no dates is always valid.
	/// </summary>
	public bool IsValid()
	{
		DateTime dateTime = LSDateTime.LocalNow;

		// Both bounds are inclusive: at exactly the start or end time the group still passes.
		if (this.StartDatetime != null && this.StartDatetime.HasValue && dateTime < this.StartDatetime.Value) {
			return false;
		}

		if (this.EndDatetime != null && this.EndDatetime.HasValue && dateTime > this.EndDatetime.Value) {
			return false;
		}

		// Players who first launched before the registration date are excluded; a first launch at
		// or after it passes.
		if (this.RegistrationDatetime != null && this.RegistrationDatetime.HasValue && this.Context.Street.Player.InitialLaunchDatetime < this.RegistrationDatetime.Value) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// The conditions are combined with AND: one failing condition hides the group, and an empty
	/// condition list shows it.
	/// </summary>
	public bool IsDisplay()
	{
		if (this.IsValid()) {
			if (this.DisplayConditionList == null || !this.DisplayConditionList.Any()) {
				return true;
			}
			
			foreach (DisplayCondition displayCondition in this.DisplayConditionList)
			{
				if (!displayCondition.IsValid()) {
					return false;
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Like IsDisplay, but only building and item conditions are checked, plus mission conditions
	/// when isAddMission is true; player-level conditions never block here.
	/// </summary>
	public bool IsDisplayForShop(bool isAddMission)
	{
		if (this.IsValid())
		{
			if (this.DisplayConditionList == null || !this.DisplayConditionList.Any())
			{
				return true;
			}
			
			foreach (DisplayCondition displayCondition in this.DisplayConditionList)
			{
				// For example, a group holding a failing PlayerLevel condition and a passing
				// Building condition returns true here, while IsDisplay would return false.
				if (displayCondition.TargetType == display_conditions_target_type.Building || displayCondition.TargetType == display_conditions_target_type.Item || (isAddMission && displayCondition.TargetType == display_conditions_target_type.Mission)) {
					if (!displayCondition.IsValid()) {
						return false;
					}
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Returns an empty string when nothing applies, and otherwise the message of a single failing
	/// condition.
	/// </summary>
	public string GetShopErrorMessage(bool isAddMission)
	{
		if (this.DisplayConditionList == null || !this.DisplayConditionList.Any() || this.IsValid() == false) {
			return string.Empty;
		}
		
		// Keeps conditions that fail and are not negated, leaving out player level, so each
		// message describes a requirement the player has not yet met.
		List<DisplayCondition> preDisplayConditionList = this.DisplayConditionList.Where(x => x.IsValid() == false && x.IsNot == false && x.TargetType != display_conditions_target_type.PlayerLevel).ToList();
		
		if (!preDisplayConditionList.Any()) {
			return string.Empty;
		}
		
		// メッセージ表示
		//   優先順位: (ミッション > アイテム > 建物)
		//   優先順位が同じ場合は先頭のメッセージを表示
		DisplayCondition errorDisplayCondition = preDisplayConditionList.FirstOrDefault();
		// Starts below every priority so that the first listed type always replaces the default.
		// For [Building, Item, Building], the Item condition wins with priority 2; a later Mission
		// condition would raise it to 3.
		int prevPriority = 0;
		foreach (DisplayCondition displayCondition in preDisplayConditionList)
		{
			switch (displayCondition.TargetType) {
			case display_conditions_target_type.Mission:
				if (prevPriority < 3) {
					prevPriority = 3;
					errorDisplayCondition = displayCondition;
				}
				break;
			case display_conditions_target_type.Item:
				if (prevPriority < 2) {
					prevPriority = 2;
					errorDisplayCondition = displayCondition;
				}
				break;
			case display_conditions_target_type.Building:
				if (prevPriority < 1) {
					prevPriority = 1;
					errorDisplayCondition = displayCondition;
				}
				break;
			}
		}
		
		return errorDisplayCondition.GetErrorMessage();
	}

	/// <summary>
	/// Starts from a generic localized header and appends one line per failing condition; when the
	/// group's dates fail, only the header is returned.
	/// </summary>
	public string GetAllErrorMessage()
	{
		string errorInfo = Localization.instance.Get("Condition_ErrorMessage");
		
		if (this.IsValid()) {
			if (this.DisplayConditionList == null || !this.DisplayConditionList.Any()) {
				return errorInfo;
			}
			
			List<DisplayCondition> preDisplayConditionList = this.DisplayConditionList.Where(x => x.IsValid() == false).ToList();
			foreach (DisplayCondition displayCondition in preDisplayConditionList) {
				// Negated conditions are skipped, because GetErrorMessage ignores IsNot and would
				// state the opposite requirement.
				if (displayCondition.IsNot) {
					continue;
				}
				errorInfo += "\n";
				errorInfo += displayCondition.GetErrorMessage();
			}
		}
		
		return errorInfo;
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

	public DateTime? RegistrationDatetime
	{
		get {
			return this._registrationDatetime;
		}
		set {
			this._registrationDatetime = value;
		}
	}

	public DateTime? StartDatetime
	{
		get {
			return this._startDatetime;
		}
		set {
			this._startDatetime = value;
		}
	}

	public DateTime? EndDatetime
	{
		get {
			return this._endDatetime;
		}
		set {
			this._endDatetime = value;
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
	/// Compares the mapped columns only; the cached condition list and Context play no part in
	/// equality.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null) {
			return false;
		}

		if (object.ReferenceEquals(this, obj)) {
			return true;
		}

		if (obj.GetType() != typeof(DisplayConditionGroup)) {
			return false;
		}

		DisplayConditionGroup other = (DisplayConditionGroup) obj;
		return
				this._id == other._id &&
				this._registrationDatetime == other._registrationDatetime &&
				this._startDatetime == other._startDatetime &&
				this._endDatetime == other._endDatetime &&
				this._created == other._created &&
				this._modified == other._modified &&
				true;
	}

	public override int GetHashCode()
	{
		return
				this._id.GetHashCode() ^
				this._registrationDatetime.GetHashCode() ^
				this._startDatetime.GetHashCode() ^
				this._endDatetime.GetHashCode() ^
				this._created.GetHashCode() ^
				this._modified.GetHashCode() ^
				0;
	}

	public override string ToString()
	{
		return string.Format ("[DisplayConditionGroup:  _id={0}, _registrationDatetime={1}, _startDatetime={2}, _endDatetime={3}, _created={4}, _modified={5}]", this._id, this._registrationDatetime, this._startDatetime, this._endDatetime, this._created, this._modified);
	}

	/// <summary>
	/// Per-field delegates used by the data layer for the group's columns; unknown names throw
	/// NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				return obj => ((DisplayConditionGroup) obj)._id;
			case "_registrationDatetime":
				return obj => ((DisplayConditionGroup) obj)._registrationDatetime;
			case "_startDatetime":
				return obj => ((DisplayConditionGroup) obj)._startDatetime;
			case "_endDatetime":
				return obj => ((DisplayConditionGroup) obj)._endDatetime;
			case "_created":
				return obj => ((DisplayConditionGroup) obj)._created;
			case "_modified":
				return obj => ((DisplayConditionGroup) obj)._modified;
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}		
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id":
				return (obj, val) => ((DisplayConditionGroup) obj)._id = (int) val;
			case "_registrationDatetime":
				// A boxed null becomes a null DateTime?, which IsValid then treats as an absent
				// bound.
				return (obj, val) => ((DisplayConditionGroup) obj)._registrationDatetime = (DateTime?) val;
			case "_startDatetime":
				return (obj, val) => ((DisplayConditionGroup) obj)._startDatetime = (DateTime?) val;
			case "_endDatetime":
				return (obj, val) => ((DisplayConditionGroup) obj)._endDatetime = (DateTime?) val;
			case "_created":
				return (obj, val) => ((DisplayConditionGroup) obj)._created = (DateTime) val;
			case "_modified":
				return (obj, val) => ((DisplayConditionGroup) obj)._modified = (DateTime) val;
			default:
				throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}		
		}
	}
}
