/*
 * Holds one row of the scheduled_animation_buildings table: a building id, a start and end time,
 * an asset bundle id and a resource name, mapped to SQLite columns by the Table and Column
 * attributes. The data layer reads and writes the protected fields through the nested
 * MappedFieldAccessorProvider, which picks each field by its name, while game code goes through
 * the public properties. Id throws InvalidOperationException until an id is assigned, and
 * AssetBundleData throws it until a GameContext is attached to Context. Equality and hashing use
 * every stored field, the id included.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// MappedFieldAccessorProviderType points the mapper at the nested provider below, so every Column
/// field here needs a matching case in both of its methods.
/// </summary>
[Table("scheduled_animation_buildings", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(ScheduledAnimationBuilding.MappedFieldAccessorProvider))]
public class ScheduledAnimationBuilding : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    [PrimaryKey, Column("id")]
    protected int? _id;
    [Column("building_id")]
    protected int _buildingId;
    [Column("start_datetime")]
    protected DateTime _startDatetime;
    [Column("end_datetime")]
    protected DateTime _endDatetime;
    [Column("asset_bundle_id")]
    protected int _assetBundleId;
    [Column("resource_name")]
    protected string _resourceName;

    public ScheduledAnimationBuilding()
    {
    }

    public GameContext Context { get; set; }

    /// <summary>
    /// Throws until an id is set, by this setter or by the mapper through the accessor provider;
    /// callers can test IdAssigned first to avoid the exception.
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
        set { _id = value; }
    }

    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    public int BuildingId
    {
        get { return _buildingId; }
        set { _buildingId = value; }
    }

    public DateTime StartDatetime
    {
        get { return _startDatetime; }
        set { _startDatetime = value; }
    }

    public DateTime EndDatetime
    {
        get { return _endDatetime; }
        set { _endDatetime = value; }
    }

    public int AssetBundleId
    {
        get { return _assetBundleId; }
        set { _assetBundleId = value; }
    }

    public string ResourceName
    {
        get { return _resourceName; }
        set { _resourceName = value; }
    }

    /// <summary>
    /// Only AssetBundleId is stored. The getter looks the bundle up in the attached context on
    /// every read, and the setter keeps just value.Id, so reading back returns whatever the context
    /// holds for that id.
    /// </summary>
    public AssetBundleData AssetBundleData
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.AssetBundleData.Get(AssetBundleId);
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            AssetBundleId = value.Id;
        }
    }

    /// <summary>
    /// Needs the exact runtime type, so a subclass instance never equals a base instance. _id
    /// compares as int?, so two entities without ids are equal when all other fields match;
    /// DateTime compares by ticks and strings by value.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (!typeof(ScheduledAnimationBuilding).Equals(obj.GetType()))
        {
            return false;
        }

        ScheduledAnimationBuilding other = (ScheduledAnimationBuilding)obj;
        if (_id != other._id)
        {
            return false;
        }

        if (_buildingId != other._buildingId)
        {
            return false;
        }

        if (_startDatetime != other._startDatetime)
        {
            return false;
        }

        if (_endDatetime != other._endDatetime)
        {
            return false;
        }

        if (_assetBundleId != other._assetBundleId)
        {
            return false;
        }

        if (_resourceName != other._resourceName)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// XORs the same fields Equals compares, so equal objects get equal hashes; an unassigned _id
    /// and a null _resourceName each add 0.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            return 0
                ^ _id.GetHashCode()
                ^ _buildingId.GetHashCode()
                ^ _startDatetime.GetHashCode()
                ^ _endDatetime.GetHashCode()
                ^ _assetBundleId.GetHashCode()
                ^ (_resourceName != null ? _resourceName.GetHashCode() : 0);
        }
    }

    public override string ToString()
    {
        return string.Format("[ScheduledAnimationBuilding:  _id={0}, _buildingId={1}, _startDatetime={2}, " +
            "_endDatetime={3}, _assetBundleId={4}, _resourceName={5}]", _id, _buildingId, _startDatetime, 
            _endDatetime, _assetBundleId, _resourceName);
    }

    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Returns a getter that casts obj and boxes the named field; for example, "_buildingId"
        /// yields the boxed int. Any other name throws NotSupportedException.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id": return (obj => ((ScheduledAnimationBuilding)obj)._id);
                case "_buildingId": return (obj => ((ScheduledAnimationBuilding)obj)._buildingId);
                case "_startDatetime": return (obj => ((ScheduledAnimationBuilding)obj)._startDatetime);
                case "_endDatetime": return (obj => ((ScheduledAnimationBuilding)obj)._endDatetime);
                case "_assetBundleId": return (obj => ((ScheduledAnimationBuilding)obj)._assetBundleId);
                case "_resourceName": return (obj => ((ScheduledAnimationBuilding)obj)._resourceName);
            }

            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        /// <summary>
        /// Returns a setter that unboxes val to the field's own type before storing it, so val must
        /// already be a boxed int, DateTime or string that matches the field.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id": return ((obj, val) => ((ScheduledAnimationBuilding)obj)._id = (int)val);
                case "_buildingId": return ((obj, val) => ((ScheduledAnimationBuilding)obj)._buildingId = (int)val);
                case "_startDatetime": return ((obj, val) => ((ScheduledAnimationBuilding)obj)._startDatetime = (DateTime)val);
                case "_endDatetime": return ((obj, val) => ((ScheduledAnimationBuilding)obj)._endDatetime = (DateTime)val);
                case "_assetBundleId": return ((obj, val) => ((ScheduledAnimationBuilding)obj)._assetBundleId = (int)val);
                case "_resourceName": return ((obj, val) => ((ScheduledAnimationBuilding)obj)._resourceName = (string)val);
            }

            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
