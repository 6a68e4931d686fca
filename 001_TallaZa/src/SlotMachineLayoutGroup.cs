/*
 * Holds one row of the slot_machine_layout_groups table, an id and a name, and reaches its
 * SlotMachineLayoutGroupMap rows through the attached GameContext. The data layer fills the
 * protected fields through the nested MappedFieldAccessorProvider by field name. Maps and
 * PickMapRandomly both need Context attached and an id assigned before use.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("slot_machine_layout_groups", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(SlotMachineLayoutGroup.MappedFieldAccessorProvider))]
public class SlotMachineLayoutGroup : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    [PrimaryKey, Column("id")]
    protected int? _id;
    [Column("name")]
    protected string _name;

    public SlotMachineLayoutGroup()
    {
    }

    public GameContext Context { get; set; }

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
        // Assigning here is what makes IdAssigned true and lets Maps run its lookup.
        set { _id = value; }
    }

    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    /// <summary>
    /// Runs the lookup through Context.SlotMachineLayoutGroupMaps on every read, with no caching
    /// here; it throws if Context is null, and reading Id throws if the group has no id yet.
    /// </summary>
    public EntityLookupResult<SlotMachineLayoutGroupMap> Maps
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.SlotMachineLayoutGroupMaps.FindAllBySlotMachineLayoutGroupId(Id);
        }
    }

    /// <summary>
    /// Needs the exact runtime type, then compares _id and _name by value, so two groups without
    /// ids and with the same name are equal.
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

        if (!typeof(SlotMachineLayoutGroup).Equals(obj.GetType()))
        {
            return false;
        }

        SlotMachineLayoutGroup other = (SlotMachineLayoutGroup)obj;
        if (_id != other._id)
        {
            return false;
        }

        if (_name != other._name)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// XOR of the two fields Equals compares; a missing id and a null name each add 0.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            return 0
                ^ _id.GetHashCode()
                ^ (_name != null ? _name.GetHashCode() : 0);
        }
    }

    public override string ToString()
    {
        return string.Format("[SlotMachineLayoutGroup:  _id={0}, _name={1}]", _id, _name);
    }

    /// <summary>
    /// Passes the whole Maps lookup to SE9Utility.PickRandom, so it has the same Context and Id
    /// requirements as Maps.
    /// </summary>
    public SlotMachineLayoutGroupMap PickMapRandomly()
    {
        return SE9Utility.PickRandom<SlotMachineLayoutGroupMap>(Maps);
    }

    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Maps "_id" and "_name" to getters that cast obj and box the field; other names throw
        /// NotSupportedException, so a new Column field needs a case here and in GetSetFunc.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id": return (obj => ((SlotMachineLayoutGroup)obj)._id);
                case "_name": return (obj => ((SlotMachineLayoutGroup)obj)._name);
            }

            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id": return ((obj, val) => ((SlotMachineLayoutGroup)obj)._id = (int)val);
                case "_name": return ((obj, val) => ((SlotMachineLayoutGroup)obj)._name = (string)val);
            }

            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
