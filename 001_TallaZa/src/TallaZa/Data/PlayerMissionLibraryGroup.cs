/*
 * Maps one row of player_mission_library_groups, which links a player id to a mission library
 * group id. The row also holds a publish time, a disabled flag and created and modified stamps.
 * Each public property wraps a protected column field and raises PropertyChanged only when the new
 * value differs from the stored one. MissionLibraryGroup resolves the stored id to an entity
 * through the attached StreetContext. The nested accessor provider lets the mapper read and write
 * the fields without going through those setters. Equality and hashing cover every column,
 * including the id.
 */
using System;
using System.ComponentModel;
using TallaZa;
using TallaZa.Data;
using TallaZa.Data.SQLite;

namespace TallaZa.Data
{
	[Table("player_mission_library_groups", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(PlayerMissionLibraryGroup.MappedFieldAccessorProvider))]
	public class PlayerMissionLibraryGroup : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
	{
		/// <summary>
		/// Stays null until an id is assigned; the Id getter throws while it is null, so check
		/// IdAssigned first.
		/// </summary>
		[Column("id"), PrimaryKey]
		protected int? _id;
		
		[Column("player_id")]
		protected int _playerId;
		
		[Column("mission_library_group_id")]
		protected int _missionLibraryGroupId;
		
		[Column("publish_datetime")]
		protected DateTime _publishDatetime;
		
		[Column("disabled")]
		protected bool _disabled;
		
		[Column("created")]
		protected DateTime _created;
		
		[Column("modified")]
		protected DateTime _modified;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		public PlayerMissionLibraryGroup () {}
	    
	    public StreetContext Context
	    {
	        get; set;
	    }
		
		public virtual int Id
		{
			get
			{
				if (!_id.HasValue)
					throw new InvalidOperationException("Id not yet assigned.");
				return _id.Value;
			}
			set { _id = value; }
		}
	
		public bool IdAssigned
		{
			get { return _id.HasValue; }
		}
			
		public int PlayerId {
			get {
				return _playerId;
			}
			set {
				if( value != _playerId)
				{
					_playerId = value;
					OnPropertyChanged("PlayerId");
				}
			}
		}		
		
		public int MissionLibraryGroupId {
			get {
				return _missionLibraryGroupId;
			}
			set {
				if( value != _missionLibraryGroupId)
				{
					_missionLibraryGroupId = value;
					OnPropertyChanged("MissionLibraryGroupId");
				}
			}
		}		
		
		public DateTime PublishDatetime {
			get {
				return _publishDatetime;
			}
			set {
				// DateTime equality compares ticks only. A value with the same ticks but a
				// different Kind therefore counts as unchanged here, raises no event, and also
				// compares equal in Equals.
				if( value != _publishDatetime)
				{
					_publishDatetime = value;
					OnPropertyChanged("PublishDatetime");
				}
			}
		}		
		
		public bool Disabled {
			get {
				return _disabled;
			}
			set {
				if( value != _disabled)
				{
					_disabled = value;
					OnPropertyChanged("Disabled");
				}
			}
		}		
		
		public DateTime Created {
			get {
				return _created;
			}
			set {
				if( value != _created)
				{
					_created = value;
					OnPropertyChanged("Created");
				}
			}
		}		
		
		public DateTime Modified {
			get {
				return _modified;
			}
			set {
				if( value != _modified)
				{
					_modified = value;
					OnPropertyChanged("Modified");
				}
			}
		}		

		public  MissionLibraryGroup MissionLibraryGroup
		{
			// Looks the group up by id on every read rather than caching it. Without a Context it
			// throws InvalidOperationException before any lookup happens.
			get { if (Context == null) throw new InvalidOperationException("Context not yet attached."); return Context.MissionLibraryGroups.Get(this.MissionLibraryGroupId); }
			// Only the group's id is kept, and it is set through MissionLibraryGroupId, so the
			// PropertyChanged event names that property. Setting needs no Context, but a null
			// group is rejected.
			set { if (value == null) throw new ArgumentNullException("value"); this.MissionLibraryGroupId = value.Id; }
		}
		
