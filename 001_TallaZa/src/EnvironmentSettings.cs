/*
 * Holds one row of the environment_settings table: an asset-bundle server URL, an API request
 * compression flag and created and modified timestamps, each kept in a protected Column-marked
 * field behind a plain property. The Table attribute names the nested MappedFieldAccessorProvider,
 * which returns a getter and a setter delegate for each mapped field name so the data layer can
 * move values in and out of the fields directly. Id has no value until the Id setter or that
 * provider's setter stores one. Equality, hashing and ToString all use the same five fields.
 */
using System;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table ("environment_settings", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(MappedFieldAccessorProvider))]
public class EnvironmentSettings : IEntity, IIdAssignableEntity, IHasContext<GameContext> {
	[Column ("id")][PrimaryKey]
	protected int? _id;
	[Column ("asset_bundle_server_url")]
	protected string _assetBundleServerUrl;
	[Column ("created")]
	protected DateTime _created;
	[Column ("modified")]
	protected DateTime _modified;
	[Column ("enable_api_request_compression")]
	protected bool _enableApiRequestCompression;

	public GameContext Context { get; set; }

	/// <summary>
	/// Reading Id before any assignment throws InvalidOperationException, so code that may hold a
	/// new instance should test IdAssigned first.
	/// </summary>
	public virtual int Id {
		get {
			if (!_id.HasValue) {
				throw new InvalidOperationException ("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			this._id = value;
		}
	}
	public bool IdAssigned { get { return _id.HasValue; } }

	public String AssetBundleServerUrl {
		get { return this._assetBundleServerUrl; }
		set { this._assetBundleServerUrl = value; }
	}
	public DateTime Created {
		get { return this._created; }
		set { this._created = value; }
	}
	public DateTime Modified {
		get { return this._modified; }
		set { this._modified = value; }
	}
	public bool EnableApiRequestCompression {
		get { return this._enableApiRequestCompression; }
		set { this._enableApiRequestCompression = value; }
	}

	public override bool Equals (object obj)
	{
		if (obj == null) {
			return false;
		}
		if (object.ReferenceEquals (this, obj)) {
			return true;
		}
		// Requires the exact type, so an instance of a subclass never equals an
		// EnvironmentSettings, even when every field matches.
		if (!(obj.GetType () == typeof(EnvironmentSettings))) {
			return false;
		}
		var toCompare = (EnvironmentSettings)obj;
		// Context is left out of the comparison, so two copies of the same row held by different
		// contexts still count as equal.
		return
			this._id == toCompare._id &&
			this._assetBundleServerUrl == toCompare._assetBundleServerUrl &&
			this._created == toCompare._created &&
			this._modified == toCompare._modified &&
			this._enableApiRequestCompression == toCompare._enableApiRequestCompression;
	}

	public override int GetHashCode ()
	{
		// XORs the hash of each field that Equals compares, so equal instances hash alike; an
		// unassigned _id and a null URL each contribute 0.
		return
            _id.GetHashCode () ^
			(!object.ReferenceEquals (_assetBundleServerUrl, null) ? _assetBundleServerUrl.GetHashCode () : 0) ^
			_created.GetHashCode () ^
			_modified.GetHashCode () ^
			_enableApiRequestCompression.GetHashCode ()
			;
	}

	public override string ToString ()
	{
		return string.Format (
			"[EnvironmentSettings:  _id={0}, _assetBundleServerUrl={1}, _created={2}, _modified={3}, _enableApiRequestCompression={4}]",
			_id,
			_assetBundleServerUrl,
			_created,
			_modified,
			_enableApiRequestCompression);
	}

	class MappedFieldAccessorProvider : TallaZa.Data.SQLite.IMappedFieldAccessorProvider {
		public Func<object, object> GetGetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			// Matches on the field name, not the column name, so renaming a field means renaming
			// its case here as well, or this throws NotSupportedException.
			switch (propOrFieldInfo.Name) {
			case "_id": return (obj) => ((EnvironmentSettings)obj)._id;
			case "_assetBundleServerUrl": return (obj) => ((EnvironmentSettings)obj)._assetBundleServerUrl;
			case "_created": return (obj) => ((EnvironmentSettings)obj)._created;
			case "_modified": return (obj) => ((EnvironmentSettings)obj)._modified;
			case "_enableApiRequestCompression": return (obj) => ((EnvironmentSettings)obj)._enableApiRequestCompression;
			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc (PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
			// The value must be a boxed int; once it is stored, _id has a value and IdAssigned
			// becomes true.
			case "_id": return (obj, val) => ((EnvironmentSettings)obj)._id = (int)val;
			case "_assetBundleServerUrl": return (obj, val) => ((EnvironmentSettings)obj)._assetBundleServerUrl = (String)val;
			case "_created": return (obj, val) => ((EnvironmentSettings)obj)._created = (DateTime)val;
			case "_modified": return (obj, val) => ((EnvironmentSettings)obj)._modified = (DateTime)val;
			case "_enableApiRequestCompression": return (obj, val) => ((EnvironmentSettings)obj)._enableApiRequestCompression = (bool)val;
			}
			throw new NotSupportedException ("not supported field: " + propOrFieldInfo.Name);
		}
	}

}
