/*
 * Maps a row of npc_cloth_changes, which is a priced outfit for a character made of a body plus
 * head, body and foot cloths, along with its price, price type and sort number. It implements
 * IClothChangeUnit so that clothing-change code can test, apply, render and buy it. Testing and
 * dressing are handed to PlayerNpcCustomPart, the only target type those two methods act on. The
 * reference properties resolve ids through the attached GameContext and cast the results to
 * specific item types, so an entry of another kind resolves to null. A nested provider gives the
 * data layer per-field getter and setter delegates.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using UnityEngine;

/// <summary>
/// Names the table and the nested accessor provider type; of the Check flags, only the primary-key
/// check is enabled.
/// </summary>
[Table("npc_cloth_changes",
       OptIn = true,
       CheckCollationAttribute = false,
       CheckPrimaryKeyAttribute = true,
       CheckAutoIncrementAttribute = false,
       CheckIndexedAttribute = false,
       CheckNotNullAttribute = false,
       CheckMaxStringLengthAttribute = false,
       MappedFieldAccessorProviderType = typeof(NpcClothChange.MappedFieldAccessorProvider))]
public class NpcClothChange : IEntity, IIdAssignableEntity, IHasContext<GameContext>, IClothChangeUnit, IComparable<IClothChangeUnit>
{
    #region Fields

    /// <summary>
    /// Null until an id is assigned. Until then, Id throws, and so does anything that reads it,
    /// such as BuyByCoin and tied comparisons in CompareTo.
    /// </summary>
    [Column("id"),
     PrimaryKey]
    protected int? _id;

    [Column("character_id")]
    protected int _characterId;

    [Column("body_id")]
    protected int _bodyId;

    [Column("head_cloth_id")]
    protected int _headClothId;

    [Column("body_cloth_id")]
    protected int _bodyClothId;

    [Column("foot_cloth_id")]
    protected int _footClothId;

    [Column("price")]
    protected int _price;

    /// <summary>
    /// The column value arrives as an int, which the setter delegate converts to the enum.
    /// BuyByCoin only proceeds when this is Coin.
    /// </summary>
    [Column("price_type")]
    protected clothes_price_type _priceType;

    /// <summary>
    /// The primary ordering key in CompareTo, with Id breaking ties.
    /// </summary>
    [Column("sort_no")]
    protected int _sortNo;

    #endregion

    #region Constructors

    public NpcClothChange()
    {
    }

    /// <summary>
    /// Any target that is not a PlayerNpcCustomPart returns false instead of throwing. Otherwise
    /// the target decides through Wears. This is an explicit interface member, reachable only
    /// through IClothChangeUnit.
    /// </summary>
    bool IClothChangeUnit.IsWornBy(IClothChangeTarget playerCharacter)
    {
        var playerNpcCustomPart = playerCharacter as PlayerNpcCustomPart;
        if(playerNpcCustomPart == null)
        {
            return false;
        }

        return playerNpcCustomPart.Wears(this);
    }

    /// <summary>
    /// Unlike IsWornBy, a target of any other type is treated as an error here, and the method
    /// throws ArgumentException.
    /// </summary>
    void IClothChangeUnit.Dress(IClothChangeTarget playerCharacter)
    {
        var playerNpcCustomPart = playerCharacter as PlayerNpcCustomPart;
        if(playerNpcCustomPart == null)
        {
            throw new ArgumentException("playerCharacter must be PlayerNpcCustomPart.");
        }

        playerNpcCustomPart.DressIn(this);
    }

    /// <summary>
    /// Attaches the head, body and foot cloths and then the body, in that order, passing merge
    /// through unchanged. Any part whose lookup returns null, because it is missing or of another
    /// item type, is skipped. Each lookup requires Context, so this throws if no context is
    /// attached.
    /// </summary>
    void IClothChangeUnit.AttachPartsTo(CharacterSprite sprite, bool merge)
    {
        if(this.HeadCloth != null)
        {
            this.HeadCloth.AttachPartsTo(sprite, merge);
        }
        if(this.BodyCloth != null)
        {
            this.BodyCloth.AttachPartsTo(sprite, merge);
        }
        if(this.FootCloth != null)
        {
            this.FootCloth.AttachPartsTo(sprite, merge);
        }
        if(this.Body != null)
        {
            this.Body.AttachPartsTo(sprite, merge);
        }
    }

    /// <summary>
    /// Both arguments must be non-null. A price type other than Coin logs a warning and returns
    /// false without touching coins. The player is dressed only after RemoveCoin succeeds, so a
    /// failed payment leaves the outfit unchanged. The reason string includes the id; for example,
    /// Id 12 gives "BUY_CLOTH_12".
    /// </summary>
    bool IClothChangeUnit.BuyByCoin(Player player, IClothChangeTarget playerCharacter)
    {
        if(player == null)
        {
            throw new ArgumentNullException("player");
        }
        if(playerCharacter == null)
        {
            throw new ArgumentNullException("playerCharacter");
        }
        if(PriceType != clothes_price_type.Coin)
        {
            Debug.LogWarning("this cloth price type is not coin.");
            return false;
        }

        if (player.RemoveCoin(Price, "BUY_CLOTH_" + Id))
        {
            playerCharacter.DressIn(this);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Orders by SortNo and then by Id. For example, SortNo 2 with Id 9 sorts before SortNo 3 with
    /// Id 1, and among SortNo 2 entries Id 4 sorts before Id 9. Any other implementation, or null,
    /// compares as equal (0).
    /// </summary>
    int IComparable<IClothChangeUnit>.CompareTo(IClothChangeUnit other)
    {
        var otherNpcClothChange = other as NpcClothChange;
        if (otherNpcClothChange != null)
        {
            int result = this.SortNo.CompareTo(otherNpcClothChange.SortNo);
            if (result == 0)
            {
                result = this.Id.CompareTo(otherNpcClothChange.Id);
            }
            return result;
        }
        return 0;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Must be set before any reference property is read or AttachPartsTo is called. Those members
    /// throw InvalidOperationException without it.
    /// </summary>
    public GameContext Context { get; set; }

    /// <summary>
    /// Throws InvalidOperationException while _id is null, so check IdAssigned first on rows that
    /// may be new.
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
        set { _id = value; }
    }

    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    public int CharacterId
    {
        get { return _characterId; }
        set { _characterId = value; }
    }

    public int BodyId
    {
        get { return _bodyId; }
        set { _bodyId = value; }
    }

    public int HeadClothId
    {
        get { return _headClothId; }
        set { _headClothId = value; }
    }

    public int BodyClothId
    {
        get { return _bodyClothId; }
        set { _bodyClothId = value; }
    }

    public int FootClothId
    {
        get { return _footClothId; }
        set { _footClothId = value; }
    }

    public int Price
    {
        get { return _price; }
        set { _price = value; }
    }
    public clothes_price_type PriceType
    {
        get { return _priceType; }
        set { _priceType = value; }
    }
    public int SortNo
    {
        get { return _sortNo; }
        set { _sortNo = value; }
    }

    #region References

    /// <summary>
    /// Resolves CharacterId through Context.Characters on every read. The setter rejects null and
    /// stores only value.Id.
    /// </summary>
    public Character Character
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.Characters.Get(CharacterId);
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            CharacterId = value.Id;
        }
    }

    /// <summary>
    /// Uses an as-cast, so a body entry that is not a FullBodyTableItem reads as null.
    /// AttachPartsTo then skips it.
    /// </summary>
    public FullBodyTableItem Body
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.Bodies.Get(BodyId) as FullBodyTableItem;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            BodyId = value.Id;
        }
    }

    /// <summary>
    /// Returns null when the cloth with HeadClothId is not a HatClothTableItem. The setter stores
    /// only the id.
    /// </summary>
    public HatClothTableItem HeadCloth
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.Clothes.Get(HeadClothId) as HatClothTableItem;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            HeadClothId = value.Id;
        }
    }

    /// <summary>
    /// Returns null when the cloth with BodyClothId is not a BodyClothTableItem.
    /// </summary>
    public BodyClothTableItem BodyCloth
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.Clothes.Get(BodyClothId) as BodyClothTableItem;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            BodyClothId = value.Id;
        }
    }

    /// <summary>
    /// Returns null when the cloth with FootClothId is not a ShoesClothTableItem.
    /// </summary>
    public ShoesClothTableItem FootCloth
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }
            return Context.Clothes.Get(FootClothId) as ShoesClothTableItem;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            FootClothId = value.Id;
        }
    }

    #endregion References

    #endregion

    #region Methods

    /// <summary>
    /// Compares all nine mapped fields and ignores Context. It requires exactly this runtime type,
    /// so a subclass instance is never equal to one of this class.
    /// </summary>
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
        if (obj.GetType() != typeof(NpcClothChange))
        {
            return false;
        }

        var other = (NpcClothChange) obj;
        return _id == other._id && _id.HasValue == other._id.HasValue && _characterId == other._characterId &&
               _bodyId == other._bodyId && _headClothId == other._headClothId && _bodyClothId == other._bodyClothId &&
               _footClothId == other._footClothId && _price == other._price && _priceType == other._priceType &&
               _sortNo == other._sortNo;
    }

    /// <summary>
    /// XORs every field hash, with a null _id contributing 0. Fields holding the same values in
    /// swapped places collide, for example price 5 with sort 7 versus price 7 with sort 5, but
    /// equal objects always hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return _id.GetHashCode() ^ _characterId.GetHashCode() ^ _bodyId.GetHashCode() ^
               _headClothId.GetHashCode() ^ _bodyClothId.GetHashCode() ^ _footClothId.GetHashCode() ^
               _price.GetHashCode() ^ _priceType.GetHashCode() ^ _sortNo.GetHashCode();
    }

    /// <summary>
    /// Prints the raw fields, including a null _id, so it is safe to call on rows that are not yet
    /// saved or attached.
    /// </summary>
    public override string ToString()
    {
        return string.Format(
            "[NpcClothChange:  _id={0}, _characterId={1}, _bodyId={2}, _headClothId={3}, _bodyClothId={4}, _footClothId={5}, _price={6}, _priceType={7}, _sortNo={8}]",
            _id, _characterId, _bodyId, _headClothId, _bodyClothId, _footClothId,
            _price, _priceType, _sortNo);
    }

    /// <summary>
    /// Maps each column field name to delegates that read or write the protected fields. The Table
    /// attribute points the data layer to this provider.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Asking for an unknown name throws NotSupportedException right away. The price type
        /// getter returns the boxed enum value.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => (int?) ((NpcClothChange) obj)._id;
                case "_characterId":
                    return obj => (int) ((NpcClothChange) obj)._characterId;
                case "_bodyId":
                    return obj => (int) ((NpcClothChange) obj)._bodyId;
                case "_headClothId":
                    return obj => (int) ((NpcClothChange) obj)._headClothId;
                case "_bodyClothId":
                    return obj => (int) ((NpcClothChange) obj)._bodyClothId;
                case "_footClothId":
                    return obj => (int) ((NpcClothChange) obj)._footClothId;
                case "_price":
                    return obj => (int) ((NpcClothChange) obj)._price;
                case "_priceType":
                    return obj => (clothes_price_type) ((NpcClothChange) obj)._priceType;
                case "_sortNo":
                    return obj => (int) ((NpcClothChange) obj)._sortNo;
                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        /// <summary>
        /// Each delegate unboxes val into its field; val must be an int here, because even the _id
        /// case casts to int.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj, val) => ((NpcClothChange) obj)._id = (int) val;
                case "_characterId":
                    return (obj, val) => ((NpcClothChange) obj)._characterId = (int) val;
                case "_bodyId":
                    return (obj, val) => ((NpcClothChange) obj)._bodyId = (int) val;
                case "_headClothId":
                    return (obj, val) => ((NpcClothChange) obj)._headClothId = (int) val;
                case "_bodyClothId":
                    return (obj, val) => ((NpcClothChange) obj)._bodyClothId = (int) val;
                case "_footClothId":
                    return (obj, val) => ((NpcClothChange) obj)._footClothId = (int) val;
                case "_price":
                    return (obj, val) => ((NpcClothChange) obj)._price = (int) val;
                case "_priceType":
                    // Unboxes the stored integer and converts it to clothes_price_type, so the
                    // column holds the enum as a number.
                    return (obj, val) => ((NpcClothChange) obj)._priceType = (clothes_price_type) (int) val;
                case "_sortNo":
                    return (obj, val) => ((NpcClothChange) obj)._sortNo = (int) val;
                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
}
#endregion Methods
