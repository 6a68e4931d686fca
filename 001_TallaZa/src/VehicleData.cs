/*
 * Maps rows of the vehicles table to VehicleData objects and turns one into a pooled Vehicle scene
 * object. The data layer reads and writes the protected fields through
 * MappedFieldAccessorProvider, and the properties resolve related rows through Context or the
 * global game context. GetFromPoolOrCreate builds a pool from LoadPrefab once, then hands each
 * pooled Vehicle a reference back to this data. The built-in bus and taxi singletons replace
 * database values with constants and load prefabs from Resources.
 */
using TallaZa.Data;
using System;
using System.Linq;
using UnityEngine;
using TallaZa.Data.SQLite;
using System.Collections.Generic;

[Table("vehicles", OptIn = true, MappedFieldAccessorProviderType = typeof(VehicleData.MappedFieldAccessorProvider), CheckAutoIncrementAttribute = false, CheckCollationAttribute = false, CheckIndexedAttribute = false, CheckMaxStringLengthAttribute = false, CheckNotNullAttribute = false, CheckPrimaryKeyAttribute = true)]
public class VehicleData : IEntity, IIdAssignableEntity, IHasContext<TallaZa.Data.GameContext>
{
	#region pool

	/// <summary>
	/// Stays null until LoadPrefab returns a prefab; after that every GetFromPoolOrCreate call
	/// reuses this pool and LoadPrefab is not called again.
	/// </summary>
	protected SE9PrefabObjectPool objectPool;

	#endregion

	/// <summary>
	/// Null until an id is assigned; Id throws while it is null, and IdAssigned reports whether it
	/// is set.
	/// </summary>
	[Column("id"), PrimaryKey]
	protected int? _id;

	[Column("vehicle_station_id")]
	protected int _vehicleStationId;

	[Column("asset_bundle_id")]
	protected int _assetBundleId;

	/// <summary>
	/// A null id means no background music: BGMAudioClipData and LoadBGM return null and HasBGM
	/// returns false.
	/// </summary>
	[Column("bgm_audio_clip_id")]
	protected int? _bgmAudioClipId;

	[Column("min_payment")]
	protected int _minPayment;

	[Column("max_payment")]
	protected int _maxPayment;

