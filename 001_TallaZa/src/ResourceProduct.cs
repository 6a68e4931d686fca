/*
 * Holds one row of the resource_products table as an entity. Each column is a protected field
 * marked with Column and wrapped in a property, and the nested accessor provider gives the data
 * layer a getter and a setter delegate for each field name. Once a GameContext is attached, the
 * AssetBundleData and Sprite properties turn the stored ids into objects by looking them up in
 * that context. LoadShopMenuImageSpriteTo hands the resolved sprite to a UI sprite. Equality,
 * hashing and the text form cover the ten column fields only, not Context.
 */
using System;
using System.ComponentModel;

using TallaZa.Data.SQLite;
using TallaZa.Data;

using EVVEVEX.Promise;

/// <summary>
/// The mapping is pointed at the nested MappedFieldAccessorProvider, so every field marked Column
/// below needs a matching case in both of its switches.
/// </summary>
[Table("resource_products", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(ResourceProduct.MappedFieldAccessorProvider))]
public class ResourceProduct : IEntity, IIdAssignableEntity, IHasContext<TallaZa.Data.GameContext>
{
	/// <summary>
	/// Null until an id is given. The Id getter throws in that state, so code that may see an
	/// unsaved row checks IdAssigned first.
	/// </summary>
	[Column("id"), PrimaryKey]
	protected int? _id;
	public virtual int Id {
		get { if (!_id.HasValue)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value; }
		set
		{
			 _id = value; }
	}
    public bool IdAssigned {
        get { return _id.HasValue;
		}
    }

	[Column("name")]
	protected string _name;
	public string Name {
		get { return _name;
		}
		set {
			 _name = value; }
	}

	[Column("slot")]
	protected int _slot;
	public int Slot {
		get { return _slot;
		}
		set {
			 _slot = value; }
	}

	/// <summary>
	/// Nullable column: null here means no asset bundle, and AssetBundleData then yields null.
	/// </summary>
	[Column("asset_bundle_id")]
	protected int? _assetBundleId;
	public int? AssetBundleId {
		get { return _assetBundleId;
		}
		set {
			 _assetBundleId = value; }
	}

	[Column("price")]
	protected int _price;
	public int Price {
		get { return _price;
		}
		set {
			 _price = value; }
	}

	[Column("description")]
	protected string _description;
	public string Description {
		get { return _description;
		}
		set {
			 _description = value; }
	}

	[Column("menu_image_sprite_id")]
	protected int _menuImageSpriteId;
	public int MenuImageSpriteId {
		get { return _menuImageSpriteId;
		}
		set {
			 _menuImageSpriteId = value; }
	}

	/// <summary>
	/// Stored as an enum; the setter delegate below expects the column value as a boxed int and
	/// casts it to scenes_id.
	/// </summary>
	[Column("scene_id")]
	protected scenes_id _sceneId;
	public scenes_id SceneId {
		get { return _sceneId;
		}
		set {
			 _sceneId = value; }
	}

	[Column("sort_no")]
	protected int _sortNo;
	public int SortNo {
		get { return _sortNo;
		}
		set {
			 _sortNo = value; }
	}

	[Column("done_message")]
	protected string _doneMessage;
	public string DoneMessage {
		get { return _doneMessage;
		}
		set {
			 _doneMessage = value; }
	}

	/// <summary>
	/// Checks the context before the id, so even a row with no asset bundle throws here while
	/// detached. The setter needs no context: it only copies value.Id, or null for a null value.
	/// </summary>
	public AssetBundleData AssetBundleData {
		get {
			if (Context == null)
				throw new InvalidOperationException("Context not yet attached.");
			return AssetBundleId == null ? null : Context.AssetBundleData.Get(AssetBundleId.Value);
		}
		set {
			AssetBundleId = value == null ? (int?)null : value.Id;
		}
	}
	
	/// <summary>
	/// Unlike AssetBundleData, the sprite id is not nullable, so the getter always does a lookup
	/// and the setter refuses null.
	/// </summary>
	public Sprite Sprite {
		get {
			if (Context == null)
				throw new InvalidOperationException("Context not yet attached.");
			return Context.Sprites.Get(MenuImageSpriteId);
		}
		set {
			if (value == null)
				throw new System.ArgumentNullException("value");
			MenuImageSpriteId = value.Id;
		}
	}
	
	public ResourceProduct()
	{
	}

	public TallaZa.Data.GameContext Context { get; set; }

