/*
 * Maps one row of the level_buildings table onto an object whose fields are the stored columns,
 * for use with a GameContext. The nested MappedFieldAccessorProvider gives the data layer one
 * getter and one setter delegate per mapped field, chosen by the field's name, so values are read
 * and written without reflection. Properties marked ProtectFromCodeGenerator turn null columns
 * into fixed defaults, while the plain properties pass the stored values through unchanged.
 * Equals, GetHashCode and ToString each cover all twenty-five column fields. AssetBundleData
 * resolves the stored id through the attached Context, so Context must be set before that getter
 * is read.
 */
using System;
using TallaZa.CodeGenerator;
using TallaZa.Data;
using TallaZa.Data.SQLite;

#pragma warning disable CS0105

/// <summary>
/// The table is opt-in, so only fields carrying a Column attribute are mapped, and of the column
/// attributes only the primary key is checked. MappedFieldAccessorProviderType names the nested
/// provider, which must have a case for every Column field listed here.
/// </summary>
[Table ("level_buildings", OptIn = true,
        CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false,
        CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false,
        MappedFieldAccessorProviderType = typeof (LevelBuilding.MappedFieldAccessorProvider))]
public class LevelBuilding
:   IEntity
,   IIdAssignableEntity
,   IHasContext<GameContext>
{
    /// <summary>
    /// Stays null until the data layer or the Id setter gives it a value; IdAssigned and the Id
    /// getter both test that state.
    /// </summary>
    [Column ("id"), PrimaryKey]
    protected int? _id;

    [Column ("building_id")]
    protected int? _buildingId;

    [Column ("level")]
    protected int _level;

    /// <summary>
    /// Not nullable, so a new instance holds 0 here until it is set or loaded, and no fallback
    /// value applies.
    /// </summary>
    [Column ("experience_or_fill_count")]
    protected int _experienceOrFillCount;

    [Column ("income")]
    protected int? _income;

    [Column ("wait_time")]
    protected int? _waitTime;

    [Column ("required_coin")]
    protected int? _requiredCoin;

    [Column ("required_marble")]
    protected int? _requiredMarble;

    [Column ("required_player_level")]
    protected int? _requiredPlayerLevel;

    [Column ("max_collection_stock")]
    protected int? _maxCollectionStock;

    [Column ("min_collection_time")]
    protected int? _minCollectionTime;

    [Column ("movable_range_bonus")]
    protected int? _movableRangeBonus;

    [Column ("budget_bonus")]
    protected int? _budgetBonus;

    [Column ("bonus_percent")]
    protected int? _bonusPercent;

    [Column ("bonus_area_width")]
    protected int? _bonusAreaWidth;

    [Column ("resident_experience")]
    protected int? _residentExperience;

    [Column ("recovery_time")]
    protected int? _recoveryTime;

    /// <summary>
    /// Persisted as an ordinary column; nothing in this class filters rows by it.
    /// </summary>
    [Column ("deleted")]
    protected bool _deleted;

    [Column ("asset_bundle_id")]
    protected int? _assetBundleId;

    [Column ("marble_to_shorten_wait_time")]
    protected int? _marbleToShortenWaitTime;

    [Column ("marble_to_shorten_recovery_time")]
    protected int? _marbleToShortenRecoveryTime;

    /// <summary>
    /// Stored as ProtectedInteger rather than int; SellingPrice converts it to int? with an
    /// explicit cast before falling back to 0.
    /// </summary>
    [Column ("selling_price")]
    protected ProtectedInteger? _sellingPrice;

    [Column ("max_collection_player_experience")]
    protected int? _maxCollectionPlayerExperience;

    /// <summary>
    /// Both timestamps are plain DateTime values that this class never sets itself, so an instance
    /// that is not loaded from the table holds DateTime.MinValue in them.
    /// </summary>
    [Column ("created")]
    protected DateTime _created;

    [Column ("modified")]
    protected DateTime _modified;
    
    #region Constructors

    /// <summary>
    /// The data layer and callers start from this empty state: every nullable column is null and
    /// Level, ExperienceOrFillCount and Deleted are zero or false.
    /// </summary>
    public LevelBuilding ()
    {}
    #endregion
#region Properties

    /// <summary>
    /// A null column reads as 10. The setter stores a real value, so after MaxCollectionStock = 0
    /// the getter returns 0, not 10.
    /// </summary>
    [ProtectFromCodeGenerator]
    public int MaxCollectionStock {
        get {
            return _maxCollectionStock.HasValue ? _maxCollectionStock.Value : 10;
        }

        set {
            _maxCollectionStock = value;
        }
    }

    /// <summary>
    /// Uses the same fallback as MaxCollectionStock: null reads as 10. Any value that is set
    /// replaces that default, 0 included.
    /// </summary>
    [ProtectFromCodeGenerator]
    public int MinCollectionTime {
        get {
            return _minCollectionTime.HasValue ? _minCollectionTime.Value : 10;
        }

        set {
            _minCollectionTime = value;
        }
    }

    /// <summary>
    /// Passes the nullable field and a fallback of 0 to the shared SE9Utility helper. It has no
    /// setter, so the value can change only through the mapped field.
    /// </summary>
    [ProtectFromCodeGenerator]
    public int BonusPercent {
        get {
            return SE9Utility.Instance.ConverNullableInteger (_bonusPercent, 0);
        }
    }

    [ProtectFromCodeGenerator]
    public int BonusAreaWidth {
        get {   
            return SE9Utility.Instance.ConverNullableInteger (_bonusAreaWidth, 0);
        }
    }

    [ProtectFromCodeGenerator]
    public int RecoveryTime {
        get {           
            return SE9Utility.Instance.ConverNullableInteger (_recoveryTime, 0);
        }
    }

    /// <summary>
    /// The ProtectedInteger value is cast to int? first, so the helper gets the same nullable int
    /// input and 0 fallback as the other bonus getters.
    /// </summary>
    [ProtectFromCodeGenerator]
    public int SellingPrice {
        get {
            return SE9Utility.Instance.ConverNullableInteger ((int?)_sellingPrice, 0);
        }
    }

    /// <summary>
    /// A null column reads as 1, not 0. The property is read-only and is changed only through the
    /// mapper.
    /// </summary>
    [ProtectFromCodeGenerator]
    public int MaxCollectionPlayerExperience {
        get {
            return _maxCollectionPlayerExperience.HasValue ? _maxCollectionPlayerExperience.Value : 1;
        }
    }

    /// <summary>
    /// Reads the same field as ResidentExperience but hides null behind a default of 1, whereas
    /// ResidentExperience hands back the raw nullable value.
    /// </summary>
    [ProtectFromCodeGenerator]
    public int ResidentShoppingExperience {
        get {
            return _residentExperience.HasValue ? _residentExperience.Value : 1;
        }
    }
    
    [ProtectFromCodeGenerator]
    public int BudgetBonus {
        get {
            return SE9Utility.Instance.ConverNullableInteger (_budgetBonus, 0);
        }
    }

    /// <summary>
    /// A null column reads as 0. Assigning any int stores it, so the field can never be set back to
    /// null through this property.
    /// </summary>
    [ProtectFromCodeGenerator]
    public int RequiredCoin {
        get {
            return !_requiredCoin.HasValue ? 0 : _requiredCoin.Value;
        }

        set {
            _requiredCoin = value;
        }
    }  

    [ProtectFromCodeGenerator]
    public int RequiredMarble {
        get {
            return !_requiredMarble.HasValue ? 0 : _requiredMarble.Value;
        }

        set {
            _requiredMarble = value;
        }
    }


    /// <summary>
    /// Backed by the required_player_level column, so the level it reports is the player-level
    /// requirement stored for this row; null reads as 0.
    /// </summary>
    [ProtectFromCodeGenerator]
    public int RequiredResidentLevel {
        get {
            return !_requiredPlayerLevel.HasValue ? 0 : _requiredPlayerLevel.Value;
        }
        set {
            _requiredPlayerLevel = value;
        }
    }


    /// <summary>
    /// Is not a mapped column, so Equals, GetHashCode and ToString all ignore it. It is needed only
    /// where a lookup through the context happens, as in AssetBundleData.
    /// </summary>
    public GameContext Context {
        get;
        set;
    }

    /// <summary>
    /// Throws until an id exists, so code working with a new, unsaved row should check IdAssigned
    /// first. Setting any int makes IdAssigned true.
    /// </summary>
    public virtual int Id {
        get {
            if (!_id.HasValue) {
                throw new InvalidOperationException ("Id not yet assigned.");
            }

            return (int)_id;
        }

        set {
            _id = value;
        }
    }

    /// <summary>
    /// Lets callers test for an id without catching the exception that the Id getter throws.
    /// </summary>
    public bool IdAssigned {
        get {
            return _id.HasValue;
        }
    }

    public int? BuildingId {
        get {
            return _buildingId;
        }

        set {
            _buildingId = value;
        }
    }

    /// <summary>
    /// Not nullable, so a missing level is indistinguishable from level 0 here.
    /// </summary>
    public int Level {
        get {
            return _level;
        }
        
        set {
            _level = value;
        }
    }

    public int ExperienceOrFillCount {
        get {
            return _experienceOrFillCount;
        }

        set {
            _experienceOrFillCount = value;
        }
    }

    public int? Income {
        get {
            return _income;
        }

        set {
            _income = value;
        }
    }

    public int? WaitTime {
        get {
            return _waitTime;
        }

        set {
            _waitTime = value;
        }
    }

    public int? MovableRangeBonus {
        get {
            return _movableRangeBonus;
        }

        set {
            _movableRangeBonus = value;
        }
    }

    /// <summary>
    /// Returns null when the column is empty; read ResidentShoppingExperience where the default of
    /// 1 is wanted instead.
    /// </summary>
    public int? ResidentExperience {
        get {
            return _residentExperience;
        }

        set {
            _residentExperience = value;
        }
    }

    public bool Deleted {
        get {
            return _deleted;
        }

        set {
            _deleted = value;
        }
    }

    public int? AssetBundleId {
        get {
            return _assetBundleId;
        }

        set {
            _assetBundleId = value;
        }
    }

    public int? MarbleToShortenWaitTime {
        get {
            return _marbleToShortenWaitTime;
        }
        
        set {
            _marbleToShortenWaitTime = value;
        }
    }

    public int? MarbleToShortenRecoveryTime {
        get {
            return _marbleToShortenRecoveryTime;
        }

        set {
            _marbleToShortenRecoveryTime = value;
        }
    }

    public DateTime Created {
        get {
            return _created;
        }

        set {
            _created = value;
        }
    }

    public DateTime Modified {
        get {
            return _modified;
        }

        set {
            _modified = value;
        }
    }

    /// <summary>
    /// Resolves the stored AssetBundleId into the full record held by the context, instead of
    /// keeping an object reference in the row.
    /// </summary>
    public AssetBundleData AssetBundleData {
        get {
            // The Context check comes before the id check, so even a row with no asset bundle
            // throws when Context has not been attached.
            if (Context == null) {
                throw new InvalidOperationException ("Context not yet attached.");
            }

            // Returns null without a lookup when no id is stored; with AssetBundleId 7 it returns
            // Context.AssetBundleData.Get(7).
            return AssetBundleId == null ? null : Context.AssetBundleData.Get ((int)AssetBundleId);
        }

        // Stores only the id of the given record, so the setter works without a Context; passing
        // null clears the stored id.
        set {
            if (value == null) {
                AssetBundleId = null;
            } else {
                AssetBundleId = value.Id;
            }
        }
    }
    #endregion
    /// <summary>
    /// Value equality over all twenty-five column fields, with null matching only null in each
    /// nullable field.
    /// </summary>
    public override bool Equals (object obj)
    {
        if (obj == null)
            return false;

        if (ReferenceEquals (this, obj))
            return true;

        // Requires the exact runtime type, so an instance of a subclass never equals a
        // LevelBuilding, even when all of their fields match.
        if (obj.GetType () != typeof (LevelBuilding))
            return false;

        var casted = (LevelBuilding)obj;

        // A field added to the class must also be added here, in GetHashCode and in ToString, or
        // two rows that differ only in that field will compare equal.
        return    _id == casted._id
               && _buildingId == casted._buildingId
               && _level == casted._level
               && _experienceOrFillCount == casted._experienceOrFillCount
               && _income == casted._income
               && _waitTime == casted._waitTime
               && _requiredCoin == casted._requiredCoin
               && _requiredMarble == casted._requiredMarble
               && _requiredPlayerLevel == casted._requiredPlayerLevel
               && _maxCollectionStock == casted._maxCollectionStock
               && _minCollectionTime == casted._minCollectionTime
               && _movableRangeBonus == casted._movableRangeBonus
               && _budgetBonus == casted._budgetBonus
               && _bonusPercent == casted._bonusPercent
               && _bonusAreaWidth == casted._bonusAreaWidth
               && _residentExperience == casted._residentExperience
               && _recoveryTime == casted._recoveryTime
               && _deleted == casted._deleted
               && _assetBundleId == casted._assetBundleId
               && _marbleToShortenWaitTime == casted._marbleToShortenWaitTime
               && _marbleToShortenRecoveryTime == casted._marbleToShortenRecoveryTime
               && _sellingPrice == casted._sellingPrice
               && _maxCollectionPlayerExperience == casted._maxCollectionPlayerExperience
               && _created == casted._created
               && _modified == casted._modified;
    }
    
    /// <summary>
    /// Combines the same fields as Equals, so equal instances get equal hashes. Because the fields
    /// are mutable, an instance whose fields change while it is a key in a hash set or dictionary
    /// can no longer be found there.
    /// </summary>
    public override int GetHashCode ()
    {
        // A nullable field with no value hashes to 0 and so drops out of the XOR. Two fields
        // holding the same value cancel each other too, e.g. _income 5 and _waitTime 5 add nothing
        // to the result.
        return    _id.GetHashCode ()
               ^ _buildingId.GetHashCode ()
               ^ _level.GetHashCode ()
               ^ _experienceOrFillCount.GetHashCode ()
               ^ _income.GetHashCode ()
               ^ _waitTime.GetHashCode ()
               ^ _requiredCoin.GetHashCode ()
               ^ _requiredMarble.GetHashCode ()
               ^ _requiredPlayerLevel.GetHashCode ()
               ^ _maxCollectionStock.GetHashCode ()
               ^ _minCollectionTime.GetHashCode ()
               ^ _movableRangeBonus.GetHashCode ()
               ^ _budgetBonus.GetHashCode ()
               ^ _bonusPercent.GetHashCode ()
               ^ _bonusAreaWidth.GetHashCode ()
               ^ _residentExperience.GetHashCode ()
               ^ _recoveryTime.GetHashCode ()
               ^ _deleted.GetHashCode ()
               ^ _assetBundleId.GetHashCode ()
               ^ _marbleToShortenWaitTime.GetHashCode ()
               ^ _marbleToShortenRecoveryTime.GetHashCode ()
               ^ _sellingPrice.GetHashCode ()
               ^ _maxCollectionPlayerExperience.GetHashCode ()
               ^ _created.GetHashCode ()
               ^ _modified.GetHashCode ();
    }
    
    /// <summary>
    /// Lists every column field by its field name, which makes the row's raw stored state visible
    /// in logs.
    /// </summary>
    public override string ToString ()
    {
        // The placeholders run from {0} to {24} in the same order as the twenty-five arguments, so
        // a new field needs both a new index and a new argument. A nullable with no value formats
        // as empty text.
        return string.Format ("[LevelBuilding:  _id={0}, _buildingId={1}, _level={2}, _experienceOrFillCount={3}, _income={4}, _waitTime={5}, _requiredCoin={6}, _requiredMarble={7}, _requiredPlayerLevel={8}, _maxCollectionStock={9}, _minCollectionTime={10}, _movableRangeBonus={11}, _budgetBonus={12}, _bonusPercent={13}, _bonusAreaWidth={14}, _residentExperience={15}, _recoveryTime={16}, _deleted={17}, _assetBundleId={18}, _marbleToShortenWaitTime={19}, _marbleToShortenRecoveryTime={20}, _sellingPrice={21}, _maxCollectionPlayerExperience={22}, _created={23}, _modified={24}]", _id, _buildingId, _level, _experienceOrFillCount, _income, _waitTime, _requiredCoin, _requiredMarble, _requiredPlayerLevel, _maxCollectionStock, _minCollectionTime, _movableRangeBonus, _budgetBonus, _bonusPercent, _bonusAreaWidth, _residentExperience, _recoveryTime, _deleted, _assetBundleId, _marbleToShortenWaitTime, _marbleToShortenRecoveryTime, _sellingPrice, _maxCollectionPlayerExperience, _created, _modified);
    }
    /// <summary>
    /// Private, so the only way to reach it is through the type named in the Table attribute; each
    /// case string must match a field's declared name exactly.
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Returns a delegate that reads one field from an object passed as object and boxes the
        /// result. The data layer can cache that delegate and reuse it for every row.
        /// </summary>
        public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo)
        {
            // The switch runs once for each request, not once for each row, since the caller gets
            // back the delegate; renaming a field without renaming its case sends that field to
            // the default branch.
            switch (propOrFieldInfo.Name) {
                        case "_id": 
                            return (obj) => ((LevelBuilding)obj)._id;
                        
                        case "_buildingId": 
                            return (obj) => ((LevelBuilding)obj)._buildingId;
                        
                        case "_level": 
                            return (obj) => ((LevelBuilding)obj)._level;
                        
                        case "_experienceOrFillCount": 
                            return (obj) => ((LevelBuilding)obj)._experienceOrFillCount;
                        
                        case "_income": 
                            return (obj) => ((LevelBuilding)obj)._income;
                        
                        case "_waitTime": 
                            return (obj) => ((LevelBuilding)obj)._waitTime;
                        
                        case "_requiredCoin": 
                            return (obj) => ((LevelBuilding)obj)._requiredCoin;
                        
                        case "_requiredMarble": 
                            return (obj) => ((LevelBuilding)obj)._requiredMarble;
                        
                        case "_requiredPlayerLevel": 
                            return (obj) => ((LevelBuilding)obj)._requiredPlayerLevel;
                        
                        case "_maxCollectionStock": 
                            return (obj) => ((LevelBuilding)obj)._maxCollectionStock;
                        
                        case "_minCollectionTime": 
                            return (obj) => ((LevelBuilding)obj)._minCollectionTime;
                        
                        case "_movableRangeBonus": 
                            return (obj) => ((LevelBuilding)obj)._movableRangeBonus;
                        
                        case "_budgetBonus": 
                            return (obj) => ((LevelBuilding)obj)._budgetBonus;
                        
                        case "_bonusPercent": 
                            return (obj) => ((LevelBuilding)obj)._bonusPercent;
                        
                        case "_bonusAreaWidth": 
                            return (obj) => ((LevelBuilding)obj)._bonusAreaWidth;
                        
                        case "_residentExperience": 
                            return (obj) => ((LevelBuilding)obj)._residentExperience;
                        
                        case "_recoveryTime": 
                            return (obj) => ((LevelBuilding)obj)._recoveryTime;
                        
                        case "_deleted": 
                            return (obj) => ((LevelBuilding)obj)._deleted;
                        
                        case "_assetBundleId": 
                            return (obj) => ((LevelBuilding)obj)._assetBundleId;
                        
                        case "_marbleToShortenWaitTime": 
                            return (obj) => ((LevelBuilding)obj)._marbleToShortenWaitTime;
                        
                        case "_marbleToShortenRecoveryTime": 
                            return (obj) => ((LevelBuilding)obj)._marbleToShortenRecoveryTime;
                        
                        case "_sellingPrice": 
                            return (obj) => ((LevelBuilding)obj)._sellingPrice;
                        
                        case "_maxCollectionPlayerExperience": 
                            return (obj) => ((LevelBuilding)obj)._maxCollectionPlayerExperience;
                        
                        case "_created": 
                            return (obj) => ((LevelBuilding)obj)._created;
                        
                        case "_modified": 
                            return (obj) => ((LevelBuilding)obj)._modified;
                        
                        // An unknown name fails at once with the field's name in the message, so a
                        // Column field with no case here shows up the first time its accessor is
                        // requested.
                        default: 
                            throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
            }
        }
        
        /// <summary>
        /// Returns a delegate that writes one boxed value into a field, casting it to the field's
        /// declared type; a value of any other boxed type makes that cast throw.
        /// </summary>
        public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name) {
                        case "_id": 
                            // The value is unboxed as int and then stored into the nullable field,
                            // so this setter accepts only boxed ints, while the other nullable
                            // cases cast straight to their nullable type.
                            return (obj, val) => ((LevelBuilding)obj)._id = (int)val;
                        
                        case "_buildingId": 
                            return (obj, val) => ((LevelBuilding)obj)._buildingId = (int?)val;
                        
                        case "_level": 
                            return (obj, val) => ((LevelBuilding)obj)._level = (int)val;
                        
                        case "_experienceOrFillCount": 
                            return (obj, val) => ((LevelBuilding)obj)._experienceOrFillCount = (int)val;
                        
                        case "_income": 
                            return (obj, val) => ((LevelBuilding)obj)._income = (int?)val;
                        
                        case "_waitTime": 
                            return (obj, val) => ((LevelBuilding)obj)._waitTime = (int?)val;
                        
                        case "_requiredCoin": 
                            return (obj, val) => ((LevelBuilding)obj)._requiredCoin = (int?)val;
                        
                        case "_requiredMarble": 
                            return (obj, val) => ((LevelBuilding)obj)._requiredMarble = (int?)val;
                        
                        case "_requiredPlayerLevel": 
                            return (obj, val) => ((LevelBuilding)obj)._requiredPlayerLevel = (int?)val;
                        
                        case "_maxCollectionStock": 
                            return (obj, val) => ((LevelBuilding)obj)._maxCollectionStock = (int?)val;
                        
                        case "_minCollectionTime": 
                            return (obj, val) => ((LevelBuilding)obj)._minCollectionTime = (int?)val;
                        
                        case "_movableRangeBonus": 
                            return (obj, val) => ((LevelBuilding)obj)._movableRangeBonus = (int?)val;
                        
                        case "_budgetBonus": 
                            return (obj, val) => ((LevelBuilding)obj)._budgetBonus = (int?)val;
                        
                        case "_bonusPercent": 
                            return (obj, val) => ((LevelBuilding)obj)._bonusPercent = (int?)val;
                        
                        case "_bonusAreaWidth": 
                            return (obj, val) => ((LevelBuilding)obj)._bonusAreaWidth = (int?)val;
                        
                        case "_residentExperience": 
                            return (obj, val) => ((LevelBuilding)obj)._residentExperience = (int?)val;
                        
                        case "_recoveryTime": 
                            return (obj, val) => ((LevelBuilding)obj)._recoveryTime = (int?)val;
                        
                        case "_deleted": 
                            return (obj, val) => ((LevelBuilding)obj)._deleted = (bool)val;
                        
                        case "_assetBundleId": 
                            return (obj, val) => ((LevelBuilding)obj)._assetBundleId = (int?)val;
                        
                        case "_marbleToShortenWaitTime": 
                            return (obj, val) => ((LevelBuilding)obj)._marbleToShortenWaitTime = (int?)val;
                        
                        case "_marbleToShortenRecoveryTime": 
                            return (obj, val) => ((LevelBuilding)obj)._marbleToShortenRecoveryTime = (int?)val;
                        
                        case "_sellingPrice": 
                            // The boxed value must already be a ProtectedInteger or null. A plain
                            // boxed int does not pass this cast, because unboxing does not run the
                            // type's conversions.
                            return (obj, val) => ((LevelBuilding)obj)._sellingPrice = (ProtectedInteger?)val;
                        
                        case "_maxCollectionPlayerExperience": 
                            return (obj, val) => ((LevelBuilding)obj)._maxCollectionPlayerExperience = (int?)val;
                        
                        case "_created": 
                            return (obj, val) => ((LevelBuilding)obj)._created = (DateTime)val;
                        
                        case "_modified": 
                            return (obj, val) => ((LevelBuilding)obj)._modified = (DateTime)val;
                        
                        // Matches the getter's default, so a field missing from either switch
                        // fails with the same message.
                        default: 
                            throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
}

#pragma warning restore CS0105
