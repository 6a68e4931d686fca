/*
 * Maps rows of the vehicle_stations table to VehicleStationData. A station lists the vehicles it
 * can call, draws which ones to send on each call, and gathers the asset bundles and audio clips
 * those vehicles need. Callable vehicles come from Context by station id, while sprite and
 * building lookups go through the global game context. BusStationTableItem and
 * TaxiStationTableItem fix the building, count and name, load their icon from a Resources atlas,
 * and fall back to the matching built-in vehicle singleton when the database has none.
 */
using System;
using System.Linq;
using UnityEngine;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using System.Collections.Generic;

[Table("vehicle_stations", OptIn = true, MappedFieldAccessorProviderType = typeof(VehicleStationData.MappedFieldAccessorProvider), CheckAutoIncrementAttribute = false, CheckCollationAttribute = false, CheckIndexedAttribute = false, CheckMaxStringLengthAttribute = false, CheckNotNullAttribute = false, CheckPrimaryKeyAttribute = true)]
public class VehicleStationData : IEntity, IIdAssignableEntity, IHasContext<TallaZa.Data.GameContext>
{
	[Column("id"), PrimaryKey]
	protected int? _id;

	[Column("building_id")]
	protected int _buildingId;

	[Column("num_vehicles_per_call")]
	protected int _numVehiclesPerCall;

	[Column("icon_sprite_id")]
	protected int _iconSpriteId;

	[Column("vehicle_name")]
	protected string _vehicleName;

