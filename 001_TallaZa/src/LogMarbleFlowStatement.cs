/*
 * Maps one row of the log_marble_flow_statements table to an entity that keeps running totals of
 * marbles issued and consumed for a player and device type, stamped with the time of the last
 * change. AddMarble and UseMarble raise a total and then restamp the row through LoggedTime.
 * LoggedTime splits a Japan-time moment into separate date and time strings, and IsActive rebuilds
 * that moment to check whether it falls inside the current reset-bounded day. The property setters
 * raise PropertyChanged only when a value really differs. The nested accessor provider, named in
 * the Table attribute, gives the data layer name-keyed delegates for reading and writing the
 * protected column fields.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// マーブルの使用履歴テーブル
/// </summary>
[TallaZa.Data.Table("log_marble_flow_statements", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(LogMarbleFlowStatement.MappedFieldAccessorProvider))]
public class LogMarbleFlowStatement : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    /// <summary>
    /// 日付を跨ぐリセット時間
    /// マーブルの管理は何日に使用したのかではなく、日付を跨いで行動したかどうかで管理をしている
    /// </summary>
    public const int RESET_TIME_HOUR = 0;
    /// <summary>
    /// 日付を跨ぐリセット時間
    /// </summary>
    public const int RESET_TIME_MINUTES = 0;

    #region Properties

    /// <summary>
    /// Null until an id is assigned. The Id getter throws while it is null, so callers should test
    /// IdAssigned first.
    /// </summary>
    [PrimaryKey]
    [Column("id")]
    protected int?        _id;
    /// <summary>
    /// Time of day as text in HH:mm:ss form. The LoggedTime setter writes it, and the LoggedTime
    /// getter joins it to _loggingDate.
    /// </summary>
    [Column("last_logging_time")]
    protected string      _lastLoggingTime;
    /// <summary>
    /// Calendar date as text in yyyy-MM-dd form. It is kept separate from the time, and LoggedTime
    /// is the only member that combines the two.
    /// </summary>
    [Column("logging_date")]
    protected string      _loggingDate;
    [Column("number_of_consumption_marble")]
    protected int         _numberOfConsumptionMarble;
    [Column("number_of_issuance_marble")]
    protected int         _numberOfIssuanceMarble;
    [Column("player_id")]
    protected int         _playerId;
    [Column("device_type")]
    protected int         _deviceType;
    #endregion

    public LogMarbleFlowStatement()
    {
    }

    /// <summary>
    /// Raised through OnPropertyChanged by each mapped property setter, and only after a stored
    /// value has changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// 記録された時間を返す
    /// </summary>
    /// <value>The logged time.</value>
    public System.DateTime LoggedTime
    {
        get
        {
            // Joins date and time with a space and parses the result, so every read parses again.
            // If only the time is null, the text is the date plus a trailing space, which parses
            // as midnight. If both are null, the text is a lone space and Parse throws
            // FormatException.
            string dateString = LoggingDate + " " + LastLoggingTime;
            DateTime time = System.DateTime.Parse(dateString);
            return time;
        }
        set
        {
            // Writes the date before the time, and each setter raises its own PropertyChanged. The
            // formats keep whole seconds only, so a value read back through the getter has lost
            // its milliseconds.
            LoggingDate = value.ToString("yyyy-MM-dd");
            LastLoggingTime = value.ToString("HH:mm:ss");
        }
    }

    /// <summary>
    /// 回復分だけマーブルを取得する
    /// </summary>
    public void AddMarble(int amount)
    {
        // Adds the amount to the issuance total as given, then stamps the row with the current
        // Japan time so IsActive treats it as today's.
        NumberOfIssuanceMarble = NumberOfIssuanceMarble + amount;
        LoggedTime = LSDateTime.JapanNow;
    }

    /// <summary>
    /// マーブルを使用する
    /// </summary>
    /// <param name="amount">Amount.</param>
    public void UseMarble(int amount)
    {
        // Same pattern as AddMarble, but for the consumption total. The time stamp is refreshed
        // after every use.
        NumberOfConsumptionMarble = NumberOfConsumptionMarble + amount;
        LoggedTime = LSDateTime.JapanNow;
    }

    /// <summary>
    /// 有効かどうか
    /// 今日保存されたログかどうかを判断する
    /// </summary>
    public bool IsActive()
    {
        // The window is built from the same Japan clock that AddMarble and UseMarble use for
        // stamping, so both sides of the comparison share one time base.
        DateTime nowDate = LSDateTime.JapanNow;
        DateTime startTime, endTime;
        // 日付を跨ぐ時のチェック
        if (nowDate.Hour < RESET_TIME_HOUR || (nowDate.Hour == RESET_TIME_HOUR && nowDate.Minute < RESET_TIME_MINUTES))
        {
            // This branch is taken only before the reset time. For example, with a 04:00 reset and
            // a current time of 02:30, the window runs from yesterday 04:00 to today 04:00. With
            // both reset constants at 0, no hour or minute is below them, so this branch is never
            // taken.
            var yesterdate = nowDate.AddDays(-1);
            startTime = new DateTime (yesterdate.Year, yesterdate.Month, yesterdate.Day, RESET_TIME_HOUR, RESET_TIME_MINUTES, 0);
            endTime = new DateTime (nowDate.Year, nowDate.Month, nowDate.Day, RESET_TIME_HOUR, RESET_TIME_MINUTES, 0);
        }
        else
        {
            // At or after the reset, the window runs from today's reset to tomorrow's reset. With
            // the reset at 00:00, that is today 00:00 up to, but not including, tomorrow 00:00.
            var tomorrowdate = nowDate.AddDays(1);
            startTime = new DateTime (nowDate.Year, nowDate.Month, nowDate.Day, RESET_TIME_HOUR, RESET_TIME_MINUTES, 0);
            endTime = new DateTime (tomorrowdate.Year, tomorrowdate.Month, tomorrowdate.Day, RESET_TIME_HOUR, RESET_TIME_MINUTES, 0);
        }

        // The interval is half-open: a row stamped exactly at endTime belongs to the next day.
        // LoggedTime is parsed on each side of the condition, so a row with unparsable date and
        // time text makes this method throw.
        return startTime <= LoggedTime && LoggedTime < endTime;
    }

    public GameContext Context { get; set; }
    

    /// <summary>
    /// Virtual, so subclasses may change how the id is exposed. The setter always stores a value,
    /// which makes IdAssigned true.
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
    
    /// <summary>
    /// Lets callers check for an id without catching the InvalidOperationException that Id throws.
    /// </summary>
    public bool IdAssigned {
        get { return _id.HasValue; }
    }



    public string LastLoggingTime
    {
        get { return _lastLoggingTime; }
        set {
            // The comparison is by string value, so setting the same text again raises no event.
            if (value != _lastLoggingTime) {
                _lastLoggingTime = value;
                OnPropertyChanged("LastLoggingTime");
            }
        }
    }

    public string LoggingDate
    {
        get { return _loggingDate; }
        set {
            if (value != _loggingDate) {
                _loggingDate = value;
                OnPropertyChanged("LoggingDate");
            }
        }
    }

    /// <summary>
    /// The setters here and below follow the same rule: the value is stored and an event is raised
    /// only on a real change.
    /// </summary>
    public int NumberOfConsumptionMarble
    {
        get { return _numberOfConsumptionMarble; }
        set {
            if (value != _numberOfConsumptionMarble) {
                _numberOfConsumptionMarble = value;
                OnPropertyChanged("NumberOfConsumptionMarble");
            }
        }
    }

    public int NumberOfIssuanceMarble
    {
        get { return _numberOfIssuanceMarble; }
        set {
            if (value != _numberOfIssuanceMarble) {
                _numberOfIssuanceMarble = value;
                OnPropertyChanged("NumberOfIssuanceMarble");
            }
        }
    }

    public int PlayerId
    {
        get { return _playerId; }
        set {
            if (value != _playerId) {
                _playerId = value;
                OnPropertyChanged("PlayerId");
            }
        }
    }

    public int DeviceType
    {
        get { return _deviceType; }
        set {
            if (value != _deviceType) {
                _deviceType = value;
                OnPropertyChanged("DeviceType");
            }
        }
    }

    /// <summary>
    /// Does nothing when no handler is attached. The property name passed in matches the public
    /// property, not the backing field.
    /// </summary>
    protected void OnPropertyChanged(string propName)
    {
        if (PropertyChanged != null) {
            PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
    /// <summary>
    /// Requires the exact runtime type, so a subclass instance never equals a
    /// LogMarbleFlowStatement. Every column field is compared, including _id, so an unsaved row
    /// equals only another unsaved row with identical values.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        if (object.ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != typeof(LogMarbleFlowStatement)) return false;

        var other = (LogMarbleFlowStatement)obj;
        return _id == other._id && _lastLoggingTime == other._lastLoggingTime && _loggingDate == other._loggingDate && _numberOfConsumptionMarble == other._numberOfConsumptionMarble && _numberOfIssuanceMarble == other._numberOfIssuanceMarble && _playerId == other._playerId && _deviceType == other._deviceType;
    }

    public override int GetHashCode()
    {
        // XORs the hashes of the same fields that Equals compares, so equal objects hash alike. A
        // null _id or a null string adds 0.
        return _id.GetHashCode() ^ (_lastLoggingTime != null ? _lastLoggingTime.GetHashCode() : 0) ^ (_loggingDate != null ? _loggingDate.GetHashCode() : 0) ^ _numberOfConsumptionMarble.GetHashCode() ^ _numberOfIssuanceMarble.GetHashCode() ^ _playerId.GetHashCode() ^ _deviceType.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[LogMarbleFlowStatement:  _id={0}, _lastLoggingTime={1}, _loggingDate={2}, _numberOfConsumptionMarble={3}, _numberOfIssuanceMarble={4}, _playerId={5}, _deviceType={6}]", _id, _lastLoggingTime, _loggingDate, _numberOfConsumptionMarble, _numberOfIssuanceMarble, _playerId, _deviceType);
    }

    /// <summary>
    /// Gives the data layer fixed getter and setter delegates for the seven column fields, chosen
    /// by field name.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Maps each field name to a slot used by the switch in GetGetFunc. Its contents match
        /// s_DeterminedCache2.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, int> s_DeterminedCache1 = new System.Collections.Generic.Dictionary<string, int>(7)
        {
            {"_id", 0},
            {"_lastLoggingTime", 1},
            {"_loggingDate", 2},
            {"_numberOfConsumptionMarble", 3},
            {"_numberOfIssuanceMarble", 4},
            {"_playerId", 5},
            {"_deviceType", 6},
        };
        /// <summary>
        /// Returns the raw field value boxed as object. For _id that is a boxed int, or null while
        /// unassigned.
        /// </summary>
        static readonly System.Func<object, object> s_FieldGet1 = (object obj) => {
            return ((LogMarbleFlowStatement) obj)._id;
        };
        static readonly System.Func<object, object> s_FieldGet2 = (object obj) => {
            return ((LogMarbleFlowStatement) obj)._lastLoggingTime;
        };
        static readonly System.Func<object, object> s_FieldGet3 = (object obj) => {
            return ((LogMarbleFlowStatement) obj)._loggingDate;
        };
        static readonly System.Func<object, object> s_FieldGet4 = (object obj) => {
            return ((LogMarbleFlowStatement) obj)._numberOfConsumptionMarble;
        };
        static readonly System.Func<object, object> s_FieldGet5 = (object obj) => {
            return ((LogMarbleFlowStatement) obj)._numberOfIssuanceMarble;
        };
        static readonly System.Func<object, object> s_FieldGet6 = (object obj) => {
            return ((LogMarbleFlowStatement) obj)._playerId;
        };
        static readonly System.Func<object, object> s_FieldGet7 = (object obj) => {
            return ((LogMarbleFlowStatement) obj)._deviceType;
        };
        /// <summary>
        /// Same name-to-slot table, used only by GetSetFunc.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, int> s_DeterminedCache2 = new System.Collections.Generic.Dictionary<string, int>(7)
        {
            {"_id", 0},
            {"_lastLoggingTime", 1},
            {"_loggingDate", 2},
            {"_numberOfConsumptionMarble", 3},
            {"_numberOfIssuanceMarble", 4},
            {"_playerId", 5},
            {"_deviceType", 6},
        };
        /// <summary>
        /// Each setter unboxes to the exact field type, so a value of another boxed type throws
        /// InvalidCastException. For the int fields, a null value throws as well. Values go
        /// straight into the fields and skip PropertyChanged.
        /// </summary>
        static readonly System.Action<object, object> s_FieldSet1 = (object obj, object val) => {
            ((LogMarbleFlowStatement) obj)._id = (int) val;
        };
        static readonly System.Action<object, object> s_FieldSet2 = (object obj, object val) => {
            ((LogMarbleFlowStatement) obj)._lastLoggingTime = (string) val;
        };
        static readonly System.Action<object, object> s_FieldSet3 = (object obj, object val) => {
            ((LogMarbleFlowStatement) obj)._loggingDate = (string) val;
        };
        static readonly System.Action<object, object> s_FieldSet4 = (object obj, object val) => {
            ((LogMarbleFlowStatement) obj)._numberOfConsumptionMarble = (int) val;
        };
        static readonly System.Action<object, object> s_FieldSet5 = (object obj, object val) => {
            ((LogMarbleFlowStatement) obj)._numberOfIssuanceMarble = (int) val;
        };
        static readonly System.Action<object, object> s_FieldSet6 = (object obj, object val) => {
            ((LogMarbleFlowStatement) obj)._playerId = (int) val;
        };
        static readonly System.Action<object, object> s_FieldSet7 = (object obj, object val) => {
            ((LogMarbleFlowStatement) obj)._deviceType = (int) val;
        };

        public MappedFieldAccessorProvider()
        {
        }
        #region IMappedFieldAccessorProvider implementation
        /// <summary>
        /// Looks the name up in the cache and returns the matching delegate. A null or unknown name
        /// falls through to NotSupportedException.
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
        /// Mirror of GetGetFunc for setters, with the same failure on an unknown name.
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
