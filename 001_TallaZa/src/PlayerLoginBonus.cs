/*
 * Holds one locally stored login-bonus row and moves it from NotLoggedIn to WaitingToReceive to
 * Received. MakeEntry records the login, and Receive grants the reward, writes logs and marks the
 * row received. Day, reward, series, last-day flag and next bonus are all read through LoginBonus,
 * which looks the id up in the attached StreetContext, so each of them throws while no context is
 * set. Setters raise PropertyChanged only on a real change, and the nested provider lets the
 * mapping layer read and write the protected fields directly.
 */
using System.ComponentModel;
using UnityEngine;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// Maps the class to player_login_bonuses with only the primary-key check enabled, and names the
/// nested accessor provider.
/// </summary>
[Table("player_login_bonuses", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerLoginBonus.MappedFieldAccessorProvider))]
public class PlayerLoginBonus: INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    [Column("id")][PrimaryKey]
    protected int? _id;
    
    [Column("login_bonus_id")]
    protected int _loginBonusId;
    
    [Column("status")]
    protected player_login_bonuses_status _status;
    
    [Column("logged_in_datetime")]
    protected System.DateTime _loggedInDatetime;
    
    [Column("created")]
    protected System.DateTime _created;


    public PlayerLoginBonus() : base() {
    }


    public event PropertyChangedEventHandler PropertyChanged;
    
    
    /// <summary>
    /// Null when the lookup yields no bonus; a missing context still throws from LoginBonus.
    /// </summary>
    public LoginBonusSeries LoginBonusSeries {
        get {
            var lb = this.LoginBonus;
            return lb == null ? null : lb.Series;
        }
    }
    
    /// <summary>
    /// Looked up again on every read, so each derived member below repeats the lookup. The setter
    /// only stores value.Id.
    /// </summary>
    public LoginBonus LoginBonus {
        get {
            if (this.Context == null) {
                throw new System.InvalidOperationException("Context not yet attached");
            }
            return this.Context.LoginBonuses.Get(this.LoginBonusId);
        }
        set {
            if (value == null) {
                throw new System.ArgumentNullException("value");
            }
            this.LoginBonusId = value.Id;
        }
    }
    /// <summary>
    /// A missing bonus gives day 0 here, and in the members below a null reward, an IsLastDay of
    /// false and a null next bonus.
    /// </summary>
    public int Day {
        get {
            return this.LoginBonus == null ? 0 : this.LoginBonus.Day;
        }
    }
    
    public IReceivableReward Reward {
        get {
            return this.LoginBonus == null ? null : this.LoginBonus.Reward;
        }
    }
    
    public bool IsLastDay {
        get {
            return this.LoginBonus == null ? false : this.LoginBonus.IsLastDay;
        }
    }
    
    public LoginBonus GetNextBonus() {
        return this.LoginBonus == null ? null : this.LoginBonus.GetNextBonus();
    }
    
    /// <summary>
    /// Valid only from NotLoggedIn. Any other status logs a warning and changes nothing, so a
    /// second call keeps the first login time.
    /// </summary>
    public void MakeEntry() {
        if (this.Status != player_login_bonuses_status.NotLoggedIn) {
            Debug.LogWarning("invalid state: " + this.Status);
            return;
        }
        // Time comes from LSDateTime.LocalNow and is set before the status moves on.
        this.LoggedInDatetime = LSDateTime.LocalNow;
        this.Status = player_login_bonuses_status.WaitingToReceive;
    }
    
    /// <summary>
    /// Returns true only when the reward was handed over; a wrong status or a missing reward
    /// returns false with Status unchanged. The reward is given the street argument, not Context.
    /// </summary>
    public bool Receive(StreetContext street) {
        if (this.Status != player_login_bonuses_status.WaitingToReceive) {
            Debug.LogWarning("invalid state: " + this.Status);
            return false;
        }
        var reward = this.Reward;
        if (reward == null) {
            Debug.LogWarning("no rewards?");
            return false;
        }
        // If this throws, Status stays WaitingToReceive, so a later Receive call passes the status
        // check again.
        this.Reward.Receive(street);
        // Marble rewards also get a payment log entry carrying the reward's quantity and
        // PaymentPlaceCode.LOGIN_BONUS.
        if (this.Reward.RewardType == LSReceivableRewardType.Marble) {
            APISingletonModel<LogCashPaymentAPI>.Instance.AddMarbleLog(10001, this.Reward.Quantity, null, PaymentPlaceCode.LOGIN_BONUS, null); 
        }
        // Set only after granting, so a second call returns false with a warning instead of
        // granting twice.
        this.Status = player_login_bonuses_status.Received;
        // A logging failure is only reported, because the reward is already granted and the method
        // still returns true.
        try {
            APISingletonModel<LogActionAPI>.Instance.LogLoginBonusAcquired(this.LoginBonus);
        } catch (System.Exception e) {
            Debug.LogException(e);
        }
        return true;
    }

    public StreetContext Context {
        get;
        set;
    }

    /// <summary>
    /// Throws InvalidOperationException until assigned. Unlike the column properties, setting it
    /// raises no event.
    /// </summary>
    public virtual int Id {
        get {
            if (this._id == null) {
                throw new System.InvalidOperationException("Id not yet assigned.");
            }
            return this._id.Value;
        }
        set {
            this._id = value;
        }
    }
    
    public bool IdAssigned {
        get {
            return this._id != null;
        }
    }
    
    /// <summary>
    /// Comparing before assigning keeps repeated equal writes from raising PropertyChanged.
    /// </summary>
    public int LoginBonusId {
        get {
            return this._loginBonusId;
        }
        set {
            if (value != this._loginBonusId) {
                this._loginBonusId = value;
                this.OnPropertyChanged("LoginBonusId");
            }
        }
    }
    
    public player_login_bonuses_status Status {
        get {
            return this._status;
        }
        set {
            if (value != this._status) {
                this._status = value;
                this.OnPropertyChanged("Status");
            }
        }
    }
    
    public System.DateTime LoggedInDatetime {
        get {
            return this._loggedInDatetime;
        }
        set {
            if (value != this._loggedInDatetime) {
                this._loggedInDatetime = value;
                this.OnPropertyChanged("LoggedInDatetime");
            }
        }
    }
    
    public System.DateTime Created {
        get {
            return this._created;
        }
        set {
            if (value != this._created) {
                this._created = value;
                this.OnPropertyChanged("Created");
            }
        }
    }
    

    protected void OnPropertyChanged(string propName) {
        if (this.PropertyChanged != null) {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    } 
    
    /// <summary>
    /// Compares all five mapped fields and requires an exact type match, so subclass instances
    /// never compare equal; Context is ignored.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }
        if (ReferenceEquals(this, obj)) {
            return true;
        }
        if (obj.GetType() != typeof(PlayerLoginBonus)) {
            return false;
        }
        PlayerLoginBonus t = (PlayerLoginBonus) obj;
        return this._id == t._id && this._loginBonusId == t._loginBonusId && this._status == t._status && this._loggedInDatetime == t._loggedInDatetime && this._created == t._created;
    }
    
    /// <summary>
    /// XOR of the fields that Equals checks, so equal objects hash alike; a null _id contributes 0.
    /// </summary>
    public override int GetHashCode() {
        return (this._id.GetHashCode() ^ this._loginBonusId.GetHashCode() ^ this._status.GetHashCode() ^ this._loggedInDatetime.GetHashCode() ^ this._created.GetHashCode());
    }
    
    public override string ToString() {
        return string.Format("[PlayerLoginBonus:  _id={0}, _loginBonusId={1}, _status={2}, _loggedInDatetime={3}, _created={4}]", this._id, this._loginBonusId, this._status, this._loggedInDatetime, this._created);
    }
     

    /// <summary>
    /// Maps each field name to a delegate that reads or writes the protected field, bypassing the
    /// setters so no PropertyChanged fires. Unknown names throw NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider: IMappedFieldAccessorProvider
    {
        
        #region income accessors

        public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name) {
                case "_id":
                    return delegate(object obj) { return ((PlayerLoginBonus)obj)._id; };
                case "_loginBonusId":
                    return delegate(object obj) { return ((PlayerLoginBonus)obj)._loginBonusId; };
                case "_status":
                    return delegate(object obj) { return ((PlayerLoginBonus)obj)._status; };
                case "_loggedInDatetime":
                    return delegate(object obj) { return ((PlayerLoginBonus)obj)._loggedInDatetime; };
                case "_created":
                    return delegate(object obj) { return ((PlayerLoginBonus)obj)._created; };
                default:
                    throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
        
        #endregion

        #region outcome accessors

        public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name) {
                case "_id":
                    return delegate(object obj, object val) { ((PlayerLoginBonus)obj)._id = (int) val; };
                case "_loginBonusId":
                    return delegate(object obj, object val) { ((PlayerLoginBonus)obj)._loginBonusId = (int) val; };
                case "_status":
                    // The status arrives as a boxed int and is unboxed before the enum cast, so
                    // any other boxed type throws InvalidCastException.
                    return delegate(object obj, object val) { ((PlayerLoginBonus)obj)._status = (player_login_bonuses_status) (int) val; };
                case "_loggedInDatetime":
                    return delegate(object obj, object val) { ((PlayerLoginBonus)obj)._loggedInDatetime = (System.DateTime) val; };
                case "_created":
                    return delegate(object obj, object val) { ((PlayerLoginBonus)obj)._created = (System.DateTime) val; };
                default:
                    throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
        
        #endregion
    }
}
