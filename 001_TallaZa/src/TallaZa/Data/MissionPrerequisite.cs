
/*
 * Holds one row of the mission_prerequisites table: a condition attached to a mission, made of an
 * integer condition type, a set of optional target columns, a count, timestamps and an and/or
 * combining mode. Through explicit IMissionCondition members, the same row is presented to
 * condition-checking code with raw integers turned into enums and nulls kept as nulls. The two
 * public flag properties turn the and/or mode into booleans. IsSatisfied leaves the evaluation to
 * Mission. A nested provider gives the storage layer delegates that read and write each protected
 * field by name, and Equals, GetHashCode and ToString cover all sixteen mapped fields.
 */
using System;
using System.Linq.Expressions;

using TallaZa.Data;
using TallaZa.Data.SQLite;

namespace TallaZa.Data
{
    [global::TallaZa.Data.TableAttribute("mission_prerequisites", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MissionPrerequisite.MappedFieldAccessorProvider))]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class was generated.")]
    public partial class MissionPrerequisite :

        global::TallaZa.Data.IEntity,

        global::TallaZa.Data.IIdAssignableEntity

		,IMissionCondition
		,global::TallaZa.Data.IHasContext<global::TallaZa.Data.GameContext>
        
    {
        /// <summary>
        /// Nullable so that an instance with no id yet can be told apart from one whose id is 0;
        /// the Id property below refuses to read it while null.
        /// </summary>
        [ColumnAttribute("id")]
        [global::TallaZa.Data.SQLite.PrimaryKeyAttribute()]
        protected int? _id;
        
        [ColumnAttribute("mission_id")]
        protected int _missionId;
        
        /// <summary>
        /// This raw integer is cast to MissionConditionType by the condition view, with no range
        /// check on either path, so values with no named enum member pass through unchanged.
        /// </summary>
        [ColumnAttribute("prerequisite_type")]
        protected int _prerequisiteType;
        
        /// <summary>
        /// The optional target columns from here on are nullable, and this class does not enforce
        /// which of them a row fills; a null reaches the condition view as null rather than as enum
        /// value 0.
        /// </summary>
        [ColumnAttribute("required_mission_id")]
        protected int? _requiredMissionId;
        
        [ColumnAttribute("activity_id")]
        protected int? _activityId;
        
        [ColumnAttribute("object_type")]
        protected int? _objectType;
        
        /// <summary>
        /// This one column feeds two condition members: TakarakujiEventId gets the raw value and
        /// ObjectStateId gets an enum cast of it.
        /// </summary>
        [ColumnAttribute("object_state_id")]
        protected int? _objectStateId;
        
        [ColumnAttribute("building_id")]
        protected int? _buildingId;
        
        [ColumnAttribute("character_id")]
        protected int? _characterId;
        
        [ColumnAttribute("scene_id")]
        protected int? _sceneId;
        
        [ColumnAttribute("item_id")]
        protected int? _itemId;
        
        [ColumnAttribute("combo_id")]
        protected int? _comboId;
        
        [ColumnAttribute("count")]
        protected int? _count;
        
        [ColumnAttribute("created")]
        protected DateTime _created;
        
        [ColumnAttribute("modified")]
        protected DateTime _modified;
        
        /// <summary>
        /// Decides how this row combines with other prerequisites through the two flag properties;
        /// the setter delegate stores it from a boxed int.
        /// </summary>
        [ColumnAttribute("and_or_type")]
        protected mission_prerequisites_and_or_type _andOrType;
    
        /// <summary>
        /// Leaves every field at its default: id and all optional columns null, both required ints
        /// 0, timestamps DateTime.MinValue, and the and/or mode at its enum's zero value.
        /// </summary>
        public MissionPrerequisite()
        {

        }
		
		/// <summary>
		/// The explicit interface members are reachable only through an IMissionCondition
		/// reference; on the class itself, the raw int properties are what callers see.
		/// </summary>
		MissionConditionType IMissionCondition.ConditionType
        {
            // Plain cast: a PrerequisiteType of 3 becomes (MissionConditionType)3 whether or not
            // that enum defines 3.
            get { return (MissionConditionType)this.PrerequisiteType; }
        }

        ActivityType? IMissionCondition.ActivityId
        {
            get {
                int? value = this.ActivityId;
                // Null stays null instead of becoming enum value 0, while a value such as 7
                // becomes (ActivityType)7.
                return value.HasValue ? (ActivityType)value.Value : (ActivityType?)null; }
        }

        mission_object_type? IMissionCondition.ObjectType
        {
            get {
                int? value = this.ObjectType;
                // The same null-preserving cast, applied to object_type.
                return value.HasValue ? (mission_object_type)value.Value : (mission_object_type?)null; }
        }

        int? IMissionCondition.TakarakujiEventId
        {
            // Returns the shared object_state_id value unconverted, so setting ObjectStateId
            // changes this member and the enum-typed one below at once.
            get { return this.ObjectStateId; }
        }

        mission_prerequiresites_object_state_id? IMissionCondition.ObjectStateId
        {
            get {
                int? value = this.ObjectStateId;
                // The same null-preserving cast as ActivityId, over the column that
                // TakarakujiEventId also reads.
                return value.HasValue ? (mission_prerequiresites_object_state_id)value.Value : (mission_prerequiresites_object_state_id?)null; }
        }

        public bool MustBeSatisfied
        {
            // At most one of this flag and the next can be true, since each tests for a different
            // single value; any other AndOrType value makes both false.
            get { return this.AndOrType == mission_prerequisites_and_or_type.ThisMustBeSatisfied; }
        }
        public bool EitherOneOfSameTypePrerequisitesMustBeSatisfied
        {
            get { return this.AndOrType == mission_prerequisites_and_or_type.EitherOneOfSameTypePrerequisitesMustBeSatisfied; }
        }
        /// <summary>
        /// Evaluation is handed to Mission's shared condition check, which decides satisfaction for
        /// this condition.
        /// </summary>
        public bool IsSatisfied(StreetContext context)
        {
            return Mission.IsConditionSatisfied(this, context);
        }
        /// <summary>
        /// The context is not a mapped column and takes no part in Equals, GetHashCode or ToString.
        /// </summary>
        public global::TallaZa.Data.GameContext Context { get; set; }
        
        public virtual int Id
        {
            get 
            {
                // Reading Id before any assignment throws instead of returning 0; check IdAssigned
                // when the instance may not have an id yet.
                if (!_id.HasValue)
                    throw new InvalidOperationException("Id not yet assigned.");
                return _id.Value;

            }
            set 
            { 
                // Any int assigned here makes IdAssigned true, and this property offers no way to
                // clear it.
                _id = value;
            }
        }
        
        public bool IdAssigned
        {
	        get { return _id.HasValue; }
        }
        
        public int MissionId
        {
            get { return _missionId; }
            set
            {
                _missionId = value;
            }
        }
        
        public int PrerequisiteType
        {
            get { return _prerequisiteType; }
            set
            {
                _prerequisiteType = value;
            }
        }
        
        public int? RequiredMissionId
        {
            get { return _requiredMissionId; }
            set
            {
                _requiredMissionId = value;
            }
        }
        
        public int? ActivityId
        {
            get { return _activityId; }
            set
            {
                _activityId = value;
            }
        }
        
        public int? ObjectType
        {
            get { return _objectType; }
            set
            {
                _objectType = value;
            }
        }
        
        public int? ObjectStateId
        {
            get { return _objectStateId; }
            set
            {
                _objectStateId = value;
            }
        }
        
        public int? BuildingId
        {
            get { return _buildingId; }
            set
            {
                _buildingId = value;
            }
        }
        
        public int? CharacterId
        {
            get { return _characterId; }
            set
            {
                _characterId = value;
            }
        }
        
        public int? SceneId
        {
            get { return _sceneId; }
            set
            {
                _sceneId = value;
            }
        }
        
        public int? ItemId
        {
            get { return _itemId; }
            set
            {
                _itemId = value;
            }
        }
        
        public int? ComboId
        {
            get { return _comboId; }
            set
            {
                _comboId = value;
            }
        }
        
        public int? Count
        {
            get { return _count; }
            set
            {
                _count = value;
            }
        }
        
        public DateTime Created
        {
            get { return _created; }
            set
            {
                _created = value;
            }
        }
        
        public DateTime Modified
        {
            get { return _modified; }
            set
            {
                _modified = value;
            }
        }
        
        public mission_prerequisites_and_or_type AndOrType
        {
            get { return _andOrType; }
            set
            {
                _andOrType = value;
            }
        }

        public override bool Equals (object obj)
        {
            if (obj == null)
                return false;
            if (object.ReferenceEquals(this, obj))
                return true;
            // Exact type comparison means a subclass instance never equals a base instance, even
            // when every field matches.
            if (obj.GetType() != typeof(global::TallaZa.Data.MissionPrerequisite))
                return false;
            var rhs = (global::TallaZa.Data.MissionPrerequisite)obj;
            // Each nullable pair must match in both presence and value, so null and 0 differ. Two
            // rows with every optional column null and the same other fields are equal, including
            // two rows that have no id yet.
            return 
                (_id == rhs._id) && (_id.HasValue == rhs._id.HasValue) && 
                (_missionId == rhs._missionId) && 
                (_prerequisiteType == rhs._prerequisiteType) && 
                (_requiredMissionId == rhs._requiredMissionId) && (_requiredMissionId.HasValue == rhs._requiredMissionId.HasValue) && 
                (_activityId == rhs._activityId) && (_activityId.HasValue == rhs._activityId.HasValue) && 
                (_objectType == rhs._objectType) && (_objectType.HasValue == rhs._objectType.HasValue) && 
                (_objectStateId == rhs._objectStateId) && (_objectStateId.HasValue == rhs._objectStateId.HasValue) && 
                (_buildingId == rhs._buildingId) && (_buildingId.HasValue == rhs._buildingId.HasValue) && 
                (_characterId == rhs._characterId) && (_characterId.HasValue == rhs._characterId.HasValue) && 
                (_sceneId == rhs._sceneId) && (_sceneId.HasValue == rhs._sceneId.HasValue) && 
                (_itemId == rhs._itemId) && (_itemId.HasValue == rhs._itemId.HasValue) && 
                (_comboId == rhs._comboId) && (_comboId.HasValue == rhs._comboId.HasValue) && 
                (_count == rhs._count) && (_count.HasValue == rhs._count.HasValue) && 
                (_created == rhs._created) && 
                (_modified == rhs._modified) && 
                (_andOrType == rhs._andOrType) && 
                true;
        }
        
        public override int GetHashCode ()
        {
            unchecked
            {
                // XOR of all field hashes, in which a null nullable contributes 0, the same as an
                // int 0; so rows with ItemId null and ItemId 0 hash alike even though Equals
                // separates them. Every field is mutable, so changing one after the instance is
                // used as a hash key makes later lookups miss it.
                return 
                    _id.GetHashCode()^
                    _missionId.GetHashCode()^
                    _prerequisiteType.GetHashCode()^
                    _requiredMissionId.GetHashCode()^
                    _activityId.GetHashCode()^
                    _objectType.GetHashCode()^
                    _objectStateId.GetHashCode()^
                    _buildingId.GetHashCode()^
                    _characterId.GetHashCode()^
                    _sceneId.GetHashCode()^
                    _itemId.GetHashCode()^
                    _comboId.GetHashCode()^
                    _count.GetHashCode()^
                    _created.GetHashCode()^
                    _modified.GetHashCode()^
                    _andOrType.GetHashCode()^
                    0;
            }
        }
        
        public override string ToString ()
        {
            // Null optional fields print as empty text between their separators, and _andOrType
            // prints its enum name, or its number when the value has no named member.
            return string.Format("[MissionPrerequisite:  _id={0}, _missionId={1}, _prerequisiteType={2}, _requiredMissionId={3}, _activityId={4}, _objectType={5}, _objectStateId={6}, _buildingId={7}, _characterId={8}, _sceneId={9}, _itemId={10}, _comboId={11}, _count={12}, _created={13}, _modified={14}, _andOrType={15}]", _id, _missionId, _prerequisiteType, _requiredMissionId, _activityId, _objectType, _objectStateId, _buildingId, _characterId, _sceneId, _itemId, _comboId, _count, _created, _modified, _andOrType);
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class is mapping.")]
        private class MappedFieldAccessorProvider : global::TallaZa.Data.SQLite.IMappedFieldAccessorProvider
        {
            public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
            {
                // Dispatches on the mapped field name; each returned delegate casts its argument
                // to this class, so any other object type throws InvalidCastException when the
                // delegate runs.
                switch (propOrFieldInfo.Name)
                {
                    case "_id":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._id;
                        
                    case "_missionId":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._missionId;
                        
                    case "_prerequisiteType":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._prerequisiteType;
                        
                    case "_requiredMissionId":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._requiredMissionId;
                        
                    case "_activityId":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._activityId;
                        
                    case "_objectType":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._objectType;
                        
                    case "_objectStateId":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._objectStateId;
                        
                    case "_buildingId":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._buildingId;
                        
                    case "_characterId":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._characterId;
                        
                    case "_sceneId":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._sceneId;
                        
                    case "_itemId":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._itemId;
                        
                    case "_comboId":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._comboId;
                        
                    case "_count":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._count;
                        
                    case "_created":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._created;
                        
                    case "_modified":
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._modified;
                        
                    case "_andOrType":
                        // The getter boxes the value as the enum type, while the matching setter
                        // below expects a boxed int.
                        return obj => ((global::TallaZa.Data.MissionPrerequisite)obj)._andOrType;
                        
                    default:
                        // A name outside the sixteen mapped fields is refused here, rather than
                        // yielding a null delegate.
                        throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
                }
            }

            public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
            {
                switch (propOrFieldInfo.Name)
                {

                    case "_id":
                        // The id field is nullable, but the value is unboxed through int, so a
                        // null value throws here, while the optional columns below accept null
                        // through int?.
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._id = (int)val;
                    case "_missionId":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._missionId = (int)val;
                    case "_prerequisiteType":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._prerequisiteType = (int)val;
                    case "_requiredMissionId":
                        // Unboxing to int? accepts either null or a boxed int; a boxed value of
                        // another numeric type such as long still throws when the delegate runs.
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._requiredMissionId = (int?)val;
                    case "_activityId":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._activityId = (int?)val;
                    case "_objectType":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._objectType = (int?)val;
                    case "_objectStateId":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._objectStateId = (int?)val;
                    case "_buildingId":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._buildingId = (int?)val;
                    case "_characterId":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._characterId = (int?)val;
                    case "_sceneId":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._sceneId = (int?)val;
                    case "_itemId":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._itemId = (int?)val;
                    case "_comboId":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._comboId = (int?)val;
                    case "_count":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._count = (int?)val;
                    case "_created":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._created = (DateTime)val;
                    case "_modified":
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._modified = (DateTime)val;
                    case "_andOrType":
                        // Unboxes an int and casts it to the enum, so any integer is stored even
                        // when it has no named member; such a value then makes both flag
                        // properties false.
                        return (obj, val) => ((global::TallaZa.Data.MissionPrerequisite)obj)._andOrType = (mission_prerequisites_and_or_type)(int)val;

                    default:
                        // A name outside the sixteen mapped fields is refused here, rather than
                        // yielding a null delegate.
                        throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
                }
            }
        }

    }
}
