/*
 * A game-data entity backed by the passerby_vehicles table: each protected field carries a Column
 * attribute and is wrapped by a plain get/set property, and the Table attribute points the mapping
 * at the nested accessor provider. That provider turns a field name into a get or set delegate, so
 * column values are read and written straight on these fields rather than through the properties.
 * Id throws until a key has been assigned. VehicleAssetBundleData resolves the related asset
 * bundle through the attached Context on every read. Equality, hashing and ToString all work over
 * the same fourteen column fields and ignore Context.
 */
using System;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("passerby_vehicles", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PasserbyVehicle.MappedFieldAccessorProvider))]
public partial class PasserbyVehicle : IEntity, IIdAssignableEntity, IHasContext<TallaZa.Data.GameContext>
{
	/// <summary>
	/// Nullable so an unstored row can be told apart: null means no key yet, which IdAssigned
	/// reports and the Id getter refuses to return.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("vehicle_asset_bundle_id")]
	protected int _vehicleAssetBundleId;
	[Column("vehicle_position_x")]
	protected float _vehiclePositionX;
	[Column("vehicle_position_y")]
	protected float _vehiclePositionY;
	[Column("vehicle_position_z")]
	protected float _vehiclePositionZ;
	[Column("vehicle_size")]
	protected float _vehicleSize;
	[Column("character_position_x")]
	protected float _characterPositionX;
	[Column("character_position_y")]
	protected float _characterPositionY;
	[Column("character_position_z")]
	protected float _characterPositionZ;
	/// <summary>
	/// Stored as an enum; the mapped setter unboxes the incoming value as int before converting, so
	/// it must arrive as a boxed int.
	/// </summary>
	[Column("animation_type")]
	protected passerby_vehicles_animation_type _animationType;
	/// <summary>
	/// The only nullable column besides the key; a null read from the row stays null through the
	/// mapped setter.
	/// </summary>
	[Column("release_mission_id")]
	protected int? _releaseMissionId;
	[Column("visitor_rank")]
	protected VisitorRank _visitorRank;
	[Column("weight")]
	protected int _weight;
	[Column("is_valid")]
	protected bool _isValid;

	public PasserbyVehicle()
	{
	}

	/// <summary>Get the context instance to which this instance is attached.</summary>
	public TallaZa.Data.GameContext Context { get; set; } 

