/*
 * Maps one row of the player_coin_history_data table onto an entity whose protected fields carry
 * the column attributes, while public properties wrap those fields and raise PropertyChanged only
 * when a value actually differs. The nested accessor provider, named in the Table attribute, gives
 * the mapping layer a getter and a setter delegate for each mapped field name. Those delegates
 * read and write the fields directly, so they bypass both the change events and the Id guard.
 * Equals, GetHashCode and ToString all cover the same nine fields.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// Of the Check flags, only CheckPrimaryKeyAttribute is true. MappedFieldAccessorProviderType
/// points the mapper at the nested provider below instead of letting it find fields by itself.
/// </summary>
[Table("player_coin_history_data", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerCoinHistoryData.MappedFieldAccessorProvider))]
public class PlayerCoinHistoryData : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    /// <summary>
    /// Nullable so that an entity without a key can be told apart from one that has one: while this
    /// is null, Id throws and IdAssigned returns false.
    /// </summary>
    [Column("id")]
    [PrimaryKey]
    protected int? _id;

    [Column("player_coin_history_id")]
    protected int _playerCoinHistoryId;

    [Column("code")]
    protected string _code;

    [Column("command")]
    protected string _command;

    [Column("free_use")]
    protected int _freeUse;

    [Column("paid_use")]
    protected int _paidUse;

    [Column("free_charge")]
    protected int _freeCharge;

    [Column("paid_charge")]
    protected int _paidCharge;

    [Column("logging_datetime")]
    protected DateTime _loggingDatetime;

    /// <summary>
    /// Raised only through OnPropertyChanged by the column property setters; setting Id or Context
    /// raises nothing.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// A plain auto-property with no change notification; nothing in this class reads it.
    /// </summary>
    public StreetContext Context { get; set; }

    /// <summary>
    /// Reading before a key exists throws InvalidOperationException rather than returning 0, so
    /// check IdAssigned first when the entity may not have one yet.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (!_id.HasValue)
            {
                throw new InvalidOperationException("Id not yet assigned.");
            }
            return _id.Value;
        }
        set
        {
            // Stores the value without comparing it or notifying, unlike every other setter here.
            _id = value;
        }
    }

    /// <summary>
    /// Lets callers test for a key without the exception that Id's getter raises.
    /// </summary>
    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    public int PlayerCoinHistoryId
    {
        get { return _playerCoinHistoryId; }
        set
        {
            // The inequality check stops a repeated assignment of the same value from raising
            // PropertyChanged; every setter below follows the same pattern.
            if (value != _playerCoinHistoryId)
            {
                _playerCoinHistoryId = value;
                OnPropertyChanged("PlayerCoinHistoryId");
            }
        }
    }

    public string Code
    {
        get { return _code; }
        set
        {
            // String != compares contents, so assigning an equal but distinct string instance does
            // not notify.
            if (value != _code)
            {
                _code = value;
                OnPropertyChanged("Code");
            }
        }
    }

    public string Command
    {
        get { return _command; }
        set
        {
            if (value != _command)
            {
                _command = value;
                OnPropertyChanged("Command");
            }
        }
    }

    public int FreeUse
    {
        get { return _freeUse; }
        set
        {
            if (value != _freeUse)
            {
                _freeUse = value;
                OnPropertyChanged("FreeUse");
            }
        }
    }

    public int PaidUse
    {
        get { return _paidUse; }
        set
        {
            if (value != _paidUse)
            {
                _paidUse = value;
                OnPropertyChanged("PaidUse");
            }
        }
    }

    public int FreeCharge
    {
        get { return _freeCharge; }
        set
        {
            if (value != _freeCharge)
            {
                _freeCharge = value;
                OnPropertyChanged("FreeCharge");
            }
        }
    }

    public int PaidCharge
    {
        get { return _paidCharge; }
        set
        {
            if (value != _paidCharge)
            {
                _paidCharge = value;
                OnPropertyChanged("PaidCharge");
            }
        }
    }

    public DateTime LoggingDatetime
    {
        get { return _loggingDatetime; }
        set
        {
            // DateTime equality compares ticks only, so a value that differs only in Kind counts
            // as unchanged and raises no event.
            if (value != _loggingDatetime)
            {
                _loggingDatetime = value;
                OnPropertyChanged("LoggingDatetime");
            }
        }
    }

    protected void OnPropertyChanged(string propName)
    {
        // Copying the delegate to a local before the null check means a handler removed between
        // the check and the call cannot cause a null invocation.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propName));
        }
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        if (ReferenceEquals(this, obj))
        {
            return true;
        }
        // An exact type test rather than "is", so an instance of a subclass never equals a
        // PlayerCoinHistoryData, even with identical field values.
        if (obj.GetType() != typeof(PlayerCoinHistoryData))
        {
            return false;
        }
        PlayerCoinHistoryData other = (PlayerCoinHistoryData)obj;
        // _id compares as int?, so two entities with null ids and matching remaining fields are
        // equal, while a null id never equals an assigned one.
        return _id == other._id
            && _playerCoinHistoryId == other._playerCoinHistoryId
            && _code == other._code
            && _command == other._command
            && _freeUse == other._freeUse
            && _paidUse == other._paidUse
            && _freeCharge == other._freeCharge
            && _paidCharge == other._paidCharge
            && _loggingDatetime == other._loggingDatetime;
    }

    public override int GetHashCode()
    {
        // Combines fields with XOR; a null _id and null strings each contribute 0. Every field is
        // mutable, so the hash changes when any property is set, and an instance must not be
        // modified while it sits in a hash-based collection.
        return _id.GetHashCode()
            ^ _playerCoinHistoryId.GetHashCode()
            ^ (_code != null ? _code.GetHashCode() : 0)
            ^ (_command != null ? _command.GetHashCode() : 0)
            ^ _freeUse.GetHashCode()
            ^ _paidUse.GetHashCode()
            ^ _freeCharge.GetHashCode()
            ^ _paidCharge.GetHashCode()
            ^ _loggingDatetime.GetHashCode();
    }

    public override string ToString()
    {
        // A null _id is formatted as empty text, because string.Format writes nothing for a null
        // argument.
        return string.Format("[PlayerCoinHistoryData:  _id={0}, _playerCoinHistoryId={1}, _code={2}, _command={3}, _freeUse={4}, _paidUse={5}, _freeCharge={6}, _paidCharge={7}, _loggingDatetime={8}]",
            new object[] { _id, _playerCoinHistoryId, _code, _command, _freeUse, _paidUse, _freeCharge, _paidCharge, _loggingDatetime });
    }

    /// <summary>
    /// Each method switches on the field name and returns a delegate that casts the object to this
    /// class. Any name without a case throws NotSupportedException, so a new mapped column needs a
    /// case in both methods.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // Boxes the nullable id, so an unset id comes back as a null reference.
                    return obj => ((PlayerCoinHistoryData)obj)._id;

                case "_playerCoinHistoryId":
                    return obj => ((PlayerCoinHistoryData)obj)._playerCoinHistoryId;

                case "_code":
                    return obj => ((PlayerCoinHistoryData)obj)._code;

                case "_command":
                    return obj => ((PlayerCoinHistoryData)obj)._command;

                case "_freeUse":
                    return obj => ((PlayerCoinHistoryData)obj)._freeUse;

                case "_paidUse":
                    return obj => ((PlayerCoinHistoryData)obj)._paidUse;

                case "_freeCharge":
                    return obj => ((PlayerCoinHistoryData)obj)._freeCharge;

                case "_paidCharge":
                    return obj => ((PlayerCoinHistoryData)obj)._paidCharge;

                case "_loggingDatetime":
                    return obj => ((PlayerCoinHistoryData)obj)._loggingDatetime;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // The value is unboxed as int, so the mapper must pass a boxed int; a null or
                    // a boxed long fails at the cast.
                    return (obj, val) => ((PlayerCoinHistoryData)obj)._id = (int)val;

                case "_playerCoinHistoryId":
                    return (obj, val) => ((PlayerCoinHistoryData)obj)._playerCoinHistoryId = (int)val;

                case "_code":
                    return (obj, val) => ((PlayerCoinHistoryData)obj)._code = (string)val;

                case "_command":
                    return (obj, val) => ((PlayerCoinHistoryData)obj)._command = (string)val;

                case "_freeUse":
                    return (obj, val) => ((PlayerCoinHistoryData)obj)._freeUse = (int)val;

                case "_paidUse":
                    return (obj, val) => ((PlayerCoinHistoryData)obj)._paidUse = (int)val;

                case "_freeCharge":
                    return (obj, val) => ((PlayerCoinHistoryData)obj)._freeCharge = (int)val;

                case "_paidCharge":
                    return (obj, val) => ((PlayerCoinHistoryData)obj)._paidCharge = (int)val;

                case "_loggingDatetime":
                    // Requires a boxed DateTime, so the stored column value must already be
                    // converted before this delegate is called.
                    return (obj, val) => ((PlayerCoinHistoryData)obj)._loggingDatetime = (DateTime)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
