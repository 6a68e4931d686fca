/*
 * Maps the Mission entity to the "missions" table. Each protected field carries a Column attribute
 * with its column name, and public properties read and write those fields directly. Navigation
 * properties such as Reward and MissionPrerequisites resolve related rows through an attached
 * GameContext and throw when none is attached. Equals, GetHashCode and ToString cover every stored
 * field. The nested MappedFieldAccessorProvider, named in the Table attribute, hands the data
 * layer a getter or setter delegate for each field name, so loading and saving go through these
 * fields rather than the properties.
 */
using System;
using System.Data.SqlTypes;
using BN = BrookNovak.Collections;
using LS = TallaZa.Data;
using SR = System.Reflection;
using Sqlite = TallaZa.Data.SQLite;
using UL = UniLinq;
using UE = UnityEngine;

[TallaZa.Data.Table("missions", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(Mission.MappedFieldAccessorProvider))]
public partial class Mission : TallaZa.Data.IEntity, TallaZa.Data.IIdAssignableEntity, IHasLanguageMask, TallaZa.Data.IHasContext<TallaZa.Data.GameContext>, BrookNovak.Collections.IIntervalProvider<System.DateTime>
{
    /// <summary>
    /// Primary key. Null means no id has been assigned yet, which the Id getter treats as an error.
    /// </summary>
    [TallaZa.Data.Column("id")]
    [TallaZa.Data.SQLite.PrimaryKey]
    protected int? _id;
    [TallaZa.Data.Column("title")]
    protected string _title;
    [TallaZa.Data.Column("mission_type")]
    protected missions_mission_type _missionType;
    [TallaZa.Data.Column("status")]
    protected int _status;
    /// <summary>
    /// Nullable in storage; the SortNo property reads a null here as 0.
    /// </summary>
    [TallaZa.Data.Column("sort_no")]
    protected int? _sortNo;
    [TallaZa.Data.Column("release_level")]
    protected int? _releaseLevel;
    [TallaZa.Data.Column("navigator_character_id")]
    protected int? _navigatorCharacterId;
    [TallaZa.Data.Column("beginning")]
    protected string _beginning;
    [TallaZa.Data.Column("hint")]
    protected string _hint;
    [TallaZa.Data.Column("explanation")]
    protected string _explanation;
    [TallaZa.Data.Column("congratulation")]
    protected string _congratulation;
    /// <summary>
    /// Together with _endDatetime this forms the Interval; a null bound is open-ended.
    /// </summary>
    [TallaZa.Data.Column("start_datetime")]
    protected DateTime? _startDatetime;
    [TallaZa.Data.Column("end_datetime")]
    protected DateTime? _endDatetime;
    [TallaZa.Data.Column("reward_id")]
    protected int? _rewardId;
    /// <summary>
    /// Not nullable, so a null coming from storage cannot be loaded into it through the setter
    /// delegate.
    /// </summary>
    [TallaZa.Data.Column("wait_time")]
    protected int _waitTime;
    [TallaZa.Data.Column("deadline_hour")]
    protected int? _deadlineHour;
    [TallaZa.Data.Column("created")]
    protected DateTime _created;
    [TallaZa.Data.Column("modified")]
    protected DateTime _modified;
    /// <summary>
    /// Raw bits behind the LanguageMask wrapper.
    /// </summary>
    [TallaZa.Data.Column("language_mask")]
    protected long _languageMask;
    [TallaZa.Data.Column("goal_scene_id")]
    protected scenes_id? _goalSceneId;
    [TallaZa.Data.Column("goal_message")]
    protected string _goalMessage;
    [TallaZa.Data.Column("continuable_count")]
    protected int _continuableCount;
    [TallaZa.Data.Column("continue_marble")]
    protected int _continueMarble;
    [TallaZa.Data.Column("continue_extend_seconds")]
    protected int _continueExtendSeconds;
    /// <summary>
    /// _groupType and _routeType are read and written together as GroupKey.
    /// </summary>
    [TallaZa.Data.Column("group_type")]
    protected int _groupType;
    [TallaZa.Data.Column("route_type")]
    protected int _routeType;
    [TallaZa.Data.Column("continue_end_datetime")]
    protected DateTime? _continueEndDatetime;
    /// <summary>
    /// OnCreated is a partial hook; if no part of the class implements it, the call is removed and
    /// the constructor does nothing.
    /// </summary>
    public Mission()
    {
        OnCreated();
    }
    /// <summary>
    /// Must be set before any navigation property is used; it is not a mapped column.
    /// </summary>
    public LS.GameContext Context
    {
        get;
        set;
    }
    public virtual int Id
    {
        get
        {
            // Throws rather than returning a default, so callers should test IdAssigned first. The
            // setter takes a plain int, so the id cannot be cleared through it.
            if (_id == null)
            {
                throw new InvalidOperationException("Id not yet assigned.");
            }
            return ((int)_id);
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
            return (_id != null);
        }
    }
    public string Title
    {
        get
        {
            return _title;
        }
        set
        {
            _title = value;
        }
    }
    public missions_mission_type MissionType
    {
        get
        {
            return _missionType;
        }
        set
        {
            _missionType = value;
        }
    }
    public int Status
    {
        get
        {
            return _status;
        }
        set
        {
            _status = value;
        }
    }
    public int? ReleaseLevel
    {
        get
        {
            return _releaseLevel;
        }
        set
        {
            _releaseLevel = value;
        }
    }
    public int? NavigatorCharacterId
    {
        get
        {
            return _navigatorCharacterId;
        }
        set
        {
            _navigatorCharacterId = value;
        }
    }
    public string Beginning
    {
        get
        {
            return _beginning;
        }
        set
        {
            _beginning = value;
        }
    }
    public string Hint
    {
        get
        {
            return _hint;
        }
        set
        {
            _hint = value;
        }
    }
    public string Explanation
    {
        get
        {
            return _explanation;
        }
        set
        {
            _explanation = value;
        }
    }
    public string Congratulation
    {
        get
        {
            return _congratulation;
        }
        set
        {
            _congratulation = value;
        }
    }
    public DateTime? StartDatetime
    {
        get
        {
            return _startDatetime;
        }
        set
        {
            _startDatetime = value;
        }
    }
    public DateTime? EndDatetime
    {
        get
        {
            return _endDatetime;
        }
        set
        {
            _endDatetime = value;
        }
    }
    public int? RewardId
    {
        get
        {
            return _rewardId;
        }
        set
        {
            _rewardId = value;
        }
    }
    public int WaitTime
    {
        get
        {
            return _waitTime;
        }
        set
        {
            _waitTime = value;
        }
    }
    public int? DeadlineHour
    {
        get
        {
            return _deadlineHour;
        }
        set
        {
            _deadlineHour = value;
        }
    }
    public DateTime Created
    {
        get
        {
            return _created;
        }
        set
        {
            _created = value;
        }
    }
    public DateTime Modified
    {
        get
        {
            return _modified;
        }
        set
        {
            _modified = value;
        }
    }
    public scenes_id? GoalSceneId
    {
        get
        {
            return _goalSceneId;
        }
        set
        {
            _goalSceneId = value;
        }
    }
    public string GoalMessage
    {
        get
        {
            return _goalMessage;
        }
        set
        {
            _goalMessage = value;
        }
    }
    public int ContinuableCount
    {
        get
        {
            return _continuableCount;
        }
        set
        {
            _continuableCount = value;
        }
    }
    public int ContinueMarble
    {
        get
        {
            return _continueMarble;
        }
        set
        {
            _continueMarble = value;
        }
    }
    public int ContinueExtendSeconds
    {
        get
        {
            return _continueExtendSeconds;
        }
        set
        {
            _continueExtendSeconds = value;
        }
    }
    public int GroupType
    {
        get
        {
            return _groupType;
        }
        set
        {
            _groupType = value;
        }
    }
    public int RouteType
    {
        get
        {
            return _routeType;
        }
        set
        {
            _routeType = value;
        }
    }
    public DateTime? ContinueEndDatetime
    {
        get
        {
            return _continueEndDatetime;
        }
        set
        {
            _continueEndDatetime = value;
        }
    }
    public Reward Reward
    {
        get
        {
            // The context check comes before the null-id check, so a detached mission throws even
            // when it has no reward.
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            if (RewardId == null)
            {
                return null;
            }
            // Looks the reward up through Context on every read; nothing is cached.
            return Context.Rewards.Get(((int)RewardId));
        }
    }
    /// <summary>
    /// Resolves the navigator through Context on every read, so the result reflects the current id.
    /// </summary>
    public Character NavigatorCharacter
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            if (NavigatorCharacterId == null)
            {
                return null;
            }
            return Context.Characters.Get(((int)NavigatorCharacterId));
        }
        // Setting stores only the character's Id and needs no Context; null clears the id.
        set
        {
            if (value == null)
            {
                NavigatorCharacterId = null;
            }
            else
            {
                NavigatorCharacterId = value.Id;
            }
        }
    }
    /// <summary>
    /// Each access runs a fresh lookup by Id, so it also throws when no id has been assigned.
    /// </summary>
    public EntityLookupResult<LS.MissionPrerequisite> MissionPrerequisites
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.MissionPrerequisites.FindAllByMissionId(Id);
        }
    }
    /// <summary>
    /// Same lookup pattern as MissionPrerequisites, over mission goals.
    /// </summary>
    public EntityLookupResult<MissionGoal> MissionGoals
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.MissionGoals.FindAllByMissionId(Id);
        }
    }
    partial void OnCreated();
    /// <summary>
    /// Compares all 27 stored fields, including timestamps. Context is not compared.
    /// </summary>
    public override bool Equals(object obj)
    {
        if ((obj == null))
        {
            return false;
        }
        if ((ReferenceEquals(this, obj) == true))
        {
            return true;
        }
        // Requires the exact type, so an instance of a derived class never equals a Mission.
        if ((obj.GetType() != typeof(Mission)))
        {
            return false;
        }
        Mission casted = ((Mission)(obj));
        return ((((((((((((((((((((((((((((_id == casted._id)) && (_title == casted._title)) && (_missionType == casted._missionType)) && (_status == casted._status)) && (_sortNo == casted._sortNo)) && (_releaseLevel == casted._releaseLevel)) && (_navigatorCharacterId == casted._navigatorCharacterId)) && (_beginning == casted._beginning)) && (_hint == casted._hint)) && (_explanation == casted._explanation)) && (_congratulation == casted._congratulation)) && (_startDatetime == casted._startDatetime)) && (_endDatetime == casted._endDatetime)) && (_rewardId == casted._rewardId)) && (_waitTime == casted._waitTime)) && (_deadlineHour == casted._deadlineHour)) && (_created == casted._created)) && (_modified == casted._modified)) && (_languageMask == casted._languageMask)) && (_goalSceneId == casted._goalSceneId)) && (_goalMessage == casted._goalMessage)) && (_continuableCount == casted._continuableCount)) && (_continueMarble == casted._continueMarble)) && (_continueExtendSeconds == casted._continueExtendSeconds)) && (_groupType == casted._groupType)) && (_routeType == casted._routeType)) && (_continueEndDatetime == casted._continueEndDatetime));
    }
    public override int GetHashCode()
    {
        // XOR over the same fields that Equals compares, with null strings giving 0, so equal
        // missions hash alike. The hash changes when a field changes, so a mission must not be
        // modified while it is a key in a hash-based collection.
        return ((((((((((((((((((((((((((_id.GetHashCode() ^ ((_title != null) ? _title.GetHashCode() : 0)) ^ _missionType.GetHashCode()) ^ _status.GetHashCode()) ^ _sortNo.GetHashCode()) ^ _releaseLevel.GetHashCode()) ^ _navigatorCharacterId.GetHashCode()) ^ ((_beginning != null) ? _beginning.GetHashCode() : 0)) ^ ((_hint != null) ? _hint.GetHashCode() : 0)) ^ ((_explanation != null) ? _explanation.GetHashCode() : 0)) ^ ((_congratulation != null) ? _congratulation.GetHashCode() : 0)) ^ _startDatetime.GetHashCode()) ^ _endDatetime.GetHashCode()) ^ _rewardId.GetHashCode()) ^ _waitTime.GetHashCode()) ^ _deadlineHour.GetHashCode()) ^ _created.GetHashCode()) ^ _modified.GetHashCode()) ^ _languageMask.GetHashCode()) ^ _goalSceneId.GetHashCode()) ^ ((_goalMessage != null) ? _goalMessage.GetHashCode() : 0)) ^ _continuableCount.GetHashCode()) ^ _continueMarble.GetHashCode()) ^ _continueExtendSeconds.GetHashCode()) ^ _groupType.GetHashCode()) ^ _routeType.GetHashCode()) ^ _continueEndDatetime.GetHashCode());
    }
    public override string ToString()
    {
        // Lists every stored field by its field name, in declaration order.
        return String.Format("[Mission:  _id={0}, _title={1}, _missionType={2}, _status={3}, _sortNo={4}, _releaseLevel={5}, _navigatorCharacterId={6}, _beginning={7}, _hint={8}, _explanation={9}, _congratulation={10}, _startDatetime={11}, _endDatetime={12}, _rewardId={13}, _waitTime={14}, _deadlineHour={15}, _created={16}, _modified={17}, _languageMask={18}, _goalSceneId={19}, _goalMessage={20}, _continuableCount={21}, _continueMarble={22}, _continueExtendSeconds={23}, _groupType={24}, _routeType={25}, _continueEndDatetime={26}]", _id, _title, _missionType, _status, _sortNo, _releaseLevel, _navigatorCharacterId, _beginning, _hint, _explanation, _congratulation, _startDatetime, _endDatetime, _rewardId, _waitTime, _deadlineHour, _created, _modified, _languageMask, _goalSceneId, _goalMessage, _continuableCount, _continueMarble, _continueExtendSeconds, _groupType, _routeType, _continueEndDatetime);
    }
    /// <summary>
    /// The Table attribute names this class as the accessor provider. Its case labels must match
    /// the field names exactly, so renaming a field means updating both switches.
    /// </summary>
    private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(LS.PropertyOrFieldInfo propOrFieldInfo)
        {
            // Returns a getter that boxes the field value; nullable fields box to null when empty.
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((Mission)obj)._id;
                case "_title":
                    return obj => ((Mission)obj)._title;
                case "_missionType":
                    return obj => ((Mission)obj)._missionType;
                case "_status":
                    return obj => ((Mission)obj)._status;
                case "_sortNo":
                    return obj => ((Mission)obj)._sortNo;
                case "_releaseLevel":
                    return obj => ((Mission)obj)._releaseLevel;
                case "_navigatorCharacterId":
                    return obj => ((Mission)obj)._navigatorCharacterId;
                case "_beginning":
                    return obj => ((Mission)obj)._beginning;
                case "_hint":
                    return obj => ((Mission)obj)._hint;
                case "_explanation":
                    return obj => ((Mission)obj)._explanation;
                case "_congratulation":
                    return obj => ((Mission)obj)._congratulation;
                case "_startDatetime":
                    return obj => ((Mission)obj)._startDatetime;
                case "_endDatetime":
                    return obj => ((Mission)obj)._endDatetime;
                case "_rewardId":
                    return obj => ((Mission)obj)._rewardId;
                case "_waitTime":
                    return obj => ((Mission)obj)._waitTime;
                case "_deadlineHour":
                    return obj => ((Mission)obj)._deadlineHour;
                case "_created":
                    return obj => ((Mission)obj)._created;
                case "_modified":
                    return obj => ((Mission)obj)._modified;
                case "_languageMask":
                    return obj => ((Mission)obj)._languageMask;
                case "_goalSceneId":
                    return obj => ((Mission)obj)._goalSceneId;
                case "_goalMessage":
                    return obj => ((Mission)obj)._goalMessage;
                case "_continuableCount":
                    return obj => ((Mission)obj)._continuableCount;
                case "_continueMarble":
                    return obj => ((Mission)obj)._continueMarble;
                case "_continueExtendSeconds":
                    return obj => ((Mission)obj)._continueExtendSeconds;
                case "_groupType":
                    return obj => ((Mission)obj)._groupType;
                case "_routeType":
                    return obj => ((Mission)obj)._routeType;
                case "_continueEndDatetime":
                    return obj => ((Mission)obj)._continueEndDatetime;
            }
            // Any name not listed, such as a new field that has not been added here, fails at the
            // point the accessor is requested.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
        public Action<object, object> GetSetFunc(LS.PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // Unboxes to int, so the value must be a non-null int even though the field is
                    // nullable.
                    return (obj, val) => ((Mission)obj)._id = (int)val;
                case "_title":
                    return (obj, val) => ((Mission)obj)._title = (string)val;
                case "_missionType":
                    // Expects the column value as a boxed int, then converts it to the enum.
                    return (obj, val) => ((Mission)obj)._missionType = (missions_mission_type)(int)val;
                case "_status":
                    return (obj, val) => ((Mission)obj)._status = (int)val;
                case "_sortNo":
                    // Nullable casts such as this accept a null value and store no number.
                    return (obj, val) => ((Mission)obj)._sortNo = (int?)val;
                case "_releaseLevel":
                    return (obj, val) => ((Mission)obj)._releaseLevel = (int?)val;
                case "_navigatorCharacterId":
                    return (obj, val) => ((Mission)obj)._navigatorCharacterId = (int?)val;
                case "_beginning":
                    return (obj, val) => ((Mission)obj)._beginning = (string)val;
                case "_hint":
                    return (obj, val) => ((Mission)obj)._hint = (string)val;
                case "_explanation":
                    return (obj, val) => ((Mission)obj)._explanation = (string)val;
                case "_congratulation":
                    return (obj, val) => ((Mission)obj)._congratulation = (string)val;
                case "_startDatetime":
                    return (obj, val) => ((Mission)obj)._startDatetime = (DateTime?)val;
                case "_endDatetime":
                    return (obj, val) => ((Mission)obj)._endDatetime = (DateTime?)val;
                case "_rewardId":
                    return (obj, val) => ((Mission)obj)._rewardId = (int?)val;
                case "_waitTime":
                    return (obj, val) => ((Mission)obj)._waitTime = (int)val;
                case "_deadlineHour":
                    return (obj, val) => ((Mission)obj)._deadlineHour = (int?)val;
                case "_created":
                    return (obj, val) => ((Mission)obj)._created = (DateTime)val;
                case "_modified":
                    return (obj, val) => ((Mission)obj)._modified = (DateTime)val;
                case "_languageMask":
                    // The mask is expected as a boxed long, not an int.
                    return (obj, val) => ((Mission)obj)._languageMask = (long)val;
                case "_goalSceneId":
                    return (obj, val) => ((Mission)obj)._goalSceneId = (scenes_id?)val;
                case "_goalMessage":
                    return (obj, val) => ((Mission)obj)._goalMessage = (string)val;
                case "_continuableCount":
                    return (obj, val) => ((Mission)obj)._continuableCount = (int)val;
                case "_continueMarble":
                    return (obj, val) => ((Mission)obj)._continueMarble = (int)val;
                case "_continueExtendSeconds":
                    return (obj, val) => ((Mission)obj)._continueExtendSeconds = (int)val;
                case "_groupType":
                    return (obj, val) => ((Mission)obj)._groupType = (int)val;
                case "_routeType":
                    return (obj, val) => ((Mission)obj)._routeType = (int)val;
                case "_continueEndDatetime":
                    return (obj, val) => ((Mission)obj)._continueEndDatetime = (DateTime?)val;
            }
            // Mirrors the getter switch: every field with a getter also has a setter, and unknown
            // names throw.
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
