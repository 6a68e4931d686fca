/*
 * Holds one player's progress on one mission, stored as a row of the player_missions table:
 * status, start time, continuation data and completion time. Most derived values fetch the Mission
 * through the attached StreetContext, so Context must be set before they are read. Status changes
 * raise PropertyChanged for Status and LanguageActivityStatusPair, then fire OnStatusChanged.
 * Time-limit checks combine the mission's deadline hours, its end datetime and any continuation
 * extension. A nested accessor provider gives the mapper delegates that read and write the column
 * fields directly, so loading a row goes around the setters and raises no events.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;

using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TallaZa.CodeGenerator;

/// <summary>
/// The mapper is pointed at the nested MappedFieldAccessorProvider for every field read and write.
/// </summary>
[Table("player_missions", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerMission.MappedFieldAccessorProvider))]
public class PlayerMission
		: INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<StreetContext>
{
	/// <summary>
	/// Stays null until an id is assigned; the Id getter throws while it is null, and IdAssigned
	/// reports whether it is set.
	/// </summary>
	[Column("id")]
	[PrimaryKey]
	protected int? _id;

	[Column("player_id")]
	protected int _playerId;

	[Column("mission_id")]
	protected int _missionId;

	/// <summary>
	/// The mapper fills this from a boxed int that it casts to the enum, so loading does not go
	/// through Status and fires no OnStatusChanged.
	/// </summary>
	[Column("status")]
	protected player_missions_status _status;

	/// <summary>
	/// A null here reads back from MissionStartDateTime as DateTime.MinValue, never as null.
	/// </summary>
	[Column("mission_start_datetime")]
	protected DateTime? _missionStartDatetime;

	[Column("created")]
	protected DateTime _created;

	[Column("modified")]
	protected DateTime _modified;

	/// <summary>
	/// Set together with the two fields below by ContinueMission; once the count is above zero,
	/// TimedOutAt uses this time plus the extended seconds.
	/// </summary>
	[Column("continued_datetime")]
	protected DateTime? _continuedDatetime;

	[Column("continued_count")]
	protected int _continuedCount;

	[Column("continue_extended_seconds")]
	protected int _continueExtendedSeconds;

	[Column("completed_datetime")]
	protected DateTime? _completedDatetime;

	/// <summary>
	/// Fires only from the Status setter, and only when the value actually changes.
	/// </summary>
	public event Action<PlayerMission, player_missions_status> OnStatusChanged;

	public event PropertyChangedEventHandler PropertyChanged;

	[ProtectFromCodeGenerator]
	public int MissionId
	{
		get { return this._missionId; }
		set
		{
			if (value != this._missionId)
			{
				this._missionId = value;
				OnPropertyChanged("MissionId");
				// GroupKey is read through Mission, which is looked up by MissionId, so it changes
				// whenever the id does.
				OnPropertyChanged("GroupKey");
			}
		}
	}

	[ProtectFromCodeGenerator] // Generatorの//protected enum型を防ぐためのコードです
	public player_missions_status Status
	{
		get { return this._status; }
		set
		{
			if (value != this._status)
			{
				this._status = value;
				OnPropertyChanged("Status");
				// LanguageActivityStatusPair contains Status, so its listeners must hear about the
				// change too.
				OnPropertyChanged("LanguageActivityStatusPair");

				if (OnStatusChanged != null)
					OnStatusChanged(this, value);
			}
		}
	}

	[ProtectFromCodeGenerator]
	public DateTime? MissionStartDateTime
	{
		// Callers such as TimedOutAt and HasDeadlineExpired call .Value on this, which works
		// because the getter substitutes MinValue; with no start and DeadlineHour 24 the limit is
		// MinValue plus 24 hours, which is already past.
		get { return this._missionStartDatetime ?? DateTime.MinValue; }
		set
		{
			if (value != this._missionStartDatetime)
			{
				this._missionStartDatetime = value;
				OnPropertyChanged("MissionStartDatetime");
			}
		}
	}

	public LSLanguageMask LanguageMask
	{
		get
		{
			var mission = Mission;
			if (mission == null)
			{
				// With no mission the mask is built from 0L.
				return new LSLanguageMask(0L);
			}

			return mission.LanguageMask;
		}
		set
		{
			// The mask always comes from the Mission, so it cannot be set here.
			throw new NotSupportedException();
		}
	}

	public bool IsActiveWithCurrentLanguage
	{
		get
		{
			// Falls back to an unknown-language value when no player is attached, so the check
			// still runs.
			var lang = Context.Player != null ? Context.Player.Language : new LSUserLanguage(LSUserLanguageCode.unknown);
			return IsActiveWithLanguage(lang);
		}
	}

	public PlayerMissionLanguageActivityStatusPair LanguageActivityStatusPair
	{
		get
		{
			// A new snapshot is built on each read, so it does not follow later changes.
			return new PlayerMissionLanguageActivityStatusPair
			{
				IsActiveWithCurrentLanguage = IsActiveWithCurrentLanguage,
				Status = Status
			};
		}
	}

	public MissionGroupKey GroupKey
	{
		get { return this.Mission == null ? default(MissionGroupKey) : this.Mission.GroupKey; }
	}

	public IEnumerable<PlayerActivity> Activities
	{
		get
		{
			// The query runs on each read, and it reads Id, which throws if no id has been
			// assigned yet.
			return this.Context.PlayerActivities.FindAllByPlayerMissionId(this.Id);
		}
	}

	public bool HasTimeLimit
	{
		get { return this.Mission == null ? false : this.Mission.HasTimeLimit; }
	}

	public bool IsTimedOut
	{
		// When TimedOutAt is DateTime.MaxValue, this is never true.
		get { return LSDateTime.JapanNow >= this.TimedOutAt; }
	}

	public DateTime TimedOutAt
	{
		get
		{
			// This is checked before the mission and status checks, so a continued mission always
			// times out at the continue time plus the extension: continued at 12:00:00 with 300
			// seconds gives 12:05:00.
			if (this.WasContinue)
			{
				// 遊んで再開したものはそこから参照
				return this.ContinuedDateTime.Value.AddSeconds(this.ContinueExtendedSeconds);
			}
			else if (this.Mission == null || this.Status != player_missions_status.Active)
			{
				// MaxValue means no timeout for a missing mission or any status other than Active.
				return DateTime.MaxValue;
			}

			var start = this.MissionStartDateTime.Value;
			var dead = this.Mission.DeadlineHour == null ? (DateTime?)null : start.AddHours(this.Mission.DeadlineHour.Value);
			// The end datetime is converted from local time so that it is on the same clock as
			// LSDateTime.JapanNow.
			var end = this.Mission.EndDatetime == null ? (DateTime?)null : LSDateTime.ConvertFromLocalToJapan(this.Mission.EndDatetime.Value);

			if (dead.HasValue && end.HasValue)
			{
				// The later limit wins: a start at 10:00 with DeadlineHour 48 gives 10:00 two days
				// on, and an end at 18:00 on the next day is earlier, so the deadline is returned.
				return dead.Value > end.Value ? dead.Value : end.Value;
			}
			else if (dead.HasValue)
			{
				return dead.Value;
			}
			else if (end.HasValue)
			{
				return end.Value;
			}

			return DateTime.MaxValue;
		}
	}

	public bool WithinActivablePeriod
	{
		get { return this.Mission == null ? false : this.Mission.WithinActivablePeriod; }
	}

	public bool HasDeadlineExpired
	{
		get
		{
			// Only the deadline hours count here; the end datetime and any continuation are
			// ignored, unlike TimedOutAt.
			if (this.Mission == null || this.Mission.DeadlineHour == null)
				return false;
			var start = this.MissionStartDateTime.Value;
			var limit = start.AddHours(this.Mission.DeadlineHour.Value);

			return LSDateTime.JapanNow > limit;
		}
	}

	public bool HasContinueTimeExpired
	{
		get
		{
			// A mission that was never continued has no continue limit to pass.
			if (this.ContinuedDateTime == null)
				return false;
			var limitDateTime = this.ContinuedDateTime.Value.AddSeconds(this.ContinueExtendedSeconds);

			return LSDateTime.JapanNow > limitDateTime;
		}
	}

	public bool WasContinue
	{
		get { return this.ContinuedCount > 0; }
	}

	public bool CanContinue
	{
		get
		{
			// Needs continues left and either no continue end or one not yet past;
			// ContinuableCount 3 with ContinuedCount 2 allows another continue, but 3 with 3 does
			// not.
			return null != this.Mission && this.Mission.ContinuableCount > this.ContinuedCount
				&& (this.Mission.ContinueEndDatetime == null || (this.Mission.ContinueEndDatetime.HasValue && this.Mission.ContinueEndDatetime.Value >= LSDateTime.JapanNow));
		}
	}

	public int RewardMarble
	{
		get
		{
			// Gives 0 when there is no mission, no reward, or a reward without the marble flag.
			return
				this.Mission == null || this.Mission.Reward == null ? 0
				: this.Mission.Reward.HasRewardMarble ? this.Mission.Reward.Marble.Value
				: 0;
		}
	}

	/// <summary>
	/// Mission throws while this is null, and most derived properties read Mission.
	/// </summary>
	public StreetContext Context { get; set; }

	public bool IsActiveWithLanguage(LSUserLanguage lang)
	{
		return this.Mission == null ? false : this.Mission.IsActiveWithLanguage(lang);
	}

	public bool IsCompleted(bool treatWaitingClosingAsCompleted = true)
	{
		// By default WaitingClosingStage counts as completed; pass false to count only Completed.
		if (treatWaitingClosingAsCompleted && this.Status == player_missions_status.WaitingClosingStage)
			return true;
		return this.Status == player_missions_status.Completed;
	}

	public bool IsAborted()
	{
		// Aborted covers both abort reasons that come before activation and those after; IsFailed
		// below leaves out the before-activation case.
		return this.Status == player_missions_status.Abort_PeriodOutAfterActivated
			|| this.Status == player_missions_status.Abort_PeriodOrTimeOutBeforeActivated
			|| this.Status == player_missions_status.Abort_TimedOut;
	}

	public bool IsFailed()
	{
		return
			this.Status == player_missions_status.Abort_PeriodOutAfterActivated
			|| this.Status == player_missions_status.Abort_TimedOut;
	}

	public bool IsAbortedTimeOut()
	{
		return this.Status == player_missions_status.Abort_TimedOut;
	}

	public bool IsActive()
	{
		return this.Status == player_missions_status.Active;
	}

	public Dictionary<Item, int> GetShortItemCounts(StreetContext street)
	{
		const int init = 0;
		// Shortfalls are summed per key under the given comparer: two goals short 3 and 2 of items
		// that the comparer treats as equal give 5.
		var result = (Dictionary<Item, int>)new Dictionary<Item, int>(new EntityIdEqualityComparer<Item>());

		if (this.Mission == null) return result;

		return this.Mission.MissionGoals.Aggregate(result, (dic, goal) =>
		{
			int count;
			var item = goal.GetShortItem(street, this, out count);
			// Goals with no shortfall return null and are skipped.
			if (item == null) return dic;

			if (!dic.ContainsKey(item))
				dic[item] = init;

			dic[item] += count;
			return dic;
		});
	}

	public Dictionary<Building, int> GetShortBuildingCounts(StreetContext street)
	{
		const int init = 0;
		var result = (Dictionary<Building, int>)new Dictionary<Building, int>(new EntityIdEqualityComparer<Building>());

		if (this.Mission == null) return result;

		return this.Mission.MissionGoals.Aggregate(result, (dic, goal) =>
		{
			int count;
			// Same summing as GetShortItemCounts, but for buildings.
			var item = goal.GetShortBuilding(street, this, out count);
			if (item == null) return dic;

			if (!dic.ContainsKey(item))
				dic[item] = init;

			dic[item] += count;
			return dic;
		});
	}

	public void OnGoal(Action<LSMarbleActionResult> callback = null)
	{
		var executor = new LSMissionGoalAction(this.Context.GameContext, this);
		var player = this.Context.Player;
		// Context.Player must be non-null; the payment is tagged with the MISSION place and this
		// mission's id, and the callback receives the result.
		player.AddMarble(executor, PaymentPlaceCode.MISSION, this.MissionId, callback);
	}

	public void MarkAsCompleted()
	{
		// Goes through the property so that change events and OnStatusChanged fire.
		Status = player_missions_status.Completed;
	}

	public bool CanStartNewMissionWithSameMaster()
	{
		// This requires Mission to resolve, because it is dereferenced without a check; a
		// non-regular mission that is completed (WaitingClosingStage included by default) or timed
		// out can never start again.
		if (this.Mission.MissionType != missions_mission_type.Regular)
		{
			if (this.IsCompleted())
			{
				return false;
			}

			if (this.IsAbortedTimeOut())
			{
				return false;
			}
		}

		// Candidate, waiting, active and waiting-to-continue states block a new start; every other
		// status allows one.
		switch (this.Status)
		{
		case player_missions_status.Candidate:
		case player_missions_status.Waiting:
		case player_missions_status.Active:
		case player_missions_status.WaitingContinue:
			return false;

		case player_missions_status.Completed:
		case player_missions_status.Abort_TimedOut:
		case player_missions_status.WaitingClosingStage:
		default:
			return true;
		}
	}

	/// <summary>
	/// ミッションを継続する
	/// </summary>
	public void ContinueMission()
	{
		if (this.Mission != null)
		{
			// The extension is copied from the mission when continuing, and the count and
			// timestamp are set; together they drive WasContinue, TimedOutAt and
			// HasContinueTimeExpired.
			this.ContinueExtendedSeconds = this.Mission.ContinueExtendSeconds;
			this.ContinuedCount++;
			this.ContinuedDateTime = LSDateTime.JapanNow;

			var leftIconManager = MissionManager.Instance.leftIconManager;
			if (leftIconManager != null)			
			{
				if (!leftIconManager.IsExist(this))
				{
					// Adds the left icon only if it is missing; NavigatorCharacterId.Value throws
					// if the id is null.
					MissionManager.Instance.leftIconManager.SetIcon((LeftIconType)Mission.NavigatorCharacterId.Value, this);
				}
			}

			// Status is set last, so OnStatusChanged listeners see the updated continuation
			// fields.
			this.Status = player_missions_status.Active;
		}
	}

	public virtual int Id
	{
		get
		{
			if (!this._id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");
			return this._id.Value;
		}
		set { this._id = value; }
	}

	public bool IdAssigned
	{
		get { return this._id.HasValue; }
	}

	public int PlayerId
	{
		get { return this._playerId; }
		set
		{
			if (value != this._playerId)
			{
				this._playerId = value;
				OnPropertyChanged("PlayerId");
			}
		}
	}

	public DateTime Created
	{
		get { return this._created; }
		set
		{
			if (value != this._created)
			{
				this._created = value;
				OnPropertyChanged("Created");
			}
		}
	}

	public DateTime Modified
	{
		get { return this._modified; }
		set
		{
			if (value != this._modified)
			{
				this._modified = value;
				OnPropertyChanged("Modified");
			}
		}
	}

	public DateTime? ContinuedDateTime
	{
		get { return this._continuedDatetime; }
		set
		{
			if (value != this._continuedDatetime)
			{
				this._continuedDatetime = value;
				OnPropertyChanged("ContinuedDateTime");
			}
		}
	}

	public int ContinuedCount
	{
		get { return this._continuedCount; }
		set
		{
			if (value != this._continuedCount)
			{
				this._continuedCount = value;
				OnPropertyChanged("ContinuedCount");
			}
		}
	}

	public int ContinueExtendedSeconds
	{
		get { return this._continueExtendedSeconds; }
		set
		{
			if (value != this._continueExtendedSeconds)
			{
				this._continueExtendedSeconds = value;
				OnPropertyChanged("ContinueExtendedSeconds");
			}
		}
	}

	public DateTime? CompletedDateTime
	{
		get { return this._completedDatetime; }
		set
		{
			if (value != this._completedDatetime)
			{
				this._completedDatetime = value;
				OnPropertyChanged("CompletedDateTime");
			}
		}
	}

	public Mission Mission
	{
		get
		{
			if (this.Context == null)
				throw new InvalidOperationException("Context not yet attached.");
			// The mission is looked up by id on every read and is not cached.
			return this.Context.Missions.Get(this.MissionId);
		}
		set
		{
			if (value == null)
				throw new ArgumentNullException("value");
			// Only the id is stored; the next read looks the mission up again through Context.
			this.MissionId = value.Id;
		}
	}

	protected void OnPropertyChanged(string propName)
	{
		if (PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		if (object.ReferenceEquals(this, obj))
			return true;
		// The exact type must match, so a subclass instance never equals a PlayerMission; all
		// eleven column fields are then compared.
		if (obj.GetType() != typeof(PlayerMission))
			return false;

		var other = (PlayerMission)obj;
		return this._id == other._id
			&& this._playerId == other._playerId
			&& this._missionId == other._missionId
			&& this._status == other._status
			&& this._missionStartDatetime == other._missionStartDatetime
			&& this._created == other._created
			&& this._modified == other._modified
			&& this._continuedDatetime == other._continuedDatetime
			&& this._continuedCount == other._continuedCount
			&& this._continueExtendedSeconds == other._continueExtendedSeconds
			&& this._completedDatetime == other._completedDatetime;
	}

	public override int GetHashCode()
	{
		// XOR of the same fields that Equals compares, so equal objects hash the same.
		return this._id.GetHashCode()
			^ this._playerId.GetHashCode()
			^ this._missionId.GetHashCode()
			^ this._status.GetHashCode()
			^ this._missionStartDatetime.GetHashCode()
			^ this._created.GetHashCode()
			^ this._modified.GetHashCode()
			^ this._continuedDatetime.GetHashCode()
			^ this._continuedCount.GetHashCode()
			^ this._continueExtendedSeconds.GetHashCode()
			^ this._completedDatetime.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format(
			"[PlayerMission:  _id={0}, _playerId={1}, _missionId={2}, _status={3}, _missionStartDatetime={4}, _created={5}, _modified={6}, _continuedDatetime={7}, _continuedCount={8}, _continueExtendedSeconds={9}, _completedDatetime={10}]",
			new object[]
			{
				this._id, this._playerId, this._missionId, this._status, this._missionStartDatetime,
				this._created, this._modified, this._continuedDatetime, this._continuedCount,
				this._continueExtendedSeconds, this._completedDatetime
			});
	}

	/// <summary>
	/// The mapper asks for a column by field name and gets a delegate that reads or writes that
	/// field directly; names that are not listed throw NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				return obj => ((PlayerMission)obj)._id;
			case "_playerId":
				return obj => ((PlayerMission)obj)._playerId;
			case "_missionId":
				return obj => ((PlayerMission)obj)._missionId;
			case "_status":
				return obj => ((PlayerMission)obj)._status;
			case "_missionStartDatetime":
				return obj => ((PlayerMission)obj)._missionStartDatetime;
			case "_created":
				return obj => ((PlayerMission)obj)._created;
			case "_modified":
				return obj => ((PlayerMission)obj)._modified;
			case "_continuedDatetime":
				return obj => ((PlayerMission)obj)._continuedDatetime;
			case "_continuedCount":
				return obj => ((PlayerMission)obj)._continuedCount;
			case "_continueExtendedSeconds":
				return obj => ((PlayerMission)obj)._continueExtendedSeconds;
			case "_completedDatetime":
				return obj => ((PlayerMission)obj)._completedDatetime;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id":
				// Unboxing with (int) requires the mapper to pass a boxed int; any other boxed
				// type throws InvalidCastException.
				return (obj, val) => ((PlayerMission)obj)._id = (int)val;
			case "_playerId":
				return (obj, val) => ((PlayerMission)obj)._playerId = (int)val;
			case "_missionId":
				return (obj, val) => ((PlayerMission)obj)._missionId = (int)val;
			case "_status":
				// The status arrives as a boxed int, so it is unboxed first and then cast to the
				// enum.
				return (obj, val) => ((PlayerMission)obj)._status = (player_missions_status)(int)val;
			case "_missionStartDatetime":
				return (obj, val) => ((PlayerMission)obj)._missionStartDatetime = (DateTime?)val;
			case "_created":
				return (obj, val) => ((PlayerMission)obj)._created = (DateTime)val;
			case "_modified":
				return (obj, val) => ((PlayerMission)obj)._modified = (DateTime)val;
			case "_continuedDatetime":
				return (obj, val) => ((PlayerMission)obj)._continuedDatetime = (DateTime?)val;
			case "_continuedCount":
				return (obj, val) => ((PlayerMission)obj)._continuedCount = (int)val;
			case "_continueExtendedSeconds":
				return (obj, val) => ((PlayerMission)obj)._continueExtendedSeconds = (int)val;
			case "_completedDatetime":
				return (obj, val) => ((PlayerMission)obj)._completedDatetime = (DateTime?)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
