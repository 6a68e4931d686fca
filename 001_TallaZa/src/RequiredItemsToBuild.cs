/*
 * Maps one row of the required_items_to_builds table to an object. Each stored value lives in a
 * protected field tagged with its column, and the nested provider hands the data layer a getter
 * and setter delegate per field name. Public properties wrap those fields, while Item and Building
 * resolve the referenced ids through the GameContext held in Context, so Context must be set
 * before those two are read. Equality, hashing and the string form cover the eight mapped fields
 * and leave Context out.
 */
using System;
using System.Linq.Expressions;

using TallaZa.Data;
using TallaZa.Data.SQLite;

//------------------------------------
[Table("required_items_to_builds", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(RequiredItemsToBuild.MappedFieldAccessorProvider))]
public class RequiredItemsToBuild : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{

    /// <summary>
    /// Supplies accessors chosen by the mapped field name, so the table attribute can read and
    /// write the protected fields through plain delegates.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                // The _id getter returns the nullable value, so an unassigned id comes back as
                // null rather than throwing like the Id property.
                case "_id":
                    return obj => ((RequiredItemsToBuild)obj)._id;
                case "_status":
                    return obj => ((RequiredItemsToBuild)obj)._status;
                case "_level":
                    return obj => ((RequiredItemsToBuild)obj)._level;
                case "_buildingId":
                    return obj => ((RequiredItemsToBuild)obj)._buildingId;
                case "_itemId":
                    return obj => ((RequiredItemsToBuild)obj)._itemId;
                case "_quantity":
                    return obj => ((RequiredItemsToBuild)obj)._quantity;
                case "_created":
                    return obj => ((RequiredItemsToBuild)obj)._created;
                case "_modified":
                    return obj => ((RequiredItemsToBuild)obj)._modified;
            }
            // Any name outside the eight mapped fields is rejected, so a new column field needs a
            // case here and in GetSetFunc.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // Each setter unboxes with an exact cast, so the value must be a boxed int, or
                    // a boxed DateTime for the two timestamps. A boxed long, for example, throws
                    // InvalidCastException, and a null value throws on unboxing to int.
                    return (obj, val) => ((RequiredItemsToBuild)obj)._id = (int)val;
                case "_status":
                    return (obj, val) => ((RequiredItemsToBuild)obj)._status = (int)val;
                case "_level":
                    return (obj, val) => ((RequiredItemsToBuild)obj)._level = (int)val;
                case "_buildingId":
                    return (obj, val) => ((RequiredItemsToBuild)obj)._buildingId = (int)val;
                case "_itemId":
                    return (obj, val) => ((RequiredItemsToBuild)obj)._itemId = (int)val;
                case "_quantity":
                    return (obj, val) => ((RequiredItemsToBuild)obj)._quantity = (int)val;
                case "_created":
                    return (obj, val) => ((RequiredItemsToBuild)obj)._created = (DateTime)val;
                case "_modified":
                    return (obj, val) => ((RequiredItemsToBuild)obj)._modified = (DateTime)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }

    //------------------------------------
    public RequiredItemsToBuild() { }

    /// <summary>
    /// Nullable so that a new row can exist before its primary key is assigned; IdAssigned and Id
    /// both read this state.
    /// </summary>
    [ColumnAttribute("id"), PrimaryKey]
    protected int? _id;
    [ColumnAttribute("status")]
    protected int _status;
    [ColumnAttribute("level")]
    protected int _level;
    [ColumnAttribute("building_id")]
    protected int _buildingId;
    [ColumnAttribute("item_id")]
    protected int _itemId;
    [ColumnAttribute("quantity")]
    protected int _quantity;
    [ColumnAttribute("created")]
    protected DateTime _created;
    [ColumnAttribute("modified")]
    protected DateTime _modified;
    //------------------------------------------
    //	item_id
    public Item Item
    {
        // Resolved on each read from Context.Items using ItemId, so changing ItemId changes the
        // returned Item; a null Context throws here.
        get
        { return Context.Items.Get(ItemId); }
    }
    //	building_id
    public Building Building
    {
        get
        { return Context.Buildings.Get(BuildingId); }
    }

    /// <summary>
    /// Gets or sets the context.
    /// </summary>
    /// <value>The context.</value>
    public GameContext Context { get; set; }

    /// <summary>
    /// Gets or sets the id.
    /// </summary>
    /// <value>The id.</value>
    public virtual int Id
    {
        get
        {
            // Reading before assignment throws instead of returning a default such as 0, so check
            // IdAssigned first when the row may be new.
            if (!_id.HasValue)
                throw new InvalidOperationException("Id not yet assigned.");
            return _id.Value;
        }
        set
        { _id = value; }
    }
    /// <summary>
    /// Gets the id assigned.
    /// </summary>
    /// <value><c>true</c> if id assigned; otherwise, <c>false</c>.</value>
    public bool IdAssigned
    {
        get
        { return _id.HasValue; }
    }
    /// <summary>
    /// Gets or sets the status.
    /// </summary>
    /// <value>The status.</value>
    public int Status
    {
        get
        { return _status; }
        set
        { _status = value; }
    }
    /// <summary>
    /// Gets or sets the building level.
    /// </summary>
    /// <value>The level.</value>
    public int Level
    {
        get
        { return _level; }
        set
        { _level = value; }
    }
    /// <summary>
    /// Gets or sets the building.
    /// </summary>
    /// <value>The building.</value>
    public int BuildingId
    {
        get
        { return _buildingId; }
        set
        { _buildingId = value; }
    }
    /// <summary>
    /// Gets or sets the item.
    /// </summary>
    /// <value>The item.</value>
    public int ItemId
    {
        get
        { return _itemId; }
        set
        { _itemId = value; }
    }
    /// <summary>
    /// Gets or sets the quantity.
    /// </summary>
    /// <value>The quantity.</value>
    public int Quantity
    {
        get
        { return _quantity; }
        set
        { _quantity = value; }
    }
    /// <summary>
    /// Gets or sets the created.
    /// </summary>
    /// <value>The created.</value>
    public DateTime Created
    {
        get
        { return _created; }
        set
        { _created = value; }
    }
    /// <summary>
    /// Gets or sets the modified.
    /// </summary>
    /// <value>The modified.</value>
    public DateTime Modified
    {
        get
        { return _modified; }
        set
        { _modified = value; }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        // An exact type match is required, so an instance of a derived type never equals a base
        // instance even with the same field values.
        if (obj.GetType() != typeof(RequiredItemsToBuild))
            return false;
        RequiredItemsToBuild other = (RequiredItemsToBuild)obj;
        // Compares _id as nullable, so two rows whose ids are both unassigned are equal when the
        // other seven fields match.
        return _id == other._id
            && _status == other._status
            && _level == other._level
            && _buildingId == other._buildingId
            && _itemId == other._itemId
            && _quantity == other._quantity
            && _created == other._created
            && _modified == other._modified
            ;
    }

    public override int GetHashCode()
    {
        // XORs the field hashes, and an unassigned _id contributes 0. Because every field is
        // mutable, the hash changes when any of them is set, so an instance should not be changed
        // while it is a key in a hash-based collection.
        return _id.GetHashCode()
            ^ _status.GetHashCode()
            ^ _level.GetHashCode()
            ^ _buildingId.GetHashCode()
            ^ _itemId.GetHashCode()
            ^ _quantity.GetHashCode()
            ^ _created.GetHashCode()
            ^ _modified.GetHashCode()
            ;
    }

    /// <summary>
    /// An unassigned _id prints as empty text in the {0} slot.
    /// </summary>
    public override string ToString()
    { return string.Format("[RequiredItemsToBuild:  _id={0}, _status={1}, _level={2}, _buildingId={3}, _itemId={4}, _quantity={5}, _created={6}, _modified={7}]", _id, _status, _level, _buildingId, _itemId, _quantity, _created, _modified); }

}
