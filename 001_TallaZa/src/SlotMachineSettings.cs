/*
 * Maps one row of the slot_machine_settings table to an object that holds five rarity rank
 * thresholds, a bet unit and a maximum bet count, keyed by a nullable id. The Table attribute
 * points the data layer at the nested MappedFieldAccessorProvider, which reads and writes the
 * protected fields by name through delegates. The public properties wrap the same fields. Equals
 * and GetHashCode cover every mapped field but leave out Context, and RarityRankThresholds returns
 * the five thresholds as one sequence in rank order.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System;
using System.Collections.Generic;

[Table("slot_machine_settings", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(SlotMachineSettings.MappedFieldAccessorProvider))]
public class SlotMachineSettings : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
    #region  fields ////   
    /// <summary>
    /// _id stays null until the data layer or the Id setter assigns it, and the Id getter throws
    /// until then.
    /// </summary>
    [PrimaryKey]
    [Column("id")]
    protected int? _id;

    [Column("rarity_rank1_threshold")]
    protected float _rarityRank1Threshold;

    [Column("rarity_rank2_threshold")]
    protected float _rarityRank2Threshold;

    [Column("rarity_rank3_threshold")]
    protected float _rarityRank3Threshold;

    [Column("rarity_rank4_threshold")]
    protected float _rarityRank4Threshold;

    [Column("rarity_rank5_threshold")]
    protected float _rarityRank5Threshold;

    [Column("bet_unit")]
    protected int _betUnit;

    [Column("max_bet_count")]
    protected int _maxBetCount;
    #endregion

    #region  IEntity ////   
    /// <summary>
    /// Set from outside the class. No member of this class reads it, and Equals and GetHashCode
    /// leave it out.
    /// </summary>
    public GameContext Context { get; set; }
    #endregion

    #region  public properties ////   

    /// <summary>
    /// Reading Id before it is assigned throws InvalidOperationException, so code that may hold a
    /// new, unsaved entity should check IdAssigned first.
    /// </summary>
    public virtual int Id {
        get {
            if (!_id.HasValue)
                throw new System.InvalidOperationException("Id not yet assigned.");

            return _id.Value;
        }
        set { _id = value; }
    }

    public bool IdAssigned {
        get { return _id.HasValue; }
    }

    public float RarityRank1Threshold {
        get { return _rarityRank1Threshold; }
        set { _rarityRank1Threshold = value; }
    }

    public float RarityRank2Threshold {
        get { return _rarityRank2Threshold; }
        set { _rarityRank2Threshold = value; }
    }

    public float RarityRank3Threshold {
        get { return _rarityRank3Threshold; }
        set { _rarityRank3Threshold = value; }
    }

    public float RarityRank4Threshold {
        get { return _rarityRank4Threshold; }
        set { _rarityRank4Threshold = value; }
    }

    public float RarityRank5Threshold {
        get { return _rarityRank5Threshold; }
        set { _rarityRank5Threshold = value; }
    }

    public int BetUnit {
        get { return _betUnit; }
        set { _betUnit = value; }
    }

    public int MaxBetCount {
        get { return _maxBetCount; }
        set { _maxBetCount = value; }
    }
    #endregion

    #region  public method overrides ////
    /// <summary>
    /// The runtime type must be exactly SlotMachineSettings, so a subclass instance is never equal
    /// to one, even with the same field values. Floats are compared with ==, so a NaN threshold
    /// makes two distinct instances unequal even when every field matches.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null)
            return false;

        if (object.ReferenceEquals(this, obj))
            return true;

        if (obj.GetType() != typeof(SlotMachineSettings))
            return false;

        SlotMachineSettings other = (SlotMachineSettings)obj;
        return
            _id == other._id &&
            _rarityRank1Threshold == other._rarityRank1Threshold &&
            _rarityRank2Threshold == other._rarityRank2Threshold &&
            _rarityRank3Threshold == other._rarityRank3Threshold &&
            _rarityRank4Threshold == other._rarityRank4Threshold &&
            _rarityRank5Threshold == other._rarityRank5Threshold &&
            _betUnit == other._betUnit &&
            _maxBetCount == other._maxBetCount;
    }

    /// <summary>
    /// XOR of the field hashes, where an unassigned _id adds 0. XOR ignores order, so swapping
    /// values between fields gives the same hash: bet unit 10 with max bet count 5 hashes the same
    /// as 5 with 10, and Equals tells them apart. The hash follows mutable fields, so changing one
    /// while the object is a dictionary key or set member makes it unfindable.
    /// </summary>
    public override int GetHashCode() {
        return _id.GetHashCode() ^ _rarityRank1Threshold.GetHashCode() ^ _rarityRank2Threshold.GetHashCode() ^ _rarityRank3Threshold.GetHashCode() ^ _rarityRank4Threshold.GetHashCode() ^ _rarityRank5Threshold.GetHashCode() ^ _betUnit.GetHashCode() ^ _maxBetCount.GetHashCode();
    }

    /// <summary>
    /// An unassigned _id formats as an empty value after "_id=".
    /// </summary>
    public override string ToString() {
        return string.Format("[SlotMachineSettings:  _id={0}, _rarityRank1Threshold={1}, _rarityRank2Threshold={2}, _rarityRank3Threshold={3}, _rarityRank4Threshold={4}, _rarityRank5Threshold={5}, _betUnit={6}, _maxBetCount={7}]", new object[] { _id, _rarityRank1Threshold, _rarityRank2Threshold, _rarityRank3Threshold, _rarityRank4Threshold, _rarityRank5Threshold, _betUnit, _maxBetCount });
    }
    #endregion

    #region  derived properties ////
    /// <summary>
    /// Evaluated lazily, so each enumeration reads the properties afresh and shows later changes.
    /// It yields exactly five values, from rank 1 to rank 5.
    /// </summary>
    public IEnumerable<float> RarityRankThresholds {
        get {
            yield return RarityRank1Threshold;
            yield return RarityRank2Threshold;
            yield return RarityRank3Threshold;
            yield return RarityRank4Threshold;
            yield return RarityRank5Threshold;
        }
    }
    #endregion

    #region  field accessors ////
    /// <summary>
    /// Names in the switch must match the field names exactly. Any other name, including a property
    /// name, throws NotSupportedException instead of returning null.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
        /// <summary>
        /// Each delegate casts its argument to SlotMachineSettings only when it runs, so passing
        /// another type throws InvalidCastException then, not when the delegate is fetched. Values
        /// come back boxed, and _id comes back as a boxed int or null.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch (propOrFieldInfo.Name) {
                case "_id":
                    return obj => ((SlotMachineSettings)obj)._id;
                case "_rarityRank1Threshold":
                    return obj => ((SlotMachineSettings)obj)._rarityRank1Threshold;
                case "_rarityRank2Threshold":
                    return obj => ((SlotMachineSettings)obj)._rarityRank2Threshold;
                case "_rarityRank3Threshold":
                    return obj => ((SlotMachineSettings)obj)._rarityRank3Threshold;
                case "_rarityRank4Threshold":
                    return obj => ((SlotMachineSettings)obj)._rarityRank4Threshold;
                case "_rarityRank5Threshold":
                    return obj => ((SlotMachineSettings)obj)._rarityRank5Threshold;
                case "_betUnit":
                    return obj => ((SlotMachineSettings)obj)._betUnit;
                case "_maxBetCount":
                    return obj => ((SlotMachineSettings)obj)._maxBetCount;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        /// <summary>
        /// Setters unbox with a direct cast, so each value must arrive boxed as the field's own
        /// type: an int for _id, _betUnit and _maxBetCount, and a float for the thresholds. A boxed
        /// double or long, or null for _id, throws at assignment.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch (propOrFieldInfo.Name) {
                case "_id":
                    return (obj, val) => ((SlotMachineSettings)obj)._id = (int)val;
                case "_rarityRank1Threshold":
                    return (obj, val) => ((SlotMachineSettings)obj)._rarityRank1Threshold = (float)val;
                case "_rarityRank2Threshold":
                    return (obj, val) => ((SlotMachineSettings)obj)._rarityRank2Threshold = (float)val;
                case "_rarityRank3Threshold":
                    return (obj, val) => ((SlotMachineSettings)obj)._rarityRank3Threshold = (float)val;
                case "_rarityRank4Threshold":
                    return (obj, val) => ((SlotMachineSettings)obj)._rarityRank4Threshold = (float)val;
                case "_rarityRank5Threshold":
                    return (obj, val) => ((SlotMachineSettings)obj)._rarityRank5Threshold = (float)val;
                case "_betUnit":
                    return (obj, val) => ((SlotMachineSettings)obj)._betUnit = (int)val;
                case "_maxBetCount":
                    return (obj, val) => ((SlotMachineSettings)obj)._maxBetCount = (int)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
    #endregion
}
