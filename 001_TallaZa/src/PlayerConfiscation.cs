/*
 * Tracks one player's progress on a confiscation defined by a master Confiscation record, and
 * carries out the removal of coins, hearts, items or marbles. Confiscate reads the master and the
 * player's holdings through Context and works out an amount that leaves at least LeaveQuantity
 * behind. It returns a promise. Coin, heart and item removals happen at once and set Status before
 * the promise settles. Marbles go through the nested MarbleConfiscationAction instead. Its
 * callbacks look this entity up again by confiscation id and move Status to Processing, then to
 * Done or WaitingForConfirmation, or to OnceFailed on cancel. MarkAsPlayerConfirmed completes the
 * confirmation step, and Context must be attached before the master is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using EVVEVEX.Promise;
using UnityEngine;

[Table("player_confiscations", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerConfiscation.MappedFieldAccessorProvider))]
public class PlayerConfiscation : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    /// <summary>
    /// Nullable key: Id throws and IdAssigned returns false while it is null.
    /// </summary>
    [Column("id")]
    [PrimaryKey]
    protected int? _id;

    [Column("confiscation_id")]
    protected int _confiscationId;

    /// <summary>
    /// Stored as an integer column; the setter delegate below casts the value through int to the
    /// enum.
    /// </summary>
    [Column("status")]
    protected player_confiscations_status _status;

    [Column("confiscated_quantity")]
    protected int _confiscatedQuantity;

    /// <summary>
    /// Leaves Status at the enum's default value and ConfiscationId at 0.
    /// </summary>
    public PlayerConfiscation()
    {
    }

    /// <summary>
    /// Copies only the master's Id and starts at NotProcessed, which Confiscate accepts; no Context
    /// is needed yet.
    /// </summary>
    public PlayerConfiscation(Confiscation confiscation)
    {
        this.Confiscation = confiscation;
        Status = player_confiscations_status.NotProcessed;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The getter looks the master up through Context on every read, so it needs Context set.
    /// Setting null stores 0 as the id.
    /// </summary>
    public Confiscation Confiscation
    {
        get { return Context.Confiscations.Get(_confiscationId); }
        set { ConfiscationId = value == null ? 0 : value.Id; }
    }

    /// <summary>
    /// Forwards to the master, so it requires Context and a master found for ConfiscationId.
    /// </summary>
    public string DoneMessage
    {
        get { return this.Confiscation.DoneMessage; }
    }

    public bool IsWaitingForConfirmation
    {
        get { return Status == player_confiscations_status.WaitingForConfirmation; }
    }

    public IPromise Confiscate()
    {
        // Checked first because the master lookup and the player's holdings both come from
        // Context.
        if (Context == null)
        {
            throw new InvalidOperationException("context not yet attached");
        }
        Debug.Log("Confiscate " + ConfiscationId);
        IDeferred deferred = EVVEVEX.Promise.Promise.Defer();

        // Done, Processing and WaitingForConfirmation are rejected. NotProcessed, OnceFailed and
        // any other value fall through, so a failed confiscation can be attempted again.
        bool alreadyHandled = Status == player_confiscations_status.Done
            || Status == player_confiscations_status.Processing
            || Status == player_confiscations_status.WaitingForConfirmation;
        if (alreadyHandled)
        {
            deferred.Reject(new InvalidOperationException("Invalid status: " + Status));
            return deferred.Promise;
        }

        Confiscation master = this.Confiscation;
        if (master == null)
        {
            deferred.Reject(new InvalidOperationException("Master confiscation not set."));
            return deferred.Promise;
        }

        // In every branch nothing is taken unless held exceeds toLeave. Then taken is requested,
        // or held - toLeave when taking requested would go below toLeave. Example with requested 5
        // and toLeave 3: held 10 is not below 8, so taken is 5 and 5 remain; held 6 is below 8, so
        // taken is 3 and 3 remain; held 3 fails.
        int requested = master.ConfiscationQuantity;
        int toLeave = master.LeaveQuantity;
        int held;
        int taken = 0;

        // The marble path is asynchronous and returns early. Its Status and ConfiscatedQuantity
        // updates come from the action's callbacks, not from this method.
        if (master.ConfiscationType == confiscations_confiscation_type.Marble)
        {
            held = (int)Context.Player.Marble;
            if (held > toLeave)
            {
                taken = held < requested + toLeave ? held - toLeave : requested;
                // The action keeps only the master's id and the computed amount, and finds this
                // entity again later by that id.
                MarbleConfiscationAction action = new MarbleConfiscationAction(Context.GameContext, master, taken);
                // The promise settles when the request reports back; on failure, the result object
                // itself is the rejection reason.
                action.Request(result =>
                {
                    if (result.IsSucceeded)
                    {
                        deferred.Resolve();
                    }
                    else
                    {
                        deferred.Reject(result);
                    }
                });
            }
            else
            {
                deferred.Reject("Not had ehough marbles.");
                // No action runs on this path, so Status is set to OnceFailed here directly.
                Status = player_confiscations_status.OnceFailed;
            }
            return deferred.Promise;
        }

        // Wrapping the synchronous removals means an exception from the player or the item set
        // rejects the promise instead of escaping to the caller.
        try
        {
            // A non-null error marks failure. The switch only sets it, and the check after the
            // switch decides Status.
            string error = null;
            switch (master.ConfiscationType)
            {
                case confiscations_confiscation_type.Coin:
                    held = Context.Player.Coin;
                    if (held > toLeave)
                    {
                        taken = held < requested + toLeave ? held - toLeave : requested;
                        Context.Player.RemoveCoin(taken, "CONFISCATE");
                    }
                    else
                    {
                        error = "Not had enough coin.";
                    }
                    break;

                case confiscations_confiscation_type.Heart:
                    held = (int)Context.Player.Heart;
                    if (held > toLeave)
                    {
                        taken = held < requested + toLeave ? held - toLeave : requested;
                        Context.Player.RemoveHeart(taken);
                    }
                    else
                    {
                        error = "Not had enough heart.";
                    }
                    break;

                case confiscations_confiscation_type.Item:
                {
                    Item targetItem = master.TargetItem;
                    PlayerItemSet playerItems = Context.PlayerItems;
                    if (targetItem == null)
                    {
                        error = "Confiscation item id not specified.";
                    }
                    held = playerItems.GetQuantityOf(targetItem);
                    if (held > toLeave)
                    {
                        taken = held < requested + toLeave ? held - toLeave : requested;
                        // Decrements by the master's ConfiscationTargetId rather than by
                        // targetItem; .Value throws InvalidOperationException when that id has no
                        // value.
                        playerItems.DecrementItem(master.ConfiscationTargetId.Value, taken, PlayerHadItemUsedType.Other);
                    }
                    else
                    {
                        error = "Not had enough items.";
                    }
                    break;
                }

                // Marble returns before this switch, so only types other than coin, heart and item
                // arrive here.
                default:
                    error = "Unsupported confiscation type: " + master.ConfiscationType;
                    break;
            }

            if (!string.IsNullOrEmpty(error))
            {
                Status = player_confiscations_status.OnceFailed;
                deferred.Reject(error);
            }
            else
            {
                // On success Status becomes WaitingForConfirmation when the master asks for player
                // confirmation, otherwise Done, and the amount actually taken is recorded.
                Status = master.RequiresPlayerConfirmation
                    ? player_confiscations_status.WaitingForConfirmation
                    : player_confiscations_status.Done;
                ConfiscatedQuantity = taken;
                deferred.Resolve();
            }
        }
        catch (Exception e)
        {
            deferred.Reject(e);
        }
        return deferred.Promise;
    }

    /// <summary>
    /// Only moves WaitingForConfirmation to Done; from any other status it logs a warning and
    /// changes nothing.
    /// </summary>
    public void MarkAsPlayerConfirmed()
    {
        if (Status != player_confiscations_status.WaitingForConfirmation)
        {
            Debug.LogWarning("Not waiting player to confirm.");
            return;
        }
        Status = player_confiscations_status.Done;
    }

    public StreetContext Context { get; set; }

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
            _id = value;
        }
    }

    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    public int ConfiscationId
    {
        get { return _confiscationId; }
        set
        {
            // Raises PropertyChanged only on a real change, as every column property here does.
            if (value != _confiscationId)
            {
                _confiscationId = value;
                OnPropertyChanged("ConfiscationId");
            }
        }
    }

    public player_confiscations_status Status
    {
        get { return _status; }
        set
        {
            if (value != _status)
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
    }

    public int ConfiscatedQuantity
    {
        get { return _confiscatedQuantity; }
        set
        {
            if (value != _confiscatedQuantity)
            {
                _confiscatedQuantity = value;
                OnPropertyChanged("ConfiscatedQuantity");
            }
        }
    }

    protected void OnPropertyChanged(string propName)
    {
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
        // An exact type test, so subclass instances are never equal to this type.
        if (obj.GetType() != typeof(PlayerConfiscation))
        {
            return false;
        }
        PlayerConfiscation other = (PlayerConfiscation)obj;
        return _id == other._id
            && _confiscationId == other._confiscationId
            && _status == other._status
            && _confiscatedQuantity == other._confiscatedQuantity;
    }

    public override int GetHashCode()
    {
        // XOR of the four compared fields; a null _id contributes 0. The hash changes whenever a
        // property is set.
        return _id.GetHashCode()
            ^ _confiscationId.GetHashCode()
            ^ _status.GetHashCode()
            ^ _confiscatedQuantity.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[PlayerConfiscation:  _id={0}, _confiscationId={1}, _status={2}, _confiscatedQuantity={3}]",
            new object[] { _id, _confiscationId, _status, _confiscatedQuantity });
    }

    /// <summary>
    /// Removes marbles through the LSMarbleRemoveAction base. It carries the confiscation id so the
    /// id can be saved in the data dictionary and used in callbacks to find the PlayerConfiscation.
    /// </summary>
    public class MarbleConfiscationAction : LSMarbleRemoveAction
    {
        /// <summary>
        /// Passed to the base constructor as the item type code.
        /// </summary>
        public const string ITEM_TYPE_CODE = "dreamgarden_coin_009";
        /// <summary>
        /// Key that GetDataDictionary writes the id under and the dictionary constructor reads it
        /// back from.
        /// </summary>
        private const string DATA_KEY_CONFISCATION_ID = "CONFISCATION_ID";

        private int confiscationId;

        public MarbleConfiscationAction(GameContext context, Confiscation confiscation, int marbleQuantity)
            : base(context, LSMarbleActionType.Confiscation, marbleQuantity, ITEM_TYPE_CODE)
        {
            confiscationId = confiscation.Id;
        }

        public MarbleConfiscationAction(GameContext context, Dictionary<string, object> data)
            : base(context, data)
        {
            // The id is read as a long and narrowed to int.
            confiscationId = (int)LSMarbleAction.GetSafely<long>(data, DATA_KEY_CONFISCATION_ID);
        }

        /// <summary>
        /// Marks the entity Processing before the first request, so a second Confiscate call is
        /// rejected while this one is pending.
        /// </summary>
        protected override void ExecuteActionBeforeFirstRequest()
        {
            base.ExecuteActionBeforeFirstRequest();
            PlayerConfiscation playerConfiscation = GetPlayerConfiscation();
            if (playerConfiscation != null)
            {
                playerConfiscation.Status = player_confiscations_status.Processing;
            }
        }

        protected override void ExecuteAction()
        {
            PlayerConfiscation playerConfiscation = GetPlayerConfiscation();
            if (playerConfiscation != null)
            {
                // On success this sets Status and records MarbleAmount as the confiscated
                // quantity; the consumption log below runs even when no entity is found.
                playerConfiscation.Status = playerConfiscation.Confiscation.RequiresPlayerConfirmation
                    ? player_confiscations_status.WaitingForConfirmation
                    : player_confiscations_status.Done;
                playerConfiscation.ConfiscatedQuantity = MarbleAmount;
            }
            APISingletonModel<LogConsumptionAPI>.Instance.LogConfiscation(MarbleAmount, confiscationId);
        }

        protected override void ExecuteActionOnCancelled()
        {
            base.ExecuteActionOnCancelled();
            PlayerConfiscation playerConfiscation = GetPlayerConfiscation();
            if (playerConfiscation != null)
            {
                // OnceFailed lets Confiscate accept this entity again.
                playerConfiscation.Status = player_confiscations_status.OnceFailed;
            }
        }

        public override Dictionary<string, object> GetDataDictionary()
        {
            Dictionary<string, object> data = base.GetDataDictionary();
            // Adds the id to the base data so that the dictionary constructor can restore it.
            data[DATA_KEY_CONFISCATION_ID] = confiscationId;
            return data;
        }

        private PlayerConfiscation GetPlayerConfiscation()
        {
            // Looks the entity up through the static LSGameManager.GameContext, not through the
            // context given to the constructor. It returns null when nothing matches, and each
            // caller checks for that.
            StreetContext street = LSGameManager.GameContext.Street;
            PlayerConfiscationSet playerConfiscations = street.PlayerConfiscations;
            return playerConfiscations.FindByConfiscationId(confiscationId);
        }
    }

    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((PlayerConfiscation)obj)._id;

                case "_confiscationId":
                    return obj => ((PlayerConfiscation)obj)._confiscationId;

                case "_status":
                    return obj => ((PlayerConfiscation)obj)._status;

                case "_confiscatedQuantity":
                    return obj => ((PlayerConfiscation)obj)._confiscatedQuantity;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj, val) => ((PlayerConfiscation)obj)._id = (int)val;

                case "_confiscationId":
                    return (obj, val) => ((PlayerConfiscation)obj)._confiscationId = (int)val;

                case "_status":
                    // Unboxes as int before casting to the enum, so the mapper must supply a boxed
                    // int rather than a boxed enum value.
                    return (obj, val) => ((PlayerConfiscation)obj)._status = (player_confiscations_status)(int)val;

                case "_confiscatedQuantity":
                    return (obj, val) => ((PlayerConfiscation)obj)._confiscatedQuantity = (int)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
