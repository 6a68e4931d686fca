/*
 * Holds one row of player_total_sent_invitations: a player id, an invitation event series id, an
 * invitation count and created and modified times, keyed by a nullable id that stays unset until
 * assigned. The public properties raise PropertyChanged only when a value actually changes. The
 * nested accessor provider hands the data layer get and set delegates that read and write the
 * backing fields directly, so those writes raise no notifications. Reading InvitationEvent
 * resolves the stored series id through an attached StreetContext, so Context must be set first.
 * Equality, hashing and ToString all work over the same six fields.
 */
using System;
using TallaZa.Data;
using System.ComponentModel;
using TallaZa.Data.SQLite;

/// <summary>
/// The attribute names the table and points to the nested MappedFieldAccessorProvider as the
/// accessor source; the Column attributes below tie each backing field to its column name.
/// </summary>
[TallaZa.Data.TableAttribute("player_total_sent_invitations", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(PlayerTotalSentInvitation.MappedFieldAccessorProvider))]public class PlayerTotalSentInvitation
  : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
  /// <summary>
  /// Nullable so an instance can exist before it has an id; null means not yet assigned, and the
  /// getter and setter delegates for this column read and write this field.
  /// </summary>
  [Column("id"), PrimaryKey]protected int? _id;

  [Column("player_id")]protected int _playerId;

  [Column("invitation_event_series_id")]protected int _invitationEventSeriesId;

  [Column("invitation_count")]protected int _invitationCount;

  [Column("modified")]protected DateTime _modified;

  [Column("created")]protected DateTime _created;

  #region INotifyPropertyChanged implementation

  public event PropertyChangedEventHandler PropertyChanged;

  #endregion

  #region IHasContext implementation

  public StreetContext Context { get; set; }

  #endregion

  #region IIdAssignableEntity implementation

  /// <summary>
  /// Reading Id before one is assigned throws, so callers that may hold an unsaved instance should
  /// test IdAssigned first.
  /// </summary>
  public virtual int Id {
    get {
      if (!_id.HasValue)
        throw new InvalidOperationException ("Id not yet assigned.");
      return _id.Value ;
    }

    // Unlike the other setters, this one always stores the value and raises no PropertyChanged
    // event.
    set {
      _id = value;
    }
  }

  public bool IdAssigned {
    get { return _id != null; }
  }

  #endregion

  #region properties

  public int PlayerId {
    get { return _playerId; }
    // Each setter stores the value and notifies only when it differs, so assigning 4 to a count
    // that is already 4 raises nothing.
    set {
      if (value != _playerId) {
        _playerId = value;
        OnPropertyChanged("PlayerId");
      }
    }
  }

  public int InvitationEventSeriesId {
    get { return _invitationEventSeriesId; }
    set {
      if (value != _invitationEventSeriesId) {
        _invitationEventSeriesId = value;
        OnPropertyChanged("InvitationEventSeriesId");
      }
    }
  }

  public int InvitationCount {
    get { return _invitationCount; }
    set {
      if (value != _invitationCount) {
        _invitationCount = value;
        OnPropertyChanged("InvitationCount");
      }
    }
  }

  public DateTime Modified {
    get { return _modified; }
    set {
      if (value != _modified) {
        _modified = value;
        OnPropertyChanged("Modified");
      }
    }
  }

  public DateTime Created {
    get { return _created; }
    set {
      if (value != _created) {
        _created = value;
        OnPropertyChanged("Created");
      }
    }
  }

  #endregion

  /// <summary>
  /// Looks the event up by InvitationEventSeriesId in the attached context; without a context it
  /// throws instead of returning null.
  /// </summary>
  public InvitationEvent InvitationEvent {
    get {
      if (Context == null)
        throw new InvalidOperationException("Context not yet attached.");

      return Context.InvitationEvents.Get(this.InvitationEventSeriesId);
    }

    // Stores only the event's Id, through the InvitationEventSeriesId setter, so any change
    // notification names InvitationEventSeriesId rather than InvitationEvent; no context is needed
    // here.
    set {
      if (value == null)
        throw new ArgumentNullException("value");

      this.InvitationEventSeriesId = value.Id;
    }
  }

  protected void OnPropertyChanged(string propName)
  {
    // Copying the delegate first means a handler removed between the null check and the call
    // cannot leave a null to invoke.
    var handler = PropertyChanged;
    if (handler != null)
      handler(this, new PropertyChangedEventArgs(propName));
  }

  #region Object's inherits

  public override bool  Equals (object obj)
  {
    if (obj == null)
      return false;
    
    if (object.ReferenceEquals(this, obj))
      return true;
    
    // Requires the exact type, so an instance of a subclass never equals a
    // PlayerTotalSentInvitation.
    if (obj.GetType () != typeof(PlayerTotalSentInvitation))
      return false;

    PlayerTotalSentInvitation rhs = (PlayerTotalSentInvitation)obj;
    // Lifted int? comparison treats two null ids as equal, so two unsaved instances with the same
    // other fields are equal.
    return 
      _id == rhs._id &&
         _playerId == rhs._playerId &&
         _invitationEventSeriesId == rhs._invitationEventSeriesId &&
         _invitationCount == rhs._invitationCount &&
         _modified == rhs._modified &&
         _created == rhs._created;


  }

  public override int GetHashCode ()
  {
    // XOR of all field hashes; a null id hashes to 0. Since the hash follows every mutable field,
    // an instance inside a hash-based collection must not be changed while stored. Swapped values
    // collide: player 3 with series 5 hashes like player 5 with series 3.
    return 
         _id.GetHashCode () ^
         _playerId.GetHashCode () ^
         _invitationEventSeriesId.GetHashCode () ^
         _invitationCount.GetHashCode () ^
         _modified.GetHashCode () ^
         _created.GetHashCode ();

  }

  public override string ToString ()
  {
    // An unassigned id formats as an empty string after "_id=".
    return string.Format( 
                         "[PlayerTotalSentInvitation:  _id={0}, _playerId={1}, _invitationEventSeriesId={2}, _invitationCount={3}, _modified={4}, _created={5}]",
                         _id, _playerId, _invitationEventSeriesId, _invitationCount, _modified, _created);
  }

  #endregion

  /// <summary>
  /// Maps a field name to a numbered getter or setter delegate; the numbers in both maps must match
  /// the delegate suffixes below.
  /// </summary>
  private class MappedFieldAccessorProvider
    : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
  {
    static System.Collections.Generic.Dictionary<string, int> _getMap;
    public System.Func<object, object> GetGetFunc (TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
    {
      string name = propOrFieldInfo.Name;
      int index = 0;
      if (name != null) {
        // The name map is built once on first use and shared by every provider instance.
        if (_getMap == null) {
          var map = new System.Collections.Generic.Dictionary<string, int>(6);
          map.Add("_id", 1);
          map.Add("_playerId", 2);
          map.Add("_invitationEventSeriesId", 3);
          map.Add("_invitationCount", 4);
          map.Add("_modified", 5);
          map.Add("_created", 6);
          _getMap = map;
        }
        // An unknown name leaves index at 0, as does a null name, which skips the lookup; either
        // way the default case throws NotSupportedException.
        _getMap.TryGetValue(name, out index);
      }

      switch (index) {

      
        case 1: 
          return _accessFieldGet1;
      
        case 2: 
          return _accessFieldGet2;
      
        case 3: 
          return _accessFieldGet3;
      
        case 4: 
          return _accessFieldGet4;
      
        case 5: 
          return _accessFieldGet5;
      
        case 6: 
          return _accessFieldGet6;
      
        default:
          throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
      }
    }

    static System.Collections.Generic.Dictionary<string, int> _setMap;
    public System.Action<object, object> GetSetFunc (TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
    {
      string name = propOrFieldInfo.Name;
      int index = 0;
      if (name != null) {
        if (_setMap == null) {
          var map = new System.Collections.Generic.Dictionary<string, int>(6);
          map.Add("_id", 1);
          map.Add("_playerId", 2);
          map.Add("_invitationEventSeriesId", 3);
          map.Add("_invitationCount", 4);
          map.Add("_modified", 5);
          map.Add("_created", 6);
          _setMap = map;
        }
        _setMap.TryGetValue(name, out index);
      }

      switch (index) {

      
        case 1: 
          return _accessFieldSet1;
      
        case 2: 
          return _accessFieldSet2;
      
        case 3: 
          return _accessFieldSet3;
      
        case 4: 
          return _accessFieldSet4;
      
        case 5: 
          return _accessFieldSet5;
      
        case 6: 
          return _accessFieldSet6;
      
        default:
          throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
      }
    }

    /// <summary>
    /// Each getter boxes its field; the id getter yields null while no id is assigned.
    /// </summary>
    static System.Func<object, object> _accessFieldGet1 = obj => ((PlayerTotalSentInvitation)obj)._id;
    static System.Func<object, object> _accessFieldGet2 = obj => ((PlayerTotalSentInvitation)obj)._playerId;
    static System.Func<object, object> _accessFieldGet3 = obj => ((PlayerTotalSentInvitation)obj)._invitationEventSeriesId;
    static System.Func<object, object> _accessFieldGet4 = obj => ((PlayerTotalSentInvitation)obj)._invitationCount;
    static System.Func<object, object> _accessFieldGet5 = obj => ((PlayerTotalSentInvitation)obj)._modified;
    static System.Func<object, object> _accessFieldGet6 = obj => ((PlayerTotalSentInvitation)obj)._created;

    /// <summary>
    /// Each setter unboxes to the exact field type, so val must be a boxed int or DateTime; null or
    /// a boxed long throws. The writes bypass the properties and raise no PropertyChanged.
    /// </summary>
    static System.Action<object, object> _accessFieldSet1 = (obj, val) => ((PlayerTotalSentInvitation)obj)._id = (int)val;
    static System.Action<object, object> _accessFieldSet2 = (obj, val) => ((PlayerTotalSentInvitation)obj)._playerId = (int)val;
    static System.Action<object, object> _accessFieldSet3 = (obj, val) => ((PlayerTotalSentInvitation)obj)._invitationEventSeriesId = (int)val;
    static System.Action<object, object> _accessFieldSet4 = (obj, val) => ((PlayerTotalSentInvitation)obj)._invitationCount = (int)val;
    static System.Action<object, object> _accessFieldSet5 = (obj, val) => ((PlayerTotalSentInvitation)obj)._modified = (DateTime)val;
    static System.Action<object, object> _accessFieldSet6 = (obj, val) => ((PlayerTotalSentInvitation)obj)._created = (DateTime)val;
  }
}