		protected void OnPropertyChanged(string propName) {
			var handler = PropertyChanged;
			if (handler != null)
				handler( this, new PropertyChangedEventArgs(propName) );
		}

		public override bool Equals (object obj)
		{
			if(obj == null) return false;
			if(object.ReferenceEquals(this, obj)) return true;
			// The exact type must match, so an instance of a derived class is never equal to this
			// one.
			if(obj.GetType() != typeof(PlayerMissionLibraryGroup)) return false;
			
			var other = (PlayerMissionLibraryGroup)obj;
			// Every column takes part, so two rows that have no id yet and identical other fields
			// compare equal.
			return
				_id == other._id &&
				_playerId == other._playerId &&
				_missionLibraryGroupId == other._missionLibraryGroupId &&
				_publishDatetime == other._publishDatetime &&
				_disabled == other._disabled &&
				_created == other._created &&
				_modified == other._modified;
		}

		public override int GetHashCode ()
		{
			// The field hashes are combined with XOR, and an int hashes to its own value. For
			// example, _playerId 5 and _missionLibraryGroupId 5 cancel to 0. A null _id and the
			// trailing 0 both leave the result unchanged.
			return
				_id.GetHashCode() ^
				_playerId.GetHashCode() ^
				_missionLibraryGroupId.GetHashCode() ^
				_publishDatetime.GetHashCode() ^
				_disabled.GetHashCode() ^
				_created.GetHashCode() ^
				_modified.GetHashCode() ^
				0;
		}
		
		public override string ToString ()
		{
			// A null _id formats as empty text in this output.
			return string.Format ("[PlayerMissionLibraryGroup:  _id={0}, _playerId={1}, _missionLibraryGroupId={2}, _publishDatetime={3}, _disabled={4}, _created={5}, _modified={6}]", _id, _playerId, _missionLibraryGroupId, _publishDatetime, _disabled, _created, _modified);
		}

		class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
		{
			public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
			{
				switch (propOrFieldInfo.Name)
				{
					// Getters return the raw fields, so a missing id reaches the mapper as null
					// instead of throwing through Id.
					case "_id": return (obj) => ((PlayerMissionLibraryGroup)obj)._id;
					case "_playerId": return (obj) => ((PlayerMissionLibraryGroup)obj)._playerId;
					case "_missionLibraryGroupId": return (obj) => ((PlayerMissionLibraryGroup)obj)._missionLibraryGroupId;
					case "_publishDatetime": return (obj) => ((PlayerMissionLibraryGroup)obj)._publishDatetime;
					case "_disabled": return (obj) => ((PlayerMissionLibraryGroup)obj)._disabled;
					case "_created": return (obj) => ((PlayerMissionLibraryGroup)obj)._created;
					case "_modified": return (obj) => ((PlayerMissionLibraryGroup)obj)._modified;
					default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
				}
			}

			public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
			{
				switch (propOrFieldInfo.Name)
				{
					// Setters write the fields directly and raise no PropertyChanged. Each val
					// must unbox to the exact field type, so a null or a boxed value of another
					// type throws.
					case "_id": return (obj, val) => ((PlayerMissionLibraryGroup)obj)._id = (int)val;
					case "_playerId": return (obj, val) => ((PlayerMissionLibraryGroup)obj)._playerId = (int)val;
					case "_missionLibraryGroupId": return (obj, val) => ((PlayerMissionLibraryGroup)obj)._missionLibraryGroupId = (int)val;
					case "_publishDatetime": return (obj, val) => ((PlayerMissionLibraryGroup)obj)._publishDatetime = (DateTime)val;
					case "_disabled": return (obj, val) => ((PlayerMissionLibraryGroup)obj)._disabled = (bool)val;
					case "_created": return (obj, val) => ((PlayerMissionLibraryGroup)obj)._created = (DateTime)val;
					case "_modified": return (obj, val) => ((PlayerMissionLibraryGroup)obj)._modified = (DateTime)val;
					default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
				}
			}
		}
	}
}
