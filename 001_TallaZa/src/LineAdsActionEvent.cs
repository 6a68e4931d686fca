/*
 * Maps one row of the line_ads_action_events table to an entity holding an action name, an
 * optional required player level and mission id, and modified and created timestamps. The data
 * layer reads and writes the protected fields through the nested MappedFieldAccessorProvider,
 * named in the Table attribute, rather than through the public properties. Equality and hashing
 * cover all six mapped fields, so two instances match only when every stored value, timestamps
 * included, is the same.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// Of the Check flags, only CheckPrimaryKeyAttribute is turned on, and
/// MappedFieldAccessorProviderType points the data layer at the nested provider class below.
/// </summary>
[TallaZa.Data.Table("line_ads_action_events", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class LineAdsActionEvent : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// Null means no id has been assigned yet; Id throws in that state, and IdAssigned reports it
    /// without throwing.
    /// </summary>
    [Column("id")]
    [PrimaryKey]
    protected int? _id;
    
    [Column("action_name")]
    protected string _actionName;

    /// <summary>
    /// This and _requiredMissionId are nullable, so a row can leave them empty, while _modified and
    /// _created are plain DateTime and start at DateTime.MinValue until set.
    /// </summary>
    [Column("required_player_level")]
    protected int? _requiredPlayerLevel;

    [Column("required_mission_id")]
    protected int? _requiredMissionId;

    [Column("modified")]
    protected DateTime _modified;
    
    [Column("created")]
    protected DateTime _created;
    
    public LineAdsActionEvent()
    {
	}
    
    public GameContext Context { get; set; }
    
    public virtual int Id
    {
        get {
            // Callers that may hold an unsaved entity should test IdAssigned first, since reading
            // Id here throws InvalidOperationException.
            if(!_id.HasValue)
            {
                throw new System.InvalidOperationException("Id not yet assigned.");
            }
            return _id.Value;
        }
        set { _id = value; }
    }
    public bool IdAssigned { get { return _id.HasValue; } }
    
    public string ActionName
    {
        get { return _actionName; }
        set { _actionName = value; }
    }

    public int? RequiredPlayerLevel
    {
        get { return _requiredPlayerLevel; }
        set { _requiredPlayerLevel = value; }
    }

    public int? RequiredMissionId
    {
        get { return _requiredMissionId; }
        set { _requiredMissionId = value; }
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

    public override bool Equals (object obj)
    {
        if(obj == null)
        {
            return false;
        }
        if(ReferenceEquals(this, obj))
        {
            return true;
        }
        // The runtime type must be exactly LineAdsActionEvent, so an instance of a subclass never
        // equals one of this class even with identical fields.
        if(obj.GetType() != typeof(LineAdsActionEvent))
        {
            return false;
        }
        LineAdsActionEvent other = (LineAdsActionEvent)obj;
        // Rows with the same id but a different Modified or Created value compare unequal.
        return _id == other._id && _actionName == other._actionName && _requiredPlayerLevel == other._requiredPlayerLevel && _requiredMissionId == other._requiredMissionId && _modified == other._modified && _created == other._created;
    }

    public override int GetHashCode ()
    {
        unchecked
        {
            // XORs the hash of every field used by Equals, so equal objects hash the same; an
            // unset nullable or a null name contributes 0.
            return _id.GetHashCode()^(_actionName != null ? _actionName.GetHashCode() : 0)^_requiredPlayerLevel.GetHashCode()^_requiredMissionId.GetHashCode()^_modified.GetHashCode()^_created.GetHashCode();
        }
    }

    public override string ToString ()
    {
        return string.Format ("[LineAdsActionEvent:  _id={0}, _actionName={1}, _requiredPlayerLevel={2}, _requiredMissionId={3}, _modified={4}, _created={5}]", _id, _actionName, _requiredPlayerLevel, _requiredMissionId, _modified, _created);
    }
    
    /// <summary>
    /// Maps each column field name to a closure that reads or writes that field directly; a column
    /// field added to the class needs a matching case in both methods, or the lookup throws
    /// NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            // Matching is on the field identifier, such as "_actionName", not on the column name
            // in the Column attribute.
            switch(propOrFieldInfo.Name)
            {
            case "_id":
                return obj => ((LineAdsActionEvent)obj)._id;
            case "_actionName":
                return obj => ((LineAdsActionEvent)obj)._actionName;
            case "_requiredPlayerLevel":
                return obj => ((LineAdsActionEvent)obj)._requiredPlayerLevel;
            case "_requiredMissionId":
                return obj => ((LineAdsActionEvent)obj)._requiredMissionId;
            case "_modified":
                return obj => ((LineAdsActionEvent)obj)._modified;
            case "_created":
                return obj => ((LineAdsActionEvent)obj)._created;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    
        public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch(propOrFieldInfo.Name)
            {
            case "_id":
                // The value is unboxed as int before being stored in the nullable field, so here
                // val must be a boxed int, while the two nullable int columns below are cast to
                // int? and may take null.
                return (obj, val) => ((LineAdsActionEvent)obj)._id = (int)val;
            case "_actionName":
                return (obj, val) => ((LineAdsActionEvent)obj)._actionName = (string)val;
            case "_requiredPlayerLevel":
                return (obj, val) => ((LineAdsActionEvent)obj)._requiredPlayerLevel = (int?)val;
            case "_requiredMissionId":
                return (obj, val) => ((LineAdsActionEvent)obj)._requiredMissionId = (int?)val;
            case "_modified":
                return (obj, val) => ((LineAdsActionEvent)obj)._modified = (DateTime)val;
            case "_created":
                return (obj, val) => ((LineAdsActionEvent)obj)._created = (DateTime)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
