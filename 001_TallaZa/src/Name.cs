/*
 * Holds one row of the names table as an entity. The five Column-marked protected fields are its
 * whole stored state, and the public properties read and write those same fields. The nested
 * accessor provider, named in the Table attribute, hands out getter and setter delegates that
 * reach each field directly by its field name. The id stays null until something assigns it, and
 * Id throws until then. Equals, GetHashCode and ToString all walk the same five fields.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// 名称
/// </summary>
[Table("names", 
       OptIn = true, 
       MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider), 
       CheckCollationAttribute = false, 
       CheckPrimaryKeyAttribute = true, 
       CheckAutoIncrementAttribute = false, 
       CheckIndexedAttribute = false, 
       CheckNotNullAttribute = false, 
       CheckMaxStringLengthAttribute = false)]
public class Name : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    #region 属性

    /// <summary>
    /// Null means no id has been given yet; Id and IdAssigned both read this field.
    /// </summary>
    [Column("id"), PrimaryKey]
    protected int? _id;

    /// <summary>
    /// 名称タイプ
    /// </summary>
    [Column("name_type")]
    protected names_name_type _nameType;

    /// <summary>
    /// 名称
    /// </summary>
    [Column("name")]
    protected string _name;

    /// <summary>
    /// Both timestamps are nullable, and Equals uses lifted ==, so two null values count as equal.
    /// </summary>
    [Column("created")]
    protected DateTime? _created;

    [Column("modified")]
    protected DateTime? _modified;

    #endregion

    #region コンストラクタ

    public Name()
    {
    }

    #endregion

    #region IEntity の実装

    /// <summary>
    /// Has no Column attribute, so it takes no part in Equals, GetHashCode, ToString or the
    /// accessor provider.
    /// </summary>
    public GameContext Context
    {
        get;
        set;
    }

    /// <summary>
    /// Throws InvalidOperationException while _id is null. The setter takes a plain int, so once
    /// the id is set it cannot be cleared through this property.
    /// </summary>
    public virtual int Id
    {
        get { if (!_id.HasValue) { throw new InvalidOperationException("Id not yet assigned."); } return _id.Value; } 
        set { _id = value; }
    }

    /// <summary>
    /// Lets callers check for an id before reading Id, which avoids its exception.
    /// </summary>
    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    /// <summary> 名称タイプ</summary>
    public names_name_type NameType
    {
        get { return _nameType; }
        set { _nameType = value; }
    }

    /// <summary> 名称</summary>
    public string Name_
    {
        get { return _name; }
        set { _name = value; }
    }
    public DateTime? Created
    {
        get { return _created; }
        set { _created = value; }
    }

    public DateTime? Modified
    {
        get { return _modified; }
        set { _modified = value; }
    }
    #endregion

    #region equals、hashCode、toString の実装

    /// <summary>
    /// An exact type match is required, so a subclass instance never equals a Name even with the
    /// same fields. Fields are compared one by one, id included, so two instances with no id yet
    /// and the same values are equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null) { return false; }
        if (object.ReferenceEquals(this, obj)) { return true; }
        if (obj.GetType() != typeof(Name)) { return false; }
        Name target = (Name)obj;
        return (_id == target._id) &&
                (_nameType == target._nameType) &&
                (_name == target._name) &&
                (_created == target._created) &&
                (_modified == target._modified);
    }

    public override int GetHashCode()
    {
        // XOR of the same fields that Equals compares, so equal objects hash alike. A null _id,
        // _created or _modified hashes as 0 through Nullable, and a null _name is mapped to 0
        // here.
        return _id.GetHashCode() ^
                _nameType.GetHashCode() ^
                ((_name != null)?_name.GetHashCode():0) ^
                _created.GetHashCode() ^
                _modified.GetHashCode();
    }

    public override string ToString()
    {
        // Null fields concatenate as empty text, so an unassigned id shows as "_id=" with nothing
        // after it.
        return "[Name: " +
            " _id=" + _id +
            ", _nameType=" + _nameType +
            ", _name=" + _name +
            ", _created=" + _created +
            ", _modified=" + _modified +
            "]";
    }

    #endregion

    #region MappedFieldAccessorProvider

    /// <summary>
    /// フィールドの Getter/Setter を返すクラス
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            // Picks a delegate that reads the named field from an object cast to Name. Passing
            // another type makes the cast throw InvalidCastException.
            switch (propOrFieldInfo.Name)
            {
                // An unassigned id comes back as a null object, not as a boxed zero.
                case "_id": return (obj) => ((Name)obj)._id;
                case "_nameType": return (obj) => ((Name)obj)._nameType;
                case "_name": return (obj) => ((Name)obj)._name;
                case "_created": return (obj) => ((Name)obj)._created;
                case "_modified": return (obj) => ((Name)obj)._modified;
            }
            // Any name outside the five mapped fields is rejected here.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            // Each setter unboxes the incoming value, so it must be boxed as the field's type. A
            // null value for _id throws instead of clearing the id.
            switch (propOrFieldInfo.Name)
            {
                case "_id": return (obj, val) => ((Name)obj)._id = (int)val;
                // The enum field is filled by unboxing an int and converting it, so this column's
                // value must arrive as a boxed int.
                case "_nameType": return (obj, val) => ((Name)obj)._nameType = (names_name_type)((int)val);
                case "_name": return (obj, val) => ((Name)obj)._name = (string)val;
                case "_created": return (obj, val) => ((Name)obj)._created = (DateTime?)val;
                case "_modified": return (obj, val) => ((Name)obj)._modified = (DateTime?)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
    #endregion
}
