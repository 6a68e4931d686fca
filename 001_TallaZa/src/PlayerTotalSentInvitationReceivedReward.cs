/*
 * Holds one row of player_total_sent_invitation_received_rewards, pairing a player id with an
 * invitation event id plus created and modified times, under a nullable id. Property setters
 * notify only on real changes. Through its nested provider, the data layer reads and writes the
 * backing fields by name, skipping those notifications. The InvitationEvent property needs an
 * attached StreetContext to resolve the stored event id. Equals, GetHashCode and ToString cover
 * the same five fields.
 */
using System;
using TallaZa.Data;
using System.Collections.Generic;
using System.ComponentModel;
using TallaZa.Data.SQLite;

/// <summary>
/// The table attribute links this class to its nested MappedFieldAccessorProvider; each Column
/// attribute gives the column a backing field maps to, with id as primary key.
/// </summary>
[TallaZa.Data.TableAttribute("player_total_sent_invitation_received_rewards", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(PlayerTotalSentInvitationReceivedReward.MappedFieldAccessorProvider))]public class PlayerTotalSentInvitationReceivedReward
  : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
  /// <summary>
  /// Null until an id is assigned, either through the Id setter or through the setter delegate for
  /// this column.
  /// </summary>
  [Column("id"), PrimaryKey]protected int? _id;

  [Column("player_id")]protected int _playerId;

  [Column("invitation_event_id")]protected int _invitationEventId;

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
  /// Throws rather than returning a default while no id is set; IdAssigned reports which case
  /// applies.
  /// </summary>
  public virtual int Id {
    get {
      if (!_id.HasValue)
        throw new InvalidOperationException ("Id not yet assigned.");
      return _id.Value ;
    }

    // Stores without comparing and without raising PropertyChanged.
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
    // Setting the same value again is a no-op with no event; the other setters behave the same
    // way.
    set {
      if (value != _playerId) {
        _playerId = value;
        OnPropertyChanged("PlayerId");
      }
    }
  }

  public int InvitationEventId {
    get { return _invitationEventId; }
    set {
      if (value != _invitationEventId) {
        _invitationEventId = value;
        OnPropertyChanged("InvitationEventId");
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
  /// Resolves InvitationEventId through Context.InvitationEvents, so reading it fails until a
  /// context is attached.
  /// </summary>
  public InvitationEvent InvitationEvent {
    get {
      if (Context == null)
        throw new InvalidOperationException("Context not yet attached.");

      return Context.InvitationEvents.Get(this.InvitationEventId);
    }

    // A null event throws; otherwise only its Id is kept, and the change is reported as
    // InvitationEventId.
    set {
      if (value == null)
        throw new ArgumentNullException("value");

      this.InvitationEventId = value.Id;
    }
  }

  protected void OnPropertyChanged(string propName)
  {
    // The local copy keeps the null check and the invocation on the same delegate even if
    // subscribers change in between.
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
    
    // A subclass instance is never equal, even with matching fields.
    if (obj.GetType () != typeof(PlayerTotalSentInvitationReceivedReward))
      return false;

    PlayerTotalSentInvitationReceivedReward rhs = (PlayerTotalSentInvitationReceivedReward)obj;
    // Two instances whose ids are both null compare equal when the remaining four fields match.
    return 
      _id == rhs._id &&
         _playerId == rhs._playerId &&
         _invitationEventId == rhs._invitationEventId &&
         _modified == rhs._modified &&
         _created == rhs._created;


  }

  public override int GetHashCode ()
  {
    // Combines the five field hashes by XOR, with a null id contributing 0. Equal objects
    // therefore hash alike, but player 2 with event 7 hashes the same as player 7 with event 2.
    return 
         _id.GetHashCode () ^
         _playerId.GetHashCode () ^
         _invitationEventId.GetHashCode () ^
         _modified.GetHashCode () ^
         _created.GetHashCode ();

  }

  public override string ToString ()
  {
    // A null id prints as nothing after "_id=".
    return string.Format( 
                         "[PlayerTotalSentInvitationReceivedReward:  _id={0}, _playerId={1}, _invitationEventId={2}, _modified={3}, _created={4}]",
                         _id, _playerId, _invitationEventId, _modified, _created);
  }

  #endregion

  /// <summary>
  /// Provides per-field delegates looked up by exact field name, so renaming a backing field means
  /// updating both maps.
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
        // Built lazily on the first call and then reused.
        if (_getMap == null) {
          var map = new System.Collections.Generic.Dictionary<string, int>(5);
          map.Add("_id", 1);
          map.Add("_playerId", 2);
          map.Add("_invitationEventId", 3);
          map.Add("_modified", 4);
          map.Add("_created", 5);
          _getMap = map;
        }
        // TryGetValue sets index to 0 on a miss, routing unknown names to the throwing default.
        _getMap.TryGetValue(name, out index);
      }

      // Cases 1 to 5 follow the map order, and each returns the delegate with the same suffix.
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
          var map = new System.Collections.Generic.Dictionary<string, int>(5);
          map.Add("_id", 1);
          map.Add("_playerId", 2);
          map.Add("_invitationEventId", 3);
          map.Add("_modified", 4);
          map.Add("_created", 5);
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
      
        default:
          throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
      }
    }

    /// <summary>
    /// The delegates box the field values; the id getter returns null for an unassigned id.
    /// </summary>
    static System.Func<object, object> _accessFieldGet1 = obj => ((PlayerTotalSentInvitationReceivedReward)obj)._id;
    static System.Func<object, object> _accessFieldGet2 = obj => ((PlayerTotalSentInvitationReceivedReward)obj)._playerId;
    static System.Func<object, object> _accessFieldGet3 = obj => ((PlayerTotalSentInvitationReceivedReward)obj)._invitationEventId;
    static System.Func<object, object> _accessFieldGet4 = obj => ((PlayerTotalSentInvitationReceivedReward)obj)._modified;
    static System.Func<object, object> _accessFieldGet5 = obj => ((PlayerTotalSentInvitationReceivedReward)obj)._created;

    /// <summary>
    /// A null val, or a value not boxed as exactly int or DateTime, throws on unboxing. These
    /// writes change the fields directly, with no change events.
    /// </summary>
    static System.Action<object, object> _accessFieldSet1 = (obj, val) => ((PlayerTotalSentInvitationReceivedReward)obj)._id = (int)val;
    static System.Action<object, object> _accessFieldSet2 = (obj, val) => ((PlayerTotalSentInvitationReceivedReward)obj)._playerId = (int)val;
    static System.Action<object, object> _accessFieldSet3 = (obj, val) => ((PlayerTotalSentInvitationReceivedReward)obj)._invitationEventId = (int)val;
    static System.Action<object, object> _accessFieldSet4 = (obj, val) => ((PlayerTotalSentInvitationReceivedReward)obj)._modified = (DateTime)val;
    static System.Action<object, object> _accessFieldSet5 = (obj, val) => ((PlayerTotalSentInvitationReceivedReward)obj)._created = (DateTime)val;
  }
}
