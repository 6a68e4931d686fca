/*
 * Holds one row of the clock_dial_messages table: a hint text tied to a clock dial id, with a
 * required mission id and a priority. The data layer reads and writes its protected fields by
 * field name through the nested accessor provider, while game code uses the plain properties. Only
 * Id guards its state, throwing until an id is assigned. Equality and hashing cover all seven
 * mapped fields. The Context property is stored but not read by this class.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// Each Column-tagged field below has a matching case in both accessor switches; a new column needs
/// both cases, or its lookup throws NotSupportedException.
/// </summary>
[Table("clock_dial_messages", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class ClockDialMessage : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Null until the mapper or the Id setter assigns a value; IdAssigned exposes that state
    /// without throwing.
    /// </summary>
    [PrimaryKey]
    [Column("id")]
    protected int? _id;
    [Column("clock_dial_id")]
    protected int _clockDialId;
    /// <summary>
    /// May hold null; Equals, GetHashCode and ToString all accept a null hint.
    /// </summary>
    [Column("hint_message")]
    protected string _hintMessage;
    [Column("required_mission_id")]
    protected int _requiredMissionId;
    [Column("priority")]
    protected int _priority;
    [Column("modified")]
    protected DateTime _modified;
    [Column("created")]
    protected DateTime _created;

    public ClockDialMessage()
    {
    }

    /// <summary>
    /// Assigned from outside; nothing in this class reads it.
    /// </summary>
    public GameContext Context { get; set; }

    public virtual int Id
    {
        get
        {
            if(!_id.HasValue) throw new InvalidOperationException("Id not yet assigned.");
            return _id.Value;
        }
        set { _id = value; }
    }

    public bool IdAssigned => _id.HasValue;

    public int ClockDialId
    {
        get { return _clockDialId; }
        set { _clockDialId = value; }
    }

    public string HintMessage
    {
        get { return _hintMessage; }
        set { _hintMessage = value; }
    }

    public int RequiredMissionId
    {
        get { return _requiredMissionId; }
        set { _requiredMissionId = value; }
    }

    public int Priority
    {
        get { return _priority; }
        set { _priority = value; }
    }

    public DateTime Modified
    {
        get { return _modified; }
        set { _modified = value; }
    }

    public DateTime Created
    {
        get { return _created; }
        set { _created = value; }
    }

    /// <summary>
    /// Compares all seven mapped fields, with the hint text compared ordinally by string ==. The
    /// exact-type check keeps subclass instances unequal to this type, and Context is ignored.
    /// </summary>
    public override bool Equals(object obj)
    {
        if(obj == null) return false;
        if(ReferenceEquals(this, obj)) return true;
        if(obj.GetType() != typeof(ClockDialMessage)) return false;
        var other = (ClockDialMessage)obj;
        return _id == other._id
            && _clockDialId == other._clockDialId
            && _hintMessage == other._hintMessage
            && _requiredMissionId == other._requiredMissionId
            && _priority == other._priority
            && _modified == other._modified
            && _created == other._created;
    }

    /// <summary>
    /// XORs the field hashes, mapping a null hint and a null _id to 0. Because XOR ignores order,
    /// ClockDialId 3 with Priority 5 can share a hash with ClockDialId 5 with Priority 3; Equals
    /// then tells them apart. A mutated instance hashes differently.
    /// </summary>
    public override int GetHashCode()
    {
        return _id.GetHashCode()
            ^ _clockDialId.GetHashCode()
            ^ (_hintMessage != null ? _hintMessage.GetHashCode() : 0)
            ^ _requiredMissionId.GetHashCode()
            ^ _priority.GetHashCode()
            ^ _modified.GetHashCode()
            ^ _created.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[ClockDialMessage:  _id={0}, _clockDialId={1}, _hintMessage={2}, _requiredMissionId={3}, _priority={4}, _modified={5}, _created={6}]",
            new object[] { _id, _clockDialId, _hintMessage, _requiredMissionId, _priority, _modified, _created });
    }

    /// <summary>
    /// Uses the same scheme as in Character: field names select typed delegates, and an unknown
    /// name throws NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch(propOrFieldInfo.Name)
            {
	            case "_id": return delegate(object obj) { return ((ClockDialMessage)obj)._id; };
	            case "_clockDialId": return delegate(object obj) { return ((ClockDialMessage)obj)._clockDialId; };
	            case "_hintMessage": return delegate(object obj) { return ((ClockDialMessage)obj)._hintMessage; };
	            case "_requiredMissionId": return delegate(object obj) { return ((ClockDialMessage)obj)._requiredMissionId; };
	            case "_priority": return delegate(object obj) { return ((ClockDialMessage)obj)._priority; };
	            case "_modified": return delegate(object obj) { return ((ClockDialMessage)obj)._modified; };
	            case "_created": return delegate(object obj) { return ((ClockDialMessage)obj)._created; };
	            default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch(propOrFieldInfo.Name)
            {
	            // Unboxes as exactly int, so a value boxed as another numeric type throws
	            // InvalidCastException.
	            case "_id": return delegate(object obj, object val) { ((ClockDialMessage)obj)._id = (int)val; };
	            case "_clockDialId": return delegate(object obj, object val) { ((ClockDialMessage)obj)._clockDialId = (int)val; };
	            // A cast of null to string succeeds, so a null hint column stores null, whereas
	            // the int cases throw on null.
	            case "_hintMessage": return delegate(object obj, object val) { ((ClockDialMessage)obj)._hintMessage = (string)val; };
	            case "_requiredMissionId": return delegate(object obj, object val) { ((ClockDialMessage)obj)._requiredMissionId = (int)val; };
	            case "_priority": return delegate(object obj, object val) { ((ClockDialMessage)obj)._priority = (int)val; };
	            case "_modified": return delegate(object obj, object val) { ((ClockDialMessage)obj)._modified = (DateTime)val; };
	            case "_created": return delegate(object obj, object val) { ((ClockDialMessage)obj)._created = (DateTime)val; };
	            default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
}
