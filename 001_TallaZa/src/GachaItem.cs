/*
 * Maps one row of the gacha_items table onto protected fields tagged with Column, and exposes them
 * through plain properties, a few of which add a default (Count) or a conversion (LanguageMask).
 * The nested MappedFieldAccessorProvider, named in the Table attribute, gives the data layer a
 * getter and setter delegate for each field name. IsValid judges from the weight, item type and
 * item id whether the row is a usable item. Equals, GetHashCode and ToString all work over the
 * same thirteen raw fields and leave Context out.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;

/// <summary>
/// MappedFieldAccessorProviderType points the data layer at the nested provider, so a Column field
/// added below also needs a case in both of its switches, or a lookup for that field throws
/// NotSupportedException.
/// </summary>
[Table("gacha_items", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(GachaItem.MappedFieldAccessorProvider))]
public class GachaItem : IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext>
{
	/// <summary>
	/// Stays null until a row is loaded or Id is set; the Id getter throws while it is null, so
	/// check IdAssigned first.
	/// </summary>
	[PrimaryKey, Column("id")]
	protected int? _id;
	
	[Column("rarity_type")]
	protected gacha_items_rarity_type _rarityType;
	
	[Column("item_type")]
	protected gacha_items_item_type _itemType;
	
	[Column("item_id")]
	protected int? _itemId;
	
	[Column("count")]
	protected int? _count;
	
	[Column("coin")]
	protected ProtectedInteger? _coin;

	[Column("marble")]
	protected ProtectedInteger? _marble;
	
	/// <summary>
	/// Null and 0 mean different things to IsValid: only an explicit 0 marks the row invalid.
	/// </summary>
	[Column("win_weight")]
	protected int? _winWeight;
	
	[Column("deleted")]
	protected int _deleted;
	
	[Column("created")]
	protected DateTime? _created;
	
	[Column("modified")]
	protected DateTime? _modified;
	
	[Column("language_mask")]
	protected long _languageMask;
	
	[Column("adjustment_mode")]
	protected gacha_items_adjustment_type _adjustmentMode;
	
	public GachaItem ()
	{}
	
	[ProtectFromCodeGenerator]
	public int Count 
	{ 
      	get 
        {
			// A null count reads as 1, so a row with no count value yields one unit; the raw null
			// is still what Equals compares and what the accessor provider hands to the data
			// layer.
			return _count ?? 1; 
        }
    }

	[ProtectFromCodeGenerator]
    public LSLanguageMask LanguageMask {
        get {
            // Builds a fresh LSLanguageMask from the stored bits on each read; since the bits are
            // copied as a long, changes to the returned mask reach this row only when assigned
            // back through the setter.
            return new LSLanguageMask (_languageMask);
        }
        set {
            _languageMask = value.BitMask;
        }
    }

	// 有効なガチャアイテムであるかどうかを取得する
	public bool IsValid {
		get {
			// An explicit weight of 0 makes the row invalid, while a null weight passes this
			// check.
			if(WinWeight == 0 && WinWeight != null) {
				return false;
			}
			// Item rows also need a nonzero ItemId: ItemType Item with ItemId null or 0 gives
			// false, while with ItemId 12 it falls through to true.
			switch(ItemType) {
			case gacha_items_item_type.None:
				return false;
			case gacha_items_item_type.Item:
				if (ItemId == null || ItemId.Value == 0) {
					return false;
				}
				break;
			}
			// Item types other than None and Item reach here valid without any ItemId check.
			return true;
		}
	}
	
	#region context extensions
	public GameContext Context { get; set; }
	#endregion
    
    #region properties
    public virtual int Id {
        get {
            if ( _id == null )
                throw new InvalidOperationException("Id not yet assigned.");
            return _id.Value;
        }
        set {
            _id = value;
        }
    }
    
    public bool IdAssigned {
        // Lets callers test for an assigned id without triggering the exception in Id.
        get { return _id.HasValue; }
    }

	public gacha_items_rarity_type RarityType {
        get {
            return _rarityType;
        }
        set {
            _rarityType = value;
        }
    }
	
	public gacha_items_item_type ItemType {
        get {
            return _itemType;
        }
        set {
            _itemType = value;
        }
    }

	public int? ItemId {
        get {
            return _itemId;
        }
        set {
            _itemId = value;
        }
    }
	
	public ProtectedInteger? Coin {
        get {
            return _coin;
        }
        set {
            _coin = value;
        }
    }

	public ProtectedInteger? Marble {
        get {
            return _marble;
        }
        set {
            _marble = value;
        }
    }

	public int? WinWeight {
        get {
            return _winWeight;
        }
        set {
            _winWeight = value;
        }
    }

	public int Deleted {
        get {
            return _deleted;
        }
        set {
            _deleted = value;
        }
    }

	public DateTime? Created {
        get {
            return _created;
        }
        set {
            _created = value;
        }
    }

	public DateTime? Modified {
        get {
            return _modified;
        }
        set {
            _modified = value;
        }
    }

	public gacha_items_adjustment_type AdjustmentMode {
        get {
            return _adjustmentMode;
        }
        set {
            _adjustmentMode = value;
        }
    }
	
    #endregion
    
    public override bool Equals(object obj)
    {
        if ( obj == null )
            return false;
        
        if ( ReferenceEquals(this, obj) )
            return true;
        
        // Requires the exact type, so an instance of a subclass never equals a GachaItem even with
        // identical fields.
        if ( obj.GetType() != typeof(GachaItem) )
            return false;
        
        var dest = (GachaItem)obj;
        
        // Compares raw fields, not properties: a row with _count null and one with _count 1 both
        // report Count 1 yet are unequal.
        return _id == dest._id
			&& _rarityType == dest._rarityType
			&& _itemType == dest._itemType
			&& _itemId == dest._itemId
			&& _count == dest._count
			&& _coin == dest._coin
			&& _marble == dest._marble
			&& _winWeight == dest._winWeight
			&& _deleted == dest._deleted
			&& _created == dest._created
			&& _modified == dest._modified
			&& _languageMask == dest._languageMask
			&& _adjustmentMode == dest._adjustmentMode;
    }
    
    public override int GetHashCode()
    {
        // XORs every field that Equals compares, so equal items get equal hashes; a null nullable
        // field contributes 0.
        return _id.GetHashCode()^_rarityType.GetHashCode()^_itemType.GetHashCode()^_itemId.GetHashCode()^_count.GetHashCode()^_coin.GetHashCode()^_marble.GetHashCode()^_winWeight.GetHashCode()^_deleted.GetHashCode()^_created.GetHashCode()^_modified.GetHashCode()^_languageMask.GetHashCode()^_adjustmentMode.GetHashCode();
    }
    
    public override string ToString()
    {
        // Prints raw field values, so a null count shows as empty rather than the 1 that Count
        // returns.
        return string.Format("[GachaItem:  _id={0}, _rarityType={1}, _itemType={2}, _itemId={3}, _count={4}, _coin={5}, _marble={6}, _winWeight={7}, _deleted={8}, _created={9}, _modified={10}, _languageMask={11}, _adjustmentMode={12}]", _id, _rarityType, _itemType, _itemId, _count, _coin, _marble, _winWeight, _deleted, _created, _modified, _languageMask, _adjustmentMode);
    }
    
    /// <summary>
    /// Switches on the exact field identifier string, so a field rename must be matched here in
    /// both methods.
    /// </summary>
    class MappedFieldAccessorProvider : IMappedFieldAccessorProvider 
    {
        public System.Func<object, object> GetGetFunc( PropertyOrFieldInfo propOrFieldInfo )
        {
            switch ( propOrFieldInfo.Name )
            {
            	case "_id": return obj => ((GachaItem)obj)._id;
                case "_rarityType": return obj => ((GachaItem)obj)._rarityType;
                case "_itemType": return obj => ((GachaItem)obj)._itemType;
                case "_itemId": return obj => ((GachaItem)obj)._itemId;
                case "_count": return obj => ((GachaItem)obj)._count;
                case "_coin": return obj => ((GachaItem)obj)._coin;
                case "_marble": return obj => ((GachaItem)obj)._marble;
                case "_winWeight": return obj => ((GachaItem)obj)._winWeight;
                case "_deleted": return obj => ((GachaItem)obj)._deleted;
                case "_created": return obj => ((GachaItem)obj)._created;
                case "_modified": return obj => ((GachaItem)obj)._modified;
                case "_languageMask": return obj => ((GachaItem)obj)._languageMask;
                case "_adjustmentMode": return obj => ((GachaItem)obj)._adjustmentMode;
            }
            
            throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
        }
        
        public System.Action<object, object> GetSetFunc( PropertyOrFieldInfo propOrFieldInfo )
        {
            switch ( propOrFieldInfo.Name )
            {
            	// Setters unbox with a direct cast, so each value must arrive boxed as the field's
            	// type; enum fields expect a boxed int, which is unboxed and then converted to the
            	// enum.
            	case "_id": return (obj, val) => ((GachaItem)obj)._id = (int)val;
                case "_rarityType": return (obj, val) => ((GachaItem)obj)._rarityType = (gacha_items_rarity_type)(int)val;
                case "_itemType": return (obj, val) => ((GachaItem)obj)._itemType = (gacha_items_item_type)(int)val;
                case "_itemId": return (obj, val) => ((GachaItem)obj)._itemId = (int?)val;
                case "_count": return (obj, val) => ((GachaItem)obj)._count = (int?)val;
                case "_coin": return (obj, val) => ((GachaItem)obj)._coin = (ProtectedInteger?)val;
                case "_marble": return (obj, val) => ((GachaItem)obj)._marble = (ProtectedInteger?)val;
                case "_winWeight": return (obj, val) => ((GachaItem)obj)._winWeight = (int?)val;
                case "_deleted": return (obj, val) => ((GachaItem)obj)._deleted = (int)val;
                case "_created": return (obj, val) => ((GachaItem)obj)._created = (DateTime?)val;
                case "_modified": return (obj, val) => ((GachaItem)obj)._modified = (DateTime?)val;
                case "_languageMask": return (obj, val) => ((GachaItem)obj)._languageMask = (long)val;
                case "_adjustmentMode": return (obj, val) => ((GachaItem)obj)._adjustmentMode = (gacha_items_adjustment_type)(int)val;
            }
            
            throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
         }
    }
}
