/*
 * Maps a row of player_takarakuji_tickets to an entity whose columns live in protected fields,
 * with property setters raising PropertyChanged only when a value actually changes. A new ticket
 * starts with an empty set number and a number of -1, and that pair marks it as not yet generated.
 * GenerateNumber replaces them once the player has an entry for the event, using a sequence value
 * taken from how many of the event's tickets already have numbers. The event, prize and number
 * lookups go through the attached StreetContext, so Context must be set before they are used. The
 * nested provider gives the mapping layer per-field read and write delegates by field name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using TallaZa.CodeGenerator;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("player_takarakuji_tickets", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerTakarakujiTicket.MappedFieldAccessorProvider))]
public class PlayerTakarakujiTicket : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
    public const int NUMBER_OF_NUMBERS = 6;

    /// <summary>
    /// Null until an id is assigned; the Id getter throws while it is null and IdAssigned reports
    /// whether it is set.
    /// </summary>
    [PrimaryKey, Column("id")]
    protected int? _id;
    [Column("takarakuji_event_id")]
    protected int _takarakujiEventId;
    /// <summary>
    /// string.Empty here means no number has been generated yet; IsNumberGenerated and the
    /// SetNumber getter test for exactly that value.
    /// </summary>
    [Column("set_number")]
    protected string _setNumber;
    /// <summary>
    /// Any negative value means not generated; the constructor uses -1.
    /// </summary>
    [Column("number")]
    protected int _number;
    [Column("is_prize_exchanged")]
    protected bool _isPrizeExchanged;
    [Column("is_purchased")]
    protected bool _isPurchased;

    #region Constrtuctor
    /// <summary>
    /// Constructor for SQL Mapping
    /// </summary>
    private PlayerTakarakujiTicket() {}

    /// <summary>
    /// Stores only the event's Id, not the event object, so later reads of TakarakujiEvent resolve
    /// it again through Context.
    /// </summary>
    public PlayerTakarakujiTicket(TakarakujiEvent @event, bool isPurchased)
    {
        if (@event == null)
        {
            throw new ArgumentNullException("event");
        }

        TakarakujiEventId = @event.Id;
        // These two sentinels make IsNumberGenerated false until GenerateNumber or
        // CreateDebugTicket replaces them.
        SetNumber = string.Empty;
        Number = -1;
        IsPurchased = isPurchased;
    }
    #endregion

    #region INotifyPropertyChanged members
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region "Columns"
    public StreetContext Context { get; set; }

    /// <summary>
    /// Unlike the other setters, this one neither checks for a change nor raises PropertyChanged.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (!this._id.HasValue)
            {
                throw new InvalidOperationException("Id not yet assigned.");
            }

            return this._id.Value;
        }
        set
        {
            this._id = value;
        }
    }

    public bool IdAssigned
    {
        get
        {
            return this._id.HasValue;
        }
    }
    
    public int TakarakujiEventId
    {
        get { return this._takarakujiEventId; }
        set
        {
            // Assigning the current value is silent, so handlers see only real changes.
            if (value != this._takarakujiEventId)
            {
                this._takarakujiEventId = value;
                this.OnPropertyChanged("TakarakujiEventId");
            }
        }
    }

    public bool IsPrizeExchanged
    {
        get { return this._isPrizeExchanged; }
        set
        {
            if (value != this._isPrizeExchanged)
            {
                this._isPrizeExchanged = value;
                this.OnPropertyChanged("IsPrizeExchanged");
            }
        }
    }
    
    public bool IsPurchased
    {
        get { return this._isPurchased; }
        set
        {
            if (value != this._isPurchased)
            {
                this._isPurchased = value;
                this.OnPropertyChanged("IsPurchased");
            }
        }
    }
    #endregion

    /// <summary>
    /// takarakuji event
    /// </summary>
    public TakarakujiEvent TakarakujiEvent
    {
        // Looks the event up through Context on every read, so it throws until a context has been
        // attached.
        get
        {
            if (this.Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return this.Context.TakarakujiEvents.Get(this.TakarakujiEventId);
        }
        set
        {
            // Null is rejected, and only the event's Id is kept.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            this.TakarakujiEventId = value.Id;
        }
    }

    protected void OnPropertyChanged(string propName)
    {
        // With no handlers subscribed the event is null and nothing is raised.
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    #region Equality members

    /// <summary>
    /// Determines whether the specified <see cref="PlayerTakarakujiTicket"/> is equal to the current <see cref="Object"/>.
    /// </summary>
    /// <param name="obj">
    /// The <see cref="PlayerTakarakujiTicket"/> to compare with the current <see cref="Object"/>.
    /// </param>
    /// <returns>
    /// true if specified <see cref="PlayerTakarakujiTicket"/> is equal to the current
    /// <see cref="Object"/>; otherwise, false.
    /// </returns>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requires the exact runtime type, so a subclass instance never compares equal to a
        // PlayerTakarakujiTicket.
        if (obj.GetType() != typeof(PlayerTakarakujiTicket))
        {
            return false;
        }

        var other = (PlayerTakarakujiTicket)obj;

        // Compares every mapped field, including _id; two unsaved tickets with null ids and the
        // same other values therefore compare equal.
        return 
			this._id == other._id &&
			this._takarakujiEventId == other._takarakujiEventId &&
			this._setNumber == other._setNumber &&
			this._number == other._number &&
			this._isPrizeExchanged == other._isPrizeExchanged &&
			this._isPurchased == other._isPurchased &&
			true;
    }

    /// <summary>
    /// Serves as a hash function for a particular type. 
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="Object"/>.
    /// </returns>
    public override int GetHashCode()
    {
        // XORs the field hashes; a null _id and a null _setNumber each contribute 0, and fields
        // that Equals compares equal give equal hashes.
        return 
			this._id.GetHashCode() ^
			this._takarakujiEventId.GetHashCode() ^
			(!object.ReferenceEquals(this._setNumber, null)? this._setNumber.GetHashCode() : 0) ^
			this._number.GetHashCode() ^
			this._isPrizeExchanged.GetHashCode() ^
			this._isPurchased.GetHashCode() ^
			0;
    }

    /// <summary>
    /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="String"/> that represents the current <see cref="Object"/>.
    /// </returns>
    public override string ToString()
    {
        return string.Format("[PlayerTakarakujiTicket:  _id={0}, _takarakujiEventId={1}, _setNumber={2}, _number={3}, _isPrizeExchanged={4}, _isPurchased={5}]", _id, _takarakujiEventId, _setNumber, _number, _isPrizeExchanged, _isPurchased);
    }
    #endregion

    /// <summary>
    /// デバッグ用にチケットを生成する。
    /// </summary>
    /// <returns>
    /// 生成したチケット
    /// </returns>
    /// <param name='event'>
    /// イベント
    /// </param>
    /// <param name='isPurchased'>
    /// 購入したチケットかどうか
    /// </param>
    /// <param name='setNumber'>
    /// チケット番号
    /// </param>
    /// <param name='number'>
    /// 当選番号
    /// </param>
	public static PlayerTakarakujiTicket CreateDebugTicket(TakarakujiEvent @event, bool isPurchased, string setNumber, int number)
	{
        // Sets the numbers directly, skipping GenerateNumber's entry check; passing string.Empty
        // or a negative number leaves the ticket counted as not generated.
        var ticket = new PlayerTakarakujiTicket(@event, isPurchased);
        ticket.SetNumber = setNumber;
        ticket.Number = number;
        return ticket;
	}
	
    [ProtectFromCodeGenerator]
    public string SetNumber
    {
        get
        {
            // Only the exact empty string counts as not generated here; the comparison is by
            // string value.
            if (_setNumber == string.Empty)
            {
                throw new InvalidOperationException("Number not yet generated.");
            }

            return this._setNumber;
        }
        private set
        {
            if (value != this._setNumber)
            {
                this._setNumber = value;
                this.OnPropertyChanged("SetNumber");
            }
        }
    }
    
	/// <summary>
    /// Gets the 当選番号.
    /// </summary>
    /// <value>The number.</value>
    [ProtectFromCodeGenerator]
    public int Number 
    {
        get
        {
            // Throws for any negative value, not only the -1 set by the constructor.
            if (_number < 0)
            {
                throw new InvalidOperationException("Number not yet generated");
            }

            return this._number;
        }
        private set
        {
            if (value != this._number)
            {
                this._number = value;
                this.OnPropertyChanged("Number");
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is won.
    /// </summary>
    /// <value><c>true</c> if this instance is won; otherwise, <c>false</c>.</value>
    public bool IsWon
    {
        get
        {
            // Requires generated numbers; GetPrizeFor reports through its out flag whether the
            // ticket won, and that flag is returned while the prize it returns is dropped.
            if (this.IsNumberGenerated == false)
            {
                throw new InvalidOperationException("Must be generate number before check won.");
            }

            var dummy = false;
            this.Context.TakarakujiPrizes.GetPrizeFor(this, out dummy);
            return dummy;
        }
    }
    /// <summary>
    /// Gets a value indicating whether the number has been generated.
    /// </summary>
    public bool IsNumberGenerated
    {
        get
        {
            // Both parts must be set; a ticket with a set number but a negative number still
            // counts as not generated.
            return (this._setNumber != string.Empty && this._number >= 0);
        }
    }

    /// <summary>
    /// Returns the prize.
    /// </summary>
    /// <returns>The prize.</returns>
    public TakarakujiPrize GetPrize()
    {
        return this.Context.TakarakujiPrizes.GetPrizeFor(this);
    }

    /// <summary>
    /// 当選番号を生成する。生成済みの場合は何もしない
    /// </summary>
    public void GenerateNumber()
    {
        // Repeated calls keep the first numbers, so generation happens at most once per ticket.
        if (this.IsNumberGenerated == true)
        {
            return;
        }

        var playerEvent = this.Context.PlayerTakarakujiEvents.Get(this.TakarakujiEvent, true); 
        // Numbers may only be generated after the player has made an entry for this event; EntryId
        // is read below only after this check.
        if (playerEvent.HasEntry == false)
        {
            throw new InvalidOperationException("Must make entry before generate number.");
        }

        // Counts the event's tickets that already have numbers and adds one; with two tickets
        // already numbered, this ticket gets 3. This ticket is not yet generated, so it never
        // counts itself.
        var autoIncrement = this.Context.PlayerTakarakujiTickets.Get(this.TakarakujiEvent)
            .Count(x => x.IsNumberGenerated) + 1;
        
        string setNumber;
        int number;
        // The result depends only on the event id, the player's entry id and the sequence value
        // computed above.
        TakarakujiNumberGenerator.Generate(
            this.TakarakujiEventId, playerEvent.EntryId.Value, autoIncrement,
            out setNumber, out number);

        // Assigned through the private setters, so PropertyChanged fires for SetNumber and then
        // Number.
        this.SetNumber = setNumber;
        this.Number = number;
    }

    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public MappedFieldAccessorProvider() {}

        /// <summary>
        /// Returns a getter delegate for the named field that boxes the value; any name outside the
        /// six mapped fields throws NotSupportedException.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((PlayerTakarakujiTicket)obj)._id;
                case "_takarakujiEventId":
                    return obj => ((PlayerTakarakujiTicket)obj)._takarakujiEventId;
                case "_setNumber":
                    return obj => ((PlayerTakarakujiTicket)obj)._setNumber;
                case "_number":
                    return obj => ((PlayerTakarakujiTicket)obj)._number;
                case "_isPrizeExchanged":
                    return obj => ((PlayerTakarakujiTicket)obj)._isPrizeExchanged;
                case "_isPurchased":
                    return obj => ((PlayerTakarakujiTicket)obj)._isPurchased;
            }

            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        /// <summary>
        /// Returns a setter delegate that unboxes val to the field's type, so a boxed value of
        /// another type throws InvalidCastException; these writes bypass the property setters and
        /// raise no PropertyChanged.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj, val) => ((PlayerTakarakujiTicket)obj)._id = (int)val;
                case "_takarakujiEventId":
                    return (obj, val) => ((PlayerTakarakujiTicket)obj)._takarakujiEventId = (int)val;
                case "_setNumber":
                    return (obj, val) => ((PlayerTakarakujiTicket)obj)._setNumber = (string)val;
                case "_number":
                    return (obj, val) => ((PlayerTakarakujiTicket)obj)._number = (int)val;
                case "_isPrizeExchanged":
                    return (obj, val) => ((PlayerTakarakujiTicket)obj)._isPrizeExchanged = (bool)val;
                case "_isPurchased":
                    return (obj, val) => ((PlayerTakarakujiTicket)obj)._isPurchased = (bool)val;
            }

            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
}