	/// <summary>
	/// Check IdAssigned before reading, since the getter throws InvalidOperationException while _id
	/// is null; the setter always stores a value, so this property cannot clear the key again.
	/// </summary>
	public virtual int Id
	{
		get
		{
			if (!_id.HasValue)
			{
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}

	public bool IdAssigned
	{
		get
		{
			return _id.HasValue;
		}
	}

	public int VehicleAssetBundleId
	{
		get
		{
			return _vehicleAssetBundleId;
		}
		set
		{
			_vehicleAssetBundleId = value;
		}
	}

	public float VehiclePositionX
	{
		get
		{
			return _vehiclePositionX;
		}
		set
		{
			_vehiclePositionX = value;
		}
	}

	public float VehiclePositionY
	{
		get
		{
			return _vehiclePositionY;
		}
		set
		{
			_vehiclePositionY = value;
		}
	}

	public float VehiclePositionZ
	{
		get
		{
			return _vehiclePositionZ;
		}
		set
		{
			_vehiclePositionZ = value;
		}
	}

	public float VehicleSize
	{
		get
		{
			return _vehicleSize;
		}
		set
		{
			_vehicleSize = value;
		}
	}

	public float CharacterPositionX
	{
		get
		{
			return _characterPositionX;
		}
		set
		{
			_characterPositionX = value;
		}
	}

	public float CharacterPositionY
	{
		get
		{
			return _characterPositionY;
		}
		set
		{
			_characterPositionY = value;
		}
	}

	public float CharacterPositionZ
	{
		get
		{
			return _characterPositionZ;
		}
		set
		{
			_characterPositionZ = value;
		}
	}

	public passerby_vehicles_animation_type AnimationType
	{
		get
		{
			return _animationType;
		}
		set
		{
			_animationType = value;
		}
	}

	public int? ReleaseMissionId
	{
		get
		{
			return _releaseMissionId;
		}
		set
		{
			_releaseMissionId = value;
		}
	}

	public VisitorRank VisitorRank
	{
		get
		{
			return _visitorRank;
		}
		set
		{
			_visitorRank = value;
		}
	}

	public int Weight
	{
		get
		{
			return _weight;
		}
		set
		{
			_weight = value;
		}
	}

	public bool IsValid
	{
		get
		{
			return _isValid;
		}
		set
		{
			_isValid = value;
		}
	}


	/// <summary>This reference's value is set by the same-named data row instance of a related type.</summary>
	public AssetBundleData VehicleAssetBundleData
	{
		// Needs Context attached first, else InvalidOperationException; each read looks the bundle
		// up again by VehicleAssetBundleId, with nothing cached here.
		get
		{
			if (Context == null)
			{
				throw new InvalidOperationException("Context not yet attached.");
			}
			return Context.AssetBundleData.Get(this.VehicleAssetBundleId);
		}
		// Only the related row's Id is kept, copied into VehicleAssetBundleId; a null value throws
		// ArgumentNullException rather than clearing the link.
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			this.VehicleAssetBundleId = value.Id;
		}
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (object.ReferenceEquals(this, obj))
		{
			return true;
		}
		// Exact type match, so an instance of a subclass is never equal to a PasserbyVehicle even
		// with identical fields.
		if (obj.GetType() != typeof(PasserbyVehicle))
		{
			return false;
		}
		var instance = (PasserbyVehicle)obj;
		// Compares every column field, including the key, so two unsaved rows with null ids and
		// equal data count as equal; floats use ==, so a NaN position makes two distinct instances
		// unequal.
		return
			_id == instance._id &&
			_vehicleAssetBundleId == instance._vehicleAssetBundleId &&
			_vehiclePositionX == instance._vehiclePositionX &&
			_vehiclePositionY == instance._vehiclePositionY &&
			_vehiclePositionZ == instance._vehiclePositionZ &&
			_vehicleSize == instance._vehicleSize &&
			_characterPositionX == instance._characterPositionX &&
			_characterPositionY == instance._characterPositionY &&
			_characterPositionZ == instance._characterPositionZ &&
			_animationType == instance._animationType &&
			_releaseMissionId == instance._releaseMissionId &&
			_visitorRank == instance._visitorRank &&
			_weight == instance._weight &&
			_isValid == instance._isValid;
	}

	public override int GetHashCode()
	{
		// Built from the same fields as Equals, so equal instances hash alike; since every field
		// is settable, changing any property changes the hash, so an instance should not be
		// mutated while it sits in a hashed collection.
		return
			_id.GetHashCode() ^
			_vehicleAssetBundleId.GetHashCode() ^
			_vehiclePositionX.GetHashCode() ^
			_vehiclePositionY.GetHashCode() ^
			_vehiclePositionZ.GetHashCode() ^
			_vehicleSize.GetHashCode() ^
			_characterPositionX.GetHashCode() ^
			_characterPositionY.GetHashCode() ^
			_characterPositionZ.GetHashCode() ^
			_animationType.GetHashCode() ^
			_releaseMissionId.GetHashCode() ^
			_visitorRank.GetHashCode() ^
			_weight.GetHashCode() ^
			_isValid.GetHashCode();
	}

	public override string ToString()
	{
		// Prints raw field values, so an unassigned key shows as empty instead of throwing as the
		// Id getter would.
		return string.Format(
			"[PasserbyVehicle:  _id={0}, _vehicleAssetBundleId={1}, _vehiclePositionX={2}, _vehiclePositionY={3}, _vehiclePositionZ={4}, _vehicleSize={5}, _characterPositionX={6}, _characterPositionY={7}, _characterPositionZ={8}, _animationType={9}, _releaseMissionId={10}, _visitorRank={11}, _weight={12}, _isValid={13}]",
			_id,
			_vehicleAssetBundleId,
			_vehiclePositionX,
			_vehiclePositionY,
			_vehiclePositionZ,
			_vehicleSize,
			_characterPositionX,
			_characterPositionY,
			_characterPositionZ,
			_animationType,
			_releaseMissionId,
			_visitorRank,
			_weight,
			_isValid);
	}

	/// <summary>Provides a mapping from members or properties to callback routines that know how to directly
	/// get or set a value in that member or property. This is an optimization to avoid the otherwise repeated
	/// use of Reflection in generated TableMapping types.</summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		/// <summary>
		/// Matches on the field name from the mapping and returns a delegate that casts the target
		/// to PasserbyVehicle and returns the field boxed; a target of another type throws
		/// InvalidCastException when the delegate runs.
		/// </summary>
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					return (obj) => ((PasserbyVehicle)obj)._id;
				case "_vehicleAssetBundleId":
					return (obj) => ((PasserbyVehicle)obj)._vehicleAssetBundleId;
				case "_vehiclePositionX":
					return (obj) => ((PasserbyVehicle)obj)._vehiclePositionX;
				case "_vehiclePositionY":
					return (obj) => ((PasserbyVehicle)obj)._vehiclePositionY;
				case "_vehiclePositionZ":
					return (obj) => ((PasserbyVehicle)obj)._vehiclePositionZ;
				case "_vehicleSize":
					return (obj) => ((PasserbyVehicle)obj)._vehicleSize;
				case "_characterPositionX":
					return (obj) => ((PasserbyVehicle)obj)._characterPositionX;
				case "_characterPositionY":
					return (obj) => ((PasserbyVehicle)obj)._characterPositionY;
				case "_characterPositionZ":
					return (obj) => ((PasserbyVehicle)obj)._characterPositionZ;
				case "_animationType":
					return (obj) => ((PasserbyVehicle)obj)._animationType;
				case "_releaseMissionId":
					return (obj) => ((PasserbyVehicle)obj)._releaseMissionId;
				case "_visitorRank":
					return (obj) => ((PasserbyVehicle)obj)._visitorRank;
				case "_weight":
					return (obj) => ((PasserbyVehicle)obj)._weight;
				case "_isValid":
					return (obj) => ((PasserbyVehicle)obj)._isValid;
				
				// Any name not listed, such as a property name instead of a field name, fails here
				// at lookup time rather than later per row.
				default:
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		
		/// <summary>
		/// Each delegate unboxes with an exact cast, so the value must already have that field's
		/// type: a boxed long for _weight, for example, throws InvalidCastException.
		/// </summary>
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id":
					// Unboxes as int, so the incoming value must be a non-null boxed int even
					// though the field itself is nullable.
					return (obj, val) => ((PasserbyVehicle)obj)._id = (int)val;
				case "_vehicleAssetBundleId":
					return (obj, val) => ((PasserbyVehicle)obj)._vehicleAssetBundleId = (int)val;
				case "_vehiclePositionX":
					return (obj, val) => ((PasserbyVehicle)obj)._vehiclePositionX = (float)val;
				case "_vehiclePositionY":
					return (obj, val) => ((PasserbyVehicle)obj)._vehiclePositionY = (float)val;
				case "_vehiclePositionZ":
					return (obj, val) => ((PasserbyVehicle)obj)._vehiclePositionZ = (float)val;
				case "_vehicleSize":
					return (obj, val) => ((PasserbyVehicle)obj)._vehicleSize = (float)val;
				case "_characterPositionX":
					return (obj, val) => ((PasserbyVehicle)obj)._characterPositionX = (float)val;
				case "_characterPositionY":
					return (obj, val) => ((PasserbyVehicle)obj)._characterPositionY = (float)val;
				case "_characterPositionZ":
					return (obj, val) => ((PasserbyVehicle)obj)._characterPositionZ = (float)val;
				case "_animationType":
					return (obj, val) => ((PasserbyVehicle)obj)._animationType = (passerby_vehicles_animation_type)((int)val);
				case "_releaseMissionId":
					// Casting to int? lets a null column value pass through and leave the field
					// null.
					return (obj, val) => ((PasserbyVehicle)obj)._releaseMissionId = (int?)val;
				case "_visitorRank":
					// Same int-to-enum conversion as _animationType; an int with no named
					// VisitorRank member is stored as is.
					return (obj, val) => ((PasserbyVehicle)obj)._visitorRank = (VisitorRank)((int)val);
				case "_weight":
					return (obj, val) => ((PasserbyVehicle)obj)._weight = (int)val;
				case "_isValid":
					return (obj, val) => ((PasserbyVehicle)obj)._isValid = (bool)val;
				
				default:
					throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
