/*
 * Maps one row of the combos table onto a mutable entity and adds game logic over the raw columns:
 * five building slots, of which the first three are plain ints and the last two are optional, plus
 * an optional background sprite id and an optional animation asset bundle id. Derived members turn
 * those ids into objects. Buildings come from the global LSGameManager.GameContext, while
 * backgrounds come from the entity's own Context, so only the background members need Context
 * attached first. A nested provider gives the data layer get and set delegates for each backing
 * field, and Equals, GetHashCode and ToString all cover the same fourteen columns.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// MappedFieldAccessorProviderType points at the nested class below, so the mapped field names
/// listed there must stay in step with the [Column] fields declared here.
/// </summary>
[Table("combos", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(Combo.MappedFieldAccessorProvider))]
public class Combo : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{

    /// <summary>
    /// Null until an id is assigned; the Id getter throws in that state and IdAssigned reports it.
    /// </summary>
    [Column("id"), PrimaryKey]
    protected int? _id;
    [Column("status")]
    protected int _status;
    [Column("name")]
    protected string _name;
    [Column("bonus_percent")]
    protected int _bonusPercent;
    /// <summary>
    /// Slots 1 to 3 are non-nullable and always counted, while slots 4 and 5 further down are int?
    /// and count only when non-null.
    /// </summary>
    [Column("building_id1")]
    protected int _buildingId1;
    [Column("building_id2")]
    protected int _buildingId2;
    [Column("building_id3")]
    protected int _buildingId3;
    /// <summary>
    /// Nullable: a null sprite id is what makes BackgroundType report Animation.
    /// </summary>
    [Column("background_image_sprite_id")]
    protected int? _backgroundImageSpriteId;
    [Column("background_animation_asset_bundle_id")]
    protected int? _backgroundAnimationAssetBundleId;
    [Column("deleted")]
    protected int _deleted;
    [Column("created")]
    protected DateTime _created;
    [Column("modified")]
    protected DateTime _modified;
    [Column("building_id4")]
    protected int? _buildingId4;
    [Column("building_id5")]
    protected int? _buildingId5;

    public Combo()
    {
    }

    /// <summary>
    /// Chosen only from the sprite id: any non-null sprite id gives Static, otherwise Animation,
    /// even when the animation bundle id is also null.
    /// </summary>
    public ComboBackgroundType BackgroundType
    {
        get
        {
            return BackgroundImageSpriteId == null
                ? ComboBackgroundType.Animation
                : ComboBackgroundType.Static;
        }
    }

    /// <summary>
    /// Sums the widths of every filled slot, looked up in the global building set rather than this
    /// entity's Context; e.g. widths 2, 3 and 1 plus a slot-4 building of width 2 give 8.
    /// </summary>
    public int Width
    {
        get
        {
            BuildingSet masterBldgManager = LSGameManager.GameContext.Buildings;
            int width = masterBldgManager.Get(BuildingId1).Width +
                masterBldgManager.Get(BuildingId2).Width +
                masterBldgManager.Get(BuildingId3).Width;

            // Optional slots add nothing when null, so a three-building combo sums only slots 1 to
            // 3.
            if (BuildingId4 != null)
            {
                width += masterBldgManager.Get(BuildingId4.Value).Width;
            }

            if (BuildingId5 != null)
            {
                width += masterBldgManager.Get(BuildingId5.Value).Width;
            }

            return width;
        }
    }

    /// <summary>
    /// Counts filled slots rather than distinct buildings, so the result is always 3, 4 or 5, and a
    /// building id repeated in two slots counts twice.
    /// </summary>
    public int NumComboBuildings
    {
        get
        {
            int retVal = 3;

            if (BuildingId4 != null)
                ++retVal;

            if (BuildingId5 != null)
                ++retVal;

            return retVal;
        }
    }

    /// <summary>
    /// Does nothing when there is no sprite id or the target is null, but reading
    /// BackgroundImageSprite still throws if Context is not attached.
    /// </summary>
    public void LoadBackgroundSpriteTo(UISprite uiSprite)
    {
        var spriteData = BackgroundImageSprite;
        if (spriteData != null && uiSprite != null)
        {
            spriteData.LoadWithSmartRefTo(uiSprite);
        }
    }

    /// <summary>
    /// Returns quietly when there is no animation bundle id or the bundle fails to load; otherwise
    /// the animation is looked up by the bundle name plus "_ssa", e.g. a bundle named Foo yields
    /// Foo_ssa.
    /// </summary>
    public void LoadBackgroundAnimationTo(SsSprite sprite)
    {
        var assetBundleData = BackgroundAnimationAssetBundleData;
        if (assetBundleData == null)
        {
            return;
        }

        var assetBundle = assetBundleData.LoadSmartRef();
        if (assetBundle == null)
        {
            return;
        }

        assetBundle.LoadSsAnimation(assetBundleData.Name + "_ssa", sprite);
    }

    /// <summary>
    /// Releases both background kinds through their smart-ref unload calls; requires Context, since
    /// both cross-table getters throw without it.
    /// </summary>
    public void UnloadBackgroundsIfNoReferences()
    {
        var spriteData = BackgroundImageSprite;
        if (spriteData != null)
        {
            spriteData.UnloadIfNoReferencesWithSmartRef();
        }

        var assetBundleData = BackgroundAnimationAssetBundleData;
        if (assetBundleData != null)
        {
            assetBundleData.UnloadIfNoReferencesWithSmartRef();
        }
    }

    /// <summary>
    /// Iterator: nothing is read, and no Context exception is thrown, until the sequence is
    /// enumerated. It yields zero to two bundles, the sprite's own bundle first and then the
    /// animation bundle, with no check for duplicates.
    /// </summary>
    public System.Collections.Generic.IEnumerable<AssetBundleData> GetRequiredAssetBundles()
    {
        Sprite backgroundSpriteData = BackgroundImageSprite;
        // A sprite whose AssetBundlesDataItem is null contributes nothing.
        if (backgroundSpriteData != null && backgroundSpriteData.AssetBundlesDataItem != null)
        {
            yield return backgroundSpriteData.AssetBundlesDataItem;
        }

        AssetBundleData backgroundAnimationAssetBundleData = BackgroundAnimationAssetBundleData;
        if (backgroundAnimationAssetBundleData != null)
        {
            yield return backgroundAnimationAssetBundleData;
        }
    }

    /// <summary>
    /// Iterator yielding buildings in slot order 1 to 5, skipping null optional slots; a building
    /// id that appears in two slots is yielded twice.
    /// </summary>
    public System.Collections.Generic.IEnumerable<Building> GetRequiredBuildings()
    {
        BuildingSet masterBldgManager = LSGameManager.GameContext.Buildings;
        yield return masterBldgManager.Get(BuildingId1);
        yield return masterBldgManager.Get(BuildingId2);
        yield return masterBldgManager.Get(BuildingId3);

        if (BuildingId4 != null)
        {
            yield return masterBldgManager.Get(BuildingId4.Value);
        }

        if (BuildingId5 != null)
        {
            yield return masterBldgManager.Get(BuildingId5.Value);
        }
    }

    #region EntitySet Support

    /// <summary>
    /// Must be set before any cross-table property is read; the building members ignore it and use
    /// the global context instead.
    /// </summary>
    public GameContext Context { get; set; }

    #endregion

    /// <summary>
    /// Throws rather than returning a default while _id is null, so callers that may hold an
    /// unsaved entity should check IdAssigned first.
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (_id == null)
            {
                throw new InvalidOperationException("Id not yet assigned.");
            }

            return _id.Value;
        }
        // The setter takes a non-nullable int, so an assigned id can't be cleared through this
        // property.
        set { _id = value; }
    }

    #region IIdAssignableEntity members

    public bool IdAssigned
    {
        get
        {
            return _id.HasValue;
        }
    }

    #endregion

    public int Status
    {
        get
        {
            return _status;
        }
        set
        {
            _status = value;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    public int BonusPercent 
    { 
        get
        {
            return _bonusPercent;
        }
        set
        {
            _bonusPercent = value;
        }
    }

    public int BuildingId1 
    { 
        get
        {
            return _buildingId1;
        }
        set
        {
            _buildingId1 = value;
        }
    }

    public int BuildingId2 
    { 
        get
        {
            return _buildingId2;
        }
        set
        {
            _buildingId2 = value;
        }
    }

    public int BuildingId3 
    { 
        get
        {
            return _buildingId3;
        }
        set
        {
            _buildingId3 = value;
        }
    }

    public int? BackgroundImageSpriteId
    {
        get
        {
            return _backgroundImageSpriteId;
        }
        set
        {
            _backgroundImageSpriteId = value;
        }
    }

    public int? BackgroundAnimationAssetBundleId
    {
        get
        {
            return _backgroundAnimationAssetBundleId;
        }
        set
        {
            _backgroundAnimationAssetBundleId = value;
        }
    }

    public int Deleted
    {
        get
        {
            return _deleted;
        }
        set
        {
            _deleted = value;
        }
    }

    public DateTime Created
    {
        get
        {
            return _created;
        }
        set
        {
            _created = value;
        }
    }

    public DateTime Modified
    {
        get
        {
            return _modified;
        }
        set
        {
            _modified = value;
        }
    }

    public int? BuildingId4 
    { 
        get
        {
            return _buildingId4;
        }
        set
        {
            _buildingId4 = value;
        }
    }

    public int? BuildingId5
    { 
        get
        {
            return _buildingId5;
        }
        set
        {
            _buildingId5 = value;
        }
    }

    #region Cross-table Properties

    /// <summary>
    /// The getter throws without Context and returns null when no sprite id is set. The setter
    /// needs no Context: it only copies value.Id, or clears the id when given null, which also
    /// switches BackgroundType to Animation.
    /// </summary>
    public Sprite BackgroundImageSprite
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }

            return BackgroundImageSpriteId == null
                ? null
                : Context.Sprites.Get(BackgroundImageSpriteId.Value);
        }

        set
        {
            if (value == null)
            {
                BackgroundImageSpriteId = null;
            }
            else
            {
                BackgroundImageSpriteId = value.Id;
            }
        }
    }

    /// <summary>
    /// Same contract as BackgroundImageSprite, resolved through Context.AssetBundleData instead of
    /// Context.Sprites.
    /// </summary>
    public AssetBundleData BackgroundAnimationAssetBundleData
    {
        get
        {
            if (Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }

            return BackgroundAnimationAssetBundleId == null
                ? null
                : Context.AssetBundleData.Get(BackgroundAnimationAssetBundleId.Value);
        }

        set
        {
            if (value == null)
            {
                BackgroundAnimationAssetBundleId = null;
            }
            else
            {
                BackgroundAnimationAssetBundleId = value.Id;
            }
        }
    }

    #endregion

    /// <summary>
    /// Field-by-field value equality over all fourteen columns, including id and timestamps. The
    /// exact-type check means an instance of a subclass never equals a plain Combo.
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

        if (obj.GetType() != typeof(Combo))
        {
            return false;
        }

        Combo other = (Combo)obj;
        return
            (_id == other._id) &&
            (_status == other._status) &&
            (_name == other._name) &&
            (_bonusPercent == other._bonusPercent) &&
            (_buildingId1 == other._buildingId1) &&
            (_buildingId2 == other._buildingId2) &&
            (_buildingId3 == other._buildingId3) &&
            (_backgroundImageSpriteId == other._backgroundImageSpriteId) &&
            (_backgroundAnimationAssetBundleId == other._backgroundAnimationAssetBundleId) &&
            (_deleted == other._deleted) &&
            (_created == other._created) &&
            (_modified == other._modified) &&
            (_buildingId4 == other._buildingId4) &&
            (_buildingId5 == other._buildingId5);
    }

    /// <summary>
    /// XORs the hash of every field that Equals compares, so equal objects hash alike; null
    /// nullable ints and a null name contribute 0. Since every field is mutable, changing one after
    /// the object is placed in a hashed collection changes its hash.
    /// </summary>
    public override int GetHashCode()
    {
        return
            _id.GetHashCode() ^
            _status.GetHashCode() ^
            ((_name == null) ? 0 : _name.GetHashCode()) ^
            _bonusPercent.GetHashCode() ^
            _buildingId1.GetHashCode() ^
            _buildingId2.GetHashCode() ^
            _buildingId3.GetHashCode() ^
            _backgroundImageSpriteId.GetHashCode() ^
            _backgroundAnimationAssetBundleId.GetHashCode() ^
            _deleted.GetHashCode() ^
            _created.GetHashCode() ^
            _modified.GetHashCode() ^
            _buildingId4.GetHashCode() ^
            _buildingId5.GetHashCode();
    }

    /// <summary>
    /// Placeholder indices 0 to 13 match the argument order below, so a new column needs both a
    /// placeholder and an argument in the same position.
    /// </summary>
    public override string ToString()
    {
        return string.Format(
            "[Combo:  " +
            "_id={0}, " +
            "_status={1}, " +
            "_name={2}, " +
            "_bonusPercent={3}, " +
            "_buildingId1={4}, " +
            "_buildingId2={5}, " +
            "_buildingId3={6}, " +
            "_backgroundImageSpriteId={7}, " +
            "_backgroundAnimationAssetBundleId={8}, " +
            "_deleted={9}, " +
            "_created={10}, " +
            "_modified={11}, " +
            "_buildingId4={12}, " +
            "_buildingId5={13}]",
            _id,
            _status,
            _name,
            _bonusPercent,
            _buildingId1,
            _buildingId2,
            _buildingId3,
            _backgroundImageSpriteId,
            _backgroundAnimationAssetBundleId,
            _deleted,
            _created,
            _modified,
            _buildingId4,
            _buildingId5);
    }

    #region IMappedFieldAccessorProvider implementation

    /// <summary>
    /// Maps each [Column] backing-field name to a delegate that reads or writes that field on a
    /// Combo passed as object; an unknown name throws NotSupportedException.
    /// </summary>
    class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
            case "_id": 
                return (obj) => ((Combo)obj)._id;
            case "_status": 
                return (obj) => ((Combo)obj)._status;
            case "_name": 
                return (obj) => ((Combo)obj)._name;
            case "_bonusPercent": 
                return (obj) => ((Combo)obj)._bonusPercent;
            case "_buildingId1": 
                return (obj) => ((Combo)obj)._buildingId1;
            case "_buildingId2": 
                return (obj) => ((Combo)obj)._buildingId2;
            case "_buildingId3": 
                return (obj) => ((Combo)obj)._buildingId3;
            case "_backgroundImageSpriteId": 
                return (obj) => ((Combo)obj)._backgroundImageSpriteId;
            case "_backgroundAnimationAssetBundleId": 
                return (obj) => ((Combo)obj)._backgroundAnimationAssetBundleId;
            case "_deleted": 
                return (obj) => ((Combo)obj)._deleted;
            case "_created": 
                return (obj) => ((Combo)obj)._created;
            case "_modified": 
                return (obj) => ((Combo)obj)._modified;
            case "_buildingId4": 
                return (obj) => ((Combo)obj)._buildingId4;
            case "_buildingId5": 
                return (obj) => ((Combo)obj)._buildingId5;
            default: 
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        /// <summary>
        /// Each setter casts val to the field's exact type, so val must be a boxed value of that
        /// type; the int? fields also accept null.
        /// </summary>
        public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
            case "_id": 
                // Unboxes to int and then widens to int?, so this delegate only takes a boxed int.
                return (obj, val) => ((Combo)obj)._id = (int)val;
            case "_status": 
                return (obj, val) => ((Combo)obj)._status = (int)val;
            case "_name": 
                return (obj, val) => ((Combo)obj)._name = (string)val;
            case "_bonusPercent": 
                return (obj, val) => ((Combo)obj)._bonusPercent = (int)val;
            case "_buildingId1": 
                return (obj, val) => ((Combo)obj)._buildingId1 = (int)val;
            case "_buildingId2": 
                return (obj, val) => ((Combo)obj)._buildingId2 = (int)val;
            case "_buildingId3": 
                return (obj, val) => ((Combo)obj)._buildingId3 = (int)val;
            case "_backgroundImageSpriteId": 
                return (obj, val) => ((Combo)obj)._backgroundImageSpriteId = (int?)val;
            case "_backgroundAnimationAssetBundleId": 
                return (obj, val) => ((Combo)obj)._backgroundAnimationAssetBundleId = (int?)val;
            case "_deleted": 
                return (obj, val) => ((Combo)obj)._deleted = (int)val;
            case "_created": 
                return (obj, val) => ((Combo)obj)._created = (DateTime)val;
            case "_modified": 
                return (obj, val) => ((Combo)obj)._modified = (DateTime)val;
            case "_buildingId4": 
                return (obj, val) => ((Combo)obj)._buildingId4 = (int?)val;
            case "_buildingId5": 
                return (obj, val) => ((Combo)obj)._buildingId5 = (int?)val;
            default: 
                throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }

    #endregion
}
