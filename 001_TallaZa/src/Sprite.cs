/*
 * Maps one row of the "sprites" table to an object and links it to atlas art. The asset bundle id
 * picks bundle data, and through it an atlas, from the static game context. The name then picks an
 * entry inside that atlas. The nested accessor provider, named in the Table attribute, hands out
 * get and set delegates per field so the mapping layer can reach the protected fields by name.
 * Every lookup runs on demand except the atlas entry, which is cached after the first successful
 * find. Equality, hashing and text output cover all eight mapped fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;

[Table("sprites", 
	OptIn = true,
	MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider),
	CheckCollationAttribute=false,
	CheckPrimaryKeyAttribute=true,
	CheckAutoIncrementAttribute=false,
	CheckIndexedAttribute=false,
	CheckNotNullAttribute=false,
	CheckMaxStringLengthAttribute=false	)]
public class Sprite : IAssetBundleRequirer, ISpriteImage, IEntity, IIdAssignableEntity, IHasContext<GameContext> {
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{  
		/// <summary>
		/// Returns a boxing getter for the named mapped field. Any name outside the eight cases
		/// throws NotSupportedException, so a new mapped field needs a case here and in GetSetFunc.
		/// </summary>
		public Func<Object, Object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return delegate(Object obj) { return (Object)((Sprite)obj)._id; };
			case "_assetBundleId": return delegate(Object obj) { return (Object)((Sprite)obj)._assetBundleId; };
			case "_name": return delegate(Object obj) { return (Object)((Sprite)obj)._name; };
			case "_type": return delegate(Object obj) { return (Object)((Sprite)obj)._type; };
			case "_bodyPartType": return delegate(Object obj) { return (Object)((Sprite)obj)._bodyPartType; };
			case "_clothesPartType": return delegate(Object obj) { return (Object)((Sprite)obj)._clothesPartType; };
			case "_created": return delegate(Object obj) { return (Object)((Sprite)obj)._created; };
			case "_modified": return delegate(Object obj) { return (Object)((Sprite)obj)._modified; };
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}

		/// <summary>
		/// Setters unbox the incoming value to the field's exact type. "_id", "_assetBundleId" and
		/// "_type" need a non-null boxed Int32. The nullable fields accept null or a boxed value of
		/// their underlying type.
		/// </summary>
		public Action<Object, Object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return delegate(Object obj, Object val) { ((Sprite)obj)._id = (Int32)val; };
			case "_assetBundleId": return delegate(Object obj, Object val) { ((Sprite)obj)._assetBundleId = (Int32)val; };
			case "_name": return delegate(Object obj, Object val) { ((Sprite)obj)._name = (String)val; };
			case "_type": return delegate(Object obj, Object val) { ((Sprite)obj)._type = (Int32)val; };
			case "_bodyPartType": return delegate(Object obj, Object val) { ((Sprite)obj)._bodyPartType = (Nullable<Int32>)val; };
			case "_clothesPartType": return delegate(Object obj, Object val) { ((Sprite)obj)._clothesPartType = (Nullable<Int32>)val; };
			case "_created": return delegate(Object obj, Object val) { ((Sprite)obj)._created = (Nullable<DateTime>)val; };
			case "_modified": return delegate(Object obj, Object val) { ((Sprite)obj)._modified = (Nullable<DateTime>)val; };
			default:
				throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
			}
		}
	}   
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	
	[Column("asset_bundle_id")]
	protected int _assetBundleId;
	
	[Column("name")]
	protected string _name;
	
	[Column("type")]
	protected int _type;
	
	[Column("body_part_type")]
	protected int? _bodyPartType;
	
	[Column("clothes_part_type")]
	protected int? _clothesPartType;
	
	[Column("created")]
	protected DateTime? _created;
	
	[Column("modified")]
	protected DateTime? _modified;

	/// <summary>
	/// Not mapped; holds the atlas entry found by SpriteEntry.
	/// </summary>
	[Ignore]
	UIAtlas.Sprite cachedSpriteEntry;
	
	public Sprite() : base() {
	}

	UIAtlas.Sprite ISpriteImage.Sprite{ 
		get{
			return this.SpriteEntry;
		}
	} 


	/// <summary>
	/// Resolves through the static LSGameManager.GameContext rather than this object's Context, so
	/// it works before Context is attached. AssetBundleData below throws in that case instead.
	/// </summary>
	public AssetBundleData AssetBundlesDataItem {
		get {			
			return LSGameManager.GameContext.AssetBundleData.Get(this.AssetBundleId);
		}
	}

	/// <summary>
	/// Null when the bundle data lookup returns null; otherwise the atlas that the bundle data
	/// exposes.
	/// </summary>
	public UIAtlas Atlas {
		get {
			var assetBundleData = this.AssetBundlesDataItem;
			if (assetBundleData == null) {
				return null;
			}
			return assetBundleData.Atlas;
		}
	}
	
	public UIAtlas.Sprite SpriteEntry {
		get {
			// Caches only a non-null result. If the atlas is missing or has no entry under Name,
			// the lookup is retried on the next read. Once set, the cached entry is returned even
			// if Name or AssetBundleId changes later.
			if (this.cachedSpriteEntry == null && Atlas != null) {
				this.cachedSpriteEntry = this.Atlas.GetSprite(Name);
			}
			return this.cachedSpriteEntry;
		}
	}

	/// <summary>
	/// Does nothing when the bundle data or its smart reference is null. Otherwise asks the smart
	/// reference to load the entry named Name from the bundle's atlas sheet into the given
	/// UISprite.
	/// </summary>
	public void LoadWithSmartRefTo(UISprite uiSprite)
	{
		var assetBundleData = this.AssetBundlesDataItem;
		if (assetBundleData == null) {
			return;
		}
		var smartRef = assetBundleData.LoadSmartRef();
		if (smartRef == null) {
			return;
		}
		smartRef.LoadNGUISprite(assetBundleData.AtlasSheetName, Name, uiSprite);		
	}

	/// <summary>
	/// Forwards to the bundle data when it resolves; a missing bundle is ignored.
	/// </summary>
	public void UnloadIfNoReferencesWithSmartRef()
	{
		var assetBundleData = this.AssetBundlesDataItem;
		if (assetBundleData != null) {
			assetBundleData.UnloadIfNoReferencesWithSmartRef();
		}
	}

	/// <summary>
	/// Iterator, so the lookup runs only when the result is enumerated, and it yields zero or one
	/// bundle.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements ()
	{
		var ab = this.AssetBundlesDataItem;
		if (ab != null) {
			yield return ab;	
		}
	}

	public GameContext Context { get; set; }

	/// <summary>
	/// Reading before a value is set throws InvalidOperationException, so check IdAssigned first.
	/// Setting stores the value in the nullable primary key field.
	/// </summary>
	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new System.InvalidOperationException ( "Id not yet assigned." );
			}
			return _id.Value; 
		}
		set {
			_id = value; 
		}
	}
	
	public bool IdAssigned {
		get {
			return _id != null;
		}
	}
	
	public int AssetBundleId {
		get {
			return _assetBundleId;
		}
		set {
			_assetBundleId = value;
		}
	}
	
	public string Name {
		get {
			return _name;
		}
		set {
			_name = value;
		}
	}
	
	public int Type {
		get {
			return _type;
		}
		set {
			_type = value;
		}
	}
	
	public int? BodyPartType {
		get {
			return _bodyPartType;
		}
		set {
			_bodyPartType = value;
		}
	}
	
	public int? ClothesPartType {
		get {
			return _clothesPartType;
		}
		set {
			_clothesPartType = value;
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
	
	/// <summary>
	/// Uses the attached Context and throws InvalidOperationException if none is set. The setter
	/// throws on null and copies only the given bundle's Id into AssetBundleId.
	/// </summary>
	public AssetBundleData AssetBundleData {
		get {
			if (Context == null) {
				throw new System.InvalidOperationException ( "Context not yet attached." );
			}
			return Context.AssetBundleData.Get(AssetBundleId);
		}
		set {
			if (value == null) {
				throw new System.ArgumentNullException ( "value" );
			}
			AssetBundleId = value.Id;
		}
	}
	
	/// <summary>
	/// Requires the exact runtime type Sprite, so a subclass instance is never equal even with the
	/// same fields. Nullable fields compare with lifted ==, so two unassigned ids or two null dates
	/// count as equal.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
		if (object.ReferenceEquals(this, obj))
			return true;
		if (obj.GetType() != typeof(Sprite))
			return false;
 		Sprite other = (Sprite)obj;
		return _id == other._id && _assetBundleId == other._assetBundleId && _name == other._name && _type == other._type && _bodyPartType == other._bodyPartType && _clothesPartType == other._clothesPartType && _created == other._created && _modified == other._modified;
	}

	public override int GetHashCode ()
	{
		// Nullable fields without a value hash to 0, as does a null name. The XOR covers the same
		// eight fields as Equals, so objects that Equals treats as equal get equal hashes.
		return _id.GetHashCode() ^ _assetBundleId.GetHashCode() ^ (!object.ReferenceEquals(_name, null) ? _name.GetHashCode() : 0) ^ _type.GetHashCode() ^ _bodyPartType.GetHashCode() ^ _clothesPartType.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode();
	}

	public override string ToString ()
	{
		return string.Format ("[Sprite: " +
				" _id={0}" + 
				", _assetBundleId={1}" + 
				", _name={2}" + 
				", _type={3}" + 
				", _bodyPartType={4}" + 
				", _clothesPartType={5}" + 
				", _created={6}" + 
				", _modified={7}]",
				_id, _assetBundleId, _name, _type, _bodyPartType, _clothesPartType, _created, _modified
		);
	}
}
