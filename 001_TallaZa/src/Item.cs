/*
 * Maps one row of the items table to an object and adds game-side views on top of the raw columns:
 * prices, marble exchange, visibility conditions, how many times a field item can be tapped, which
 * asset bundles it needs, and loading its pop animation. Context must be assigned before reading
 * DisplayConditionGroupData, Sprite or CanPopItemMaxTapNum. GetMaterials, GetRequiredAssetBundles
 * and LoadFieldAnimationContainer read the static LSGameManager.GameContext instead. The nested
 * MappedFieldAccessorProvider gives the data layer a getter and a setter delegate for each
 * protected column field, looked up by field name. Equals and GetHashCode cover those same fields
 * and nothing else.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.CodeDom;

using TallaZa.CodeGenerator;
using TallaZa.Data;
using TallaZa.Data.SQLite;

using Type = System.Type;

/// <summary>
/// Names the items table and points the mapper at the nested MappedFieldAccessorProvider for field
/// access. Of the attribute checks, only the primary key check is switched on.
/// </summary>
[TableAttribute("items", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(Item.MappedFieldAccessorProvider))]
public class Item : IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext> {
		/// <summary>
		/// Plain holder that pairs an Item with a count; both values can be reassigned after
		/// construction.
		/// </summary>
		public class Material
		{
			public Material(Item item, int quantity)
			{
				Item = item;
				Quantity = quantity;
			}
			public Item Item { get; set; }
			public int Quantity { get; set; }
		}
	/// <summary>
	/// Suffix handed to TrimByte when GetDisplayName shortens a name.
	/// </summary>
	public const string OVER_DISPLAY_NAME_STRING = "...";
	/// <summary>
	/// Cache for DisplayConditionGroupData, filled on the first read that finds a group.
	/// </summary>
	private DisplayConditionGroup _displayConditionGroup;
	
	public Item () {}
	
	/// <summary>
	/// A null column reads as 0. There is no setter, so only the mapper's field setter writes
	/// _sellingPrice.
	/// </summary>
	[ProtectFromCodeGenerator]
	public int SellingPrice { get { return this._sellingPrice.HasValue ? (int)this._sellingPrice.Value : 0; } }
		
	/// <summary>
	/// A null column counts as not presentable; assigning through the setter always stores a
	/// non-null value.
	/// </summary>
	[ProtectFromCodeGenerator]
	public bool IsPresentable { get { return this._isPresentable.HasValue && this._isPresentable.Value; } set { this._isPresentable = value; } }
	
	/// <summary>
	/// マーブルからの交換レート
	/// </summary>	
	[ProtectFromCodeGenerator]
	public float MarbleRate { get { return this._marbleRate.HasValue ? this._marbleRate.Value : 0f; } set { this._marbleRate = value; } }
	
	/// <summary>
	/// The DisplayConditionGroup data
	/// </summary>
	public DisplayConditionGroup DisplayConditionGroupData
	{
		// Lazy lookup: while the id is set and nothing is cached, each read queries Context again,
		// so a missing group is retried every time. Once a group is cached, it stays even if
		// DisplayConditionGroupId changes later.
		get
		{
			if (this.DisplayConditionGroupId != null && this._displayConditionGroup == null)
			{
				this._displayConditionGroup = Context.DisplayConditionGroups.Get((int)this.DisplayConditionGroupId);
			}
			return this._displayConditionGroup;
		}
	}
	
	/// <summary>
	/// マーブルと交換できるなら true
	/// </summary>
	/// <value>
	/// マーブルと交換できるなら true、そうでないなら false。
	/// </value>
	public bool CanExchangeWithMarble
	{
		// Unlike MarbleRate, which turns null into 0, this reads the raw field: a null, zero or
		// negative rate all give false.
		get
		{
			return this._marbleRate != null && this._marbleRate > 0;
		}
	}
	
	public Sprite Sprite
	{
		// Looks the sprite up by ImageSpriteId, which is 0 until the column is loaded.
		get
		{
			return Context.Sprites.Get(this.ImageSpriteId);
		}
	}

	//取り出せるアイテムかどうか。
	public bool IsCanPopItem
	{
		get
		{
			// Any non-null field item id counts, whether or not that id resolves to anything.
			return this.FieldItemId != null;
		}
	}
	
	// 釣り専用アイテムかどうか。
	public bool IsFish
	{
		get
		{
			// True only when there is no field item and no scene, but an appearance weight is set.
			return this.FieldItemId == null && this.FieldItemSceneId == null && this.FieldItemAppearedWeight != null ;
		}
	}
	
	// 取り出し可能な回数を返す
	public int CanPopItemMaxTapNum
	{
		// Counts consecutive usable slots, from slot 1 up, and stops at the first gap. Example:
		// bundle 1 exists, bundle 2 is null and bundle 3 exists, so the result is 1. The asset
		// bundle slots take over completely as soon as bundle slot 1 is set; the sprite slots are
		// used only when it is null.
		get
		{
			if( ! IsCanPopItem )
			{
				return 0 ;
			}
			
			// アセットバンドルの指定がある場合は、．
			if( this.FieldItemAssetbundle1Id != null )
			{
				// A slot-1 id that is missing from AssetBundleData yields 0 even though the item
				// can be popped.
				if( this.FieldItemAssetbundle1Id == null || ! Context.AssetBundleData.ContainsId( (int)this.FieldItemAssetbundle1Id ) )
				{
					return 0 ;
				}
				if( this.FieldItemAssetbundle2Id == null || ! Context.AssetBundleData.ContainsId( (int)this.FieldItemAssetbundle2Id ) )
				{
					return 1 ;
				}
				if( this.FieldItemAssetbundle3Id == null || ! Context.AssetBundleData.ContainsId( (int)this.FieldItemAssetbundle3Id ) )
				{
					return 2 ;
				}
				return 3 ;
			}
			else
			{
				// スプライトの指定に切り替える
				// アセットバンドルは利用してない。
				if( ! Context.Sprites.ContainsId( this.ImageSpriteId ) )
				{
					return 0 ;
				}
				if( this.ImageSpriteId2 == null || ! Context.Sprites.ContainsId( (int)this.ImageSpriteId2 ) )
				{
					return 1 ;
				}
				if( this.ImageSpriteId3 == null || ! Context.Sprites.ContainsId( (int)this.ImageSpriteId3 ) )
				{
					return 2 ;
				}
				return 3 ;
			}
		}
	}
	
	// 引数で渡された個数を購入する時の必要マーブル数を求める
	public int GetNumMarblesToPurchase( int numItem )
	{
		// 切り上げ。サーバーのそれと合わせる
		return UnityEngine.Mathf.CeilToInt( MarbleRate * numItem ) ;
	}
	
	/// <summary>
	/// A null name is logged and returned as empty. A maxLength of 0 returns the whole name
	/// untrimmed. Any other value goes to TrimByte together with the "..." suffix.
	/// </summary>
	public string GetDisplayName( int maxLength = 20 )
	{
		if(this.Name == null)
		{
			SE9Logger.LogDebug("item name is null! item_id:" + this.Id);
			return string.Empty;
		}
		
		if (maxLength == 0)
		{
			return this.Name;
		}
		return SE9Utility.Instance.TrimByte(this.Name, maxLength, OVER_DISPLAY_NAME_STRING);
	}

	/// <summary>
	/// Each read builds a new LSLanguageMask from the stored long. Changing the returned object
	/// does not affect the item until it is assigned back through the setter.
	/// </summary>
	[ProtectFromCodeGenerator]
	public LSLanguageMask LanguageMask { get { return new LSLanguageMask(this._languageMask); } set { this._languageMask = value.BitMask; } }

	public bool IsCraftable()
	{
		// Any stops at the first matching material, so this does not walk the whole list when a
		// match exists.
		return GetMaterials().Any();
	}
	
	/// <summary>
	/// アイテムは表示するかをチェック
	/// </summary>
	/// <returns>表示条件があればそれが合致するか否か。</returns>
	public bool IsDisplay()
	{
		// An item with no condition group is always shown. The repeated getter call hits the cache
		// after the first lookup.
		if (DisplayConditionGroupData != null && !DisplayConditionGroupData.IsDisplay())
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// 合成に必要な素材情報を取得する
	/// </summary>
	/// <returns>
	/// クラフト可能店な素材情報。
	/// クラフト不可能な場合は0件のコレクションを返す。
	/// </returns>
	public IEnumerable<ItemMaterial> GetMaterials()
	{
		// Deferred LINQ query over every ItemMaterial in the global context. It is re-run on each
		// enumeration, so later changes to that collection show up.
		return LSGameManager.GameContext.ItemMaterials.Where( x => x.ItemId == this.Id );
	}
	
	/// <summary>
	/// このアイテムで要求される PopItemAnimation を実行するのに必要な AssetBundle 情報の列挙を行います。
	/// </summary>
	public IEnumerable<AssetBundleData> GetRequiredAssetBundles()
	{
		{
			// Sprite bundles are yielded before field-item bundles. ImageSpriteId always has a
			// value here; slots 2 and 3 are skipped when null, and so are ids with no sprite.
			// Duplicate bundles are not filtered out.
			int?[] spriteIds = { this.ImageSpriteId, this._imageSpriteId2, this._imageSpriteId3 };
			foreach( var spriteId in spriteIds )
			{
				if( !spriteId.HasValue ) { continue; }
				
				var spriteData = LSGameManager.GameContext.Sprites.Get( spriteId.Value );
				if( spriteData != null )
				{
					yield return spriteData.AssetBundlesDataItem;
				}
			}
		}
		
		{
			// Only ids that resolve in AssetBundleData are yielded.
			int?[] abIds = { this.FieldItemAssetbundle1Id, this.FieldItemAssetbundle2Id, this.FieldItemAssetbundle3Id };
			foreach( var abId in abIds )
			{
				if( !abId.HasValue ) { continue; }
				
				var abData = LSGameManager.GameContext.AssetBundleData.Get( abId.Value );
				if( abData != null )
				{
					yield return abData;
				}
			}
		}
	}
			
	/// <summary>
	/// ItemAnimationの実体を生成して返す
	/// </summary>
	/// <param name="tapCount">タップ回数</param>
	public CanPopItemAnimationContainer LoadFieldAnimationContainer(int tapCount)
	{
		// tapCount 0, 1 and 2 pick bundle slots 1, 2 and 3. Example: tapCount 1 reads
		// FieldItemAssetbundle2Id. Any other count, or an empty slot, logs a warning and returns
		// null.
		int? targetArIndex = null;
		switch (tapCount)
		{
		case 0: targetArIndex = this.FieldItemAssetbundle1Id; break;
		case 1: targetArIndex = this.FieldItemAssetbundle2Id; break;
		case 2: targetArIndex = this.FieldItemAssetbundle3Id; break;
		}
		if (targetArIndex == null)
		{
			UnityEngine.Debug.LogWarning("there are no asset bundle with tap count: " + tapCount);
			return null;
		}

		var abData = LSGameManager.GameContext.AssetBundleData.Get( (int)targetArIndex );
		// A missing bundle record or an unloaded bundle returns null quietly, without the warning
		// above.
		if (abData == null)
		{
			return null;
		}

		var assetBundle = abData.AssetBundleRef;
		if (assetBundle == null)
		{
			return null;
		}
		
		// The container is looked up under the bundle's own name.
		var container = assetBundle.GetObject<CanPopItemAnimationContainer>(abData.Name);
		if (container == null)
		{
			// When no container is found, an SsAnimation stored under the name plus "_ssa" is
			// converted instead.
			container = CanPopItemAnimationContainer.CreateFromOldVersionSsAnimation( assetBundle.GetObject<SsAnimation>(abData.Name + "_ssa") );
		}
		
		return container;
	}

	/* --- Generated Code --- */
	public GameContext Context { get; set; }
	
	/// <summary>
	/// Reading Id before it has been assigned throws. Use IdAssigned to test first.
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
	public bool IdAssigned { get { return this._id.HasValue; } }
	/// <summary>
	/// The key is nullable so that an item not yet stored has no id; IdAssigned reports that state.
	/// </summary>
	[Column("id")]
	[PrimaryKey]
	protected int? _id = null;
	public string Name
	{
		get
		{
			return this._name;
		}
		set
		{
			this._name = value;
		}
	}
	[Column("name")]
	protected string _name = null;
	
	public int ItemKind
	{
		get
		{
			return this._itemKind;
		}
		set
		{
			this._itemKind = value;
		}
	}
	[Column("item_kind")]
	protected int _itemKind = 0;
	
	//<summary>
	// ステータス(0: 通常, 1: 要注意, 2: 廃止)
	//</summary>
	public int Status
	{
		get
		{
			return this._status;
		}
		set
		{
			this._status = value;
		}
	}
	[Column("status")]
	protected int _status = 0;
	public int ImageSpriteId
	{
		get
		{
			return this._imageSpriteId;
		}
		set
		{
			this._imageSpriteId = value;
		}
	}
	[Column("image_sprite_id")]
	protected int _imageSpriteId = 0;
	/// <summary>
	/// Stored as a ProtectedInteger and exposed only as a plain int through SellingPrice.
	/// </summary>
	[Column("selling_price")]
	protected ProtectedInteger? _sellingPrice = null;
	/// <summary>
	/// The single sellable_and_presentable column backs IsPresentable.
	/// </summary>
	[Column("sellable_and_presentable")]
	protected bool? _isPresentable = null;
	
	public int? WaitTime
	{
		get
		{
			return this._waitTime;
		}
		set
		{
			this._waitTime = value;
		}
	}
	[Column("wait_time")]
	protected int? _waitTime = null;
	
	//<summary>
	// 持ち帰りアイテムに出現する可能性を示す重み付け値。
	//</summary>
	public int? FieldItemAppearedWeight
	{
		get
		{
			return this._fieldItemAppearedWeight;
		}
		set
		{
			this._fieldItemAppearedWeight = value;
		}
	}
	[Column("field_item_appeared_weight")]
	protected int? _fieldItemAppearedWeight = null;
	
	public int? FieldItemSceneId
	{
		get
		{
			return this._fieldItemSceneId;
		}
		set
		{
			this._fieldItemSceneId = value;
		}
	}
	[Column("field_item_scene_id")]
	protected int? _fieldItemSceneId = null;
	
	// 持ち帰りアイテム演出時に使用する本体AssetBundleId1
	public int? FieldItemAssetbundle1Id
	{
		get
		{
			return this._fieldItemAssetbundle1Id;
		}
		set
		{
			this._fieldItemAssetbundle1Id = value;
		}
	}
	[Column("field_item_assetbundle_1_id")]
	protected int? _fieldItemAssetbundle1Id = null;
	
	// 持ち帰りアイテム演出時に使用する本体AssetBundleId2
	public int? FieldItemAssetbundle2Id
	{
		get
		{
			return this._fieldItemAssetbundle2Id;
		}
		set
		{
			this._fieldItemAssetbundle2Id = value;
		}
	}
	[Column("field_item_assetbundle_2_id")]
	protected int? _fieldItemAssetbundle2Id = null;
	
	// 持ち帰りアイテム演出時に使用する本体AssetBundleId3
	public int? FieldItemAssetbundle3Id
	{
		get
		{
			return this._fieldItemAssetbundle3Id;
		}
		set
		{
			this._fieldItemAssetbundle3Id = value;
		}
	}
	[Column("field_item_assetbundle_3_id")]
	protected int? _fieldItemAssetbundle3Id = null;
	
	// 持ち帰りアイテムId
	public int? FieldItemId
	{
		get
		{
			return this._fieldItemId;
		}
		set
		{
			this._fieldItemId = value;
		}
	}
	[Column("field_item_id")]
	protected int? _fieldItemId = null;
	/// <summary>
	/// Read through MarbleRate, CanExchangeWithMarble and GetNumMarblesToPurchase.
	/// </summary>
	[Column("marble_rate")]
	protected float? _marbleRate = null;
	
	public int Deleted
	{
		get
		{
			return this._deleted;
		}
		set
		{
			this._deleted = value;
		}
	}
	[Column("deleted")]
	protected int _deleted = 0;
	
	public DateTime Created
	{
		get
		{
			return this._created;
		}
		set
		{
			this._created = value;
		}
	}
	[Column("created")]
	protected DateTime _created;
	
	public DateTime Modified
	{
		get
		{
			return this._modified;
		}
		set
		{
			this._modified = value;
		}
	}
	[Column("modified")]
	protected DateTime _modified;
	/// <summary>
	/// Raw bits behind LanguageMask.
	/// </summary>
	[Column("language_mask")]
	protected long _languageMask = 0;
	
	public int? ImageSpriteId2
	{
		get
		{
			return this._imageSpriteId2;
		}
		set
		{
			this._imageSpriteId2 = value;
		}
	}
	[Column("image_sprite_id2")]
	protected int? _imageSpriteId2 = null;
	public int? ImageSpriteId3
	{
		get
		{
			return this._imageSpriteId3;
		}
		set
		{
			this._imageSpriteId3 = value;
		}
	}
	[Column("image_sprite_id3")]
	protected int? _imageSpriteId3 = null;
	public int? DisplayConditionGroupId
	{
		get
		{
			return this._displayConditionGroupId;
		}
		set
		{
			this._displayConditionGroupId = value;
		}
	}
	[Column("display_condition_group_id")]
	protected int? _displayConditionGroupId = null;
	/// <summary>
	/// Compares all 22 mapped fields but not Context or the cached group. The exact-type test makes
	/// an instance of a subclass unequal to a plain Item.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (Object.ReferenceEquals(this, obj))
		{
			return true;
		}
		 if (obj.GetType() != typeof(Item))
		{
			return false;
		}
		 Item other = (Item)obj;
		return
			this._id == other._id
			&& this._name == other._name
			&& this._itemKind == other._itemKind
			&& this._status == other._status
			&& this._imageSpriteId == other._imageSpriteId
			&& this._sellingPrice == other._sellingPrice
			&& this._isPresentable == other._isPresentable
			&& this._waitTime == other._waitTime
			&& this._fieldItemAppearedWeight == other._fieldItemAppearedWeight
			&& this._fieldItemSceneId == other._fieldItemSceneId
			&& this._fieldItemAssetbundle1Id == other._fieldItemAssetbundle1Id
			&& this._fieldItemAssetbundle2Id == other._fieldItemAssetbundle2Id
			&& this._fieldItemAssetbundle3Id == other._fieldItemAssetbundle3Id
			&& this._fieldItemId == other._fieldItemId
			&& this._marbleRate == other._marbleRate
			&& this._deleted == other._deleted
			&& this._created == other._created
			&& this._modified == other._modified
			&& this._languageMask == other._languageMask
			&& this._imageSpriteId2 == other._imageSpriteId2
			&& this._imageSpriteId3 == other._imageSpriteId3
			&& this._displayConditionGroupId == other._displayConditionGroupId;
	}
	
	/// <summary>
	/// XOR of all the field hashes that Equals compares; null nullable fields and a null name each
	/// add 0. The fields are mutable, so changing one while the item sits in a hashed collection
	/// leaves it under its old hash.
	/// </summary>
	public override int GetHashCode()
	{
		return
			this._id.GetHashCode()
			^ (this._name != null ? this._name.GetHashCode() : 0)
			^ this._itemKind.GetHashCode()
			^ this._status.GetHashCode()
			^ this._imageSpriteId.GetHashCode()
			^ this._sellingPrice.GetHashCode()
			^ this._isPresentable.GetHashCode()
			^ this._waitTime.GetHashCode()
			^ this._fieldItemAppearedWeight.GetHashCode()
			^ this._fieldItemSceneId.GetHashCode()
			^ this._fieldItemAssetbundle1Id.GetHashCode()
			^ this._fieldItemAssetbundle2Id.GetHashCode()
			^ this._fieldItemAssetbundle3Id.GetHashCode()
			^ this._fieldItemId.GetHashCode()
			^ this._marbleRate.GetHashCode()
			^ this._deleted.GetHashCode()
			^ this._created.GetHashCode()
			^ this._modified.GetHashCode()
			^ this._languageMask.GetHashCode()
			^ this._imageSpriteId2.GetHashCode()
			^ this._imageSpriteId3.GetHashCode()
			^ this._displayConditionGroupId.GetHashCode();
	}
	
	/// <summary>
	/// Lists every mapped field in declaration order for logging.
	/// </summary>
	public override string ToString()
	{
		return
			String.Format("[Item:  _id={0}, _name={1}, _itemKind={2}, _status={3}, _imageSpriteId={4}, _sellingPrice={5}, _isPresentable={6}, _waitTime={7}, _fieldItemAppearedWeight={8}, _fieldItemSceneId={9}, _fieldItemAssetbundle1Id={10}, _fieldItemAssetbundle2Id={11}, _fieldItemAssetbundle3Id={12}, _fieldItemId={13}, _marbleRate={14}, _deleted={15}, _created={16}, _modified={17}, _languageMask={18}, _imageSpriteId2={19}, _imageSpriteId3={20}, _displayConditionGroupId={21}]", this._id, this._name, this._itemKind, this._status, this._imageSpriteId, this._sellingPrice, this._isPresentable, this._waitTime, this._fieldItemAppearedWeight, this._fieldItemSceneId, this._fieldItemAssetbundle1Id, this._fieldItemAssetbundle2Id, this._fieldItemAssetbundle3Id, this._fieldItemId, this._marbleRate, this._deleted, this._created, this._modified, this._languageMask, this._imageSpriteId2, this._imageSpriteId3, this._displayConditionGroupId);
	}
	/// <summary>
	/// Lets the data layer read and write the protected column fields by name, one lambda per
	/// field.
	/// </summary>
	private sealed class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider
	{
		public MappedFieldAccessorProvider() {}

		/// <summary>
		/// Getters return field values boxed as object. A name that is not listed throws
		/// NotSupportedException.
		/// </summary>
		public Func<object, object> GetGetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return obj => ((Item)obj)._id;
			case "_name": return obj => ((Item)obj)._name;
			case "_itemKind": return obj => ((Item)obj)._itemKind;
			case "_status": return obj => ((Item)obj)._status;
			case "_imageSpriteId": return obj => ((Item)obj)._imageSpriteId;
			case "_sellingPrice": return obj => ((Item)obj)._sellingPrice;
			case "_isPresentable": return obj => ((Item)obj)._isPresentable;
			case "_waitTime": return obj => ((Item)obj)._waitTime;
			case "_fieldItemAppearedWeight": return obj => ((Item)obj)._fieldItemAppearedWeight;
			case "_fieldItemSceneId": return obj => ((Item)obj)._fieldItemSceneId;
			case "_fieldItemAssetbundle1Id": return obj => ((Item)obj)._fieldItemAssetbundle1Id;
			case "_fieldItemAssetbundle2Id": return obj => ((Item)obj)._fieldItemAssetbundle2Id;
			case "_fieldItemAssetbundle3Id": return obj => ((Item)obj)._fieldItemAssetbundle3Id;
			case "_fieldItemId": return obj => ((Item)obj)._fieldItemId;
			case "_marbleRate": return obj => ((Item)obj)._marbleRate;
			case "_deleted": return obj => ((Item)obj)._deleted;
			case "_created": return obj => ((Item)obj)._created;
			case "_modified": return obj => ((Item)obj)._modified;
			case "_languageMask": return obj => ((Item)obj)._languageMask;
			case "_imageSpriteId2": return obj => ((Item)obj)._imageSpriteId2;
			case "_imageSpriteId3": return obj => ((Item)obj)._imageSpriteId3;
			case "_displayConditionGroupId": return obj => ((Item)obj)._displayConditionGroupId;
			}

			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		/// <summary>
		/// Each setter casts val to the field's exact type, so the mapper must pass matching boxed
		/// values: a long for _itemKind would throw InvalidCastException. Null given to a
		/// non-nullable field, including _id, throws on unboxing.
		/// </summary>
		public Action<object, object> GetSetFunc(TallaZa.Data.PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return (obj, val) => ((Item)obj)._id = (int)val;
			case "_name": return (obj, val) => ((Item)obj)._name = (string)val;
			case "_itemKind": return (obj, val) => ((Item)obj)._itemKind = (int)val;
			case "_status": return (obj, val) => ((Item)obj)._status = (int)val;
			case "_imageSpriteId": return (obj, val) => ((Item)obj)._imageSpriteId = (int)val;
			case "_sellingPrice": return (obj, val) => ((Item)obj)._sellingPrice = (ProtectedInteger?)val;
			case "_isPresentable": return (obj, val) => ((Item)obj)._isPresentable = (bool?)val;
			case "_waitTime": return (obj, val) => ((Item)obj)._waitTime = (int?)val;
			case "_fieldItemAppearedWeight": return (obj, val) => ((Item)obj)._fieldItemAppearedWeight = (int?)val;
			case "_fieldItemSceneId": return (obj, val) => ((Item)obj)._fieldItemSceneId = (int?)val;
			case "_fieldItemAssetbundle1Id": return (obj, val) => ((Item)obj)._fieldItemAssetbundle1Id = (int?)val;
			case "_fieldItemAssetbundle2Id": return (obj, val) => ((Item)obj)._fieldItemAssetbundle2Id = (int?)val;
			case "_fieldItemAssetbundle3Id": return (obj, val) => ((Item)obj)._fieldItemAssetbundle3Id = (int?)val;
			case "_fieldItemId": return (obj, val) => ((Item)obj)._fieldItemId = (int?)val;
			case "_marbleRate": return (obj, val) => ((Item)obj)._marbleRate = (float?)val;
			case "_deleted": return (obj, val) => ((Item)obj)._deleted = (int)val;
			case "_created": return (obj, val) => ((Item)obj)._created = (DateTime)val;
			case "_modified": return (obj, val) => ((Item)obj)._modified = (DateTime)val;
			case "_languageMask": return (obj, val) => ((Item)obj)._languageMask = (long)val;
			case "_imageSpriteId2": return (obj, val) => ((Item)obj)._imageSpriteId2 = (int?)val;
			case "_imageSpriteId3": return (obj, val) => ((Item)obj)._imageSpriteId3 = (int?)val;
			case "_displayConditionGroupId": return (obj, val) => ((Item)obj)._displayConditionGroupId = (int?)val;
			}

			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
