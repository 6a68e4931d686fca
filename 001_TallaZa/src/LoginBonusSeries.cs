/*
 * Maps one row of login_bonus_series to an entity describing a login-bonus campaign with a label,
 * a start and end period and a language bitmask. It derives runtime answers from the GameContext
 * it is attached to. IsActive and IsActiveTomorrow combine the player's language with a period
 * check. Bonuses finds the day entries by this series' Id, and the entry requirements come from
 * the LoginBonusSettings held on the context. Context must be set before these members are used,
 * and Id must be assigned before Bonuses or the day lookups. The nested provider gives the data
 * layer name-keyed delegates for the seven column fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.CodeGenerator;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using Debug = UnityEngine.Debug;

/// <summary>
/// ログインボーナスシリーズ
/// </summary>
[TallaZa.Data.Table("login_bonus_series", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(LoginBonusSeries.MappedFieldAccessorProvider))]
public class LoginBonusSeries : IEntity, IIdAssignableEntity, IHasStartEndPeriod, IHasLanguageMask, TallaZa.Data.IHasContext<TallaZa.Data.GameContext>
{
    #region Properties

    /// <summary>
    /// Null until assigned. Id throws while it is null, and Bonuses depends on Id.
    /// </summary>
    [Column("id")][PrimaryKey]
    protected int?                    _id;
    [Column("label")]
    protected string                  _label;
    /// <summary>
    /// Exposed as nullable through IHasStartEndPeriod, but stored here as a plain DateTime that
    /// always has a value.
    /// </summary>
    [Column("start_datetime")]
    protected System.DateTime         _startDatetime;
    [Column("end_datetime")]
    protected System.DateTime         _endDatetime;
    /// <summary>
    /// Raw bits of the language mask. LanguageMask converts them to and from LSLanguageMask.
    /// </summary>
    [Column("language_mask")]
    protected long                    _languageMask;
    [Column("created")]
    protected System.DateTime         _created;
    [Column("modified")]
    protected System.DateTime         _modified;
    #endregion

    public LoginBonusSeries()
    {
    }

    /// <summary>
    /// The explicit interface members wrap the stored dates, so the interface never sees null from
    /// this class.
    /// </summary>
    System.DateTime? IHasStartEndPeriod.StartDateTime {
        get { return StartDatetime; }
    }

    System.DateTime? IHasStartEndPeriod.EndDateTime {
        get { return EndDatetime; }
    }

	/// <summary>
	/// Language mask.
	/// </summary>
	[ProtectFromCodeGenerator]
	public LSLanguageMask LanguageMask {
		// Each read builds a new LSLanguageMask from the stored bits. To change the mask, assign a
		// value so the setter stores its BitMask.
		get { return new LSLanguageMask (_languageMask); }
		set { _languageMask = value.BitMask; }
	}

	/// <summary>
	/// ログインボーナスのケジュールを判断する時間
	/// </summary>
	public System.TimeSpan BorderTime {
		get {
			// When no settings exist, the method logs a warning and returns TimeSpan.MinValue as a
			// marker rather than throwing. Callers must check for that value before doing any date
			// arithmetic with it.
			var settings = this.GetSettings ();
			if (settings == null) {
				Debug.LogWarning ("there are no settings?");
				return TimeSpan.MinValue;
			}
			return settings.DailyLoginBorderTime;
		}
	}

	/// <summary>
	/// ボーナスのリスト
	/// </summary>
	public IEnumerable<LoginBonus> Bonuses {
		get {
			// The context is queried on every access and nothing is cached. The call throws if Id
			// is unassigned.
			return this.Context.LoginBonuses.FindAllByLoginBonusSeriesId (Id);
		}
	}

	/// <summary>
	/// 残りの時間
	/// </summary>
	public TimeSpan RemainingTime {
		get {
			// Uses local time, not the Japan time used by the marble log. After EndDatetime the
			// result is clamped to zero, so it is never negative.
			var now = LSDateTime.LocalNow;
			if (now >= EndDatetime) {
				return TimeSpan.Zero;
			}
			var r = EndDatetime - now;
			return r;
		}
	}

	/// <summary>
	/// 残りの日数
	/// </summary>
	/// <value>The remaining days.</value>
	public int RemainingDays {
		get {
			// Rounds down to whole days. For example, 1 day 23 hours is 1.96 days and gives 1.
			// Anything under a full day, or an ended series, gives 0.
			return (int)Math.Floor (RemainingTime.TotalDays);
		}
	}

	public bool IsActive()
	{
		// Needs Context and its Player to be set. The language check and IsWithinValidPeriod must
		// both pass.
		var playerLanguage = this.Context.Player.Language;
		return this.IsActiveWithLanguage (playerLanguage) && this.IsWithinValidPeriod ();
	}

	public bool IsActiveTomorrow()
	{
		var playerLanguage = this.Context.Player.Language;
		// Repeats the period test at the current local time plus one day. The language test is the
		// same as in IsActive.
		return this.IsActiveWithLanguage (playerLanguage) && this.IsWithinValidPeriod (LSDateTime.LocalNow.AddDays (+1));
	}

	/// <returns>The settings.</returns>
	public LoginBonusSettings GetSettings ()
	{
		// Settings come from the shared context, not from this row, so every series sees the same
		// settings.
		return this.Context.LoginBonusSettings;
	}

	public bool IsStreetMeetingEntryRequriements (StreetContext street)
	{
		// Missing settings count as not meeting the requirements, and a warning is logged.
		var settings = this.GetSettings ();
		if (settings == null) {
			Debug.LogWarning ("there are no login bonus settings?");
			return false;
		}
		// エントリ条件を満たしているかどうか
		// ミッションクリアしているかどうか
		if (settings.HasRequiredMission) {
			// A required mission that is flagged but cannot be resolved also fails closed, with a
			// warning.
			var mission = settings.RequiredMission;
			if (mission == null) {
				Debug.LogWarning ("invalid mission id specified?");
				return false;
			}
			var missions = street.PlayerMissions;
			// Any incomplete required mission on this street rejects entry.
			if (!missions.IsPlayerMissionsComplete (mission, true)) {
				return false;
			}
		}

		// Reached when there is no mission requirement, or when that mission is complete.
		return true;
	}

	/**
	 * <summary>
	 * Returns a login bonus object by day.
	 * </summary>
	 */
	public LoginBonus GetBonusOfDay (int day)
	{
		// Scans Bonuses in order and returns the first entry whose Day matches. It returns null
		// when no entry does, and the first one when several share the day.
		return Bonuses.Where (x => x.Day == day).FirstOrDefault ();
	}

	/**
	 * <summary>
	 * Returns a login bonus object which indicates the first day.
	 * </summary>
	 */
	public LoginBonus GetFirstBonus ()
	{
		// Day numbering is assumed to start at 1. The result is null if this series has no day-1
		// entry.
		return GetBonusOfDay (1);
	}

	public GameContext Context { get; set; }
    

    /// <summary>
    /// Virtual, so subclasses may change how the id is exposed. Assigning a value makes IdAssigned
    /// true.
    /// </summary>
    public virtual int Id {
        get {
            if (!_id.HasValue) {
                throw new System.InvalidOperationException("Id not yet assigned.");
            }
            return _id.Value;
        }
        set {
            _id = value;
        }
    }
    
    public bool IdAssigned {
        get { return _id.HasValue; }
    }



    /// <summary>
    /// Unlike the marble log, these setters store values without any change notification, because
    /// this class does not implement INotifyPropertyChanged.
    /// </summary>
    public string Label
    {
        get { return _label; }
        set {
                _label = value;
        }
    }

    public System.DateTime StartDatetime
    {
        get { return _startDatetime; }
        set {
                _startDatetime = value;
        }
    }

    public System.DateTime EndDatetime
    {
        get { return _endDatetime; }
        set {
                _endDatetime = value;
        }
    }

    public System.DateTime Created
    {
        get { return _created; }
        set {
                _created = value;
        }
    }

    public System.DateTime Modified
    {
        get { return _modified; }
        set {
                _modified = value;
        }
    }
    /// <summary>
    /// Exact type match plus all seven fields, including the raw mask bits and both timestamps. A
    /// change to Modified alone makes two rows unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        if (object.ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != typeof(LoginBonusSeries)) return false;

        var other = (LoginBonusSeries)obj;
        return _id == other._id && _label == other._label && _startDatetime == other._startDatetime && _endDatetime == other._endDatetime && _languageMask == other._languageMask && _created == other._created && _modified == other._modified;
    }

    public override int GetHashCode()
    {
        // Combines the same fields as Equals with XOR, so equal objects hash alike. A null _id or
        // _label adds 0.
        return _id.GetHashCode() ^ (_label != null ? _label.GetHashCode() : 0) ^ _startDatetime.GetHashCode() ^ _endDatetime.GetHashCode() ^ _languageMask.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[LoginBonusSeries:  _id={0}, _label={1}, _startDatetime={2}, _endDatetime={3}, _languageMask={4}, _created={5}, _modified={6}]", _id, _label, _startDatetime, _endDatetime, _languageMask, _created, _modified);
    }

    /// <summary>
    /// Name-keyed field delegates for the data layer, in the same layout as the marble log's
    /// provider.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        static readonly System.Collections.Generic.Dictionary<string, int> s_DeterminedCache1 = new System.Collections.Generic.Dictionary<string, int>(7)
        {
            {"_id", 0},
            {"_label", 1},
            {"_startDatetime", 2},
            {"_endDatetime", 3},
            {"_languageMask", 4},
            {"_created", 5},
            {"_modified", 6},
        };
        static readonly System.Func<object, object> s_FieldGet1 = (object obj) => {
            return ((LoginBonusSeries) obj)._id;
        };
        static readonly System.Func<object, object> s_FieldGet2 = (object obj) => {
            return ((LoginBonusSeries) obj)._label;
        };
        static readonly System.Func<object, object> s_FieldGet3 = (object obj) => {
            return ((LoginBonusSeries) obj)._startDatetime;
        };
        static readonly System.Func<object, object> s_FieldGet4 = (object obj) => {
            return ((LoginBonusSeries) obj)._endDatetime;
        };
        static readonly System.Func<object, object> s_FieldGet5 = (object obj) => {
            return ((LoginBonusSeries) obj)._languageMask;
        };
        static readonly System.Func<object, object> s_FieldGet6 = (object obj) => {
            return ((LoginBonusSeries) obj)._created;
        };
        static readonly System.Func<object, object> s_FieldGet7 = (object obj) => {
            return ((LoginBonusSeries) obj)._modified;
        };
        static readonly System.Collections.Generic.Dictionary<string, int> s_DeterminedCache2 = new System.Collections.Generic.Dictionary<string, int>(7)
        {
            {"_id", 0},
            {"_label", 1},
            {"_startDatetime", 2},
            {"_endDatetime", 3},
            {"_languageMask", 4},
            {"_created", 5},
            {"_modified", 6},
        };
        static readonly System.Action<object, object> s_FieldSet1 = (object obj, object val) => {
            ((LoginBonusSeries) obj)._id = (int) val;
        };
        static readonly System.Action<object, object> s_FieldSet2 = (object obj, object val) => {
            ((LoginBonusSeries) obj)._label = (string) val;
        };
        static readonly System.Action<object, object> s_FieldSet3 = (object obj, object val) => {
            ((LoginBonusSeries) obj)._startDatetime = (System.DateTime) val;
        };
        static readonly System.Action<object, object> s_FieldSet4 = (object obj, object val) => {
            ((LoginBonusSeries) obj)._endDatetime = (System.DateTime) val;
        };
        /// <summary>
        /// The value must be a boxed long: a boxed int from the data layer would throw
        /// InvalidCastException here.
        /// </summary>
        static readonly System.Action<object, object> s_FieldSet5 = (object obj, object val) => {
            ((LoginBonusSeries) obj)._languageMask = (long) val;
        };
        static readonly System.Action<object, object> s_FieldSet6 = (object obj, object val) => {
            ((LoginBonusSeries) obj)._created = (System.DateTime) val;
        };
        static readonly System.Action<object, object> s_FieldSet7 = (object obj, object val) => {
            ((LoginBonusSeries) obj)._modified = (System.DateTime) val;
        };

        public MappedFieldAccessorProvider()
        {
        }
        #region IMappedFieldAccessorProvider implementation
        /// <summary>
        /// Resolves a getter by field name. A null or unlisted name throws NotSupportedException.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            var name = propOrFieldInfo.Name;
            if (name != null) {
                int determined;
                if (s_DeterminedCache1.TryGetValue(name, out determined)) {
                    switch (determined) {
                    case 0:
                        return s_FieldGet1;
                    case 1:
                        return s_FieldGet2;
                    case 2:
                        return s_FieldGet3;
                    case 3:
                        return s_FieldGet4;
                    case 4:
                        return s_FieldGet5;
                    case 5:
                        return s_FieldGet6;
                    case 6:
                        return s_FieldGet7;
                    }
                }
            }

            throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        /// <summary>
        /// Resolves a setter by field name through s_DeterminedCache2, and fails the same way as
        /// GetGetFunc on a null or unlisted name.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            var name = propOrFieldInfo.Name;
            if (name != null) {
                int determined;
                if (s_DeterminedCache2.TryGetValue(name, out determined)) {
                    switch (determined) {
                    case 0:
                        return s_FieldSet1;
                    case 1:
                        return s_FieldSet2;
                    case 2:
                        return s_FieldSet3;
                    case 3:
                        return s_FieldSet4;
                    case 4:
                        return s_FieldSet5;
                    case 5:
                        return s_FieldSet6;
                    case 6:
                        return s_FieldSet7;
                    }
                }
            }

            throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
        #endregion
    }
}
