/*
 * Stores one purchase requirement for a shop building as a database row and checks whether the
 * current player meets it. The table attribute and field column attributes map each protected
 * field to a column. The nested accessor provider gives the data layer read and write delegates
 * for those fields by name. IsAchieved reads the street state from the global game context. It
 * tests a single requirement chosen by RequiredType and RequiredValue, and IsNot can invert the
 * result. The Building property resolves BuildingId through the attached Context.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// Of the attribute checks, only the primary-key one is switched on. Field reads and writes go
/// through the nested provider type named here.
/// </summary>
[Table("building_shop_orders", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(BuildingShopOrder.MappedFieldAccessorProvider))]
public class BuildingShopOrder : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
	#region Fields
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	
	[Column("building_id")]
	protected int _buildingId;
	
	[Column("is_not")]
	protected bool _isNot;
	
	[Column("required_type")]
	protected int _requiredType;
	
	[Column("required_value")]
	protected int _requiredValue;
	
	[Column("created")]
	protected DateTime _created;
	
	[Column("modified")]
	protected DateTime _modified;
	#endregion

	#region Constructors
	public BuildingShopOrder() {
	}
	#endregion
	
	#region Methods
    /// <summary>
    /// Taskが条件を達成しているか否か。
    /// </summary>
    /// <returns>達成しているか否か。</returns>
    public bool IsAchieved() {
		StreetContext street;
		GameContext gameContext;
		// This reads the global game context, not the Context property, so it works even when no
		// context is attached to this entity.
		gameContext = LSGameManager.GameContext;
		street = gameContext.Street;
		
		bool condition;
		condition = false;
		switch (RequiredType) {
		case 1: // building
			condition = street.PlayerBuildings.HasBuilding(RequiredValue);
			break;
		case 4: // item
			condition = street.PlayerItems.HasItem(RequiredValue);
			break;
		case 3: // field
			// For a field requirement, RequiredValue picks which door building the player must
			// own. Any other value leaves condition false.
			switch (RequiredValue) {
			case 2: // forest
				condition = street.PlayerBuildings.Has(buildings_id.ForestDoor, false, false, false);
				break;
			case 3: // craft
				condition = street.PlayerBuildings.Has(buildings_id.CraftDoor, false, false, false);
				break;
			case 4: // sweets
				condition = street.PlayerBuildings.Has(buildings_id.SweetsDoor, false, false, false);
				break;
			case 5: // warehouse
				condition = street.PlayerBuildings.Has(buildings_id.WarehouseDoor, false, false, false);
				break;
			default:
				break;
			}
			break;
		case 10: // mission
			condition = street.PlayerMissions.IsPlayerMissionsCompleteByMissionId(RequiredValue, true);
			break;
		case 20: // play time
			TimeSpan timeSpan = LSDateTime.LocalNow - street.Player.InitialLaunchDatetime;
			// Condition is true while elapsed seconds since first launch are below RequiredValue.
			// For example, a value of 3600 after 1800 elapsed seconds gives true, and after 4000
			// gives false.
			condition = (RequiredValue > (int)timeSpan.TotalSeconds ? true : false);
			break;
		default:
			break;
		}
		
		// 条件達成している↓
		if (condition == true && IsNot == true
		||
		// 条件達成していない↓
		condition == false && IsNot == false) {
			// Taken together, the method returns condition != IsNot. A met requirement with IsNot
			// false gives true, and an unmet one with IsNot true also gives true. An unknown
			// RequiredType leaves condition false, so the result equals IsNot.
			return false;
		}
		
		return true;
    }
    
	#endregion

	#region Public Properties
	public GameContext Context {
		get;
		set;
	}
	
	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			_id = value;
		}
	}
	
	public bool IdAssigned {
		get {
			return _id.HasValue;
		}
	}
	
	public int BuildingId {
		get {
			return _buildingId;
		}
		set {
			_buildingId = value;
		}
	}
	
	public bool IsNot {
		get {
			return _isNot;
		}
		set {
			_isNot = value;
		}
	}
	
	public int RequiredType {
		get {
			return _requiredType;
		}
		set {
			_requiredType = value;
		}
	}
	
	public int RequiredValue {
		get {
			return _requiredValue;
		}
		set {
			_requiredValue = value;
		}
	}
	
	public DateTime Created {
		get {
			return _created;
		}
		set {
			_created = value;
		}
	}
	
	public DateTime Modified {
		get {
			return _modified;
		}
		set {
			_modified = value;
		}
	}
	#endregion
	
	#region Relationship Properties
	public Building Building {
		get {
			if (Context == null) {
				throw new InvalidOperationException("Context not yet attached.");
			}
			// This throws if no Context is attached. The lookup uses whatever BuildingId currently
			// holds.
			return Context.Buildings.Get(BuildingId);
		}
		set {
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			// Only the id is stored, so later changes to the passed building object are not
			// tracked here.
			BuildingId = value.Id;
		}
	}
	#endregion

	#region Object Methods
	public override bool Equals(object obj) {
		if (obj == null) {
			return false;
		}
		if (ReferenceEquals(this, obj)) {
			return true;
		}
		// This checks the exact type, so a subclass instance never equals a BuildingShopOrder.
		if (obj.GetType() != typeof(BuildingShopOrder)) {
			return false;
		}
		var e = (BuildingShopOrder)obj;
		// Nullable comparison: two orders with no assigned id pass this step, and two with
		// different ids fail it.
		if (_id != e._id) {
			return false;
		}
		if (_buildingId != e._buildingId) {
			return false;
		}
		if (_isNot != e._isNot) {
			return false;
		}
		if (_requiredType != e._requiredType) {
			return false;
		}
		if (_requiredValue != e._requiredValue) {
			return false;
		}
		if (_created != e._created) {
			return false;
		}
		if (_modified != e._modified) {
			return false;
		}
		return true;
	}
	
	public override int GetHashCode() {
		// XOR of the field hashes keeps equal objects hashing equally. An unassigned _id
		// contributes 0.
		return _id.GetHashCode()
		^ _buildingId.GetHashCode()
		^ _isNot.GetHashCode()
		^ _requiredType.GetHashCode()
		^ _requiredValue.GetHashCode()
		^ _created.GetHashCode()
		^ _modified.GetHashCode();
	}
	
	public override string ToString() {
		return "[BuildingShopOrder:  "
		+ "_id=" + _id
		+ ", _buildingId=" + _buildingId
		+ ", _isNot=" + _isNot
		+ ", _requiredType=" + _requiredType
		+ ", _requiredValue=" + _requiredValue
		+ ", _created=" + _created
		+ ", _modified=" + _modified
		+ "]";
	}
	#endregion

	#region IMappedFieldAccessorProvider
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public MappedFieldAccessorProvider() {
		}
		
		/// <summary>
		/// Each delegate casts its argument to BuildingShopOrder, so passing another type throws at
		/// call time.
		/// </summary>
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				return (obj) => ((BuildingShopOrder)obj)._id;
			case "_buildingId":
				return (obj) => ((BuildingShopOrder)obj)._buildingId;
			case "_isNot":
				return (obj) => ((BuildingShopOrder)obj)._isNot;
			case "_requiredType":
				return (obj) => ((BuildingShopOrder)obj)._requiredType;
			case "_requiredValue":
				return (obj) => ((BuildingShopOrder)obj)._requiredValue;
			case "_created":
				return (obj) => ((BuildingShopOrder)obj)._created;
			case "_modified":
				return (obj) => ((BuildingShopOrder)obj)._modified;
			default:
				// Names other than the seven mapped fields are rejected here and in GetSetFunc.
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id":
				// Unboxing casts do not convert, so val must be a boxed value of exactly the
				// field's type. For example, a boxed long for _id throws InvalidCastException.
				return (obj, val) => ((BuildingShopOrder)obj)._id = (int)val;
			case "_buildingId":
				return (obj, val) => ((BuildingShopOrder)obj)._buildingId = (int)val;
			case "_isNot":
				return (obj, val) => ((BuildingShopOrder)obj)._isNot = (bool)val;
			case "_requiredType":
				return (obj, val) => ((BuildingShopOrder)obj)._requiredType = (int)val;
			case "_requiredValue":
				return (obj, val) => ((BuildingShopOrder)obj)._requiredValue = (int)val;
			case "_created":
				return (obj, val) => ((BuildingShopOrder)obj)._created = (DateTime)val;
			case "_modified":
				return (obj, val) => ((BuildingShopOrder)obj)._modified = (DateTime)val;
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
	#endregion
}
