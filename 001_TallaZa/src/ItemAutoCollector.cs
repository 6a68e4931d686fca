/*
 * Holds one row of the item_auto_collectors table, keyed by a nullable id that stays empty until
 * it is assigned. The row carries a building id, a level, collection and recovery durations in
 * seconds, two float coefficients, a marble count, a collector asset bundle id and four icon
 * sprite ids. The nested MappedFieldAccessorProvider returns read and write delegates keyed by the
 * private field names. The Building and AssetBundleData properties, LoadIconSpriteTo and
 * GetRequiredAssetBundles turn the stored ids into records through the attached GameContext, so
 * Context must be set before any of them is used. GetRequiredAssetBundles collects the bundles
 * behind the four icon sprites and the collector.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// CheckPrimaryKeyAttribute is the only Check flag turned on. The provider type named here throws
/// NotSupportedException for any field name its switch cases lack, so a new Column field needs a
/// case in both of its methods.
/// </summary>
[Table("item_auto_collectors", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(ItemAutoCollector.MappedFieldAccessorProvider))]
public class ItemAutoCollector : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	// FIELDS

	[Column("id")]
	[PrimaryKey]
	protected int? _id;

	/// <summary>
	/// Resolved on every read of the Building property. No object is cached.
	/// </summary>
	[Column("building_id")]
	protected int _buildingId;

    [Column("level")]
    protected int _level;

    /// <summary>
    /// Stored as whole seconds. CollectionTime and RecoveryTime expose this field and the next one
    /// as TimeSpan values.
    /// </summary>
    [Column("collection_time_seconds")]
    protected int _collectionTimeSeconds;

    [Column("recovery_time_seconds")]
    protected int _recoveryTimeSeconds;

    [Column("one_side_section_count")]
    protected int _oneSideSectionCount;

    [Column("expectation_coefficient")]
    protected float _expectationCoefficient;

    [Column("variance_coefficient")]
    protected float _varianceCoefficient;

    [Column("required_marbles_to_shorten")]
    protected int _requiredMarblesToShorten;

    /// <summary>
    /// Resolved through Context.AssetBundleData, both by the AssetBundleData property and at the
    /// end of GetRequiredAssetBundles.
    /// </summary>
    [Column("collector_asset_bundle_id")]
    protected int _collectorAssetBundleId;

    /// <summary>
    /// LoadIconSpriteTo chooses among the four icon sprite ids by ItemAutoCollectorIconType.
    /// GetRequiredAssetBundles walks them in the order they are declared here.
    /// </summary>
    [Column("icon_waiting_sprite_id")]
    protected int _iconWaitingSpriteId;

    [Column("icon_collecting_sprite_id")]
    protected int _iconCollectingSpriteId;

    [Column("icon_collection_done_sprite_id")]
    protected int _iconCollectionDoneSpriteId;

    [Column("icon_recovering_sprite_id")]
    protected int _iconRecoveringSpriteId;




    // PROPERTIES

    public ItemAutoCollector()
	{
	}
	
	// -- IHasContext<GameContext>
	public GameContext Context { get; set; }

	// -- IIdAssignableEntity
	
	public virtual int Id
	{
		get
		{
			// An unassigned id is null, so reading Id too early throws. Test IdAssigned first when
			// the id may not be set yet.
			if (!this._id.HasValue) {
				throw new InvalidOperationException("Id not yet assigned.");
			}
			
			return this._id.Value;
		}
		// The setter takes a plain int, so this property cannot return the id to the unassigned
		// state.
		set { this._id = value; }
	}
	
	public bool IdAssigned { get { return this._id.HasValue; } }
	

    public int BuildingId
    {
        get { return this._buildingId; }
        set { this._buildingId = value; }
    }


    public int Level
    {
        get { return this._level; }
        set { this._level = value; }
    }


    public int CollectionTimeSeconds
    {
        get { return this._collectionTimeSeconds; }
        set { this._collectionTimeSeconds = value; }
    }


    public int RecoveryTimeSeconds
    {
        get { return this._recoveryTimeSeconds; }
        set { this._recoveryTimeSeconds = value; }
    }


    public int OneSideSectionCount
    {
        get { return this._oneSideSectionCount; }
        set { this._oneSideSectionCount = value; }
    }


    public float ExpectationCoefficient
    {
        get { return this._expectationCoefficient; }
        set { this._expectationCoefficient = value; }
    }


    public float VarianceCoefficient
    {
        get { return this._varianceCoefficient; }
        set { this._varianceCoefficient = value; }
    }


    public int RequiredMarblesToShorten
    {
        get { return this._requiredMarblesToShorten; }
        set { this._requiredMarblesToShorten = value; }
    }


    public int CollectorAssetBundleId
    {
        get { return this._collectorAssetBundleId; }
        set { this._collectorAssetBundleId = value; }
    }


    public int IconWaitingSpriteId
    {
        get { return this._iconWaitingSpriteId; }
        set { this._iconWaitingSpriteId = value; }
    }


    public int IconCollectingSpriteId
    {
        get { return this._iconCollectingSpriteId; }
        set { this._iconCollectingSpriteId = value; }
    }


    public int IconCollectionDoneSpriteId
    {
        get { return this._iconCollectionDoneSpriteId; }
        set { this._iconCollectionDoneSpriteId = value; }
    }


    public int IconRecoveringSpriteId
    {
        get { return this._iconRecoveringSpriteId; }
        set { this._iconRecoveringSpriteId = value; }
    }

    //FK(Column=BuildingId, OtherKey=Id, OtherTable=Buildings)
    public Building Building
    {
        get
        {
            // The property has no setter. To point at another building, change BuildingId.
            if (this.Context == null) throw new InvalidOperationException("Context not yet attached.");
            // Looks the building up by the current BuildingId on every read, so changing
            // BuildingId changes what this returns.
            return this.Context.Buildings.Get(this.BuildingId);
        }
    }

    //FK(Column=CollectorAssetBundleId, OtherKey=Id, OtherTable=AssetBundleData)
    public AssetBundleData AssetBundleData { 
        get
        {
            // Throws InvalidOperationException when no Context is attached, before any lookup.
            if (this.Context == null) throw new InvalidOperationException("Context not yet attached.");
            return this.Context.AssetBundleData.Get(this.CollectorAssetBundleId);
        }
        set
        {
            if (value == null) throw new ArgumentNullException("value");
            // Only the bundle's Id is stored, in CollectorAssetBundleId. The object itself is not
            // kept, and setting does not need a Context.
            this.CollectorAssetBundleId = value.Id;
        }
    }

                                                                     
        /// <summary>
                /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="ItemAutoCollector"/>.
                /// </summary>
                /// <param name="obj">
                /// The <see cref="System.Object"/> to compare with the current <see cref="ItemAutoCollector"/>.
                /// </param>
                /// <returns>
                /// <c>true</c> if the specified <see cref="System.Object"/> is equal to the current
                /// <see cref="ItemAutoCollector"/>; otherwise, <c>false</c>.
                /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The check compares exact types, so an instance of a derived class never equals an
            // ItemAutoCollector.
            if (obj.GetType() != typeof(ItemAutoCollector))
                return false;

            var other = (ItemAutoCollector)obj;
            // All fourteen fields are compared. The two float coefficients use exact ==, so a NaN
            // in either one makes an instance unequal to any other instance, even a field-by-field
            // copy. An instance still equals itself through the ReferenceEquals check above.
            return 
                this._id == other._id &&
                this._buildingId == other._buildingId &&
                this._level == other._level &&
                this._collectionTimeSeconds == other._collectionTimeSeconds &&
                this._recoveryTimeSeconds == other._recoveryTimeSeconds &&
                this._oneSideSectionCount == other._oneSideSectionCount &&
                this._expectationCoefficient == other._expectationCoefficient &&
                this._varianceCoefficient == other._varianceCoefficient &&
                this._requiredMarblesToShorten == other._requiredMarblesToShorten &&
                this._collectorAssetBundleId == other._collectorAssetBundleId &&
                this._iconWaitingSpriteId == other._iconWaitingSpriteId &&
                this._iconCollectingSpriteId == other._iconCollectingSpriteId &&
                this._iconCollectionDoneSpriteId == other._iconCollectionDoneSpriteId &&
                this._iconRecoveringSpriteId == other._iconRecoveringSpriteId;

        }

             
        /// <summary>
                /// Serves as a hash function for a <see cref="ItemAutoCollector"/> object.
                /// </summary>
                /// <returns>
                /// A hash code for this instance that is suitable for use in hashing algorithms and data structures such
                /// as a hash table.
                /// </returns>
        public override int GetHashCode()
        {
            // Combines the same fourteen fields as Equals with XOR, so equal instances hash
            // equally. An empty id adds 0. Every field is settable, so the hash changes whenever
            // any field changes.
            return 
                this._id.GetHashCode() ^ 
                this._buildingId.GetHashCode() ^ 
                this._level.GetHashCode() ^ 
                this._collectionTimeSeconds.GetHashCode() ^ 
                this._recoveryTimeSeconds.GetHashCode() ^ 
                this._oneSideSectionCount.GetHashCode() ^ 
                this._expectationCoefficient.GetHashCode() ^ 
                this._varianceCoefficient.GetHashCode() ^ 
                this._requiredMarblesToShorten.GetHashCode() ^ 
                this._collectorAssetBundleId.GetHashCode() ^ 
                this._iconWaitingSpriteId.GetHashCode() ^ 
                this._iconCollectingSpriteId.GetHashCode() ^ 
                this._iconCollectionDoneSpriteId.GetHashCode() ^ 
                this._iconRecoveringSpriteId.GetHashCode();
        }






        /// <summary>
                /// Returns a <see cref="System.String"/> that represents the current <see cref="ItemAutoCollector"/>.
                /// </summary>
                /// <returns>
                /// A <see cref="System.String"/> that represents the current <see cref="ItemAutoCollector"/>.
                /// </returns>
        public override string ToString()
        {
            // Placeholders 0 to 13 must follow the argument order below, so a new field needs both
            // a placeholder and an argument in the same position.
            return string.Format(
                "[ItemAutoCollector: " + 
                " _id={0}, _buildingId={1}, _level={2}, _collectionTimeSeconds={3}, _recoveryTimeSeconds={4}, " +
                "_oneSideSectionCount={5}, _expectationCoefficient={6}, _varianceCoefficient={7}, " + 
                "_requiredMarblesToShorten={8}, _collectorAssetBundleId={9}, _iconWaitingSpriteId={10}, " + 
                "_iconCollectingSpriteId={11}, _iconCollectionDoneSpriteId={12}, _iconRecoveringSpriteId={13}]", 
                this._id, 
                this._buildingId, 
                this._level, 
                this._collectionTimeSeconds, 
                this._recoveryTimeSeconds, 
                this._oneSideSectionCount, 
                this._expectationCoefficient, 
                this._varianceCoefficient, 
                this._requiredMarblesToShorten, 
                this._collectorAssetBundleId, 
                this._iconWaitingSpriteId, 
                this._iconCollectingSpriteId, 
                this._iconCollectionDoneSpriteId, 
                this._iconRecoveringSpriteId      );
        }

    /// <summary>
    /// Converts the stored seconds on each read. For example, 90 gives 00:01:30, and a negative
    /// stored value gives a negative TimeSpan.
    /// </summary>
    public TimeSpan CollectionTime { get { return TimeSpan.FromSeconds(this.CollectionTimeSeconds); } }


    public TimeSpan RecoveryTime { get { return TimeSpan.FromSeconds(this.RecoveryTimeSeconds); } }


    public void LoadIconSpriteTo(ItemAutoCollectorIconType iconType, UISprite uiSprite)
    {
        int spriteID;
        // Each of the four icon states maps to its sprite id. Any other value, such as an integer
        // cast to the enum, throws ArgumentOutOfRangeException before Context is read.
        switch (iconType)
        {
            case ItemAutoCollectorIconType.Waiting:
                spriteID = this.IconWaitingSpriteId;
                break;
            
            case ItemAutoCollectorIconType.Collecting:
                spriteID = this.IconCollectingSpriteId;
                break;
            
            case ItemAutoCollectorIconType.CollectionDone:
                spriteID = this.IconCollectionDoneSpriteId;
                break;
            
            case ItemAutoCollectorIconType.Recovering:
                spriteID = this.IconRecoveringSpriteId;
                break;
            
            default:
                throw new ArgumentOutOfRangeException();
        }

        // This line reads Context without the guard that the navigation properties use, so Context
        // must already be attached when LoadIconSpriteTo is called.
        var spriteData = this.Context.Sprites.Get(spriteID);
        spriteData.LoadWithSmartRefTo(uiSprite);
    }

    /// <summary>
    /// This is an iterator, so none of its body runs, Context reads included, until the result is
    /// enumerated. Each new enumeration repeats every lookup, and Context must be attached by then.
    /// </summary>
    public IEnumerable<AssetBundleData> GetRequiredAssetBundles()
    {
        // Bundles come out in the order waiting, collecting, done, recovering, then the collector
        // bundle, so at most five are yielded. Duplicates are not removed: if two icons share a
        // bundle, that bundle is yielded twice.
        foreach (var iconSpriteID in new[] 
        { 
            this.IconWaitingSpriteId, 
            this.IconCollectingSpriteId, 
            this.IconCollectionDoneSpriteId, 
            this.IconRecoveringSpriteId 
        })
        {
            var iconSpriteData = this.Context.Sprites.Get(iconSpriteID);
            // A sprite with no record, or a record with no bundle, is skipped silently. The
            // sequence can therefore be shorter than five, or empty.
            if (iconSpriteData != null && iconSpriteData.AssetBundlesDataItem != null)
            {
                yield return iconSpriteData.AssetBundlesDataItem;
            }
        }

        // The lookup goes straight to Context.AssetBundleData rather than through the
        // AssetBundleData property, so no InvalidOperationException guard runs here.
        var collectorAB = this.Context.AssetBundleData.Get(this.CollectorAssetBundleId);
        if (collectorAB != null)
        {
            yield return collectorAB;
        }
    }

    class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Each delegate boxes the field value. An empty id boxes to null, and the float fields box
        /// as float.
        /// </summary>
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((ItemAutoCollector)obj)._id;
                case "_buildingId":
                    return obj => ((ItemAutoCollector)obj)._buildingId;
                case "_level":
                    return obj => ((ItemAutoCollector)obj)._level;
                case "_collectionTimeSeconds":
                    return obj => ((ItemAutoCollector)obj)._collectionTimeSeconds;
                case "_recoveryTimeSeconds":
                    return obj => ((ItemAutoCollector)obj)._recoveryTimeSeconds;
                case "_oneSideSectionCount":
                    return obj => ((ItemAutoCollector)obj)._oneSideSectionCount;
                case "_expectationCoefficient":
                    return obj => ((ItemAutoCollector)obj)._expectationCoefficient;
                case "_varianceCoefficient":
                    return obj => ((ItemAutoCollector)obj)._varianceCoefficient;
                case "_requiredMarblesToShorten":
                    return obj => ((ItemAutoCollector)obj)._requiredMarblesToShorten;
                case "_collectorAssetBundleId":
                    return obj => ((ItemAutoCollector)obj)._collectorAssetBundleId;
                case "_iconWaitingSpriteId":
                    return obj => ((ItemAutoCollector)obj)._iconWaitingSpriteId;
                case "_iconCollectingSpriteId":
                    return obj => ((ItemAutoCollector)obj)._iconCollectingSpriteId;
                case "_iconCollectionDoneSpriteId":
                    return obj => ((ItemAutoCollector)obj)._iconCollectionDoneSpriteId;
                case "_iconRecoveringSpriteId":
                    return obj => ((ItemAutoCollector)obj)._iconRecoveringSpriteId;
                default:
                    // Names are matched against the private field names, not the column names or
                    // the property names.
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    // The unbox needs a boxed int. A null or a boxed long fails the cast, so the
                    // id can be written here but not cleared.
                    return (obj, val) => ((ItemAutoCollector)obj)._id = (int)val;
                case "_buildingId":
                    return (obj, val) => ((ItemAutoCollector)obj)._buildingId = (int)val;
                case "_level":
                    return (obj, val) => ((ItemAutoCollector)obj)._level = (int)val;
                case "_collectionTimeSeconds":
                    return (obj, val) => ((ItemAutoCollector)obj)._collectionTimeSeconds = (int)val;
                case "_recoveryTimeSeconds":
                    return (obj, val) => ((ItemAutoCollector)obj)._recoveryTimeSeconds = (int)val;
                case "_oneSideSectionCount":
                    return (obj, val) => ((ItemAutoCollector)obj)._oneSideSectionCount = (int)val;
                case "_expectationCoefficient":
                    // Both float fields need a boxed float. A boxed double fails the unbox even
                    // when its value would fit in a float.
                    return (obj, val) => ((ItemAutoCollector)obj)._expectationCoefficient = (float)val;
                case "_varianceCoefficient":
                    return (obj, val) => ((ItemAutoCollector)obj)._varianceCoefficient = (float)val;
                case "_requiredMarblesToShorten":
                    return (obj, val) => ((ItemAutoCollector)obj)._requiredMarblesToShorten = (int)val;
                case "_collectorAssetBundleId":
                    return (obj, val) => ((ItemAutoCollector)obj)._collectorAssetBundleId = (int)val;
                case "_iconWaitingSpriteId":
                    return (obj, val) => ((ItemAutoCollector)obj)._iconWaitingSpriteId = (int)val;
                case "_iconCollectingSpriteId":
                    return (obj, val) => ((ItemAutoCollector)obj)._iconCollectingSpriteId = (int)val;
                case "_iconCollectionDoneSpriteId":
                    return (obj, val) => ((ItemAutoCollector)obj)._iconCollectionDoneSpriteId = (int)val;
                case "_iconRecoveringSpriteId":
                    return (obj, val) => ((ItemAutoCollector)obj)._iconRecoveringSpriteId = (int)val;
                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
}
