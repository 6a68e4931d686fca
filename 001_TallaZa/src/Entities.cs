/*
 * Maps two game tables, gacha series shop entries and building body/cloth/color sets, onto entity
 * classes whose protected fields carry column attributes. Each class exposes its fields through
 * plain properties and resolves foreign ids to related entities through an attached GameContext.
 * Each also has a nested accessor provider, named in its Table attribute, that reads and writes
 * fields by name as delegates. The shop entity also decides whether it is currently on sale, and
 * it loads and releases its two sprites into UI widgets. Context must be attached before any
 * relation or sprite lookup, and an id must be assigned before Id is read.
 */
using System;
using System.Collections.Generic;
using TallaZa.Data;
#pragma warning disable 109
#pragma warning restore 109

// ------------------------------------------------------------------
// GachaSeriesShop

[TallaZa.Data.Table("gacha_series_shops", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class GachaSeriesShop : TallaZa.Data.IEntity, TallaZa.Data.IIdAssignableEntity, TallaZa.Data.IHasContext<TallaZa.Data.GameContext>
{
	/// <summary>
	/// A null _id means the row has no id yet. In that state the Id getter throws, and IdAssigned
	/// lets callers check first.
	/// </summary>
	[TallaZa.Data.SQLite.PrimaryKey, TallaZa.Data.Column("id")]
	protected System.Nullable<int> _id;

	[TallaZa.Data.Column("gacha_series_id")]
	protected int _gachaSeriesId;

	[TallaZa.Data.Column("series_image_sprite_id")]
	protected int _seriesImageSpriteId;

	[TallaZa.Data.Column("building_id")]
	protected int _buildingId;

	/// <summary>
	/// Colour and small sprite are optional. A null _spriteId makes MasterBuildingSpriteItem null,
	/// so the shop image load, unload and bundle requirement all skip it.
	/// </summary>
	[TallaZa.Data.Column("color_id")]
	protected System.Nullable<int> _colorId;

	[TallaZa.Data.Column("sprite_id")]
	protected System.Nullable<int> _spriteId;

	[TallaZa.Data.Column("required_item_id")]
	protected int _requiredItemId;

	[TallaZa.Data.Column("required_item_quantity")]
	protected int _requiredItemQuantity;

	/// <summary>
	/// A null start or end leaves that side of the sale window open in IsValid.
	/// </summary>
	[TallaZa.Data.Column("start_datetime")]
	protected System.Nullable<DateTime> _startDatetime;

	[TallaZa.Data.Column("end_datetime")]
	protected System.Nullable<DateTime> _endDatetime;

	[TallaZa.Data.Column("sort_no")]
	protected int _sortNo;

	/// <summary>
	/// Read last by IsValid, so it only matters once the current time falls inside the window.
	/// </summary>
	[TallaZa.Data.Column("display")]
	protected bool _display;

	[TallaZa.Data.Column("created")]
	protected System.Nullable<DateTime> _created;

	[TallaZa.Data.Column("modified")]
	protected System.Nullable<DateTime> _modified;

	public GachaSeriesShop ()
	{
	}

	/// <summary>
	/// 当前时间是否在上架时间内
	/// </summary>
	public bool IsValid()
	{
		var now = LSDateTime.JapanNow;
		// Both bounds are inclusive. With a start of 10:00 and an end of 12:00, a time of exactly
		// 12:00 is not after the end, so the result falls through to Display. At 12:01 the result
		// is false whatever Display holds. A null bound never rejects.
		if ((StartDatetime != null && now < StartDatetime) ||
            (EndDatetime != null && now > EndDatetime.Value))
		{
			return false;
		}

		// Inside the window the Display flag alone decides, so a hidden record is never valid.
		return Display;
	}

	//Auto load items
	/// <summary>
	/// 获取商城商品小图.
	/// </summary>
	public Sprite MasterBuildingSpriteItem
	{
		get
		{
			// The lookup is repeated on every read. A null SpriteId returns null without touching
			// Context; otherwise Context must be attached.
			return SpriteId == null ? null : Context.Sprites.Get(SpriteId.Value);
		}
	}

	public void LoadShopMenuImageSpriteTo(UISprite uiSprite)
	{
		// The property is read twice here, once for the check and once for the load, so two
		// lookups run. With no sprite, uiSprite is left as it was.
		if (MasterBuildingSpriteItem == null)
		{
			return;
		}

		MasterBuildingSpriteItem.LoadWithSmartRefTo(uiSprite);
	}

	public void UnloadShopMenuAssetBundleIfNoReferences()
	{
		// Pairs with LoadShopMenuImageSpriteTo for the same sprite, and returns quietly when
		// SpriteId is null.
		if (MasterBuildingSpriteItem == null)
		{
			return;
		}

		MasterBuildingSpriteItem.UnloadIfNoReferencesWithSmartRef();
	}

	/// <summary>
	/// 获取商城商品大图.
	/// </summary>
	public Sprite MasterBannerSpriteItem
	{
		get
		{
			// Unlike the small image, this id is not nullable, so a lookup always runs and Context
			// must always be attached.
			return Context.Sprites.Get(SeriesImageSpriteId);
		}
	}

	public void LoadGachaBannerImageSpriteTo(UISprite uiSprite)
	{
		// This guard only matters if the lookup itself returns null, because SeriesImageSpriteId
		// always holds a value.
		if (MasterBannerSpriteItem == null)
		{
			return;
		}

		MasterBannerSpriteItem.LoadWithSmartRefTo(uiSprite);
	}

	/// <summary>
	/// Counterpart of LoadGachaBannerImageSpriteTo, with the same null guard.
	/// </summary>
	public void UnloadGachaBannerAssetBundleIfNoReferences()
	{
		if (MasterBannerSpriteItem == null)
		{
			return;
		}

		MasterBannerSpriteItem.UnloadIfNoReferencesWithSmartRef();
	}

	public IEnumerable<AssetBundleData> GetAssetBundleRequirements()
	{
		// The building sprite entry is null when SpriteId is null, so the array can hold a null.
		// It goes through Compact before the requirements are gathered.
		var requirers = new IAssetBundleRequirer[]
			{
				MasterBuildingSpriteItem,
				MasterBannerSpriteItem,
			};

		return LSAssetBundleUtility.GetAllRequirements(requirers.Compact());
	}

	//Auto load items

	public TallaZa.Data.GameContext Context { get; set; }

	/// <summary>
	/// Gets or sets the generated id for this instance.
	/// Throws an exception if the id is not assigned.
	/// </summary>
	public virtual int Id
	{
		get
		{
			// Reading an unassigned id fails loudly rather than returning a default such as 0.
			if (!_id.HasValue)
				throw new System.InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}

	/// <summary>
	/// Gets a value indicating whether the id for this instance has been assigned.
	/// </summary>
	public bool IdAssigned
	{
		get
		{
			return _id.HasValue;
		}
	}

	public int GachaSeriesId
	{
		get
		{
			return _gachaSeriesId;
		}
		set
		{
			_gachaSeriesId = value;
		}
	}

	public int SeriesImageSpriteId
	{
		get
		{
			return _seriesImageSpriteId;
		}
		set
		{
			_seriesImageSpriteId = value;
		}
	}

	public int BuildingId
	{
		get
		{
			return _buildingId;
		}
		set
		{
			_buildingId = value;
		}
	}

	public System.Nullable<int> ColorId
	{
		get
		{
			return _colorId;
		}
		set
		{
			_colorId = value;
		}
	}

	public System.Nullable<int> SpriteId
	{
		get
		{
			return _spriteId;
		}
		set
		{
			_spriteId = value;
		}
	}

	public int RequiredItemId
	{
		get
		{
			return _requiredItemId;
		}
		set
		{
			_requiredItemId = value;
		}
	}

	public int RequiredItemQuantity
	{
		get
		{
			return _requiredItemQuantity;
		}
		set
		{
			_requiredItemQuantity = value;
		}
	}

	public System.Nullable<DateTime> StartDatetime
	{
		get
		{
			return _startDatetime;
		}
		set
		{
			_startDatetime = value;
		}
	}

	public System.Nullable<DateTime> EndDatetime
	{
		get
		{
			return _endDatetime;
		}
		set
		{
			_endDatetime = value;
		}
	}

	public int SortNo
	{
		get
		{
			return _sortNo;
		}
		set
		{
			_sortNo = value;
		}
	}

	public bool Display
	{
		get
		{
			return _display;
		}
		set
		{
			_display = value;
		}
	}

	public System.Nullable<DateTime> Created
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

	public System.Nullable<DateTime> Modified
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

	/// <summary>
	/// Gets the object relationally mapped to by <see cref="BuildingId"/>.
	/// </summary>
	public Building Building
	{
		get
		{
			// Throws when no Context is attached. Context.Buildings is cast to the concrete
			// EntitySet before Get is called.
			if (Context == null)
				throw new System.InvalidOperationException("Context not yet attached.");
			return ((TallaZa.Data.EntitySet<TallaZa.Data.GameContext, Building>)Context.Buildings).Get(BuildingId);
		}
		set
		{
			// Only the related entity's id is stored, so a later change to BuildingId changes what
			// this getter returns. Null is rejected because BuildingId cannot be null.
			if (value == null)
				throw new System.ArgumentNullException("value");
			BuildingId = value.Id;
		}
	}

	/// <summary>
	/// Gets the object relationally mapped to by <see cref="RequiredItemId"/>.
	/// </summary>
	public Item RequiredItem
	{
		get
		{
			// Same pattern as Building, but over Context.Items and RequiredItemId.
			if (Context == null)
				throw new System.InvalidOperationException("Context not yet attached.");
			return ((TallaZa.Data.EntitySet<TallaZa.Data.GameContext, Item>)Context.Items).Get(RequiredItemId);
		}
		set
		{
			if (value == null)
				throw new System.ArgumentNullException("value");
			RequiredItemId = value.Id;
		}
	}

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        
        if (ReferenceEquals(this, obj))
            return true;
        
        // The exact type is required, so an instance of a subclass never equals a GachaSeriesShop.
        if (obj.GetType() != typeof(GachaSeriesShop))
            return false;
        
        GachaSeriesShop other = (GachaSeriesShop)obj;

        // Every field is compared, including _id. Two unsaved copies with the same data are equal,
        // because two null ids compare equal. A saved copy and an unsaved copy of the same data
        // are not equal.
        return 
            _id == other._id
            	&& _gachaSeriesId == other._gachaSeriesId
            	&& _seriesImageSpriteId == other._seriesImageSpriteId
            	&& _buildingId == other._buildingId
            	&& _colorId == other._colorId
            	&& _spriteId == other._spriteId
            	&& _requiredItemId == other._requiredItemId
            	&& _requiredItemQuantity == other._requiredItemQuantity
            	&& _startDatetime == other._startDatetime
            	&& _endDatetime == other._endDatetime
            	&& _sortNo == other._sortNo
            	&& _display == other._display
            	&& _created == other._created
            	&& _modified == other._modified;
    }

    /// <summary>
    /// The hash XORs the same fields that Equals compares, so objects that are equal also hash
    /// equal.
    /// </summary>
    public override int GetHashCode()
    {
        // Note: this blows for mutable objects because the hash will change. Beware!
        return
            _id.GetHashCode() ^
			_gachaSeriesId.GetHashCode() ^
			_seriesImageSpriteId.GetHashCode() ^
			_buildingId.GetHashCode() ^
			_colorId.GetHashCode() ^
			_spriteId.GetHashCode() ^
			_requiredItemId.GetHashCode() ^
			_requiredItemQuantity.GetHashCode() ^
			_startDatetime.GetHashCode() ^
			_endDatetime.GetHashCode() ^
			_sortNo.GetHashCode() ^
			_display.GetHashCode() ^
			_created.GetHashCode() ^
			_modified.GetHashCode();
    }

    public override string ToString()
    {
        // Prints the raw fields, so an unassigned id prints as empty rather than throwing like Id
        // does.
        return string.Format("[GachaSeriesShop:  _id={0}, _gachaSeriesId={1}, _seriesImageSpriteId={2}, _buildingId={3}, _colorId={4}, _spriteId={5}, _requiredItemId={6}, _requiredItemQuantity={7}, _startDatetime={8}, _endDatetime={9}, _sortNo={10}, _display={11}, _created={12}, _modified={13}]",  _id, _gachaSeriesId, _seriesImageSpriteId, _buildingId, _colorId, _spriteId, _requiredItemId, _requiredItemQuantity, _startDatetime, _endDatetime, _sortNo, _display, _created, _modified);
    }
	
	/// <summary>
	/// The Table attribute's MappedFieldAccessorProviderType points here. Dispatch is on the C#
	/// field name, such as "_buildingId", not on the column name, such as "building_id".
	/// </summary>
	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id" : return obj => ((GachaSeriesShop)obj)._id;
				case "_gachaSeriesId" : return obj => ((GachaSeriesShop)obj)._gachaSeriesId;
				case "_seriesImageSpriteId" : return obj => ((GachaSeriesShop)obj)._seriesImageSpriteId;
				case "_buildingId" : return obj => ((GachaSeriesShop)obj)._buildingId;
				case "_colorId" : return obj => ((GachaSeriesShop)obj)._colorId;
				case "_spriteId" : return obj => ((GachaSeriesShop)obj)._spriteId;
				case "_requiredItemId" : return obj => ((GachaSeriesShop)obj)._requiredItemId;
				case "_requiredItemQuantity" : return obj => ((GachaSeriesShop)obj)._requiredItemQuantity;
				case "_startDatetime" : return obj => ((GachaSeriesShop)obj)._startDatetime;
				case "_endDatetime" : return obj => ((GachaSeriesShop)obj)._endDatetime;
				case "_sortNo" : return obj => ((GachaSeriesShop)obj)._sortNo;
				case "_display" : return obj => ((GachaSeriesShop)obj)._display;
				case "_created" : return obj => ((GachaSeriesShop)obj)._created;
				case "_modified" : return obj => ((GachaSeriesShop)obj)._modified;
			}
				
			// Any name not listed, including a property name like "BuildingId", throws
			// NotSupportedException.
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				// Non-nullable casts need a boxed value of exactly that type; a boxed long for an
				// int field throws InvalidCastException. The nullable casts (int?, DateTime?)
				// accept null and clear the field.
				case "_id" : return (obj, val) => ((GachaSeriesShop)obj)._id = (int)val;
				case "_gachaSeriesId" : return (obj, val) => ((GachaSeriesShop)obj)._gachaSeriesId = (int)val;
				case "_seriesImageSpriteId" : return (obj, val) => ((GachaSeriesShop)obj)._seriesImageSpriteId = (int)val;
				case "_buildingId" : return (obj, val) => ((GachaSeriesShop)obj)._buildingId = (int)val;
				case "_colorId" : return (obj, val) => ((GachaSeriesShop)obj)._colorId = (int?)val;
				case "_spriteId" : return (obj, val) => ((GachaSeriesShop)obj)._spriteId = (int?)val;
				case "_requiredItemId" : return (obj, val) => ((GachaSeriesShop)obj)._requiredItemId = (int)val;
				case "_requiredItemQuantity" : return (obj, val) => ((GachaSeriesShop)obj)._requiredItemQuantity = (int)val;
				case "_startDatetime" : return (obj, val) => ((GachaSeriesShop)obj)._startDatetime = (System.DateTime?)val;
				case "_endDatetime" : return (obj, val) => ((GachaSeriesShop)obj)._endDatetime = (System.DateTime?)val;
				case "_sortNo" : return (obj, val) => ((GachaSeriesShop)obj)._sortNo = (int)val;
				case "_display" : return (obj, val) => ((GachaSeriesShop)obj)._display = (bool)val;
				case "_created" : return (obj, val) => ((GachaSeriesShop)obj)._created = (System.DateTime?)val;
				case "_modified" : return (obj, val) => ((GachaSeriesShop)obj)._modified = (System.DateTime?)val;
			}
				
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}

