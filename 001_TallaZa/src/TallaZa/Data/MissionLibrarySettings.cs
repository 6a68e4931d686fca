
/*
 * Holds one row of the mission_library_settings table as a mutable object that pairs a story
 * ticket item id with a library building id, plus created and modified timestamps. The table
 * attribute and the per-field column attributes describe the mapping. The nested provider hands
 * out delegates that read and write the protected fields by name, bypassing the public properties.
 * The id stays null until it is assigned, and equality, hashing and text output are all computed
 * from the five mapped fields.
 */
using System;
using System.Linq.Expressions;

using TallaZa.Data;
using TallaZa.Data.SQLite;

namespace TallaZa.Data
{
    /// <summary>
    /// Binds the class to its table and names the nested provider type as the source of per-field
    /// accessors.
    /// </summary>
    [global::TallaZa.Data.TableAttribute("mission_library_settings", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MissionLibrarySettings.MappedFieldAccessorProvider))]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class was generated.")]
    public class MissionLibrarySettings :

        global::TallaZa.Data.IEntity,

        global::TallaZa.Data.IIdAssignableEntity

		,global::TallaZa.Data.IHasContext<global::TallaZa.Data.GameContext>
        
    {
        /// <summary>
        /// Nullable so that an instance with no id yet can be told apart from one whose id is 0; it
        /// is the only field marked as primary key.
        /// </summary>
        [global::TallaZa.Data.SQLite.PrimaryKeyAttribute()]
        [ColumnAttribute("id")]
        protected int? _id;
        
        [ColumnAttribute("story_ticket_item_id")]
        protected int _storyTicketItemId;
        
        [ColumnAttribute("library_building_id")]
        protected int _libraryBuildingId;
        
        [ColumnAttribute("created")]
        protected DateTime _created;
        
        [ColumnAttribute("modified")]
        protected DateTime _modified;
    
        /// <summary>
        /// Leaves every field at its default: id null (unassigned), both ints 0, and both
        /// timestamps DateTime.MinValue.
        /// </summary>
        public MissionLibrarySettings()
        {

        }
		        
        /// <summary>
        /// The context is not a mapped column and takes no part in Equals, GetHashCode or ToString.
        /// </summary>
        public global::TallaZa.Data.GameContext Context { get; set; }
        
        public virtual int Id
        {
            get 
            {
                // Reading Id before any assignment throws instead of returning 0, so code that may
                // hold a new instance should check IdAssigned first.
                if (!_id.HasValue)
                    throw new InvalidOperationException("Id not yet assigned.");
                return _id.Value;

            }
            set 
            { 
                // Any int assigned here makes IdAssigned true, and this property offers no way
                // back to the unassigned state.
                _id = value;
            }
        }
        
        public bool IdAssigned
        {
	        get { return _id.HasValue; }
        }
        
        public int StoryTicketItemId
        {
            get { return _storyTicketItemId; }
            set
            {
                _storyTicketItemId = value;
            }
        }
        
        public int LibraryBuildingId
        {
            get { return _libraryBuildingId; }
            set
            {
                _libraryBuildingId = value;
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
        
    
        public override bool Equals (object obj)
        {
            if (obj == null)
                return false;
            if (object.ReferenceEquals(this, obj))
                return true;
            // Exact type comparison means a subclass instance never equals a base instance, even
            // when every field matches.
            if (obj.GetType() != typeof(global::TallaZa.Data.MissionLibrarySettings))
                return false;
            var rhs = (global::TallaZa.Data.MissionLibrarySettings)obj;
            // Lifted == on the nullable id treats two nulls as equal, so two instances without ids
            // and with the same other fields compare equal.
            return 
                (_id == rhs._id) && (_id.HasValue == rhs._id.HasValue) && 
                (_storyTicketItemId == rhs._storyTicketItemId) && 
                (_libraryBuildingId == rhs._libraryBuildingId) && 
                (_created == rhs._created) && 
                (_modified == rhs._modified) && 
                true;
        }
        
        public override int GetHashCode ()
        {
            unchecked
            {
                // XOR of the field hashes, with a null id contributing 0; swapping values between
                // the two int columns (3 and 5 versus 5 and 3) gives the same hash. Every field is
                // mutable, so changing one after the instance is used as a hash key makes later
                // lookups miss it.
                return 
                    _id.GetHashCode()^
                    _storyTicketItemId.GetHashCode()^
                    _libraryBuildingId.GetHashCode()^
                    _created.GetHashCode()^
                    _modified.GetHashCode()^
                    0;
            }
        }
        
        public override string ToString ()
        {
            return string.Format("[MissionLibrarySettings:  _id={0}, _storyTicketItemId={1}, _libraryBuildingId={2}, _created={3}, _modified={4}]", _id, _storyTicketItemId, _libraryBuildingId, _created, _modified);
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
                        return obj => ((global::TallaZa.Data.MissionLibrarySettings)obj)._id;
                        
                    case "_storyTicketItemId":
                        return obj => ((global::TallaZa.Data.MissionLibrarySettings)obj)._storyTicketItemId;
                        
                    case "_libraryBuildingId":
                        return obj => ((global::TallaZa.Data.MissionLibrarySettings)obj)._libraryBuildingId;
                        
                    case "_created":
                        return obj => ((global::TallaZa.Data.MissionLibrarySettings)obj)._created;
                        
                    case "_modified":
                        return obj => ((global::TallaZa.Data.MissionLibrarySettings)obj)._modified;
                        
                    default:
                        // A name outside the five mapped fields is refused here, rather than
                        // yielding a null delegate.
                        throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
                }
            }

            public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
            {
                switch (propOrFieldInfo.Name)
                {

                    case "_id":
                        // The value is unboxed as int, so a null or a boxed value of another
                        // numeric type such as long throws when the delegate runs, not when it is
                        // fetched.
                        return (obj, val) => ((global::TallaZa.Data.MissionLibrarySettings)obj)._id = (int)val;
                    case "_storyTicketItemId":
                        return (obj, val) => ((global::TallaZa.Data.MissionLibrarySettings)obj)._storyTicketItemId = (int)val;
                    case "_libraryBuildingId":
                        return (obj, val) => ((global::TallaZa.Data.MissionLibrarySettings)obj)._libraryBuildingId = (int)val;
                    case "_created":
                        return (obj, val) => ((global::TallaZa.Data.MissionLibrarySettings)obj)._created = (DateTime)val;
                    case "_modified":
                        return (obj, val) => ((global::TallaZa.Data.MissionLibrarySettings)obj)._modified = (DateTime)val;

                    default:
                        throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
                }
            }
        }

    }
}
