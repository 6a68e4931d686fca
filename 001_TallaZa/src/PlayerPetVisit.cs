/*
 * Holds one database-mapped pet visit. A player's pet visits another player's street between a
 * start and an end time, and it may then be lost at a further player's street until a lost end
 * time. Public setters raise PropertyChanged only when a value really changes. The nested accessor
 * provider reads and writes the raw fields by name and raises no notifications. Time checks
 * compare against LSDateTime.JapanNow. Members that look at the street, the player or the master
 * pet data read Context, so Context must be attached before they are used.
 */
using System.ComponentModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;

/// <summary>
/// MappedFieldAccessorProviderType points the mapper at the nested provider below, so column values
/// are read and written through its delegates rather than through the public properties.
/// </summary>
[Table("player_pet_visits", MappedFieldAccessorProviderType=typeof(PlayerPetVisit.MappedFieldAccessorProvider), OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false)]
public class PlayerPetVisit : IAssetBundleRequirer, INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext> {
	/// <summary>
	/// Stays null until an id is assigned. The Id getter throws while it is null, and IdAssigned
	/// reports whether it is set.
	/// </summary>
	[PrimaryKey, Column("id")]
	protected int? _id;

	[Column("player_id")]
	protected int _playerId;

	[Column("player_pet_id")]
	protected int _playerPetId;

	[Column("pet_id")]
	protected int _petId;

	[Column("pet_name")]
	protected string _petName;

	[Column("visit_destination_player_id")]
	protected int _visitDestinationPlayerId;

	[Column("start_datetime")]
	protected DateTime _startDatetime;

	[Column("end_datetime")]
	protected DateTime _endDatetime;

	/// <summary>
	/// Null while the pet has not been lost. AlreadyLost keys on this field, while IsLost and the
	/// lost timing key on _lostEndDatetime, so the two are expected to be set together.
	/// </summary>
	[Column("lost_destination_player_id")]
	protected int? _lostDestinationPlayerId;

	[Column("lost_end_datetime")]
	protected DateTime? _lostEndDatetime;

	[Column("status")]
	protected PlayerPetVisitStatus _status;

	/// <summary>
	/// Nullable in storage. The ReadStatus getter reads null as UNREAD.
	/// </summary>
	[Column("read_status")]
	protected PetVisitReadStatus? _readStatus;

	[Column("created")]
	protected DateTime? _created;

	[Column("modified")]
	protected DateTime? _modified;

