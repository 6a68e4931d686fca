/*
 * Maps one row of the vehicle_passengers table, linking a vehicle to a cloth by id. The data layer
 * reads and writes its three fields by field name through the nested accessor provider. The
 * Vehicle and Cloth properties resolve those ids through Context, which must be set first.
 * Equality, hashing and text output cover all three fields.
 */
using System;

using TallaZa.Data;
using TallaZa.Data.SQLite;


[Table("vehicle_passengers", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class VehiclePassenger : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Delegates are keyed by C# field name, and any other name throws NotSupportedException. The
    /// setters unbox an exact int, so the store must pass boxed int values; a null for _id throws.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
            case "_id":
                return (obj) => ((VehiclePassenger)obj)._id;
            case "_vehicleId":
                return (obj) => ((VehiclePassenger)obj)._vehicleId;
            case "_clothId":
                return (obj) => ((VehiclePassenger)obj)._clothId;
            default:
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
            case "_id":
                return (obj, val) => ((VehiclePassenger)obj)._id = (int)val;
            case "_vehicleId":
                return (obj, val) => ((VehiclePassenger)obj)._vehicleId = (int)val;
            case "_clothId":
                return (obj, val) => ((VehiclePassenger)obj)._clothId = (int)val;
            default:
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }

    [Column("id")]
    [PrimaryKey]
    protected int? _id;

    [Column("vehicle_id")]
    protected int _vehicleId;

    [Column("cloth_id")]
    protected int _clothId;
    

    public VehiclePassenger()
    {
    }

    /// <summary>
    /// Looked up in Context.VehicleData on every get. There is no setter, so change VehicleId to
    /// point at a different vehicle.
    /// </summary>
    public VehicleData Vehicle
    {
        get
        {
                        return Context.VehicleData.Get(VehicleId);
        }
    }
    /// <summary>
    /// Resolved through Context.Clothes by ClothId on each read, like Vehicle.
    /// </summary>
    public Cloth Cloth
    {
        get
        {
            return Context.Clothes.Get(ClothId);
        }
    }

    #region IHasContext implementation
    public GameContext Context { get; set; }
    #endregion

    #region IIdAssignableEntity implementation
    /// <summary>
    /// Throws InvalidOperationException until _id is set; IdAssigned reports whether Id can be
    /// read.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (!_id.HasValue) throw new System.InvalidOperationException("Id not yet assigned.");
            return (int)_id;
        }
        
        set
        {
            _id = value;
        }
    }
    
    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }
    #endregion

    public int VehicleId
    {
        get {
            return _vehicleId;
        }
        set {
            _vehicleId = value;
        }
    }

    public int ClothId
    {
        get {
            return _clothId;
        }
        set {
            _clothId = value;
        }
    }
    /// <summary>
    /// Also compares _id, so an unsaved passenger never equals a saved one. Context is not
    /// compared, and the exact type check makes any subclass instance unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        if (object.ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != typeof(VehiclePassenger)) return false;

        var other = (VehiclePassenger)obj;
        if (_id != other._id) return false;
        if (_vehicleId != other._vehicleId) return false;
        if (_clothId != other._clothId) return false;

        return true;
    }

    /// <summary>
    /// Hashes the same three fields that Equals compares. For example, an unassigned _id adds 0 to
    /// the XOR.
    /// </summary>
    public override int GetHashCode()
    {
        return _id.GetHashCode() ^ _vehicleId.GetHashCode() ^ _clothId.GetHashCode();
    }

    public override string ToString()
    {
        // An unassigned _id prints as empty text.
        return string.Format("[VehiclePassenger:  _id={0}, _vehicleId={1}, _clothId={2}]", _id, _vehicleId, _clothId);
    }
}