	/// <summary>
	/// Gives the data layer a getter and a setter delegate for each mapped field name, which read
	/// and write the protected fields directly; a name not in the switch throws
	/// NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					return (obj) => ((VehicleData)obj)._id;
				case "_vehicleStationId":
					return (obj) => ((VehicleData)obj)._vehicleStationId;
				case "_assetBundleId":
					return (obj) => ((VehicleData)obj)._assetBundleId;
				case "_bgmAudioClipId":
					return (obj) => ((VehicleData)obj)._bgmAudioClipId;
				case "_minPayment":
					return (obj) => ((VehicleData)obj)._minPayment;
				case "_maxPayment":
					return (obj) => ((VehicleData)obj)._maxPayment;
			}

			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		/// <summary>
		/// Each setter casts the boxed value to the field's type, so the value must be a boxed int,
		/// or null for _bgmAudioClipId.
		/// </summary>
		public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					return (obj, val) => ((VehicleData)obj)._id = (int)val;
				case "_vehicleStationId":
					return (obj, val) => ((VehicleData)obj)._vehicleStationId = (int)val;
				case "_assetBundleId":
					return (obj, val) => ((VehicleData)obj)._assetBundleId = (int)val;
				case "_bgmAudioClipId":
					return (obj, val) => ((VehicleData)obj)._bgmAudioClipId = (int?)val;
				case "_minPayment":
					return (obj, val) => ((VehicleData)obj)._minPayment = (int)val;
				case "_maxPayment":
					return (obj, val) => ((VehicleData)obj)._maxPayment = (int)val;
			}

			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}

	public VehicleData()
	{
	}

	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	virtual public int VehicleStationId {
		get { return _vehicleStationId; }
		set { _vehicleStationId = value; }
	}

	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	virtual public int AssetBundleId {
		get { return _assetBundleId; }
		set { _assetBundleId = value; }
	}

	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	virtual public int MinPayment {
		get { return _minPayment; }
		set { _minPayment = value; }
	}

	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	virtual public int MaxPayment {
		get { return _maxPayment; }
		set { _maxPayment = value; }
	}

	/// <summary>
	/// Returns null before touching Context when no clip id is set.
	/// </summary>
	public AudioClipData BGMAudioClipData {
		get {
			if (BGMAudioClipId == null) return null;

			return Context.AudioClipData.Get(BGMAudioClipId.Value);
		}
	}

	virtual public AssetBundleData AssetBundleData {
		get { return Context.AssetBundleData.Get(AssetBundleId); }
	}

	#region pool

	/// <summary>
	/// Returns a pooled Vehicle placed under parent whose VehicleData points back at this object.
	/// When no prefab loads, it logs a warning and returns null, and the next call tries to load
	/// again. The prefab is expected to carry a Vehicle component.
	/// </summary>
	virtual public Vehicle GetFromPoolOrCreate(Transform parent)
	{
		if (objectPool == null) {
			var original = LoadPrefab();
			if (original == null) {
				Debug.LogWarning("Failed to load prefab.");
				return null;
			}

			objectPool = SE9PrefabObjectPool.GetPool(original);
		}

		// オブジェクトをプールから取得し、setupする
		var obj = (GameObject)objectPool.GetUnder(parent);
		var script = obj.GetComponent<Vehicle>();
		script.VehicleData = this;

		return script;
	}

	virtual protected GameObject LoadPrefab()
	{
		// Reads the global game context rather than Context. It keeps the bundle's main asset,
		// then calls Unload(false) on the bundle reference.
		var abData = LSGameManager.GameContext.AssetBundleData.Get(AssetBundleId);
		var abRef = abData.AssetBundleRef;
		var prefab = abRef.LoadMainAsset<GameObject>();
		abRef.Unload(false);

		return prefab;
	}

	/// <summary>
	/// True only when a clip id is set and the downloaded audio manager has data for it. A clip
	/// that is not yet downloaded therefore counts as no BGM.
	/// </summary>
	virtual public bool HasBGM()
	{
		if (BGMAudioClipId == null) return false;

		var data = LSDownloadedAudioManager.GetAudioData(BGMAudioClipId.Value);
		if (data == null) return false;

		return true;
	}

	virtual public AudioClip LoadBGM(bool stream)
	{
		if (BGMAudioClipId == null) return null;
		return LSDownloadedAudioManager.Load(BGMAudioClipId.Value, stream);
	}

	#endregion

	/// <summary>
	/// Reads Id, so it throws InvalidOperationException while the id is unassigned.
	/// </summary>
	virtual public IEnumerable<VehiclePassenger> GetPassengers()
	{
		return Context.VehiclePassengers.FindAllByVehicleId(this.Id);
	}

	/// <summary>
	/// Yields the one bundle or nothing. The NotSupportedException thrown by
	/// BuiltInVehicleTableItem.AssetBundleData is caught here, so built-in vehicles yield no
	/// bundles instead of failing.
	/// </summary>
	public IEnumerable<AssetBundleData> GetRequiredAssetBundles()
	{
		AssetBundleData ab = null;
		try {
			ab = this.AssetBundleData;
		} catch (System.NotSupportedException) {
		}
		if (ab != null) {
			yield return ab;
		}
	}

	#region IEntity implementation

	public TallaZa.Data.GameContext Context { get; set; }

	#endregion

	#region IIdAssignableEntity

	virtual public int Id {
		get {
			if (_id == null) {
				throw new System.InvalidOperationException("Id not yet assigned.");
			}
			return _id.Value;
		}
		set {
			_id = value;
		}
	}

	public bool IdAssigned { get { return _id != null; } }

	#endregion IIdAssignableEntity

	public int? BGMAudioClipId {
		get { return _bgmAudioClipId; }
		set { _bgmAudioClipId = value; }
	}

	#region --- compiler generate code ---

	/// <summary>
	/// Compares all six mapped fields. The argument must be exactly a VehicleData, so an argument
	/// of a derived type equals only the same reference.
	/// </summary>
	override public bool Equals(object obj)
	{
		if(obj == null) return false;
		if(ReferenceEquals(this, obj)) return true;
		if(obj.GetType() != typeof(VehicleData)) return false;
		var t = (VehicleData)obj;

		return
			this._id == t._id &&
			this._vehicleStationId == t._vehicleStationId &&
			this._assetBundleId == t._assetBundleId &&
			this._bgmAudioClipId == t._bgmAudioClipId &&
			this._minPayment == t._minPayment &&
			this._maxPayment == t._maxPayment;
	}

	/// <summary>
	/// XORs the field hashes, with a null nullable giving 0. Because the fields are mutable, the
	/// hash changes when any field changes.
	/// </summary>
	override public int GetHashCode()
	{
		return
			this._id.GetHashCode() ^
			this._vehicleStationId.GetHashCode() ^
			this._assetBundleId.GetHashCode() ^
			this._bgmAudioClipId.GetHashCode() ^
			this._minPayment.GetHashCode() ^
			this._maxPayment.GetHashCode();
	}
	
	override public string ToString()
	{
		return string.Format("[VehicleData:  _id={0}, _vehicleStationId={1}, _assetBundleId={2}, _bgmAudioClipId={3}, _minPayment={4}, _maxPayment={5}]",
			_id, _vehicleStationId, _assetBundleId, _bgmAudioClipId, _minPayment, _maxPayment);
	}

	#endregion
}

