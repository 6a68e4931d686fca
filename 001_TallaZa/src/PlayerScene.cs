/*
 * An entity row for the "player_scenes" table, recording a scene the player has unlocked and the
 * half-open range of land sections [LandX1, LandX2) the player owns in it. ExpandScene grows that
 * range on one side, and the counting methods walk it. GetNumberOfVacantSections asks the
 * StreetContext's building set about each x position. The static GetAssetBundleRequirements
 * gathers the asset bundles for items, preset buildings and, for the Loft scene, pets and pet
 * visits. The instance overload uses this row's Context and SceneId, so Context must be assigned
 * before either instance method is called. Property setters raise PropertyChanged only on a real
 * change, and the nested MappedFieldAccessorProvider lets the data layer read and write the column
 * fields by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml.Schema;

using TallaZa.Data;
using TallaZa.Data.SQLite;


[Serializable]
[Table("player_scenes", OptIn=true, CheckCollationAttribute=false, CheckPrimaryKeyAttribute=true, CheckAutoIncrementAttribute=false, CheckIndexedAttribute=false, CheckNotNullAttribute=false, CheckMaxStringLengthAttribute=false, MappedFieldAccessorProviderType=typeof(MappedFieldAccessorProvider))]
public class PlayerScene : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext> {//PO:データ プレイヤーの開放済みシーン
    public PlayerScene() {
    }

    public event PropertyChangedEventHandler	PropertyChanged;

    [ColumnAttribute("id"), PrimaryKeyAttribute()]
    protected int?		_id;
    [ColumnAttribute("primary_id")]
    protected int?		_primaryId;
    [ColumnAttribute("player_id")]
    protected int		_playerId;
    [ColumnAttribute("scene_id")]
    protected scenes_id		_sceneId;
    [ColumnAttribute("land_x1")]
    protected int		_landX1;
    [ColumnAttribute("land_x2")]
    protected int		_landX2;
    [ColumnAttribute("created")]
    protected DateTime		_created;
    [ColumnAttribute("modified")]
    protected DateTime		_modified;

	//=========================================================

	public void ExpandScene(SectionListDirection direction, int expandSectionNum){
		// LEFT moves the left edge down and RIGHT moves the right edge up. Any other direction
		// changes nothing. For example, with LandX1=0 and LandX2=5, expanding LEFT by 2 gives
		// -2..5, which is 7 sections.
		switch (direction) {
		 case SectionListDirection.LEFT:
			// 左側を展開
			LandX1 -= expandSectionNum;
			break;
		 case SectionListDirection.RIGHT:
			// 右側を展開
			LandX2 += expandSectionNum;
			break;
		}
	}

	public int GetNumberOfSections(){
		// LandX2 is exclusive, so LandX1=2 and LandX2=6 gives 4 sections (x = 2, 3, 4 and 5).
		return LandX2 - LandX1;
	}

	public int GetNumberOfVacantSections(){
		int numOfVacantSections = 0;
		PlayerBuildingSet pbs = Context.PlayerBuildings;
		// Each owned x is vacant when no Building-lane building is found at it in this scene. The
		// result ranges from 0 up to GetNumberOfSections().
		for ( int x = LandX1 ; x < LandX2 ; ++x ) {
			if ( pbs.GetPlayerBuildingAt(x, SceneId, BuildingLaneType.Building, true, true) == null ) {
				++numOfVacantSections;
			}
		}
		return numOfVacantSections;
	}


	/// <summary>
	/// Uses this row's Context, so Context must be set before calling.
	/// </summary>
	public IEnumerable<AssetBundleData> GetAssetBundleRequirements()
	{
		return GetAssetBundleRequirements(Context, SceneId);
	}

	/// <summary>
	/// 指定したシーンのアセットバンドルリストを取得
	/// </summary>
	/// <param name="street"></param>
	/// <param name="scenes"></param>
	/// <returns></returns>
	public static IEnumerable<AssetBundleData> GetAssetBundleRequirements( StreetContext street, params scenes_id[] scenes )
	{
		// Bundles from every source are appended without de-duplication, so the list can hold
		// repeats.
		var ret = new List<AssetBundleData>();

		// アイテムのアセットバンドル
		var isPublicScene = scenes.Any( x => x == scenes_id.Loft );
		// spawn_weight が設定されていないアイテムは出さない
		var canPopItems = street.Items.GetCanPopItems(scenes, true).Where(
			i => i.FieldItemAppearedWeight != null && i.FieldItemAppearedWeight.Value > 0
		);
		// When street.PlayerCanPopItems is null, only the master-data items are used.
		var items = SE9Linq.Compact(
			canPopItems.Concat(street.PlayerCanPopItems == null ? Enumerable.Empty<Item>() : street.PlayerCanPopItems.GetAllIn(scenes).Select(x => x.MasterData))
		);
		// ハートで隕石を獲得する機能のために個別に追加
		if ( isPublicScene ) {
			items = items.Concat(new Item[] { CanPopItemManager.SpecialBigStoneData, CanPopItemManager.SpecialSmallStoneData });
		}
		var itemAssetBundles = items.SelectMany(x => x.GetRequiredAssetBundles());
		ret.AddRange(itemAssetBundles);

		// 建物
		var manager = LSGameManager.Instance;
		// 各シーンに配置される可能性のある建物を一覧化
		var buildingsManager = street.Buildings;
		var buildingList = new List<Building>();
		// Scenes with no config are skipped, and preset building ids not found in street.Buildings
		// are dropped.
		for ( int i = 0 ; i < scenes.Length ; ++i ) {
			var scene = manager.GetSceneConfig(scenes[i]);
			if ( scene == null ) continue;
			buildingList.AddRange(scene.presetBuildings.Select(presetBldg => buildingsManager.Get(presetBldg.id)).Where(x => x != null));
		}
		// 可能性のある地点の建物アセットを一覧化
		var buildingAssets = Building.GetRequiredAssetBundlesForStreet(street.GameContext, buildingList, 1);
		ret.AddRange(buildingAssets);

		// シーン専用
		if ( isPublicScene ) {
			// ペット
			var pets = street.PlayerPets;
			// Pets and pet visits are added only when Loft is among the requested scenes.
			ret.AddRange(pets.SelectMany(x => x.GetAssetBundleRequirements()));
			// ペット来訪
			var visits = street.PlayerPetVisits;
			ret.AddRange(visits.SelectMany(x => x.GetAssetBundleRequirements()));
		}

		return ret;
	}

	/// <summary>
	/// Must be assigned before GetNumberOfVacantSections or the instance
	/// GetAssetBundleRequirements, since both read it directly.
	/// </summary>
	public StreetContext Context { get; set; }

	#region EntityProperties

	public virtual int Id {
		// Reading Id before assignment throws, so check IdAssigned first.
		get { if (!_id.HasValue) { throw new InvalidOperationException("Id not yet assigned."); } return _id.Value; }
		set { _id = value; }
	}

	public bool IdAssigned {
		get { return _id.HasValue; }
	}

	/// <summary>
	/// プライマリキー<br/>
	/// PlayerSceneLock のプライマリキー<br/>
	/// シーン開放で登録された場合はPlayerSceneLockのプライマリキーが登録される。<br/>
	/// シーン開放以外の場合はnullが登録される。
	/// </summary>
	public int? PrimaryId {
		get { return _primaryId; }
		// Lifted != on int? treats null-to-null as unchanged, so no event fires in that case.
		set { if (value != _primaryId) { _primaryId = value; OnPropertyChanged("PrimaryId"); } }
	}

	/// <summary>
	/// プレイヤーID
	/// </summary>
	public int PlayerId {
		get { return _playerId; }
		set { if (value != _playerId) { _playerId = value; OnPropertyChanged("PlayerId"); } }
	}

	/// <summary>
	/// シーンID
	/// </summary>
	public scenes_id SceneId {
		get { return _sceneId; }
		set { if (value != _sceneId) { _sceneId = value; OnPropertyChanged("SceneId"); } }
	}

	/// <summary>
	/// プレイヤーが所有している区画列の左端の x 座標
	/// </summary>
	public int LandX1 {
		get { return _landX1; }
		set { if (value != _landX1) { _landX1 = value; OnPropertyChanged("LandX1"); } }
	}

	/// <summary>
	/// プレイヤーが所有している区画列の右端の x 座標 ＋ １
	/// </summary>
	public int LandX2 {
		// Exclusive bound, which is why GetNumberOfSections is a plain subtraction.
		get { return _landX2; }
		set { if (value != _landX2) { _landX2 = value; OnPropertyChanged("LandX2"); } }
	}

	/// <summary>
	/// 作成日時
	/// </summary>
	public DateTime Created {
		get { return _created; }
		set { if (value != _created) { _created = value; OnPropertyChanged("Created"); } }
	}

	/// <summary>
	/// 最終更新日時
	/// </summary>
	public DateTime Modified {
		get { return _modified; }
		set { if (value != _modified) { _modified = value; OnPropertyChanged("Modified"); } }
	}

	#endregion EntityProperties

	//=========================================================

	protected void OnPropertyChanged(string propName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}
	}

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

		if (obj.GetType() != typeof(PlayerScene))
		{
			return false;
		}

		PlayerScene other = (PlayerScene)obj;

		// All eight fields are compared, including the timestamps, so two copies of the same row
		// are unequal once their Modified values differ.
		return _primaryId == other._primaryId && _primaryId.HasValue == other._primaryId.HasValue && _id == other._id && _id.HasValue == other._id.HasValue && _playerId == other._playerId && _sceneId.Equals(other._sceneId) && _landX1 == other._landX1 && _landX2 == other._landX2 && _created == other._created && _modified == other._modified;
	}

	public override int GetHashCode()
	{
		// Null ids hash to 0. The enum is cast to Enum so that its value is hashed.
		return 	_primaryId.GetHashCode() ^ _id.GetHashCode() ^ _playerId.GetHashCode() ^ ((Enum)_sceneId).GetHashCode() ^ _landX1.GetHashCode() ^ _landX2.GetHashCode() ^ _created.GetHashCode() ^ _modified.GetHashCode();
	}

	public override string ToString() {
		return string.Format("[PlayerScene:  _primaryId={0}, _id={1}, _playerId={2}, _sceneId={3}, _landX1={4}, _landX2={5}, _created={6}, _modified={7}]", _primaryId, _id, _playerId, _sceneId, _landX1, _landX2, _created, _modified);
	}

	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {
		public MappedFieldAccessorProvider() {
		}

		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_primaryId":
				return obj => ((PlayerScene)obj)._primaryId;
			case "_id":
				return obj => ((PlayerScene)obj)._id;
			case "_playerId":
				return obj => ((PlayerScene)obj)._playerId;
			case "_sceneId":
				return obj => ((PlayerScene)obj)._sceneId;
			case "_landX1":
				return obj => ((PlayerScene)obj)._landX1;
			case "_landX2":
				return obj => ((PlayerScene)obj)._landX2;
			case "_created":
				return obj => ((PlayerScene)obj)._created;
			case "_modified":
				return obj => ((PlayerScene)obj)._modified;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
			switch (propOrFieldInfo.Name) {
			case "_primaryId":
				// Unboxed as int?, so a null primary_id from the store stays null. The int fields
				// below require a boxed int.
				return (obj, val) => ((PlayerScene)obj)._primaryId = (int?)val;
			case "_id":
				return (obj, val) => ((PlayerScene)obj)._id = (int)val;
			case "_playerId":
				return (obj, val) => ((PlayerScene)obj)._playerId = (int)val;
			case "_sceneId":
				// The scene id arrives as a boxed int and is converted to the enum. An int that
				// names no defined member is still stored.
				return (obj, val) => ((PlayerScene)obj)._sceneId = (scenes_id)(int)val;
			case "_landX1":
				return (obj, val) => ((PlayerScene)obj)._landX1 = (int)val;
			case "_landX2":
				return (obj, val) => ((PlayerScene)obj)._landX2 = (int)val;
			case "_created":
				return (obj, val) => ((PlayerScene)obj)._created = (DateTime)val;
			case "_modified":
				return (obj, val) => ((PlayerScene)obj)._modified = (DateTime)val;
			}
			// Any field name other than the eight mapped columns throws.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