	public PlayerPetVisit()
	{
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// For the owner's own pet, the gone-home check runs before the lost check. A lost pet whose
	/// lost end time has passed therefore reports MyPetHasGoneHome, not MyPetHasLost. An own pet
	/// that is neither home nor lost returns None without reaching the street check, because that
	/// check is in the else branch.
	/// </summary>
	public PetVisitNoticeType CurrentNoticeType {
    get {
			if (IsMyPetVisit) {
				if (GetHomeTimeIsOver || Status == PlayerPetVisitStatus.STATUS_GO_HOME) {
					return PetVisitNoticeType.MyPetHasGoneHome;
				}
				if (AlreadyLost) {
					return PetVisitNoticeType.MyPetHasLost;
				}
			} else if (IsInContextStreet()) {
				return PetVisitNoticeType.FriendPetHasVisitedToMyStreet;
			}
			return PetVisitNoticeType.None;
		}
  }

	/// <summary>
	/// Throws when CurrentNoticeType is None, so callers must first make sure a notice exists. A
	/// lost notice also counts as read when only the lost message was read. The other two notices
	/// need ALL_READ.
	/// </summary>
	public bool IsReadNotice {
		get {
			switch (CurrentNoticeType) {
				case PetVisitNoticeType.FriendPetHasVisitedToMyStreet:
				case PetVisitNoticeType.MyPetHasGoneHome:
					return ReadStatus == PetVisitReadStatus.ALL_READ;
				case PetVisitNoticeType.MyPetHasLost:
					return ReadStatus == PetVisitReadStatus.ALL_READ || ReadStatus == PetVisitReadStatus.LOST_MESSAGE_READ;
				default:
					throw new InvalidOperationException("There are no notices.");
			}
		}
	}

	/// <summary>
	/// The setter compares against the nullable field. Setting UNREAD while the field is null
	/// therefore stores an explicit UNREAD and raises ReadStatus, even though the getter returned
	/// UNREAD before.
	/// </summary>
	[ProtectFromCodeGenerator]
	public PetVisitReadStatus ReadStatus {
		get {
			return _readStatus ?? PetVisitReadStatus.UNREAD;
		}
		set {
			if (value != _readStatus) {
				_readStatus = value;
				OnPropertyChanged("ReadStatus");
			}
		}
	}

	/// <summary>
	/// Looks only at EndDatetime and ignores any lost end time. For example, it is true at or after
	/// the end time even while the pet is still lost.
	/// </summary>
	public bool ToReturnHome {
		get {
			DateTime now = LSDateTime.JapanNow;
			return now >= EndDatetime;
		}
	}

	/// <summary>
	/// The name comes from Context.PlayerPets by PlayerPetId, not from the stored PetName. Lost
	/// with a lost end time still ahead gives the lost message, flagged for background-only
	/// delivery. Every other case, including never lost, gives the go-home message.
	/// </summary>
	public string GetNotificationMessage(out bool notifyOnlyWhenAppIsBackground)
	{
		// Needs Context to be attached.
		string petName = Context.PlayerPets.GetPetName(PlayerPetId);
		Localization locale = Localization.instance;
		if (IsLost && !ToLostReturnHome) {
			notifyOnlyWhenAppIsBackground = true;
			return string.Format(locale.Get("Pet_Maigo_Message"), petName);
		} else {
			notifyOnlyWhenAppIsBackground = false;
			return string.Format(locale.Get("Pet_Go_Home_Message"), petName);
		}
	}

	public PetData MasterPet {
		get {
			return Context.PetData.Get(PetId);
		}
	}

	/// <summary>
	/// A lost end time, when present, replaces EndDatetime as the time the pet gets home.
	/// </summary>
	public DateTime GetHomeTime {
		get {
			if (LostEndDatetime.HasValue) {
				return LostEndDatetime.Value;
			} else {
				return EndDatetime;
			}
		}
	}

	/// <summary>
	/// Counts down to the lost end time when a lost destination is recorded, and otherwise to
	/// EndDatetime. The value goes negative once that time has passed. The int cast truncates
	/// toward zero, so 90.7 s becomes 90 and -0.5 s becomes 0.
	/// </summary>
	public int GetNotificationSeconds {
		get {
			if (AlreadyLost) {
				var remainTime = RemainTime(LostEndDatetime.Value);
				return (int) remainTime.TotalSeconds;
			} else {
				return (int) RemainTime(EndDatetime).TotalSeconds;
			}
		}
	}

	/// <summary>
	/// A visit that was never lost counts as already back.
	/// </summary>
	public bool ToLostReturnHome {
		get {
			if (!LostEndDatetime.HasValue) {
				return true;
			}
			DateTime now = LSDateTime.JapanNow;
			return now >= LostEndDatetime.Value;
		}
	}

    public bool AlreadyLost {
		get {
			if (LostDestinationPlayerId.HasValue) {
				return true;
			}
			return false;
		}
    }
	
	/// <summary>
	/// The window is inclusive at both ends, so at exactly StartDatetime or EndDatetime the visit
	/// is displayed.
	/// </summary>
	public bool IsVisitDisplayTime {
		get {
			DateTime now = LSDateTime.JapanNow;
			if (StartDatetime <= now && now <= EndDatetime) {
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// The lost window starts at EndDatetime, inclusive. At exactly EndDatetime both
	/// IsVisitDisplayTime and IsLostDisplayTime are true.
	/// </summary>
	public bool IsLostDisplayTime {
		get {
			if (LostEndDatetime.HasValue) {
				DateTime now = LSDateTime.JapanNow;
				if (EndDatetime <= now && now <= LostEndDatetime.Value) {
					return true;
				}
			}
			return false;
		}
	}

	public bool IsLost {
		get {
			if (LostEndDatetime.HasValue) {
				return true;
			}

			return false;
		}
	}

	public bool GetHomeTimeIsOver {
		get {
			DateTime now = LSDateTime.JapanNow;
			return now >= GetHomeTime ? true : false;
		}
	}

	/// <summary>
	/// When the context is a friend's street, no visit counts as the viewer's own, even if the
	/// player ids match.
	/// </summary>
	public bool IsMyPetVisit {
		get {
			return (this.Context is FriendStreetContext) ? false : this.IsOwnedByContextStreet;
		}
	}

	public bool IsOwnedByContextStreet {
        get {
			return Context.Player.Id == PlayerId;
		}
	}

	/// <summary>
	/// Positive before endTime and negative after it. For example, an end 30 minutes ahead gives
	/// 00:30:00.
	/// </summary>
	public TimeSpan RemainTime(DateTime endTime)
	{
		var now = LSDateTime.JapanNow;
		var rest = endTime - now;
		return rest;
	}

	#region IAssetBundleRequirer Members
	/// <summary>
	/// Returns an empty sequence when PetId has no master pet data, so callers can iterate without
	/// a null check.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements()
	{
		PetData masterPet = Context.PetData.Get(PetId);
		if (masterPet == null)
		{
			return Enumerable.Empty<AssetBundleData>();
		}
		return masterPet.GetAssetBundleRequirements();
	}
	#endregion

	public bool IsByPlayerPet(PlayerPet playerPet)
	{
		if (playerPet == null) {
			throw new ArgumentNullException("playerPet");
		}

		return PlayerPetId == playerPet.Id;
	}

	/// <summary>
	/// Both conditions must hold: the visit targets the context player, and the current time is
	/// inside the visit window.
	/// </summary>
	public bool IsVisitingInContextStreet()
	{
		if (VisitDestinationPlayerId != Context.Player.Id) {
			return false;
		}

		if (!IsVisitDisplayTime) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Mirrors the visit check for the lost phase. It matches on the lost destination player and on
	/// the lost display window.
	/// </summary>
	public bool IsNowLostInContextStreet()
	{
		if (LostDestinationPlayerId == null || LostDestinationPlayerId != Context.Player.Id) {
			return false;
		}

		if (!IsLostDisplayTime) {
			return false;
		}
			
		return true;
	}

	/// <summary>
	/// True during either phase, so a pet can count as in the street while visiting or while lost
	/// there.
	/// </summary>
	public bool IsInContextStreet()
	{
		return IsVisitingInContextStreet() || IsNowLostInContextStreet();
	}

	/// <summary>
	/// Copies every mapped value except the id and Context through the public setters. Only the
	/// values that differ raise PropertyChanged. Reading Id on either object throws if an id is
	/// unassigned.
	/// </summary>
	public void ReplaceBy(PlayerPetVisit replacement)
	{
		if (replacement.Id != Id) {
			throw new ArgumentException("can replace with only the one with same id", "replacement");
		}

		PlayerId = replacement.PlayerId;
		PlayerPetId = replacement.PlayerPetId;
		PetId = replacement.PetId;
		PetName = replacement.PetName;
		VisitDestinationPlayerId = replacement.VisitDestinationPlayerId;
		StartDatetime = replacement.StartDatetime;
		EndDatetime = replacement.EndDatetime;
		LostDestinationPlayerId = replacement.LostDestinationPlayerId;
		LostEndDatetime = replacement.LostEndDatetime;
		Status = replacement.Status;
		ReadStatus = replacement.ReadStatus;
		Created = replacement.Created;
		Modified = replacement.Modified;
	}

	public StreetContext Context { get; set; }

	/// <summary>
	/// The setter writes the field directly and raises no PropertyChanged.
	/// </summary>
	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			_id = value;
		}
	}

	public bool IdAssigned {
		get {
			return _id.HasValue;
		}
	}

	public int PlayerId {
		get {
			return _playerId;
		}
		set {
			if (value != _playerId) {
				_playerId = value;
				OnPropertyChanged("PlayerId");
			}
		}
	}

	public int PlayerPetId {
		get {
			return _playerPetId;
		}
		set {
			if (value != _playerPetId) {
				_playerPetId = value;
				OnPropertyChanged("PlayerPetId");
			}
		}
	}

	public int PetId {
		get {
			return _petId;
		}
		set {
			if (value != _petId) {
				_petId = value;
				OnPropertyChanged("PetId");
			}
		}
	}

	public string PetName {
		get {
			return _petName;
		}
		set {
			if (value != _petName) {
				_petName = value;
				OnPropertyChanged("PetName");
			}
		}
	}

	public int VisitDestinationPlayerId {
		get {
			return _visitDestinationPlayerId;
		}
		set {
			if (value != _visitDestinationPlayerId) {
				_visitDestinationPlayerId = value;
				OnPropertyChanged("VisitDestinationPlayerId");
			}
		}
	}

	public DateTime StartDatetime {
		get {
			return _startDatetime;
		}
		set {
			if (value != _startDatetime) {
				_startDatetime = value;
				OnPropertyChanged("StartDatetime");
			}
		}
	}

	public DateTime EndDatetime {
		get {
			return _endDatetime;
		}
		set {
			if (value != _endDatetime) {
				_endDatetime = value;
				OnPropertyChanged("EndDatetime");
			}
		}
	}

	public int? LostDestinationPlayerId {
		get {
			return _lostDestinationPlayerId;
		}
		set {
			if (value != _lostDestinationPlayerId) {
				_lostDestinationPlayerId = value;
				OnPropertyChanged("LostDestinationPlayerId");
			}
		}
	}

	public DateTime? LostEndDatetime {
		get {
			return _lostEndDatetime;
		}
		set {
			if (value != _lostEndDatetime) {
				_lostEndDatetime = value;
				OnPropertyChanged("LostEndDatetime");
			}
		}
	}

	public PlayerPetVisitStatus Status {
		get {
			return _status;
		}
		set {
			if (value != _status) {
				_status = value;
				OnPropertyChanged("Status");
			}
		}
	}

	public DateTime? Created {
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

	public DateTime? Modified {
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

	/// <summary>
	/// Reading throws when Context is not attached. Writing stores only the data's Id into PetId,
	/// so a later read returns whatever Context.PetData holds for that id.
	/// </summary>
	public PetData PetData {
		get {
			if (Context == null)
			{
				throw new InvalidOperationException("Context not yet attached.");
			}
			return Context.PetData.Get(PetId);
		}
		set {
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			PetId = value.Id;
		}
	}

	/// <summary>
	/// Raises the event only when there are subscribers.
	/// </summary>
	protected void OnPropertyChanged(string propName)
	{
		if (PropertyChanged != null) {
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}

	/// <summary>
	/// The exact type check means an instance of a derived type never equals a PlayerPetVisit. Raw
	/// fields are compared, so a null _readStatus and an explicit UNREAD are unequal even though
	/// ReadStatus reads the same for both. Context takes no part in equality.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null) {
			return false;
		}
		if (ReferenceEquals(this, obj)) {
			return true;
		}
        if (obj.GetType() != typeof (PlayerPetVisit)) {
			return false;
		}

		PlayerPetVisit other = (PlayerPetVisit) obj;
		return _id == other._id &&
			_playerId == other._playerId &&
			_playerPetId == other._playerPetId &&
			_petId == other._petId &&
			_petName == other._petName &&
			_visitDestinationPlayerId == other._visitDestinationPlayerId &&
			_startDatetime == other._startDatetime &&
			_endDatetime == other._endDatetime &&
			_lostDestinationPlayerId == other._lostDestinationPlayerId &&
			_lostEndDatetime == other._lostEndDatetime &&
			_status == other._status &&
            _readStatus == other._readStatus &&
			_created == other._created &&
			_modified == other._modified;
	}

	/// <summary>
	/// XORs the hash of each field that Equals compares, so equal objects hash alike. Values that
	/// cancel out can collide. For example, swapping the values of _playerId and _petId leaves the
	/// hash unchanged.
	/// </summary>
	public override int GetHashCode()
	{
		return
			_id.GetHashCode() ^
			_playerId.GetHashCode() ^
			_playerPetId.GetHashCode() ^
			_petId.GetHashCode() ^
			(_petName == null ? 0 : _petName.GetHashCode()) ^
			_visitDestinationPlayerId.GetHashCode() ^
			_startDatetime.GetHashCode() ^
			_endDatetime.GetHashCode() ^
			_lostDestinationPlayerId.GetHashCode() ^
			_lostEndDatetime.GetHashCode() ^
			_status.GetHashCode() ^
            _readStatus.GetHashCode() ^
			_created.GetHashCode() ^
			_modified.GetHashCode();
	}

	/// <summary>
	/// Prints the raw fields. A null _id or another null nullable field formats as empty text.
	/// </summary>
	public override string ToString()
	{
		return string.Format("[PlayerPetVisit:" +
			"  _id={0}, _playerId={1}, _playerPetId={2}, _petId={3}, _petName={4}, _visitDestinationPlayerId={5}, _startDatetime={6}, _endDatetime={7}, _lostDestinationPlayerId={8}, _lostEndDatetime={9}, _status={10}, _readStatus={11}, _created={12}, _modified={13}]",
			_id, _playerId, _playerPetId, _petId, _petName, _visitDestinationPlayerId, _startDatetime, _endDatetime, _lostDestinationPlayerId, _lostEndDatetime, _status, _readStatus, _created, _modified);
	}

	/// <summary>
	/// The mapper uses these delegates to move column values in and out by field name. Writes
	/// bypass the public setters and raise no PropertyChanged. Any name not listed throws
	/// NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {

		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			// Returns the boxed raw field, with nullable fields as null when unset, so the mapper
			// sees exactly what is stored.
			switch (propOrFieldInfo.Name) {
				case "_id":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._id; };
				case "_playerId":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._playerId; };
				case "_playerPetId":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._playerPetId; };
				case "_petId":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._petId; };
				case "_petName":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._petName; };
				case "_visitDestinationPlayerId":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._visitDestinationPlayerId; };
				case "_startDatetime":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._startDatetime; };
				case "_endDatetime":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._endDatetime; };
				case "_lostDestinationPlayerId":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._lostDestinationPlayerId; };
				case "_lostEndDatetime":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._lostEndDatetime; };
				case "_status":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._status; };
				case "_readStatus":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._readStatus; };
				case "_created":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._created; };
				case "_modified":
					return delegate (object obj) { return ((PlayerPetVisit) obj)._modified; };
			}
			throw new NotSupportedException("not supported field: "+ propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			// Each setter casts the boxed value to the field's exact type. The value supplied must
			// match, since unboxing does not convert between numeric types.
			switch (propOrFieldInfo.Name) {
				case "_id":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._id = (int) val; };
				case "_playerId":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._playerId = (int) val; };
				case "_playerPetId":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._playerPetId = (int) val; };
				case "_petId":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._petId = (int) val; };
				case "_petName":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._petName = (string) val; };
				case "_visitDestinationPlayerId":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._visitDestinationPlayerId = (int) val; };
				case "_startDatetime":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._startDatetime = (DateTime) val; };
				case "_endDatetime":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._endDatetime = (DateTime) val; };
				case "_lostDestinationPlayerId":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._lostDestinationPlayerId = (int?) val; };
				case "_lostEndDatetime":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._lostEndDatetime = (DateTime?) val; };
				case "_status":
					// The status is unboxed as int first and then converted to the enum, so it
					// must arrive as a boxed int, not as the enum type.
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._status = (PlayerPetVisitStatus) (int) val; };
				case "_readStatus":
					// The read status casts straight to the nullable enum, so a null value leaves
					// the field null, and ReadStatus then reads UNREAD.
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._readStatus = (PetVisitReadStatus?) val; };
				case "_created":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._created = (DateTime?) val; };
				case "_modified":
					return delegate (object obj, object val) { ((PlayerPetVisit) obj)._modified = (DateTime?) val; };
			}
			throw new NotSupportedException("not supported field: "+ propOrFieldInfo.Name);
		}
	}
}
