/*
 * Holds one locally stored player_local_harapekos row with a local status, a reward-claim status,
 * and the single reward to retry when a claim was requested but not confirmed. The Record methods
 * move RewardsStatus between states. Starting a claim also copies the first reward from the server
 * data into the retry fields and stamps the request time. Each column property setter raises
 * PropertyChanged only on a real change. The mapping layer skips those setters by reading and
 * writing the protected fields directly through the nested accessor provider.
 */
using System.ComponentModel;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// Maps the class to its table with only the primary-key check enabled, and names the nested
/// provider that supplies the field getters and setters.
/// </summary>
[Table("player_local_harapekos", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerLocalHarapeko.MappedFieldAccessorProvider))]
public class PlayerLocalHarapeko: INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    /// <summary>
    /// Nullable so an entity without an id can be told apart: while this is null, Id throws and
    /// IdAssigned is false.
    /// </summary>
    [Column("id")][PrimaryKey]
    protected int? _id;
    
    [Column("player_id")]
    protected int _playerId;
    
    [Column("player_harapeko_id")]
    protected int _playerHarapekoId;
    
    [Column("local_status")]
    protected player_local_harapekos_local_status _localStatus;
    
    [Column("rewards_status")]
    protected player_local_harapekos_rewards_status _rewardsStatus;
    
    [Column("reward_type_to_retry")]
    protected HarapekoRewardType _rewardTypeToRetry;
    
    [Column("reward_item_id_to_retry")]
    protected int _rewardItemIdToRetry;
    
    [Column("reward_requested_time_to_retry")]
    protected System.DateTime _rewardRequestedTimeToRetry;


    public PlayerLocalHarapeko() : base() {
    }


    public event PropertyChangedEventHandler PropertyChanged;
    
    /// <summary>
    /// True for any reward type other than None, whatever RewardsStatus says. After
    /// RecordAsRecievingActionCompleted it still reports true unless RewardTypeToRetry is set back
    /// to None.
    /// </summary>
    public bool HasRewardsToRetry {
        get {
            return this.RewardTypeToRetry != HarapekoRewardType.None;
        }
    }
    
    /// <summary>
    /// Marks the claim as requested but not connected before its outcome is known, and fills the
    /// retry fields from the first reward in serverData.Rewards only.
    /// </summary>
    public void RecordAsReceivingActionStarted(PlayerHarapekoModelData serverData) {
        this.RewardsStatus = player_local_harapekos_rewards_status.RequestedButNotConnected;
        // With an empty reward list h is null. The previous reward type and item id are then left
        // as they were, and only the status and time change.
        var h = serverData.Rewards.FirstOrDefault();
        if (h != null) {
            this.RewardTypeToRetry = h.Type;
            if (h.Type == HarapekoRewardType.Item) {
                // The double cast treats a reward of type Item as a HarapekoRewardItem, and any
                // other object here throws InvalidCastException. Assigning through
                // RewardItemToRetry stores just the item's Id and throws ArgumentNullException if
                // Item is null.
                this.RewardItemToRetry = ((HarapekoRewardItem) (object) h).Item;
            }
        }
        // Stamped on every call, even when no reward was found.
        this.RewardRequestedTimeToRetry = LSDateTime.JapanNow;
    }
    
    /// <summary>
    /// Marks the claim received and leaves the retry fields untouched;
    /// RecordAsRecivingActionRefused does the same for a refusal.
    /// </summary>
    public void RecordAsRecievingActionCompleted() {
        this.RewardsStatus = player_local_harapekos_rewards_status.Received;
    }
    
    public void RecordAsRecivingActionRefused() {
        this.RewardsStatus = player_local_harapekos_rewards_status.RequestedAndRefused;
    }

    /// <summary>
    /// Null until set; the RewardItemToRetry getter depends on it.
    /// </summary>
    public StreetContext Context {
        get;
        set;
    }

    /// <summary>
    /// Reading before assignment throws InvalidOperationException. Unlike the column properties
    /// below, the setter raises no PropertyChanged.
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
    /// Like each column property below, the setter compares first, so assigning the same value
    /// raises no event.
    /// </summary>
    public int PlayerId {
        get {
            return this._playerId;
        }
        set {
            if (value != this._playerId) {
                this._playerId = value;
                this.OnPropertyChanged("PlayerId");
            }
        }
    }
    
    public int PlayerHarapekoId {
        get {
            return this._playerHarapekoId;
        }
        set {
            if (value != this._playerHarapekoId) {
                this._playerHarapekoId = value;
                this.OnPropertyChanged("PlayerHarapekoId");
            }
        }
    }
    
    public player_local_harapekos_local_status LocalStatus {
        get {
            return this._localStatus;
        }
        set {
            if (value != this._localStatus) {
                this._localStatus = value;
                this.OnPropertyChanged("LocalStatus");
            }
        }
    }
    
    public player_local_harapekos_rewards_status RewardsStatus {
        get {
            return this._rewardsStatus;
        }
        set {
            if (value != this._rewardsStatus) {
                this._rewardsStatus = value;
                this.OnPropertyChanged("RewardsStatus");
            }
        }
    }
    
    public HarapekoRewardType RewardTypeToRetry {
        get {
            return this._rewardTypeToRetry;
        }
        set {
            if (value != this._rewardTypeToRetry) {
                this._rewardTypeToRetry = value;
                this.OnPropertyChanged("RewardTypeToRetry");
            }
        }
    }
    
    public int RewardItemIdToRetry {
        get {
            return this._rewardItemIdToRetry;
        }
        set {
            if (value != this._rewardItemIdToRetry) {
                this._rewardItemIdToRetry = value;
                this.OnPropertyChanged("RewardItemIdToRetry");
            }
        }
    }
    
    public System.DateTime RewardRequestedTimeToRetry {
        get {
            return this._rewardRequestedTimeToRetry;
        }
        set {
            if (value != this._rewardRequestedTimeToRetry) {
                this._rewardRequestedTimeToRetry = value;
                this.OnPropertyChanged("RewardRequestedTimeToRetry");
            }
        }
    }
    
    /// <summary>
    /// Resolves the stored id through Context.Items on every read, so it throws while no context is
    /// set. The setter needs no context because it only copies value.Id.
    /// </summary>
    public Item RewardItemToRetry {
        get {
            if (this.Context == null) {
                throw new System.InvalidOperationException("Context not yet attached.");
            }
            return this.Context.Items.Get(this.RewardItemIdToRetry);
        }
        set {
            if (value == null) {
                throw new System.ArgumentNullException("value");
            }
            this.RewardItemIdToRetry = value.Id;
        }
    }
    

    protected void OnPropertyChanged(string propName) {
        if (this.PropertyChanged != null) {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    } 
    
    /// <summary>
    /// Value equality over all eight mapped fields; Context is not compared.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }
        if (ReferenceEquals(this, obj)) {
            return true;
        }
        // Requires an exact type match, so a subclass instance never equals a PlayerLocalHarapeko,
        // even with identical fields.
        if (obj.GetType() != typeof(PlayerLocalHarapeko)) {
            return false;
        }
        PlayerLocalHarapeko t = (PlayerLocalHarapeko) obj;
        return this._id == t._id && this._playerId == t._playerId && this._playerHarapekoId == t._playerHarapekoId && this._localStatus == t._localStatus && this._rewardsStatus == t._rewardsStatus && this._rewardTypeToRetry == t._rewardTypeToRetry && this._rewardItemIdToRetry == t._rewardItemIdToRetry && this._rewardRequestedTimeToRetry == t._rewardRequestedTimeToRetry;
    }
    
    /// <summary>
    /// XOR of the same eight fields that Equals compares, so equal objects hash alike, and a null
    /// _id contributes 0. The hash changes whenever any of these fields changes.
    /// </summary>
    public override int GetHashCode() {
        return (this._id.GetHashCode() ^ this._playerId.GetHashCode() ^ this._playerHarapekoId.GetHashCode() ^ this._localStatus.GetHashCode() ^ this._rewardsStatus.GetHashCode() ^ this._rewardTypeToRetry.GetHashCode() ^ this._rewardItemIdToRetry.GetHashCode() ^ this._rewardRequestedTimeToRetry.GetHashCode());
    }
    
    public override string ToString() {
        return string.Format("[PlayerLocalHarapeko:  _id={0}, _playerId={1}, _playerHarapekoId={2}, _localStatus={3}, _rewardsStatus={4}, _rewardTypeToRetry={5}, _rewardItemIdToRetry={6}, _rewardRequestedTimeToRetry={7}]", this._id, this._playerId, this._playerHarapekoId, this._localStatus, this._rewardsStatus, this._rewardTypeToRetry, this._rewardItemIdToRetry, this._rewardRequestedTimeToRetry);
    }
     

    /// <summary>
    /// Given a field name, hands the mapping layer a delegate that reads or writes that protected
    /// field, bypassing the property setters so no PropertyChanged fires. Any name not listed
    /// throws NotSupportedException.
    /// </summary>
    private class MappedFieldAccessorProvider: IMappedFieldAccessorProvider
    {
        
        #region income accessors

        public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name) {
                case "_id":
                    // A null _id boxes to null, and an assigned id boxes to a plain int.
                    return delegate(object obj) { return ((PlayerLocalHarapeko)obj)._id; };
                case "_playerId":
                    return delegate(object obj) { return ((PlayerLocalHarapeko)obj)._playerId; };
                case "_playerHarapekoId":
                    return delegate(object obj) { return ((PlayerLocalHarapeko)obj)._playerHarapekoId; };
                case "_localStatus":
                    return delegate(object obj) { return ((PlayerLocalHarapeko)obj)._localStatus; };
                case "_rewardsStatus":
                    return delegate(object obj) { return ((PlayerLocalHarapeko)obj)._rewardsStatus; };
                case "_rewardTypeToRetry":
                    return delegate(object obj) { return ((PlayerLocalHarapeko)obj)._rewardTypeToRetry; };
                case "_rewardItemIdToRetry":
                    return delegate(object obj) { return ((PlayerLocalHarapeko)obj)._rewardItemIdToRetry; };
                case "_rewardRequestedTimeToRetry":
                    return delegate(object obj) { return ((PlayerLocalHarapeko)obj)._rewardRequestedTimeToRetry; };
                default:
                    throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
        
        #endregion

        #region outcome accessors

        /// <summary>
        /// Each setter unboxes val as exactly int or DateTime, so a value boxed as another type,
        /// such as long, throws InvalidCastException.
        /// </summary>
        public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name) {
                case "_id":
                    return delegate(object obj, object val) { ((PlayerLocalHarapeko)obj)._id = (int) val; };
                case "_playerId":
                    return delegate(object obj, object val) { ((PlayerLocalHarapeko)obj)._playerId = (int) val; };
                case "_playerHarapekoId":
                    return delegate(object obj, object val) { ((PlayerLocalHarapeko)obj)._playerHarapekoId = (int) val; };
                case "_localStatus":
                    // Enum columns arrive as boxed ints and are cast after unboxing. For example,
                    // a boxed 2 becomes the status whose underlying value is 2.
                    return delegate(object obj, object val) { ((PlayerLocalHarapeko)obj)._localStatus = (player_local_harapekos_local_status) (int) val; };
                case "_rewardsStatus":
                    return delegate(object obj, object val) { ((PlayerLocalHarapeko)obj)._rewardsStatus = (player_local_harapekos_rewards_status) (int) val; };
                case "_rewardTypeToRetry":
                    return delegate(object obj, object val) { ((PlayerLocalHarapeko)obj)._rewardTypeToRetry = (HarapekoRewardType) (int) val; };
                case "_rewardItemIdToRetry":
                    return delegate(object obj, object val) { ((PlayerLocalHarapeko)obj)._rewardItemIdToRetry = (int) val; };
                case "_rewardRequestedTimeToRetry":
                    return delegate(object obj, object val) { ((PlayerLocalHarapeko)obj)._rewardRequestedTimeToRetry = (System.DateTime) val; };
                default:
                    throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
        
        #endregion
    }
}