/// <summary>
/// For vehicles that have no database row. The station id is fixed at -1, and reading the asset
/// bundle id or its row throws NotSupportedException, so the base LoadPrefab cannot run for these
/// objects.
/// </summary>
public class BuiltInVehicleTableItem : VehicleData
{
	public BuiltInVehicleTableItem()
	{
	}
	
	override public int VehicleStationId {
		get { return -1; }
		set { throw new System.NotSupportedException(); }
	}
	
	override public int AssetBundleId {
		get { throw new System.NotSupportedException(); }
		set { throw new System.NotSupportedException(); }
	}
	
	override public AssetBundleData AssetBundleData {
		get { throw new System.NotSupportedException(); }
	}
}

/// <summary>
/// A single shared bus entry, created on the first read of Instance. The private constructor makes
/// Instance the only source, so its object pool is shared by every caller.
/// </summary>
public class BusVehicleTableItem : BuiltInVehicleTableItem
{
	static private BusVehicleTableItem instance;

	private BusVehicleTableItem()
	{
	}

	public static BusVehicleTableItem Instance {
		get {
			if (instance == null) {
				instance = new BusVehicleTableItem();
			}
			return instance;
		}
	}

	/// <summary>
	/// The payment range is fixed at 1 to 30, and assigning either bound throws.
	/// </summary>
	override public int MinPayment {
		get { return 1; }
		set { throw new System.NotSupportedException(); }
	}
	
	override public int MaxPayment {
		get { return 30; }
		set { throw new System.NotSupportedException(); }
	}

	/// <summary>
	/// Loads from Resources, so building the pool never reaches the throwing AssetBundleId.
	/// </summary>
	override protected GameObject LoadPrefab()
	{
		return Resources.Load<GameObject>("Prefab/Vehicle/Bus");
	}

	override public bool HasBGM()
	{
		return false;
	}

	/// <summary>
	/// Returns an empty sequence without querying Context or reading Id.
	/// </summary>
	override public IEnumerable<VehiclePassenger> GetPassengers()
	{
		return Enumerable.Empty<VehiclePassenger>();
	}
}


/// <summary>
/// Taxi counterpart of BusVehicleTableItem: the same lazy singleton and Resources prefab, with a
/// fixed payment range of 3000 to 5000.
/// </summary>
public class TaxiVehicleTableItem : BuiltInVehicleTableItem
{
	static private TaxiVehicleTableItem instance;
	
	private TaxiVehicleTableItem()
	{
	}
	
	public static TaxiVehicleTableItem Instance {
		get {
			if (instance == null) {
				instance = new TaxiVehicleTableItem();
			}
			return instance;
		}
	}
	
	override public int MinPayment {
		get { return 3000; }
		set { throw new System.NotSupportedException(); }
	}
	
	override public int MaxPayment {
		get { return 5000; }
		set { throw new System.NotSupportedException(); }
	}

	override protected GameObject LoadPrefab()
	{
		return Resources.Load<GameObject>("Prefab/Vehicle/Taxi");
	}
	
	override public bool HasBGM()
	{
		return false;
	}

	override public IEnumerable<VehiclePassenger> GetPassengers()
	{
		return Enumerable.Empty<VehiclePassenger>();
	}
}
