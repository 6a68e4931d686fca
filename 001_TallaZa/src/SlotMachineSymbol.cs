/*
 * Maps one row of slot_machine_symbols to a symbol with a sprite, a name, and a prize made of a
 * type, an optional item id, a quantity and a rank. Sprite and PrizeItem turn the stored ids into
 * objects through the attached GameContext, so their getters work only after Context is set, while
 * their setters store just the id. GetRequiredAssetBundles and GetPrize build on these: the first
 * yields the sprite's bundle data and the second scales the prize quantity by the bet count. The
 * nested MappedFieldAccessorProvider gives the data layer typed get and set delegates for each
 * column field.
 */
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System;
using System.Collections.Generic;

[Table("slot_machine_symbols", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(SlotMachineSymbol.MappedFieldAccessorProvider))]
public class SlotMachineSymbol : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
    #region  fields ////   
    [PrimaryKey]
    [Column("id")]
    protected int? _id;

    [Column("sprite_id")]
    protected int _spriteId;

    [Column("name")]
    protected string _name;

    [Column("prize_type")]
    protected LSReceivableRewardType _prizeType;

    /// <summary>
    /// Null means the prize has no item, and both GetPrize and PrizeItem branch on it.
    /// </summary>
    [Column("prize_item_id")]
    protected int? _prizeItemId;

    [Column("prize_quantity")]
    protected int _prizeQuantity;

    [Column("prize_rank")]
    protected int _prizeRank;
    #endregion

    #region  IEntity ////
    /// <summary>
    /// Must be set before Sprite, PrizeItem or GetRequiredAssetBundles is used, since each of them
    /// throws InvalidOperationException without it.
    /// </summary>
    public GameContext Context { get; set; }
    #endregion

    #region  public properties ////   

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

    public int SpriteId {
        get { return _spriteId; }
        set { _spriteId = value; }
    }

    public string Name {
        get { return _name; }
        set { _name = value; }
    }

    public LSReceivableRewardType PrizeType {
        get { return _prizeType; }
        set { _prizeType = value; }
    }

    public int? PrizeItemId {
        get { return _prizeItemId; }
        set { _prizeItemId = value; }
    }

    public int PrizeQuantity {
        get { return _prizeQuantity; }
        set { _prizeQuantity = value; }
    }

    public int PrizeRank {
        get { return _prizeRank; }
        set { _prizeRank = value; }
    }
    #endregion

    #region  many references ////   
    /// <summary>
    /// The getter looks up the stored SpriteId through Context.Sprites.Get. The setter rejects null
    /// because SpriteId is not nullable, and it keeps only the id, not the object.
    /// </summary>
    public Sprite Sprite {
        get { 
            if (Context == null)
                throw new System.InvalidOperationException("Context not yet attached.");
            return Context.Sprites.Get(SpriteId); 
        }
        set { 
            if (value == null)
                throw new System.ArgumentNullException("value");

            SpriteId = value.Id; 
        }
    }

    /// <summary>
    /// The Context check runs before the null test, so even a symbol with no prize item throws when
    /// Context is missing. A null PrizeItemId returns null without a lookup, and assigning null
    /// clears the id.
    /// </summary>
    public Item PrizeItem {
        get { 
            if (Context == null)
                throw new System.InvalidOperationException("Context not yet attached.");

            return (PrizeItemId == null) ? null : Context.Items.Get(PrizeItemId.Value); 
        }
        set { 
            if (value == null) {
                PrizeItemId = null;
            } else {
                PrizeItemId = value.Id; 
            }
        }
    }
    #endregion

    #region  public method overrides ////
    /// <summary>
    /// Needs an exact type match. _name compares by string value through ==, and _prizeItemId
    /// matches only when both are null or both hold the same number.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null)
            return false;

        if (object.ReferenceEquals(this, obj))
            return true;

        if (obj.GetType() != typeof(SlotMachineSymbol))
            return false;

        SlotMachineSymbol other = (SlotMachineSymbol)obj;
        return
            _id == other._id &&
            _spriteId == other._spriteId &&
            _name == other._name &&
            _prizeType == other._prizeType &&
            _prizeItemId == other._prizeItemId &&
            _prizeQuantity == other._prizeQuantity &&
            _prizeRank == other._prizeRank;
    }

    /// <summary>
    /// A null _name and an unassigned _id or _prizeItemId each add 0 to the XOR. Since every term
    /// is a mutable field, changing any of them changes the hash.
    /// </summary>
    public override int GetHashCode() {
        return _id.GetHashCode() ^ _spriteId.GetHashCode() ^ (!object.ReferenceEquals(_name, null) ? _name.GetHashCode() : 0) ^ _prizeType.GetHashCode() ^ _prizeItemId.GetHashCode() ^ _prizeQuantity.GetHashCode() ^ _prizeRank.GetHashCode();
    }

    public override string ToString() {
        return string.Format("[SlotMachineSymbol:  _id={0}, _spriteId={1}, _name={2}, _prizeType={3}, _prizeItemId={4}, _prizeQuantity={5}, _prizeRank={6}]", new object[] { _id, _spriteId, _name, _prizeType, _prizeItemId, _prizeQuantity, _prizeRank });
    }
    #endregion

    #region  public methods ////   
    /// <summary>
    /// Deferred, so the Sprite lookup and any Context exception happen on the first enumeration,
    /// not at the call. It yields nothing when the lookup returns null and one entry otherwise.
    /// </summary>
    public IEnumerable<AssetBundleData> GetRequiredAssetBundles() {
        if(this.Sprite != null) {
            yield return this.Sprite.AssetBundlesDataItem;
        }
    }

    /// <summary>
    /// Multiplies the per-symbol quantity by betCount, so PrizeQuantity 3 with betCount 4 gives 12,
    /// and no overflow check is made here. The item id is passed as the last argument when present,
    /// and PaymentPlaceCode.NONE otherwise.
    /// </summary>
    public IReceivableReward GetPrize(int betCount) {
        if(this.PrizeItemId != null) {
            return LSReceivableReward.Create(PrizeType, PrizeQuantity * betCount, "SLOTMACHINE_WIN", PrizeItemId.Value);
        } else {
            return LSReceivableReward.Create(PrizeType, PrizeQuantity * betCount, "SLOTMACHINE_WIN", PaymentPlaceCode.NONE);
        }
    }
    #endregion

    #region  field accessors ////
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
        /// <summary>
        /// Each delegate casts its argument to SlotMachineSymbol only when it runs. _id and
        /// _prizeItemId come back as a boxed int or null, and _prizeType comes back as the boxed
        /// enum.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch (propOrFieldInfo.Name) {
                case "_id":
                    return obj => ((SlotMachineSymbol)obj)._id;
                case "_spriteId":
                    return obj => ((SlotMachineSymbol)obj)._spriteId;
                case "_name":
                    return obj => ((SlotMachineSymbol)obj)._name;
                case "_prizeType":
                    return obj => ((SlotMachineSymbol)obj)._prizeType;
                case "_prizeItemId":
                    return obj => ((SlotMachineSymbol)obj)._prizeItemId;
                case "_prizeQuantity":
                    return obj => ((SlotMachineSymbol)obj)._prizeQuantity;
                case "_prizeRank":
                    return obj => ((SlotMachineSymbol)obj)._prizeRank;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }

        /// <summary>
        /// _prizeType is unboxed as int and then cast to the enum, so the stored integer is kept as
        /// it is, even one that no enum member names. _prizeItemId accepts null or a boxed int,
        /// while _id and the other int fields throw on null or on a boxed long or double.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch (propOrFieldInfo.Name) {
                case "_id":
                    return (obj, val) => ((SlotMachineSymbol)obj)._id = (int)val;
                case "_spriteId":
                    return (obj, val) => ((SlotMachineSymbol)obj)._spriteId = (int)val;
                case "_name":
                    return (obj, val) => ((SlotMachineSymbol)obj)._name = (string)val;
                case "_prizeType":
                    return (obj, val) => ((SlotMachineSymbol)obj)._prizeType = (LSReceivableRewardType)(int)val;
                case "_prizeItemId":
                    return (obj, val) => ((SlotMachineSymbol)obj)._prizeItemId = (int?)val;
                case "_prizeQuantity":
                    return (obj, val) => ((SlotMachineSymbol)obj)._prizeQuantity = (int)val;
                case "_prizeRank":
                    return (obj, val) => ((SlotMachineSymbol)obj)._prizeRank = (int)val;
            }
            throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
    }
    #endregion
}