	/// <summary>
	/// Equal only to an object whose runtime type is exactly ResourceProduct and whose ten column
	/// fields all match; Context is not compared. Two rows that both have no id yet compare equal
	/// on _id.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
		if (object.ReferenceEquals(this, obj))
			return true;
		if (obj.GetType () != typeof(ResourceProduct))
			return false;
		ResourceProduct casted = (ResourceProduct)obj;
		return _id == casted._id && _name == casted._name && _slot == casted._slot && _assetBundleId == casted._assetBundleId && _price == casted._price && _description == casted._description && _menuImageSpriteId == casted._menuImageSpriteId && _sceneId == casted._sceneId && _sortNo == casted._sortNo && _doneMessage == casted._doneMessage;
	}

	/// <summary>
	/// XOR of the same fields that Equals compares, so equal objects give equal hashes; a null _id
	/// or a null string adds 0.
	/// </summary>
	public override int GetHashCode ()
	{
		return _id.GetHashCode() ^
			(_name != null ? _name.GetHashCode () : 0) ^ _slot.GetHashCode() ^ _assetBundleId.GetHashCode() ^ _price.GetHashCode() ^
			(_description != null ? _description.GetHashCode () : 0) ^ _menuImageSpriteId.GetHashCode() ^ _sceneId.GetHashCode() ^ _sortNo.GetHashCode() ^
			(_doneMessage != null ? _doneMessage.GetHashCode () : 0);
	}

	public override string ToString ()
	{
		return string.Format ("[ResourceProduct: " +
			" _id={0}" +
			", _name={1}" +
			", _slot={2}" +
			", _assetBundleId={3}" +
			", _price={4}" +
			", _description={5}" +
			", _menuImageSpriteId={6}" +
			", _sceneId={7}" +
			", _sortNo={8}" +
			", _doneMessage={9}" +
			"]", _id, _name, _slot, _assetBundleId, _price, _description, _menuImageSpriteId, _sceneId, _sortNo, _doneMessage);
	}
	
	/// <summary>
	/// Goes through the Sprite getter, so it throws when no context is attached.
	/// </summary>
	public void LoadShopMenuImageSpriteTo(UISprite uiSprite)
	{
		Sprite.LoadWithSmartRefTo(uiSprite);
	}
	
	/// <summary>
	/// Cases are keyed by C# field name, not column name; any other name throws
	/// NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					return obj => ((ResourceProduct)obj)._id;
				case "_name":
					return obj => ((ResourceProduct)obj)._name;
				case "_slot":
					return obj => ((ResourceProduct)obj)._slot;
				case "_assetBundleId":
					return obj => ((ResourceProduct)obj)._assetBundleId;
				case "_price":
					return obj => ((ResourceProduct)obj)._price;
				case "_description":
					return obj => ((ResourceProduct)obj)._description;
				case "_menuImageSpriteId":
					return obj => ((ResourceProduct)obj)._menuImageSpriteId;
				case "_sceneId":
					return obj => ((ResourceProduct)obj)._sceneId;
				case "_sortNo":
					return obj => ((ResourceProduct)obj)._sortNo;
				case "_doneMessage":
					return obj => ((ResourceProduct)obj)._doneMessage;
				default:
					throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					// Casts to int, so the value for _id must arrive as a boxed int.
					return (obj, val) => ((ResourceProduct)obj)._id = (int)val;
				case "_name":
					return (obj, val) => ((ResourceProduct)obj)._name = (string)val;
				case "_slot":
					return (obj, val) => ((ResourceProduct)obj)._slot = (int)val;
				case "_assetBundleId":
					return (obj, val) => ((ResourceProduct)obj)._assetBundleId = (int?)val;
				case "_price":
					return (obj, val) => ((ResourceProduct)obj)._price = (int)val;
				case "_description":
					return (obj, val) => ((ResourceProduct)obj)._description = (string)val;
				case "_menuImageSpriteId":
					return (obj, val) => ((ResourceProduct)obj)._menuImageSpriteId = (int)val;
				case "_sceneId":
					return (obj, val) => ((ResourceProduct)obj)._sceneId = (scenes_id)(int)val;
				case "_sortNo":
					return (obj, val) => ((ResourceProduct)obj)._sortNo = (int)val;
				case "_doneMessage":
					return (obj, val) => ((ResourceProduct)obj)._doneMessage = (string)val;
				default:
					throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}
}
