/*
 * Represents one row of the expand_lands table: the scene a land expansion belongs to, its size,
 * its coin and marble cost, timestamps and an optional display condition group id. Besides the
 * Column-marked fields and their properties, it looks up the display condition group lazily
 * through the GameContext in Context and uses it to decide whether the expansion is shown. The
 * nested MappedFieldAccessorProvider, named in the Table attribute, gives the data layer getter
 * and setter delegates keyed by field name. Equality, hashing and ToString cover the eight mapped
 * fields only.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table ("expand_lands", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class ExpandLand : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
	/// <summary>
	/// Cache for DisplayConditionGroupData; it is not a mapped column, so it plays no part in
	/// Equals, hashing or the accessor provider.
	/// </summary>
	private DisplayConditionGroup _displayConditionGroup;
	[Column ("id")][PrimaryKey]
	protected int? _id;
	[Column ("scene_id")]
	protected scenes_id _sceneId;
	[Column ("land_size")]
	protected int _landSize;
	[Column ("required_coin")]
	protected int _requiredCoin;
	[Column ("required_marble")]
	protected int _requiredMarble;
	[Column ("modified")]
	protected DateTime? _modified;
	[Column ("created")]
	protected DateTime? _created;
	[Column ("display_condition_group_id")]
	protected int? _displayConditionGroupId;

	/// <summary>
	/// Loads the group from Context.DisplayConditionGroups on the first read and caches it, so
	/// Context must already be set whenever DisplayConditionGroupId is non-null. A null id returns
	/// null without touching Context. Once a group is cached, it is still returned if
	/// DisplayConditionGroupId changes later, and a null result from Get is looked up again on the
	/// next read.
	/// </summary>
	public DisplayConditionGroup DisplayConditionGroupData {
		get {
			if (DisplayConditionGroupId != null && this._displayConditionGroup == null) {
				_displayConditionGroup = Context.DisplayConditionGroups.Get ((int)DisplayConditionGroupId);
			}
			return this._displayConditionGroup;
		}
	}
	/// <summary>
	/// Returns true unless a group exists and its own IsDisplay returns false, so an expansion with
	/// no display condition group is always shown.
	/// </summary>
	public bool IsDisplay ()
	{
		if (DisplayConditionGroupData != null && !DisplayConditionGroupData.IsDisplay ()) {
			return false;
		}
		return true;
	}

	public GameContext Context { get; set; }

	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new InvalidOperationException ("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			this._id = value;
		}
	}
	public bool IdAssigned { get { return _id.HasValue; } }

	public scenes_id SceneId {
		get { return this._sceneId; }
		set { this._sceneId = value; }
	}
	public int LandSize {
		get { return this._landSize; }
		set { this._landSize = value; }
	}
	public int RequiredCoin {
		get { return this._requiredCoin; }
		set { this._requiredCoin = value; }
	}
	public int RequiredMarble {
		get { return this._requiredMarble; }
		set { this._requiredMarble = value; }
	}
	public DateTime? Modified {
		get { return this._modified; }
		set { this._modified = value; }
	}
	public DateTime? Created {
		get { return this._created; }
		set { this._created = value; }
	}
	public int? DisplayConditionGroupId {
		get { return this._displayConditionGroupId; }
		set { this._displayConditionGroupId = value; }
	}

	public override bool Equals (object obj)
	{
		if (obj == null) {
			return false;
		}
		if (object.ReferenceEquals (this, obj)) {
			return true;
		}
		if (!(obj.GetType () == typeof(ExpandLand))) {
			return false;
		}
		var toCompare = (ExpandLand)obj;
		// _modified, _created and _displayConditionGroupId are nullable, so two nulls compare as
		// equal and a null never equals a value.
		return
			this._id == toCompare._id &&
			this._sceneId == toCompare._sceneId &&
			this._landSize == toCompare._landSize &&
			this._requiredCoin == toCompare._requiredCoin &&
			this._requiredMarble == toCompare._requiredMarble &&
			this._modified == toCompare._modified &&
			this._created == toCompare._created &&
			this._displayConditionGroupId == toCompare._displayConditionGroupId;
	}

	public override int GetHashCode ()
	{
		return
            _id.GetHashCode () ^
            _sceneId.GetHashCode () ^
			_landSize.GetHashCode () ^
			_requiredCoin.GetHashCode () ^
			_requiredMarble.GetHashCode () ^
			_modified.GetHashCode () ^
			_created.GetHashCode () ^
			_displayConditionGroupId.GetHashCode ()
			;
	}

	public override string ToString ()
	{
		return string.Format (
			"[ExpandLand:  _id={0}, _sceneId={1}, _landSize={2}, _requiredCoin={3}, _requiredMarble={4}, _modified={5}, _created={6}, _displayConditionGroupId={7}]",
			_id,
			_sceneId,
			_landSize,
			_requiredCoin,
			_requiredMarble,
			_modified,
			_created,
			_displayConditionGroupId);
	}

	class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider {
		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id": return (obj) => ((ExpandLand)obj)._id;
			case "_sceneId": return (obj) => ((ExpandLand)obj)._sceneId;
			case "_landSize": return (obj) => ((ExpandLand)obj)._landSize;
			case "_requiredCoin": return (obj) => ((ExpandLand)obj)._requiredCoin;
			case "_requiredMarble": return (obj) => ((ExpandLand)obj)._requiredMarble;
			case "_modified": return (obj) => ((ExpandLand)obj)._modified;
			case "_created": return (obj) => ((ExpandLand)obj)._created;
			case "_displayConditionGroupId": return (obj) => ((ExpandLand)obj)._displayConditionGroupId;
			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			case "_id": return (obj, val) => ((ExpandLand)obj)._id = (int)val;
			// The incoming value must be a boxed int, which is unboxed and then cast to scenes_id;
			// the getter returns the scenes_id value itself.
			case "_sceneId": return (obj, val) => ((ExpandLand)obj)._sceneId = (scenes_id)(int)val;
			case "_landSize": return (obj, val) => ((ExpandLand)obj)._landSize = (int)val;
			case "_requiredCoin": return (obj, val) => ((ExpandLand)obj)._requiredCoin = (int)val;
			case "_requiredMarble": return (obj, val) => ((ExpandLand)obj)._requiredMarble = (int)val;
			case "_modified": return (obj, val) => ((ExpandLand)obj)._modified = (DateTime?)val;
			case "_created": return (obj, val) => ((ExpandLand)obj)._created = (DateTime?)val;
			// Nullable casts accept null here, while the non-nullable casts above need a boxed
			// value of exactly that type.
			case "_displayConditionGroupId": return (obj, val) => ((ExpandLand)obj)._displayConditionGroupId = (int?)val;
			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}
	}

}
