/*
 * Holds one row of the pet_events table, which describes a pet egg event: its validity flag, egg
 * count limits, marble price, start and end times and a language bit mask. WithinValidPeriod
 * checks the current Japan time against the inclusive start and end bounds and against the
 * validity flag. DrawEggLot loads the event's PetEggAppearance rows through Context, draws one of
 * them by weight and resolves its pet through the global game context. A nested
 * MappedFieldAccessorProvider exposes the protected column fields to the persistence layer by
 * name, and Equals, GetHashCode and ToString cover every column field.
 */
using System;
using System.Linq;

using TallaZa.Data;
using TallaZa.CodeGenerator;

[Table("pet_events", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(PetEvent.MappedFieldAccessorProvider))]
public class PetEvent : IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext> {
    /// <summary>
    /// Null until assigned; DrawEggLot reads Id, so calling it on an event whose id was never set
    /// throws InvalidOperationException.
    /// </summary>
    [Column("id")]
    [TallaZa.Data.SQLite.PrimaryKey]
    protected Nullable<int> _id;

    /// <summary>
    /// Raw bits behind LanguageMask; the persistence layer reads and writes this long directly.
    /// </summary>
    [Column("language_mask")]
    protected long _languageMask;

    [Column("is_valid")]
    protected bool _isValid;

    [Column("free_egg_max_count")]
    protected int _freeEggMaxCount;

    [Column("max_egg_max_count")]
    protected int _maxEggMaxCount;

    [Column("egg_marble_price")]
    protected int _eggMarblePrice;

    [Column("start_datetime")]
    protected DateTime _startDatetime;

    [Column("end_datetime")]
    protected DateTime _endDatetime;

    [Column("created")]
    protected Nullable<DateTime> _created;

    [Column("modified")]
    protected Nullable<DateTime> _modified;

    public PetEvent() {
    }

    /// <summary>
    /// 現在がイベント開催期間であり、しかも有効（不正防止）か否かを取得します。
    /// </summary>
    /// <value>開催中ならtrue</value>
    public bool WithinValidPeriod {
        // Both bounds are inclusive: with a start of 10:00 and an end of 12:00, a now of exactly
        // 12:00 still gives true, while 12:00:01 gives false. DateTime comparison ignores Kind, so
        // the stored start and end must be on the same Japan-time basis that LSDateTime.JapanNow
        // returns.
        get {
            DateTime now = LSDateTime.JapanNow;
            return this.StartDatetime <= now
                && now <= this.EndDatetime
                && this.IsValid;
        }
    }

    [ProtectFromCodeGenerator]
    public LSLanguageMask LanguageMask {
        // Each get builds a new LSLanguageMask from the stored long, so changing the returned
        // value does not touch the entity; assign through the setter, which keeps only BitMask.
        get     { return new LSLanguageMask(_languageMask); }
        set     { _languageMask = value.BitMask; }
    }

    /// <summary>
    /// Returns the PetData of one pet drawn from this event's egg appearances, or null when the
    /// draw yields nothing. Context must be set and Id assigned before calling.
    /// </summary>
    public PetData DrawEggLot() {
        var lotObjects = Context.PetEggAppearances.FindAllByPetEventId(Id);

        // Builds a map from each appearance row to its weight as a float for PickRandomWithWeight.
        // Keys are compared with EntityIdEqualityComparer, and ToDictionary throws
        // ArgumentException if two rows compare equal under it.
        var lot = lotObjects.ToDictionary(egg => egg, egg => (float)egg.AppearanceWeight, new EntityIdEqualityComparer<PetEggAppearance>());

        var eggAppearance = lot.PickRandomWithWeight();
        if (eggAppearance == null) {
            return null;
        }

        // The pet is looked up through LSGameManager.GameContext, not through this entity's
        // Context property.
        return LSGameManager.GameContext.PetData.Get(eggAppearance.PetId);
    }

    public GameContext Context { get; set; }

