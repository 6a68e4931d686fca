/*
 * Represents one row of the player_reservation_buildings table as an object that raises
 * PropertyChanged when one of its data properties changes. The id stays empty until the data layer
 * or caller assigns it. The two relation properties resolve foreign keys by looking them up
 * through the attached StreetContext, so Context must be set before reading them. The nested
 * provider gives the data layer delegates that read and write the column fields directly by field
 * name.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

// Table: player_reservation_buildings
[Table ("player_reservation_buildings", OptIn=true, CheckPrimaryKeyAttribute=true, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class PlayerReservationBuilding : INotifyPropertyChanged, IIdAssignableEntity, IHasContext<StreetContext>
{
	#region private fields
	
	[Column("id")] [PrimaryKey]
	protected int? _id;
		
	[Column("player_id")]
	protected int _playerId;
		
	[Column("player_building_id")]
	protected int _playerBuildingId;
		
	[Column("reservation_player_item_id")]
	protected int? _reservationPlayerItemId;
		
	[Column("modified")]
	protected DateTime? _modified;
		
	[Column("created")]
	protected DateTime? _created;
		
	#endregion
	
	#region public properties
	
	public StreetContext Context { get; set; }

	/// <summary>
	/// The getter throws until an id is assigned, so check IdAssigned first on unsaved entities;
	/// unlike the other setters, this one raises no PropertyChanged.
	/// </summary>
	public virtual int Id
	{
		get {
			if (!_id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");

			return _id.Value;
		}
		set {
			_id = value;
		}
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}
				
	public int PlayerId
	{
		get {
			return _playerId;
		}
		set {
			// Notifies only when the value actually differs, so assigning the current value again
			// raises no event.
			if (value != _playerId) {
				_playerId = value;
				OnPropertyChanged("PlayerId");
			}
		}
	}
				
	public int PlayerBuildingId
	{
		get {
			return _playerBuildingId;
		}
		set {
			if (value != _playerBuildingId) {
				_playerBuildingId = value;
				OnPropertyChanged("PlayerBuildingId");
			}
		}
	}
				
	public int? ReservationPlayerItemId
	{
		get {
			return _reservationPlayerItemId;
		}
		set {
			if (value != _reservationPlayerItemId) {
				_reservationPlayerItemId = value;
				OnPropertyChanged("ReservationPlayerItemId");
			}
		}
	}
				
	public DateTime? Modified
	{
		get {
			return _modified;
		}
		set {
			if (value != _modified) {
				_modified = value;
				OnPropertyChanged("Modified");
			}
		}
	}
				
	public DateTime? Created
	{
		get {
			return _created;
		}
		set {
			if (value != _created) {
				_created = value;
				OnPropertyChanged("Created");
			}
		}
	}
				
	#endregion
	
	#region relations
	/// <summary>
	/// Each read performs a fresh lookup by PlayerBuildingId in the context; the setter rejects
	/// null because the foreign key column is non-nullable, and reading value.Id throws if that
	/// building has no id yet.
	/// </summary>
	public PlayerBuilding PlayerBuilding {
		get {
			if (Context == null)
				throw new InvalidOperationException ("Context not yet attached.");
				
			return Context.PlayerBuildings.Get(PlayerBuildingId);
		}
		set {
			if (value == null)
				throw new ArgumentNullException("value");
			
			PlayerBuildingId = value.Id;
		}
	}

	public PlayerItem PlayerItem {
		get {
			if (Context == null)
				throw new InvalidOperationException ("Context not yet attached.");
			
			// The context check comes first, so with no context attached this throws even when the
			// foreign key is null; with a context, a null key returns null without a lookup.
			if (ReservationPlayerItemId == null)
				return null;
				
			return Context.PlayerItems.Get(ReservationPlayerItemId.Value);
		}
		set {
			// Null clears the optional foreign key instead of throwing, unlike the PlayerBuilding
			// setter.
			if (value == null)
				ReservationPlayerItemId = null;
			else
				ReservationPlayerItemId = value.Id;
		}
	}

	#endregion

	#region Events

	public event PropertyChangedEventHandler PropertyChanged;

	protected void OnPropertyChanged(string propName)
	{
		// Copying the delegate to a local first means a handler removed between the null check and
		// the call cannot cause a call on null.
		var evt = PropertyChanged;
		if (evt != null)
			evt(this, new PropertyChangedEventArgs(propName));
	}

	#endregion

	#region Object overrides

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		
		if (object.ReferenceEquals(this, obj))
			return true;
		
		// Exact type match, so an instance of a derived type never equals a
		// PlayerReservationBuilding.
		if (obj.GetType() != typeof(PlayerReservationBuilding))
			return false;
		
		var ent = (PlayerReservationBuilding)obj;
		// Compares every column, timestamps included, so the same id with a different Modified
		// value is unequal, while two unsaved entities with identical values are equal.
		return _id == ent._id && _playerId == ent._playerId && _playerBuildingId == ent._playerBuildingId && _reservationPlayerItemId == ent._reservationPlayerItemId && _modified == ent._modified && _created == ent._created;
	}
	
    public override int GetHashCode()
    {
      // A null nullable field hashes to 0. Because every field feeds the hash, it changes whenever
      // any field is set.
      return _id.GetHashCode() ^ _playerId.GetHashCode() ^ _playerBuildingId.GetHashCode() ^ _reservationPlayerItemId.GetHashCode() ^ _modified.GetHashCode() ^ _created.GetHashCode();
    }

    public override string ToString ()
    {
        return string.Format("[PlayerReservationBuilding:  _id={0}, _playerId={1}, _playerBuildingId={2}, _reservationPlayerItemId={3}, _modified={4}, _created={5}]", _id, _playerId, _playerBuildingId, _reservationPlayerItemId, _modified, _created);
    }
	#endregion

	/// <summary>
	/// The delegates bypass the properties, so loading through them raises no PropertyChanged and
	/// needs no Context; an unknown field name throws NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public System.Func<object,object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name) {
				case "_id": return obj => ((PlayerReservationBuilding)obj)._id;
				case "_playerId": return obj => ((PlayerReservationBuilding)obj)._playerId;
				case "_playerBuildingId": return obj => ((PlayerReservationBuilding)obj)._playerBuildingId;
				case "_reservationPlayerItemId": return obj => ((PlayerReservationBuilding)obj)._reservationPlayerItemId;
				case "_modified": return obj => ((PlayerReservationBuilding)obj)._modified;
				case "_created": return obj => ((PlayerReservationBuilding)obj)._created;
			}
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public System.Action<object,object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch(propOrFieldInfo.Name) {
				case "_id": return (obj,val) => ((PlayerReservationBuilding)obj)._id = (int)val;
				case "_playerId": return (obj,val) => ((PlayerReservationBuilding)obj)._playerId = (int)val;
				case "_playerBuildingId": return (obj,val) => ((PlayerReservationBuilding)obj)._playerBuildingId = (int)val;
				case "_reservationPlayerItemId": return (obj,val) => ((PlayerReservationBuilding)obj)._reservationPlayerItemId = (int?)val;
				case "_modified": return (obj,val) => ((PlayerReservationBuilding)obj)._modified = (DateTime?)val;
				case "_created": return (obj,val) => ((PlayerReservationBuilding)obj)._created = (DateTime?)val;
			}
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