// ------------------------------------------------------------------
// BuildingBodyClothSetData

[TallaZa.Data.Table("building_body_cloth_sets", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class BuildingBodyClothSetData : TallaZa.Data.IEntity, TallaZa.Data.IIdAssignableEntity, TallaZa.Data.IHasContext<TallaZa.Data.GameContext>
{
	/// <summary>
	/// _id has the same unassigned-id rule as in GachaSeriesShop.
	/// </summary>
	[TallaZa.Data.SQLite.PrimaryKey, TallaZa.Data.Column("id")]
	protected System.Nullable<int> _id;

	[TallaZa.Data.Column("building_id")]
	protected int _buildingId;

	[TallaZa.Data.Column("body_id")]
	protected int _bodyId;

	[TallaZa.Data.Column("cloth_id")]
	protected int _clothId;

	/// <summary>
	/// This is the only optional link in the set. The other three ids always point at a row.
	/// </summary>
	[TallaZa.Data.Column("color_id")]
	protected System.Nullable<int> _colorId;

	public BuildingBodyClothSetData ()
	{
	}

	public TallaZa.Data.GameContext Context { get; set; }

	/// <summary>
	/// Gets or sets the generated id for this instance.
	/// Throws an exception if the id is not assigned.
	/// </summary>
	public virtual int Id
	{
		get
		{
			if (!_id.HasValue)
				throw new System.InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set
		{
			_id = value;
		}
	}

	/// <summary>
	/// Gets a value indicating whether the id for this instance has been assigned.
	/// </summary>
	public bool IdAssigned
	{
		get
		{
			return _id.HasValue;
		}
	}

	public int BuildingId
	{
		get
		{
			return _buildingId;
		}
		set
		{
			_buildingId = value;
		}
	}

	public int BodyId
	{
		get
		{
			return _bodyId;
		}
		set
		{
			_bodyId = value;
		}
	}

	public int ClothId
	{
		get
		{
			return _clothId;
		}
		set
		{
			_clothId = value;
		}
	}

	public System.Nullable<int> ColorId
	{
		get
		{
			return _colorId;
		}
		set
		{
			_colorId = value;
		}
	}

	/// <summary>
	/// Gets the object relationally mapped to by <see cref="BuildingId"/>.
	/// </summary>
	public Building Building
	{
		get
		{
			if (Context == null)
				throw new System.InvalidOperationException("Context not yet attached.");
			// Throws when no Context is attached, then casts Context.Buildings to the concrete
			// EntitySet before Get.
			return ((TallaZa.Data.EntitySet<TallaZa.Data.GameContext, Building>)Context.Buildings).Get(BuildingId);
		}
		set
		{
			if (value == null)
				throw new System.ArgumentNullException("value");
			// Only the id is kept. Null is rejected because BuildingId cannot be null.
			BuildingId = value.Id;
		}
	}

	/// <summary>
	/// Gets the object relationally mapped to by <see cref="BodyId"/>.
	/// </summary>
	public Body Body
	{
		get
		{
			if (Context == null)
				throw new System.InvalidOperationException("Context not yet attached.");
			// Unlike Building, this calls Get on Context.Bodies directly, without a cast.
			return Context.Bodies.Get(BodyId);
		}
		set
		{
			if (value == null)
				throw new System.ArgumentNullException("value");
			BodyId = value.Id;
		}
	}

	/// <summary>
	/// Gets the object relationally mapped to by <see cref="ClothId"/>.
	/// </summary>
	public Cloth Cloth
	{
		get
		{
			if (Context == null)
				throw new System.InvalidOperationException("Context not yet attached.");
			// Follows the same direct-call pattern as Body, over Context.Clothes.
			return Context.Clothes.Get(ClothId);
		}
		set
		{
			if (value == null)
				throw new System.ArgumentNullException("value");
			ClothId = value.Id;
		}
	}

	/// <summary>
	/// Gets or sets the object relationally mapped by <see cref="ColorId"/>.
	/// </summary>
	public CharacterColor CharacterColor
	{
		get
		{
			if (Context == null)
				throw new System.InvalidOperationException("Context not yet attached.");
			// Context is checked before ColorId, so a detached record throws even when ColorId is
			// null. An attached record with no colour returns null.
			return (ColorId == null ? null : ((TallaZa.Data.EntitySet<TallaZa.Data.GameContext, CharacterColor>)Context.CharacterColors).Get(ColorId.Value));
		}
		set
		{
			// This is the one relation whose setter accepts null, and null clears ColorId.
			if (value == null)
				ColorId = null;
			else
				ColorId = value.Id;
		}
	}

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        
        if (ReferenceEquals(this, obj))
            return true;
        
        // The exact type match means subclass instances are never equal.
        if (obj.GetType() != typeof(BuildingBodyClothSetData))
            return false;
        
        BuildingBodyClothSetData other = (BuildingBodyClothSetData)obj;

        // Two unsaved sets with the same building, body, cloth and colour compare equal, because
        // both ids are null.
        return 
            _id == other._id
            	&& _buildingId == other._buildingId
            	&& _bodyId == other._bodyId
            	&& _clothId == other._clothId
            	&& _colorId == other._colorId;
    }

    /// <summary>
    /// Combines the same five fields that Equals compares.
    /// </summary>
    public override int GetHashCode()
    {
        // Note: this blows for mutable objects because the hash will change. Beware!
        return
            _id.GetHashCode() ^
			_buildingId.GetHashCode() ^
			_bodyId.GetHashCode() ^
			_clothId.GetHashCode() ^
			_colorId.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("[BuildingBodyClothSetData:  _id={0}, _buildingId={1}, _bodyId={2}, _clothId={3}, _colorId={4}]",  _id, _buildingId, _bodyId, _clothId, _colorId);
    }
	
	/// <summary>
	/// Follows the same pattern as the shop provider: it keys on field names and throws for any
	/// other name.
	/// </summary>
	private class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id" : return obj => ((BuildingBodyClothSetData)obj)._id;
				case "_buildingId" : return obj => ((BuildingBodyClothSetData)obj)._buildingId;
				case "_bodyId" : return obj => ((BuildingBodyClothSetData)obj)._bodyId;
				case "_clothId" : return obj => ((BuildingBodyClothSetData)obj)._clothId;
				case "_colorId" : return obj => ((BuildingBodyClothSetData)obj)._colorId;
			}
				
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
				case "_id" : return (obj, val) => ((BuildingBodyClothSetData)obj)._id = (int)val;
				case "_buildingId" : return (obj, val) => ((BuildingBodyClothSetData)obj)._buildingId = (int)val;
				case "_bodyId" : return (obj, val) => ((BuildingBodyClothSetData)obj)._bodyId = (int)val;
				case "_clothId" : return (obj, val) => ((BuildingBodyClothSetData)obj)._clothId = (int)val;
				// The colour setter accepts null, while every other setter here needs a boxed int.
				case "_colorId" : return (obj, val) => ((BuildingBodyClothSetData)obj)._colorId = (int?)val;
			}
				
			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