    public virtual int Id {
        get {
            if (!_id.HasValue)
                throw new InvalidOperationException("Id not yet assigned.");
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
    /// Read by WithinValidPeriod together with the time window, so false closes the event even
    /// within its dates.
    /// </summary>
    public bool IsValid {
        get { return _isValid; }
        set { _isValid = value; }
    }

    public int FreeEggMaxCount {
        get { return _freeEggMaxCount; }
        set { _freeEggMaxCount = value; }
    }

    public int MaxEggMaxCount {
        get { return _maxEggMaxCount; }
        set { _maxEggMaxCount = value; }
    }

    public int EggMarblePrice {
        get { return _eggMarblePrice; }
        set { _eggMarblePrice = value; }
    }

    public DateTime StartDatetime {
        get { return _startDatetime; }
        set { _startDatetime = value; }
    }

    public DateTime EndDatetime {
        get { return _endDatetime; }
        set { _endDatetime = value; }
    }

    public Nullable<DateTime> Created {
        get { return _created; }
        set { _created = value; }
    }

    public Nullable<DateTime> Modified {
        get { return _modified; }
        set { _modified = value; }
    }

    #region Object overrids

    /// <summary>
    /// Equal only for an exact PetEvent runtime type with matching column fields; null ids and null
    /// timestamps compare equal to each other, and Context is not compared.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null)
            return false;
        if (object.ReferenceEquals(this, obj))
            return true;
        if (obj.GetType() != typeof(PetEvent))
            return false;

        PetEvent other = (PetEvent)obj;
        return _id == other._id
            && _languageMask == other._languageMask
            && _isValid == other._isValid
            && _freeEggMaxCount == other._freeEggMaxCount
            && _maxEggMaxCount == other._maxEggMaxCount
            && _eggMarblePrice == other._eggMarblePrice
            && _startDatetime == other._startDatetime
            && _endDatetime == other._endDatetime
            && _created == other._created
            && _modified == other._modified;
    }

    /// <summary>
    /// XOR of the fields Equals uses, so equal objects keep equal hashes.
    /// </summary>
    public override int GetHashCode() {
        return _id.GetHashCode()
            ^ _languageMask.GetHashCode()
            ^ _isValid.GetHashCode()
            ^ _freeEggMaxCount.GetHashCode()
            ^ _maxEggMaxCount.GetHashCode()
            ^ _eggMarblePrice.GetHashCode()
            ^ _startDatetime.GetHashCode()
            ^ _endDatetime.GetHashCode()
            ^ _created.GetHashCode()
            ^ _modified.GetHashCode();
    }

    public override string ToString() {
        return string.Format("[PetEvent:  _id={0}, _languageMask={1}, _isValid={2}, _freeEggMaxCount={3}, _maxEggMaxCount={4}, _eggMarblePrice={5}, _startDatetime={6}, _endDatetime={7}, _created={8}, _modified={9}]",
            _id, _languageMask, _isValid, _freeEggMaxCount, _maxEggMaxCount, _eggMarblePrice, _startDatetime, _endDatetime, _created, _modified);
    }

    #endregion

    #region IMappedFieldAccessorProvider

    // This nested class provides access to protected class members for the persistence code.
    class MappedFieldAccessorProvider : global::TallaZa.Data.SQLite.IMappedFieldAccessorProvider {
        /// <summary>
        /// Uses direct casts, so a delegate called on an object of another type throws
        /// InvalidCastException; unknown field names throw NotSupportedException when the delegate
        /// is requested.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch (propOrFieldInfo.Name) {
            case "_id": return (obj) => ((PetEvent)obj)._id;
            case "_languageMask": return (obj) => ((PetEvent)obj)._languageMask;
            case "_isValid": return (obj) => ((PetEvent)obj)._isValid;
            case "_freeEggMaxCount": return (obj) => ((PetEvent)obj)._freeEggMaxCount;
            case "_maxEggMaxCount": return (obj) => ((PetEvent)obj)._maxEggMaxCount;
            case "_eggMarblePrice": return (obj) => ((PetEvent)obj)._eggMarblePrice;
            case "_startDatetime": return (obj) => ((PetEvent)obj)._startDatetime;
            case "_endDatetime": return (obj) => ((PetEvent)obj)._endDatetime;
            case "_created": return (obj) => ((PetEvent)obj)._created;
            case "_modified": return (obj) => ((PetEvent)obj)._modified;
            default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        /// <summary>
        /// val must be boxed as the exact field type, such as a long for _languageMask, since
        /// unboxing a boxed int to long throws InvalidCastException; a null val throws for every
        /// non-nullable field, _id included.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch (propOrFieldInfo.Name) {
            case "_id": return (obj, val) => ((PetEvent)obj)._id = (int)val;
            case "_languageMask": return (obj, val) => ((PetEvent)obj)._languageMask = (long)val;
            case "_isValid": return (obj, val) => ((PetEvent)obj)._isValid = (bool)val;
            case "_freeEggMaxCount": return (obj, val) => ((PetEvent)obj)._freeEggMaxCount = (int)val;
            case "_maxEggMaxCount": return (obj, val) => ((PetEvent)obj)._maxEggMaxCount = (int)val;
            case "_eggMarblePrice": return (obj, val) => ((PetEvent)obj)._eggMarblePrice = (int)val;
            case "_startDatetime": return (obj, val) => ((PetEvent)obj)._startDatetime = (DateTime)val;
            case "_endDatetime": return (obj, val) => ((PetEvent)obj)._endDatetime = (DateTime)val;
            case "_created": return (obj, val) => ((PetEvent)obj)._created = (Nullable<DateTime>)val;
            case "_modified": return (obj, val) => ((PetEvent)obj)._modified = (Nullable<DateTime>)val;
            default: throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }

    #endregion
}