	/// <summary>
	/// Builds the same kind of by-name getter and setter delegates as the vehicle mapping, for the
	/// five station columns; unknown names throw NotSupportedException.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					return (obj) => ((VehicleStationData)obj)._id;
				case "_buildingId":
					return (obj) => ((VehicleStationData)obj)._buildingId;
				case "_numVehiclesPerCall":
					return (obj) => ((VehicleStationData)obj)._numVehiclesPerCall;
				case "_iconSpriteId":
					return (obj) => ((VehicleStationData)obj)._iconSpriteId;
				case "_vehicleName":
					return (obj) => ((VehicleStationData)obj)._vehicleName;
			}

			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name) {
				case "_id":
					return (obj, val) => ((VehicleStationData)obj)._id = (int)val;
				case "_buildingId":
					return (obj, val) => ((VehicleStationData)obj)._buildingId = (int)val;
				case "_numVehiclesPerCall":
					return (obj, val) => ((VehicleStationData)obj)._numVehiclesPerCall = (int)val;
				case "_iconSpriteId":
					return (obj, val) => ((VehicleStationData)obj)._iconSpriteId = (int)val;
				case "_vehicleName":
					return (obj, val) => ((VehicleStationData)obj)._vehicleName = (string)val;
			}

			throw new System.NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}

	public VehicleStationData()
	{
	}

	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	virtual public int BuildingId {
		get { return _buildingId; }
		set { _buildingId = value; }
	}

	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	virtual public string VehicleName {
		get { return _vehicleName; }
		set { _vehicleName = value; }
	}

	[TallaZa.CodeGenerator.ProtectFromCodeGenerator]
	virtual public int NumVehiclesPerCall {
		get { return _numVehiclesPerCall; }
		set { _numVehiclesPerCall = value; }
	}

	/// <summary>
	/// Yields the icon sprite's bundle first, when both the sprite and its bundle exist, then each
	/// callable vehicle's bundles in order. Duplicates are not removed, and built-in vehicles add
	/// none.
	/// </summary>
	public IEnumerable<AssetBundleData> GetRequiredAssetBundles()
	{
		Sprite iconSpriteData = LSGameManager.GameContext.Sprites.Get(IconSpriteId);
		if (iconSpriteData != null && iconSpriteData.AssetBundlesDataItem != null) {
			yield return iconSpriteData.AssetBundlesDataItem;
		}

		foreach (var vehicle in GetCallableVehicles()) {
			foreach (var ab in vehicle.GetRequiredAssetBundles()) {
				yield return ab;
			}
		}
	}


	/// <summary>
	/// Yields the BGM clip row of each callable vehicle that has a clip id. A clip shared by
	/// several vehicles appears once per vehicle.
	/// </summary>
	public IEnumerable<AudioClipData> GetRequiredAudioClips()
	{
		foreach (var vehicle in GetCallableVehicles()) {
			var bgmData = vehicle.BGMAudioClipData;
			if (bgmData != null) {
				yield return bgmData;
			}
		}
	}

	virtual public void LoadCallIconTo(UISprite sprite)
	{
		var iconSpriteData = LSGameManager.GameContext.Sprites.Get(IconSpriteId);
		iconSpriteData.LoadWithSmartRefTo(sprite);
	}

	/// <summary>
	/// Queries Context by this station's id; reading Id throws while the station has no id.
	/// </summary>
	virtual public IEnumerable<VehicleData> GetCallableVehicles()
	{
		return Context.VehicleData.FindAllByVehicleStationId(this.Id);
	}

	/// バスや違法駐車車両を呼ぶ際に、まんべんなく選ばれるように抽選する。
	public IEnumerable<VehicleData> DrawVehiclesLotToCall()
	{
		// Draws in rounds, so each vehicle is picked once per round before any vehicle repeats.
		// Example: with vehicles A, B and C and NumVehiclesPerCall 5, the first three picks are A,
		// B and C in some order. The set then refills and two more distinct vehicles follow, for
		// five entries in all. A count of zero or less gives an empty list.
		var allVehicles = GetCallableVehicles().ToArray();
		if (allVehicles.Length == 0) {
			Debug.LogWarning("There are no callable vehices!");
			return Enumerable.Empty<VehicleData>();
		}

		// Compares by reference, so two rows with equal fields stay separate entries, and Remove
		// takes out only the object that was picked.
		var remains = new HashSet<VehicleData>(new ReferenceEqualityComparer<VehicleData>());
		var drawned = new List<VehicleData>();

		while (drawned.Count < NumVehiclesPerCall) {
			// Refilling only when the set is empty is what keeps a vehicle from repeating before
			// every other vehicle in the round has been drawn.
			if (remains.Count == 0) {
				remains = new HashSet<VehicleData>(allVehicles, new ReferenceEqualityComparer<VehicleData>());
			}

			var item = remains.PickRandom();
			drawned.Add(item);
			remains.Remove(item);
		}

		return drawned;
	}

	/// <summary>
	/// Returns the level's MarbleToShortenRecoveryTime from this station's building. If the
	/// building, the level data or the value is missing, it returns 1. For example, a value of 3
	/// gives 3, and null gives 1.
	/// </summary>
	virtual public int GetNumMerbleToShortenRecoveryTime(int level)
	{
		var bData = LSGameManager.GameContext.Buildings.Get(this.BuildingId);
		if (bData == null) {
			Debug.LogWarning("building is null.");
			return 1;
		}

		LevelBuilding lvData = bData.GetLevelData(level);
		if (lvData == null) {
			Debug.LogWarning("level data is null.");
			return 1;
		}

		if (lvData.MarbleToShortenRecoveryTime != null) {
			return lvData.MarbleToShortenRecoveryTime.Value;
		}
		return 1;
	}

	#region IEntity implementation

	public TallaZa.Data.GameContext Context { get; set; }

	#endregion

	#region IIdAssignableEntity

	/// <summary>
	/// Throws InvalidOperationException until an id is set. The built-in stations check IdAssigned
	/// before reading it.
	/// </summary>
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

	public int IconSpriteId	{
		get { return _iconSpriteId; }
		set { _iconSpriteId = value; }
	}

	#region --- compiler generate code ---

	/// <summary>
	/// Compares the fields, including the name by string value. The argument must be exactly a
	/// VehicleStationData.
	/// </summary>
	override public bool Equals(object obj)
	{
		if(obj == null) return false;
		if(ReferenceEquals(this, obj)) return true;
		if(obj.GetType() != typeof(VehicleStationData)) return false;
		var t = (VehicleStationData)obj;

		return
			this._id == t._id &&
			this._buildingId == t._buildingId &&
			this._numVehiclesPerCall == t._numVehiclesPerCall &&
			this._iconSpriteId == t._iconSpriteId &&
			this._vehicleName == t._vehicleName;
	}

	/// <summary>
	/// XOR of the field hashes, with a null name giving 0.
	/// </summary>
	override public int GetHashCode()
	{
		return
			this._id.GetHashCode() ^
			this._buildingId.GetHashCode() ^
			this._numVehiclesPerCall.GetHashCode() ^
			this._iconSpriteId.GetHashCode() ^
			(this._vehicleName != null ? this._vehicleName.GetHashCode() : 0);
	}
    
	override public string ToString()
	{
		return string.Format("[VehicleStationData:  _id={0}, _buildingId={1}, _numVehiclesPerCall={2}, _iconSpriteId={3}, _vehicleName={4}]",
			_id, _buildingId, _numVehiclesPerCall, _iconSpriteId, _vehicleName);
	}

	#endregion
}

