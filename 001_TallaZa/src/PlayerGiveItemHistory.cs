/*
 * Maps one row of player_give_item_history, holding a player id and an optional modified time, and
 * reports edits through INotifyPropertyChanged. PlayerId and Modified raise PropertyChanged only
 * when the new value differs; the Id setter and the mapper's field delegates write fields directly
 * and raise nothing. Context links the entity to a StreetContext instead of the GameContext the
 * other entities use.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using PlayerGiveItemHistoryEntitySet = TallaZa.Data.EntitySet<TallaZa.Data.StreetContext, PlayerGiveItemHistory>;

[Table("player_give_item_history", OptIn=true, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class PlayerGiveItemHistory : INotifyPropertyChanged, IIdAssignableEntity, IHasContext<StreetContext>
{
	[PrimaryKey, Column("id")]
	protected int? _id;
	[Column("player_id")]
	protected int _playerId;
	[Column("modified")]
	protected DateTime? _modified;

	public PlayerGiveItemHistory() {
	}	

	// Property change handling
	public event PropertyChangedEventHandler PropertyChanged;

	// Context information and housekeeping
	public StreetContext Context {get; set;}

	public virtual int Id {
		get {
			if( !_id.HasValue ){
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			// No change event here, unlike the other setters.
			_id = value;
		}
	}

	public bool IdAssigned { get { return _id.HasValue; } }

	// Persistent fields
	public int PlayerId {
		get {
			return _playerId;
		}
		set {
			// Assigning the current value raises no event.
			if (value != _playerId) {
				_playerId = value;
				OnPropertyChanged("PlayerId");
			}
		}
	}

	public DateTime? Modified {
		get {
			return _modified;
		}
		set {
			// Nullable comparison: null to null raises nothing, while null to a time or a time to
			// null does.
			if (value != _modified) {
				_modified = value;
				OnPropertyChanged("Modified");
			}
		}
	}

	// Property change raising
	protected void OnPropertyChanged(string propName) {
		// With no subscriber the event is skipped; otherwise handlers run synchronously inside the
		// setter.
		if( this.PropertyChanged != null ){
			this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}

	// Object, protocols
	public override bool Equals (object obj) {
		if(obj == null) return false;
		if(object.ReferenceEquals(this, obj)) return true;
		if(obj.GetType() != typeof(PlayerGiveItemHistory)) return false;

		PlayerGiveItemHistory other = (PlayerGiveItemHistory)obj;

		// The _id is compared too, so one stored row loaded twice is equal only while both copies
		// hold the same field values.
		return (
			_id == other._id &&
			_playerId == other._playerId &&
			_modified == other._modified &&
			true );
	}
		
	public override int GetHashCode () {
		return (
			_id.GetHashCode() ^
			_playerId.GetHashCode() ^
			_modified.GetHashCode() ^
			0 );
	}

	public override string ToString() {
		return string.Format( 
  			"[PlayerGiveItemHistory:  _id={0}, _playerId={1}, _modified={2}]", 
			_id,  _playerId, _modified);
	}
	
	// Field accessor provider
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_id": return obj => ((PlayerGiveItemHistory)obj)._id;
			case "_playerId": return obj => ((PlayerGiveItemHistory)obj)._playerId;
			case "_modified": return obj => ((PlayerGiveItemHistory)obj)._modified;
			default: throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}
		
		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			// Loading through these delegates sets fields without PropertyChanged, so subscribers
			// see only changes made through the properties afterwards.
			case "_id": return (obj, val) => ((PlayerGiveItemHistory)obj)._id = (int?)val;
			case "_playerId": return (obj, val) => ((PlayerGiveItemHistory)obj)._playerId = (int)val;
			case "_modified": return (obj, val) => ((PlayerGiveItemHistory)obj)._modified = (DateTime?)val;
			default: throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
