/*
 * Maps one row of the asset_bundles table to an entity and turns its Name and Version into bundle
 * operations. The Table attribute names the nested MappedFieldAccessorProvider, which returns a
 * typed getter or setter lambda for each column field by its field name. IsDownloaded,
 * AssetBundleRef, Atlas and LoadMainAsset all go through SE9AssetBundleManager by Name.
 * LoadSmartRef and UnloadIfNoReferencesWithSmartRef go through the LSAssetBundleManager singleton
 * instead, so reference-counted unloading only sees references taken through LoadSmartRef.
 */
using System;
using UnityEngine;
using TallaZa.Data;
using TallaZa.Data.SQLite;

/// <summary>
/// アセットバンドルのマスター。Pathはアセットバンドルサーバー上の場所、
/// Name と Version でダウンロード済みかどうかを判断する。
/// </summary>
[Table("asset_bundles", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(AssetBundleData.MappedFieldAccessorProvider))]
public class AssetBundleData : IEntity, IIdAssignableEntity, IHasContext<GameContext>
{
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("name")]
	protected string _name;
	[Column("asset_bundle_type")]
	protected int _assetBundleType;
	[Column("atlas_sheet_name")]
	protected string _atlasSheetName;
	[Column("note")]
	protected string _note;
	[Column("path")]
	protected string _path;
	[Column("status")]
	protected int _status;
	[Column("version")]
	protected int _version;
	[Column("download_priority")]
	protected int _downloadPriority;
	[Column("deleted")]
	protected int _deleted;
	[Column("created")]
	protected DateTime? _created;
	[Column("modified")]
	protected DateTime? _modified;

	public GameContext Context { get; set; }

	public virtual int Id
	{
		get
		{
			// Reading Id before one is assigned throws rather than returning 0, so a default value
			// is never mistaken for a stored id; callers can test IdAssigned first.
			if (_id == null)
				throw new InvalidOperationException("Id not yet assigned.");
			return _id.Value;
		}
		set { _id = value; }
	}

	public bool IdAssigned { get { return _id != null; } }

	public string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	/// <summary>asset_bundles_asset_bundle_type の値</summary>
	public int AssetBundleType
	{
		get { return _assetBundleType; }
		set { _assetBundleType = value; }
	}

	/// <summary>このバンドルに入っているNGUIアトラスの名前</summary>
	public string AtlasSheetName
	{
		get { return _atlasSheetName; }
		set { _atlasSheetName = value; }
	}

	/// <summary>アセットバンドルサーバーのURLに続けるパス</summary>
	public string Path
	{
		get { return _path; }
		set { _path = value; }
	}

	public int Version
	{
		get { return _version; }
		set { _version = value; }
	}

	/// <summary>1: 起動時、2: 先読み、-1: 削除するもの</summary>
	public int DownloadPriority
	{
		get { return _downloadPriority; }
		set { _downloadPriority = value; }
	}

	/// <summary>このバージョンがダウンロード済みか</summary>
	public bool IsDownloaded()
	{
		return SE9AssetBundleManager.IsDownloaded(Name, Version);
	}

	/// <summary>バンドルを読み込む（読み込み済みならそれを返す）</summary>
	public SE9AssetBundleManager.AssetBundleRef AssetBundleRef
	{
		// Every read of this property calls SE9AssetBundleManager.Load again, so code that needs
		// the reference more than once keeps it in a local, as Atlas and LoadMainAsset do.
		get { return SE9AssetBundleManager.Load(Name); }
	}

	/// <summary>バンドルの中のアトラス。アトラスが無ければnull</summary>
	public UIAtlas Atlas
	{
		get
		{
			// A null or empty AtlasSheetName returns before AssetBundleRef is read, so a bundle
			// without an atlas is not loaded just to answer this.
			if (string.IsNullOrEmpty(AtlasSheetName))
				return null;
			var abRef = AssetBundleRef;
			// A null from any step (no bundle reference, no GameObject under that name, no UIAtlas
			// component) makes the whole result null instead of throwing.
			var go = abRef != null ? abRef.GetObject<GameObject>(AtlasSheetName) : null;
			return go != null ? go.GetComponent<UIAtlas>() : null;
		}
	}

	/// <summary>
	/// メインアセットを読み込む。unloadAfterLoadingならバンドルは読み込んだ後に解放する（アセットは残る）。
	/// </summary>
	public T LoadMainAsset<T>(bool unloadAfterLoading) where T : UnityEngine.Object
	{
		var abRef = AssetBundleRef;
		if (abRef == null)
			return null;
		var asset = abRef.LoadMainAsset<T>();
		// The main asset is taken before Unload(false) runs, so the returned object was obtained
		// while the bundle was still open; with unloadAfterLoading false the bundle stays loaded.
		if (unloadAfterLoading)
			abRef.Unload(false);
		return asset;
	}

	/// <summary>参照を数えるバンドル参照を得る</summary>
	public LSSmartAssetBundleRef LoadSmartRef()
	{
		return SE9Singleton<LSAssetBundleManager>.Instance.LoadSmartRef(Name);
	}

	/// <summary>誰も参照していなければバンドルを解放する</summary>
	public void UnloadIfNoReferencesWithSmartRef()
	{
		var smartRef = LoadSmartRef();
		// When no smart reference is returned there is nothing to release, and the call does
		// nothing.
		if (smartRef != null)
			smartRef.UnloadIfNoReferences();
	}

	/// <summary>
	/// Case labels must match the declared field names exactly; a column field with no case here
	/// makes both methods throw NotSupportedException for it.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return obj => ((AssetBundleData)obj)._id;
			case "_name": return obj => ((AssetBundleData)obj)._name;
			case "_assetBundleType": return obj => ((AssetBundleData)obj)._assetBundleType;
			case "_atlasSheetName": return obj => ((AssetBundleData)obj)._atlasSheetName;
			case "_note": return obj => ((AssetBundleData)obj)._note;
			case "_path": return obj => ((AssetBundleData)obj)._path;
			case "_status": return obj => ((AssetBundleData)obj)._status;
			case "_version": return obj => ((AssetBundleData)obj)._version;
			case "_downloadPriority": return obj => ((AssetBundleData)obj)._downloadPriority;
			case "_deleted": return obj => ((AssetBundleData)obj)._deleted;
			case "_created": return obj => ((AssetBundleData)obj)._created;
			case "_modified": return obj => ((AssetBundleData)obj)._modified;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			// Each setter casts the boxed value directly, so it must already be exactly the
			// field's type; for _id that means a boxed int, and a boxed long would throw
			// InvalidCastException.
			case "_id": return (obj, val) => ((AssetBundleData)obj)._id = (int)val;
			case "_name": return (obj, val) => ((AssetBundleData)obj)._name = (string)val;
			case "_assetBundleType": return (obj, val) => ((AssetBundleData)obj)._assetBundleType = (int)val;
			case "_atlasSheetName": return (obj, val) => ((AssetBundleData)obj)._atlasSheetName = (string)val;
			case "_note": return (obj, val) => ((AssetBundleData)obj)._note = (string)val;
			case "_path": return (obj, val) => ((AssetBundleData)obj)._path = (string)val;
			case "_status": return (obj, val) => ((AssetBundleData)obj)._status = (int)val;
			case "_version": return (obj, val) => ((AssetBundleData)obj)._version = (int)val;
			case "_downloadPriority": return (obj, val) => ((AssetBundleData)obj)._downloadPriority = (int)val;
			case "_deleted": return (obj, val) => ((AssetBundleData)obj)._deleted = (int)val;
			case "_created": return (obj, val) => ((AssetBundleData)obj)._created = (DateTime?)val;
			case "_modified": return (obj, val) => ((AssetBundleData)obj)._modified = (DateTime?)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
