/*
 * Maps one row of log_coin_flow_statements, tallying free and paid coins issued and consumed for a
 * player and device type. Each Use or Add method adds to one counter and then stamps the record
 * with the current LSDateTime.JapanNow, stored as separate date and time strings. IsActive tells
 * whether that stamp falls within the current day window. Public setters raise PropertyChanged
 * only on a real change, while the nested accessor provider writes fields directly, so values set
 * through it raise no events.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.ComponentModel;

[TallaZa.Data.Table("log_coin_flow_statements", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class LogCoinFlowStatement : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
    [Column("id")]
    [PrimaryKey]
    protected int? _id;
    
    [Column("last_logging_time")]
    protected string _lastLoggingTime;

    [Column("logging_date")]
    protected string _loggingDate;

    [Column("number_of_consumption_free_coin")]
    protected int _numberOfConsumptionFreeCoin;

    [Column("number_of_consumption_paid_coin")]
    protected int _numberOfConsumptionPaidCoin;

    [Column("number_of_issuance_free_coin")]
    protected int _numberOfIssuanceFreeCoin;

    [Column("number_of_issuance_paid_coin")]
    protected int _numberOfIssuancePaidCoin;

    [Column("player_id")]
    protected int _playerId;

    [Column("device_type")]
    protected int _deviceType;

    public LogCoinFlowStatement()
    {
	}

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Joins the two stored strings into one DateTime and splits a DateTime back into them.
    /// </summary>
    public DateTime LoggedTime
    {
        get
        {
            string parse = LoggingDate + " " + LastLoggingTime;
            // Throws if either string is null or cannot be parsed, such as on a new record whose
            // time has never been set.
            return DateTime.Parse(parse);
        }

        set
        {
            // The date goes in as "yyyy-MM-dd" and the time as "HH:mm:ss", so any fraction of a
            // second is dropped and reading the value back gives whole seconds.
            LoggingDate = value.ToString("yyyy-MM-dd");
            LastLoggingTime = value.ToString("HH:mm:ss");
        }
    }

    public void UseFreeCoin(int amount)
    {
        // With an amount of zero the counter keeps its value and raises no event, but the logged
        // time is still moved to now; no check stops a negative amount from lowering the counter.
        NumberOfConsumptionFreeCoin += amount;
        // Setting LoggedTime can raise up to two PropertyChanged events, one for LoggingDate and
        // one for LastLoggingTime, and only for the parts that changed.
        LoggedTime = LSDateTime.JapanNow;
    }

    public void AddFreeCoin(int amount)
    {
        NumberOfIssuanceFreeCoin += amount;
        LoggedTime = LSDateTime.JapanNow;
    }

    public void UsePaidCoin(int amount)
    {
        NumberOfConsumptionPaidCoin += amount;
        LoggedTime = LSDateTime.JapanNow;
    }

    public void AddPaidCoin(int amount)
    {
        NumberOfIssuancePaidCoin += amount;
        LoggedTime = LSDateTime.JapanNow;
    }

    /// <summary>
    /// Returns true when LoggedTime lies in the half-open window [start, stop) of the day in which
    /// now falls, with the day starting at the cutoff hour and minute.
    /// </summary>
    public bool IsActive()
    {
        int cut_off_hh = 0;
        int cut_off_ii = 0;

        DateTime start;
        DateTime stop;

        DateTime now = LSDateTime.JapanNow;
        // If now is before today's cutoff, the window runs from yesterday's cutoff to today's;
        // otherwise it runs from today's cutoff to tomorrow's.
        if (now.Hour < cut_off_hh || (now.Hour == cut_off_hh && now.Minute < cut_off_ii))
        {
            DateTime lastday = now.AddDays(-1);
            start = new DateTime(lastday.Year, lastday.Month, lastday.Day, cut_off_hh, cut_off_ii, 0);
            stop = new DateTime(now.Year, now.Month, now.Day, cut_off_hh, cut_off_ii, 0);
        }
        else
        {
            // With both cutoffs at zero, an hour below 0 cannot occur, so this branch is taken:
            // the window runs from midnight today to midnight tomorrow, and a stamp at 23:59:59
            // today passes while one at 00:00:00 tomorrow does not.
            DateTime tomorrow = now.AddDays(1);
            start = new DateTime(now.Year, now.Month, now.Day, cut_off_hh, cut_off_ii, 0);
            stop = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, cut_off_hh, cut_off_ii, 0);
        }

        // LoggedTime is parsed again for each side of the comparison, so it throws here as well
        // when the stored strings are missing or unreadable.
        return start <= LoggedTime && LoggedTime < stop;
    }
    
    public GameContext Context { get; set; }
    
    public virtual int Id
    {
        get {
            // Test IdAssigned before reading Id on a record that may not have been saved, since
            // the getter throws when no id is present.
            if(!_id.HasValue)
            {
                throw new System.InvalidOperationException("Id not yet assigned.");
            }
            return _id.Value;
        }
        set { _id = value; }
    }
    public bool IdAssigned { get { return _id.HasValue; } }
    
    public string LastLoggingTime
    {
        get { return _lastLoggingTime; }
        set
        {
            // Like every setter below, this one compares first, so setting the same value raises
            // no PropertyChanged.
            if (value != _lastLoggingTime)
            {
                _lastLoggingTime = value;
                OnPropertyChanged("LastLoggingTime");
            }
        }
    }

    public string LoggingDate
    {
        get { return _loggingDate; }
        set
        {
            if (value != _loggingDate)
            {
                _loggingDate = value;
                OnPropertyChanged("LoggingDate");
            }
        }
    }

    public int NumberOfConsumptionFreeCoin
    {
        get { return _numberOfConsumptionFreeCoin; }
        set
        {
            if (value != _numberOfConsumptionFreeCoin)
            {
                _numberOfConsumptionFreeCoin = value;
                OnPropertyChanged("NumberOfConsumptionFreeCoin");
            }
        }
    }

    public int NumberOfConsumptionPaidCoin
    {
        get { return _numberOfConsumptionPaidCoin; }
        set
        {
            if (value != _numberOfConsumptionPaidCoin)
            {
                _numberOfConsumptionPaidCoin = value;
                OnPropertyChanged("NumberOfConsumptionPaidCoin");
            }
        }
    }

    public int NumberOfIssuanceFreeCoin
    {
        get { return _numberOfIssuanceFreeCoin; }
        set
        {
            if (value != _numberOfIssuanceFreeCoin)
            {
                _numberOfIssuanceFreeCoin = value;
                OnPropertyChanged("NumberOfIssuanceFreeCoin");
            }
        }
    }

    public int NumberOfIssuancePaidCoin
    {
        get { return _numberOfIssuancePaidCoin; }
        set
        {
            if (value != _numberOfIssuancePaidCoin)
            {
                _numberOfIssuancePaidCoin = value;
                OnPropertyChanged("NumberOfIssuancePaidCoin");
            }
        }
    }

    public int PlayerId
    {
        get { return _playerId; }
        set
        {
            if (value != _playerId)
            {
                _playerId = value;
                OnPropertyChanged("PlayerId");
            }
        }
    }

    public int DeviceType
    {
        get { return _deviceType; }
        set
        {
            if (value != _deviceType)
            {
                _deviceType = value;
                OnPropertyChanged("DeviceType");
            }
        }
    }

    /// <summary>
    /// Does nothing when no handler is attached; otherwise the handler gets this record and the
    /// name of the property that changed.
    /// </summary>
    protected void OnPropertyChanged(string propName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    public override bool Equals (object obj)
    {
        if(obj == null)
        {
            return false;
        }
        if(ReferenceEquals(this, obj))
        {
            return true;
        }
        // Only the exact type LogCoinFlowStatement can match, so subclass instances are never
        // equal to this class.
        if(obj.GetType() != typeof(LogCoinFlowStatement))
        {
            return false;
        }
        LogCoinFlowStatement other = (LogCoinFlowStatement)obj;
        // Compares the stored date and time strings, not the parsed LoggedTime, so two records
        // that parse to the same moment but hold differently formatted strings are unequal.
        return _id == other._id && _lastLoggingTime == other._lastLoggingTime && _loggingDate == other._loggingDate && _numberOfConsumptionFreeCoin == other._numberOfConsumptionFreeCoin && _numberOfConsumptionPaidCoin == other._numberOfConsumptionPaidCoin && _numberOfIssuanceFreeCoin == other._numberOfIssuanceFreeCoin && _numberOfIssuancePaidCoin == other._numberOfIssuancePaidCoin && _playerId == other._playerId && _deviceType == other._deviceType;
    }

    public override int GetHashCode ()
    {
        unchecked
        {
            // XORs the hashes of the same nine fields Equals compares, so equal records hash
            // equally; null strings and an unset id contribute 0.
            return _id.GetHashCode()^(_lastLoggingTime != null ? _lastLoggingTime.GetHashCode() : 0)^(_loggingDate != null ? _loggingDate.GetHashCode() : 0)^_numberOfConsumptionFreeCoin.GetHashCode()^_numberOfConsumptionPaidCoin.GetHashCode()^_numberOfIssuanceFreeCoin.GetHashCode()^_numberOfIssuancePaidCoin.GetHashCode()^_playerId.GetHashCode()^_deviceType.GetHashCode();
        }
    }

    public override string ToString ()
    {
        return string.Format ("[LogCoinFlowStatement:  _id={0}, _lastLoggingTime={1}, _loggingDate={2}, _numberOfConsumptionFreeCoin={3}, _numberOfConsumptionPaidCoin={4}, _numberOfIssuanceFreeCoin={5}, _numberOfIssuancePaidCoin={6}, _playerId={7}, _deviceType={8}]", _id, _lastLoggingTime, _loggingDate, _numberOfConsumptionFreeCoin, _numberOfConsumptionPaidCoin, _numberOfIssuanceFreeCoin, _numberOfIssuancePaidCoin, _playerId, _deviceType);
    }
    
    /// <summary>
    /// Gives the data layer a read and a write closure for each column field by name; the closures
    /// touch fields, not properties, so loading a row raises no PropertyChanged. A new column field
    /// needs a case in both methods, or lookup throws NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch(propOrFieldInfo.Name)
            {
            case "_id":
                return obj => ((LogCoinFlowStatement)obj)._id;
            case "_lastLoggingTime":
                return obj => ((LogCoinFlowStatement)obj)._lastLoggingTime;
            case "_loggingDate":
                return obj => ((LogCoinFlowStatement)obj)._loggingDate;
            case "_numberOfConsumptionFreeCoin":
                return obj => ((LogCoinFlowStatement)obj)._numberOfConsumptionFreeCoin;
            case "_numberOfConsumptionPaidCoin":
                return obj => ((LogCoinFlowStatement)obj)._numberOfConsumptionPaidCoin;
            case "_numberOfIssuanceFreeCoin":
                return obj => ((LogCoinFlowStatement)obj)._numberOfIssuanceFreeCoin;
            case "_numberOfIssuancePaidCoin":
                return obj => ((LogCoinFlowStatement)obj)._numberOfIssuancePaidCoin;
            case "_playerId":
                return obj => ((LogCoinFlowStatement)obj)._playerId;
            case "_deviceType":
                return obj => ((LogCoinFlowStatement)obj)._deviceType;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    
        public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch(propOrFieldInfo.Name)
            {
            case "_id":
                // The value is unboxed as int before going into the nullable id, so val must be a
                // boxed int here; the other int columns unbox the same way, and the two string
                // columns accept null.
                return (obj, val) => ((LogCoinFlowStatement)obj)._id = (int)val;
            case "_lastLoggingTime":
                return (obj, val) => ((LogCoinFlowStatement)obj)._lastLoggingTime = (string)val;
            case "_loggingDate":
                return (obj, val) => ((LogCoinFlowStatement)obj)._loggingDate = (string)val;
            case "_numberOfConsumptionFreeCoin":
                return (obj, val) => ((LogCoinFlowStatement)obj)._numberOfConsumptionFreeCoin = (int)val;
            case "_numberOfConsumptionPaidCoin":
                return (obj, val) => ((LogCoinFlowStatement)obj)._numberOfConsumptionPaidCoin = (int)val;
            case "_numberOfIssuanceFreeCoin":
                return (obj, val) => ((LogCoinFlowStatement)obj)._numberOfIssuanceFreeCoin = (int)val;
            case "_numberOfIssuancePaidCoin":
                return (obj, val) => ((LogCoinFlowStatement)obj)._numberOfIssuancePaidCoin = (int)val;
            case "_playerId":
                return (obj, val) => ((LogCoinFlowStatement)obj)._playerId = (int)val;
            case "_deviceType":
                return (obj, val) => ((LogCoinFlowStatement)obj)._deviceType = (int)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