/// <summary>
/// A station with no database row: the building, the vehicles per call and the name are fixed, and
/// every setter throws NotSupportedException.
/// </summary>
public class BusStationTableItem : VehicleStationData
{
	public BusStationTableItem()
	{
	}

	override public int BuildingId {
		get { return 52; }
		set { throw new System.NotSupportedException(); }
	}

	override public int NumVehiclesPerCall {
		get { return 1; }
		set { throw new System.NotSupportedException(); }
	}

	override public string VehicleName {
		// Looked up through Localization on every read; the value is not stored.
		get { return Localization.instance.Get("SidePanel_Bus"); }
		set { throw new System.NotSupportedException(); }
	}

	/// <summary>
	/// Loads the shared atlas prefab from Resources and selects the bus sprite by name;
	/// IconSpriteId plays no part here.
	/// </summary>
	override public void LoadCallIconTo(UISprite sprite)
	{
		var atlasPrefab = Resources.Load<GameObject>("Common/Fukidashi/FukidashiAtlas");
		var atlas = atlasPrefab.GetComponent<UIAtlas>();
		sprite.atlas = atlas;
		sprite.spriteName = "fukidashi_bus";
	}

	/// <summary>
	/// Uses the database vehicles only when the station has an id and the query finds at least one.
	/// Otherwise it returns the bus singleton alone, so DrawVehiclesLotToCall always has a vehicle
	/// to draw.
	/// </summary>
	override public IEnumerable<VehicleData> GetCallableVehicles()
	{
		IEnumerable<VehicleData> fromDb = null;
		if (IdAssigned) {
			fromDb = base.GetCallableVehicles();
		}

		if (fromDb != null && fromDb.Any()) return fromDb;

		return new VehicleData[] {
			BusVehicleTableItem.Instance
		};
	}
}

/// <summary>
/// Taxi counterpart of BusStationTableItem, with its own building id, localization key, icon name
/// and taxi singleton fallback.
/// </summary>
public class TaxiStationTableItem : VehicleStationData
{
	public TaxiStationTableItem()
	{
	}

	override public int BuildingId {
		get { return 54; }
		set { throw new System.NotSupportedException(); }
	}

	override public int NumVehiclesPerCall {
		get { return 1; }
		set { throw new System.NotSupportedException(); }
	}

	override public string VehicleName {
		get { return Localization.instance.Get("SidePanel_Taxi"); }
		set { throw new System.NotSupportedException(); }
	}

	override public void LoadCallIconTo(UISprite sprite)
	{
		var atlasPrefab = Resources.Load<GameObject>("Common/Fukidashi/FukidashiAtlas");
		var atlas = atlasPrefab.GetComponent<UIAtlas>();
		sprite.atlas = atlas;
		sprite.spriteName = "hukidashi_taxi";
	}

	override public IEnumerable<VehicleData> GetCallableVehicles()
	{
		IEnumerable<VehicleData> fromDb = null;
		if (IdAssigned) {
			fromDb = base.GetCallableVehicles();
		}

		if (fromDb != null && fromDb.Any()) return fromDb;

		return new VehicleData[] {
			TaxiVehicleTableItem.Instance
		};
	}
}
