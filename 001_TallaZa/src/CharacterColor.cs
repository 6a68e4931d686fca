/*
 * Maps a row of the colors table to an entity with a nullable integer id and a name. The Table
 * attribute names the table and points the mapper at the nested MappedFieldAccessorProvider, which
 * reads and writes _id and _name through lambdas chosen by field name. The id stays null until it
 * is assigned, and Equals and GetHashCode both use the id and the name.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;

[TallaZa.Data.Table("colors", OptIn = true,
    CheckCollationAttribute = false,
    CheckPrimaryKeyAttribute = true,
    CheckAutoIncrementAttribute = false,
    CheckIndexedAttribute = false,
    CheckNotNullAttribute = false,
    CheckMaxStringLengthAttribute = false,
    MappedFieldAccessorProviderType = typeof(CharacterColor.MappedFieldAccessorProvider))]
public class CharacterColor : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Null until a value is assigned through Id or through the mapper's setter; IdAssigned reports
    /// which state the entity is in.
    /// </summary>
    [PrimaryKey]
    [Column("id")]
    protected int? _id;
    [Column("name")]
    protected string _name;

    public GameContext Context { get; set; }

    public virtual int Id
    {
        // Reading before assignment throws InvalidOperationException, so check IdAssigned first
        // for entities that have no id yet.
        get
        {
            if (!_id.HasValue) {
                throw new System.InvalidOperationException("Id not yet assigned.");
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
        get { return _id.HasValue; }
    }

    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    /// <summary>
    /// Equality needs the exact CharacterColor type, so a subclass instance never equals a base
    /// one. Two instances with unassigned ids and equal names count as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        if ((object)this == obj)
            return true;
        if (obj.GetType() != typeof(CharacterColor))
            return false;
        var o = (CharacterColor)obj;
        return _id == o._id
            && _name == o._name;
    }

    public override int GetHashCode()
    {
        // A null id hashes to 0 and a null name adds 0, so objects that are equal always share a
        // hash.
        return _id.GetHashCode()
            ^ (_name != null ? _name.GetHashCode() : 0)
            ;
    }

    public override string ToString()
    {
        // Example: id 3 and name Red give "[CharacterColor:  _id=3, _name=Red]", with two spaces
        // after the colon because the literals are joined.
        return string.Format("[CharacterColor: "
            + " _id={0}"
            + ", _name={1}"
            + "]",
            _id, _name);
    }

    /// <summary>
    /// Lambdas are selected by the field's name string, so renaming _id or _name means updating
    /// these cases too. Any other name throws NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((CharacterColor)obj)._id;
                case "_name":
                    return obj => ((CharacterColor)obj)._name;
            }
            throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj, val) => { ((CharacterColor)obj)._id = (int)val; };
                case "_name":
                    return (obj, val) => { ((CharacterColor)obj)._name = (string)val; };
            }
            throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
