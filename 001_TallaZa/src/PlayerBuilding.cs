/*
 * Maps one row of the player_buildings table to a building a player owns, and builds game rules on
 * its columns: where it sits on a scene's sections, construction and upgrade timers, selling and
 * dropping, and workshop item generation with an optional queued reservation. Master data, player
 * items, scenes and reservation records come from the attached StreetContext, which must be set
 * before most derived properties are read. Each property setter raises PropertyChanged only when
 * its field really changes. The nested accessor provider lets the data layer read and write the
 * raw fields directly, without those notifications. Generation runs through StartGeneratingItem,
 * optionally StartReservationGeneratingItem, then ShortenGeneratingTime and AcquireGeneratedItem,
 * which move items between the regular and reservation slots and keep Status in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;
using UnityEngine;
using Debug = UnityEngine.Debug;

#pragma warning disable 1591

/// <summary>
/// プレイヤーが付与されている施設を管理
/// </summary>
[Table("player_buildings", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerBuilding.MappedFieldAccessorProvider))]
public class PlayerBuilding : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext>
{
	/// <summary>
	/// Master record for BuildingId, cached by BuildingData after the first non-null lookup;
	/// Equals, GetHashCode and ToString ignore it and the two level caches below.
	/// </summary>
	private Building cachedBuildingData;
	/// <summary>
	/// Current-level data cached by NowLevelData and refetched whenever its Level no longer matches
	/// Level.
	/// </summary>
	private LevelBuilding cachedNowLevelData;
	/// <summary>
	/// Next-level data cached by NextLevelData and refetched whenever its Level is not Level + 1.
	/// </summary>
	private LevelBuilding cachedNextLevelData;

	/// <summary>
	/// Nullable so a new, unsaved entity can exist without a key; the Id getter throws until it is
	/// set, and IdAssigned reports whether it is.
	/// </summary>
	[PrimaryKey]
	[Column("id")]
	protected int? _id;
	[Column("building_id")]
	protected int _buildingId;
	[Column("player_id")]
	protected int _playerId;
	/// <summary>
	/// The stored building_type picks the concrete class a loaded row becomes; Shop, House, Deco,
	/// Craft and ItemAutoCollector name subclasses and the rest map to PlayerBuilding, the same
	/// mapping CreatePlayerBuilding uses for new entities.
	/// </summary>
	[SingleTableInheritance(buildings_building_type.Stop, typeof(PlayerBuilding), true)]
	[SingleTableInheritance(buildings_building_type.Deco, typeof(PlayerDecoBuilding), false)]
	[SingleTableInheritance(buildings_building_type.Collect, typeof(PlayerBuilding), false)]
	[SingleTableInheritance(buildings_building_type.MissionLibrary, typeof(PlayerBuilding), false)]
	[SingleTableInheritance(buildings_building_type.ItemAutoCollector, typeof(PlayerItemAutoCollectorBuilding), false)]
	[SingleTableInheritance(buildings_building_type.TakarakujiSeller, typeof(PlayerBuilding), false)]
	[SingleTableInheritance(buildings_building_type.House, typeof(PlayerHouseBuilding), false)]
	[SingleTableInheritance(buildings_building_type.Hotel, typeof(PlayerBuilding), false)]
	[SingleTableInheritance(buildings_building_type.Gate, typeof(PlayerBuilding), false)]
	[SingleTableInheritance(buildings_building_type.Fishing, typeof(PlayerBuilding), false)]
	[SingleTableInheritance(buildings_building_type.Craft, typeof(PlayerCraftBuilding), false)]
	[SingleTableInheritance(buildings_building_type.Exchange, typeof(PlayerBuilding), false)]
	[Column("building_type")]
	[SingleTableInheritance(buildings_building_type.Shop, typeof(PlayerShopBuilding), false)]
	[SingleTableInheritance(buildings_building_type.Special, typeof(PlayerBuilding), false)]
	protected buildings_building_type _buildingType;
	[Column("scene_id")]
	protected scenes_id _sceneId;
	[Column("body_id")]
	protected int? _bodyId;
	/// <summary>
	/// Status reads a null column as player_buildings_status.None.
	/// </summary>
	[Column("status")]
	protected player_buildings_status? _status;
	/// <summary>
	/// Level reads a null column as level 1.
	/// </summary>
	[Column("level")]
	protected ProtectedInteger? _level;
	[Column("income")]
	protected ProtectedInteger? _income;
	[Column("fill_count")]
	protected ProtectedInteger? _fillCount;
	[Column("coin_as_stock")]
	protected int? _coinAsStock;
	/// <summary>
	/// Left edge in sections; _landX2 below stores the right edge and is kept equal to LeftSection
	/// + Width by UpdateLandX2.
	/// </summary>
	[Column("land_x1")]
	protected int _landX1;
	[Column("land_x2")]
	protected int _landX2;
	[Column("stock")]
	protected int? _stock;
	[Column("visitors_count")]
	protected int? _visitorsCount;
	[Column("color_id")]
	protected int? _colorId;
	[Column("wait_time")]
	protected int? _waitTime;
	[Column("next_recovered_time")]
	protected DateTime? _nextRecoveredTime;
	/// <summary>
	/// Player item id of the regular generation slot, resolved to an entity by
	/// GeneratingPlayerItem.
	/// </summary>
	[Column("generating_player_item_id")]
	protected ProtectedInteger? _generatingPlayerItemId;
	[Column("collection_sales")]
	protected ProtectedInteger? _collectionSales;
	[Column("stock_collection_count")]
	protected ProtectedInteger? _stockCollectionCount;
	[Column("current_stock_time")]
	protected DateTime? _currentStockTime;
	[Column("created")]
	protected DateTime _created;
	[Column("modified")]
	protected DateTime _modified;
	/// <summary>
	/// When set, GetRequiredAssetBundlesForFriendStreet uses it in place of Level; LevelChange
	/// writes it.
	/// </summary>
	[Column("appearance_level")]
	protected int? _appearanceLevel;

	/// <summary>
	/// Raised by OnPropertyChanged from setters that change their field; writes through
	/// MappedFieldAccessorProvider do not raise it.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;

	[ProtectFromCodeGenerator]
	public int BuildingId
	{
		get { return this._buildingId; }
		set
		{
			if (value != this._buildingId) {
				this._buildingId = value;
				OnPropertyChanged("BuildingId");
				// A different building can have a different Width, so the stored right edge is
				// recomputed after the notification.
				UpdateLandX2();
			}
		}
	}

	[ProtectFromCodeGenerator]
	public int LeftSection
	{
		get { return this._landX1; }
		set
		{
			if (value != this._landX1) {
				int oldValue = this._landX1;
				this._landX1 = value;
				OnPropertyChanged("LeftSection");
				// Order: field, PropertyChanged, LeftSectionChanged with old and new values, then
				// the _landX2 refresh; handlers already see the new LeftSection, and RightSection
				// computes from it rather than from _landX2.
				OnLeftSectionChanged(oldValue, value);
				UpdateLandX2();
			}
		}
	}

	[ProtectFromCodeGenerator]
	public int RightSection
	{
		// Computed on every read; LeftSection 4 and Width 3 give 7, the same value UpdateLandX2
		// stores in _landX2.
		get { return this.LeftSection + this.Width; }
	}

	public player_buildings_status Status
	{
		get { return this._status ?? player_buildings_status.None; }
		set
		{
			// The comparison is against the nullable field, so assigning None over a null column
			// still counts as a change and raises the event.
			if (value != this._status) {
				this._status = value;
				OnPropertyChanged("Status");
			}
		}
	}

	public GameObject BuildingObject
	{
		get;
		set;
	}

	/// <summary>
	/// 所有している施設のデータ
	/// </summary>
	public Building BuildingData
	{
		get
		{
			// A null lookup is not cached, so a missing record is looked up again on each read.
			if (this.cachedBuildingData == null)
				this.cachedBuildingData = this.Context.Buildings.Get(this.BuildingId);

			return this.cachedBuildingData;
		}
	}

	/// <summary>
	/// 建物の名前
	/// </summary>
	public string Name
	{
		get
		{
			// Buildings without a master record are named "Unknown".
			return this.BuildingData != null ? this.BuildingData.Name : "Unknown";
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// Level-related props/methods

	private PlayerReservationBuilding _reservationBuilding;

	//======================================
	// level properties

	[ProtectFromCodeGenerator]
	public int Level
	{
		get { return (int)(this._level ?? (ProtectedInteger)1); }
		set
		{
			// With _level null, setting 1 still raises Level, because a value compared with a null
			// nullable is unequal.
			if ((ProtectedInteger)value != this._level) {
				this._level = (ProtectedInteger)value;
				OnPropertyChanged("Level");
			}
		}
	}

	/// <summary>
	/// 現在のレベルデータ
	/// </summary>
	public LevelBuilding NowLevelData
	{
		get
		{
			if (this.BuildingData == null)
				return null;

			// Cached data for level 2 while Level is now 3 is discarded, and the level 3 entry is
			// fetched from BuildingData.
			if (this.cachedNowLevelData == null || this.cachedNowLevelData.Level != this.Level)
				this.cachedNowLevelData = this.BuildingData.GetLevelData(this.Level);

			return this.cachedNowLevelData;
		}
	}

	/// <summary>
	/// アップグレード先のレベルデータ
	/// </summary>
	public LevelBuilding NextLevelData
	{
		get
		{
			if (this.BuildingData == null)
				return null;

			// After an upgrade from 2 to 3 the cached level 3 entry is replaced by level 4; a null
			// from GetLevelData means there is no next level, which CheckUpgradeStatusBase treats
			// as not upgradable.
			if (this.cachedNextLevelData == null || this.cachedNextLevelData.Level != this.Level + 1)
				this.cachedNextLevelData = this.BuildingData.GetLevelData(this.Level + 1);

			return this.cachedNextLevelData;
		}
	}

	/// <summary>
	/// Raised through OnItemGenerationTimeShortened after ShortenGeneratingTime; handlers receive
	/// the building, not the item.
	/// </summary>
	public event Action<PlayerBuilding> ItemGenerationTimeShortened;


	/// <summary>
	/// プレミアムガチャでのみ取得できる施設か
	/// プレミアムガチャでのみ取得できる施設は
	/// 売却不可、ドロップ不可、復元不可
	/// </summary>
	public bool IsPremiumGachaPrize
	{
		get
		{
			return this.BuildingData != null && this.BuildingData.BuildingClass == buildings_building_class.gacha;
		}
	}

	public bool IsDroppable
	{
		get
		{
			if (this.BuildingData == null)
				return false;

			// Dropping needs the master flag equal to 1 and a positive price in the building's
			// selling currency: the current level's coin price when ShouldBeSoldByCoin, otherwise
			// the marble price.
			bool shouldBeSoldByCoin = this.BuildingData.ShouldBeSoldByCoin;
			return this.BuildingData.Droppable == 1 && ((shouldBeSoldByCoin && this.NowLevelData.SellingPrice > 0) ||
			                                            (!shouldBeSoldByCoin && (int)this.BuildingData.SellingMarblePrice > 0));
		}
	}

	/// <summary>
	/// 乗れるか
	/// </summary>
	public bool IsRidable
	{
		get
		{
			if (this.BuildingData == null)
				return false;

			return this.BuildingData.IsRidable;
		}
	}

	/// <summary>
	/// 建物の大きさ
	/// </summary>
	public int Width
	{
		get
		{
			// Falls back to 3 sections without a master record, and that width also feeds
			// RightSection, CanDeployAt and UpdateLandX2.
			if (this.BuildingData!=null)
			{
					return this.BuildingData.Width;
			}
			return 3;
		}
	}
    
    public DateTime ConstructionCompletedAt
	{
		get
		{
			// Modified at 10:00:00 with a 120-second wait gives 10:02:00; GetWaitTime supplies the
			// level's wait when none is stored.
			return this.Modified.AddSeconds(this.GetWaitTime());
		}
	}

	public virtual bool AllowsMove
	{
		get
		{
			// Subclasses may override this to forbid moving.
			return true;
		}
	}

	/// <summary>
	/// 施設が配置されるレーン
	/// </summary>
	public BuildingLaneType LaneType
	{
		get
		{
			// The checks run in order, so data that matches more than one kind takes the first:
			// road, then wallpaper, then pin, else the building lane.
			if (this.IsDecoRoad())
				return BuildingLaneType.Road;
			if (this.IsWallpaper())
				return BuildingLaneType.Wallpaper;
			if (this.IsPin())
				return BuildingLaneType.Pin;
			return BuildingLaneType.Building;
		}
	}

	/// <summary>
	/// この施設の最大レベル
	/// </summary>
	public int MaxLevel
	{
		get
		{
			// Highest level among all level rows for this building; LINQ Max throws on an empty
			// sequence, so at least one row must exist.
			return ((IEnumerable<LevelBuilding>)this.Context.LevelBuildings.FindAllByBuildingId(this.BuildingId)).Max(x => x.Level);
		}
	}

	public bool IsInUseByCharacter
	{
		get;
		set;
	}

	/// <summary>
	/// 自分もしくは訪問先の街での利用を取得する
	/// </summary>
	/// <returns><c>true</c>, if visitable was gotten, <c>false</c> otherwise.</returns>
	/// <param name="inMyStreet">If set to <c>true</c> in my street.</param>
	public virtual bool IsVisitable(bool inMyStreet)
	{
		// A base building is not visitable; subclasses override this.
		return false;
	}

	/// <summary>
	/// ワークショップの予約を購入できるかどうか
	/// </summary>
	/// <returns><c>true</c> if a reservation can be bought for this workshop; otherwise, <c>false</c>.</returns>
	public bool CanBuyReservation()
	{
		// Needs three things: no reservation record yet for this building, reservation enabled in
		// the workshop settings, and a building id in the fixed list below.
		WorkshopSettings works = LSGameManager.GameContext.WorkshopSetting;
		if (ReservationBuilding == null)
		{
			if (works.ReservationEnable)
			{
				//  簡易コピー、リサイクル、分解、混沌ガチャ作業台
				// ( 53, 72, 57, 73, 61, 74, 164, 167)
				if(BuildingData.Id == 53 ||
				   BuildingData.Id == 72 ||
				   BuildingData.Id == 57 ||
				   BuildingData.Id == 73 ||
				   BuildingData.Id == 61 ||
				   BuildingData.Id == 74 ||
				   BuildingData.Id == 164 ||
				   BuildingData.Id == 167)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// このワークショップ施設で現在生成中のアイテムPlayerItemの Entityを取得する。
	///
	/// 生成中のアイテムも生成完了したアイテムも、アイテム入手をするまでは
	/// PlayerItemsにデータがある（個数は加算されていない）ので、この Entityで。
	/// </summary>
	/// <value>生成中のアイテム、完了したアイテムの Entity、無い場合は null</value>
	public PlayerItem GeneratingPlayerItem
	{
		get
		{
			// No stored id means the regular slot is empty.
			if (this.GeneratingPlayerItemId == null)
				return null;

			var playerItems = this.Context.PlayerItems;
			if (playerItems == null)
				throw new InvalidOperationException("Player Item data not yet loaded or not fetched?");

			// The stored value is a player item id, not an item master id.
			return playerItems.GetItemWithPlayerItemId((int)this.GeneratingPlayerItemId.Value);
		}

		private set
		{
			// Null clears the slot; otherwise the item's Id is stored, which raises
			// GeneratingPlayerItemId's change event.
			if (value == null)
			{
				this.GeneratingPlayerItemId = null;
			}
			else
			{
				this.GeneratingPlayerItemId = (ProtectedInteger)value.Id;
			}
		}
	}

	public PlayerReservationBuilding ReservationBuilding
	{
		get
		{
			if(_reservationBuilding == null)
			{
				// Looked up by this building's Id on first use; a null result is not cached, so a
				// record added later is found on a following read.
				_reservationBuilding = Context.PlayerReservationBuildings.FindByPlayerBuildingId(Id);
			}
			return _reservationBuilding;
		}
	}

	/// <summary>
	/// このワークショップ施設で現在生成中のアイテムPlayerItemの Entityを取得する。
	///
	/// 生成中のアイテムも生成完了したアイテムも、アイテム入手をするまでは
	/// PlayerItemsにデータがある（個数は加算されていない）ので、この Entityで。
	/// </summary>
	/// <value>生成中のアイテム、完了したアイテムの Entity、無い場合は null</value>
	public PlayerItem ReservationGeneratingPlayerItem
	{
		get
		{
			// The reservation slot lives on the separate PlayerReservationBuilding record, so
			// without that record there is never a reservation item.
			if (this.ReservationBuilding != null && this.ReservationBuilding.ReservationPlayerItemId != null)
			{
				var playerItems = this.Context.PlayerItems;
				if (playerItems == null)
					throw new InvalidOperationException("Player Item data not yet loaded or not fetched?");

				return playerItems.GetItemWithPlayerItemId((int)this.ReservationBuilding.ReservationPlayerItemId.Value);
			}

			return null;
		}

		private set
		{
			// Without a reservation record, assignments here are dropped.
			if (this.ReservationBuilding != null)
			{
				if (value == null)
				{
					this.ReservationBuilding.ReservationPlayerItemId = null;
				}
				else
				{
					this.ReservationBuilding.ReservationPlayerItemId = value.Id;
				}
			}
		}
	}

	/// <summary>
	/// このワークショップ施設で現在生成中のアイテムPlayerItemの Entityを取得する。
	/// GeneratingPlayerItemまたは、ReservationGeneratingPlayerItemで、アイテムデータ用を取得し、同じPlayerItemのIDで計算した生成状態をGeneratingPlayerItemで返す
	/// </summary>
	/// <value>生成中のアイテム、完了したアイテムの Entity、無い場合は null</value>
	public PlayerItem CurrentGeneratingPlayerItem
	{
		get
		{
			// Status picks the slot: the regular item for GeneratingItem or
			// GeneratingItemCompleted, the reservation item for the two reservation statuses, and
			// null otherwise even when an id is stored.
			if (this.GeneratingPlayerItem != null && (this.Status == player_buildings_status.GeneratingItem || this.Status == player_buildings_status.GeneratingItemCompleted))
			{
				return this.GeneratingPlayerItem;
			}
			if (this.ReservationGeneratingPlayerItem != null && (this.Status == player_buildings_status.ReservationGeneratingItem || this.Status == player_buildings_status.ReservationGeneratingItemCompleted))
			{
				return this.ReservationGeneratingPlayerItem;
			}
			return null;
		}
	}

	/// <summary>
	/// 生成中のアイテムの残り時間（秒）
	/// </summary>
	public int GenerationRemainingTime
	{
		get
		{
			if (this.GeneratingPlayerItem == null)
				return 0;

			// Remaining seconds depend on the current Level; an empty slot also yields 0, so this
			// value alone does not tell empty from finished.
			return this.GeneratingPlayerItem.GetRemainingTimeForGenerating(this.Level);
		}
	}

	/// <summary>
	/// 予約生成中のアイテムの残り時間（秒）
	/// </summary>
	public int ReservationGenerationRemainingTime
	{
		get
		{
			if (this.ReservationGeneratingPlayerItem == null)
				return 0;

			// Computed with this building's Level, like the regular slot.
			return this.ReservationGeneratingPlayerItem.GetRemainingTimeForGenerating(this.Level);
		}
	}

	/// <summary>
	/// 指定されたレベルで必要な素材のリストを返す
	/// </summary>
	/// <param name="level">対象のレベル</param>
	/// <returns>The required items for the level.</returns>
	public IEnumerable<RequiredItemsToBuild> GetRequiredItemsList(int level)
	{
		// Keeps only the master's required-item entries whose Level equals the argument.
		return this.BuildingData.RequiredItemDataList.Where(val => val.Level == level);
	}

	/// <summary>
	/// 駒の生成
	/// </summary>
	/// <param name="building_type"></param>
	/// <returns></returns>
	public static PlayerBuilding CreatePlayerBuilding(buildings_building_type building_type)
	{
		PlayerBuilding building = null;

		// Listed types get their subclass; every other type, Stop and Special included, yields a
		// plain PlayerBuilding, matching the SingleTableInheritance attributes on _buildingType.
		switch (building_type)
		{
		case buildings_building_type.Shop:
			building = new PlayerShopBuilding();
			break;
		case buildings_building_type.House:
			building = new PlayerHouseBuilding();
			break;
		case buildings_building_type.Deco:
			building = new PlayerDecoBuilding();
			break;
		case buildings_building_type.Craft:
			building = new PlayerCraftBuilding();
			break;
		case buildings_building_type.ItemAutoCollector:
			building = new PlayerItemAutoCollectorBuilding();
			break;
		default:
			building = new PlayerBuilding();
			break;
		}

		return building;
	}

	protected void UpgradeBase()
	{
		// Level rises before WaitTime is read, so NowLevelData returns the new level's wait (level
		// 2 to 3 takes level 3's wait); Modified is set to now so the construction timers count
		// from this moment.
		this.Status = player_buildings_status.UnderUpgrading;
		this.Level += 1;
		this.WaitTime = this.NowLevelData.WaitTime;
		this.Modified = LSDateTime.JapanNow;
	}

	public void LevelChange(int level)
	{
		// Changes only the look: AppearanceLevel is set while Level stays, with a fixed 3-second
		// wait counted from Modified.
		this.Status = player_buildings_status.UnderLevelChanging;
		this.AppearanceLevel = level;
		this.WaitTime = 3;
		this.Modified = LSDateTime.JapanNow;
	}

    /// <summary>
    /// 待ち時間を設定する
    /// </summary>
    /// <param name="wait_time"></param>
    public void SetWaitTime(int wait_time,out int actual_wait_time)
    {
		// 待ち時間が0未満の場合、0にまるめる
		if (wait_time < 0)
			wait_time = 0;

        // A request of -5 becomes 0, and the caller gets that clamped value through
        // actual_wait_time.
        actual_wait_time = wait_time;
		this.WaitTime = wait_time;
    }

    /// <summary>
	/// 待ち時間を取得、データがnullの場合、初期値を返す
    /// </summary>
    /// <returns></returns>
    public int GetWaitTime()
    {
	    // A stored WaitTime wins; when it is null the current level's master wait is used.
	    return WaitTime == null ?
			SE9Utility.Instance.ConverNullableInteger(NowLevelData.WaitTime) :
			SE9Utility.Instance.ConverNullableInteger(WaitTime);
    }

    /// <summary>
    /// 建設残り時間を取得
    /// </summary>
    /// <returns></returns>
    public int GetRemainConstructionTime()
    {
        var wait_time = this.GetWaitTime();
        // Modified 10:00:00, wait 300 and now 10:03:30 give 90; after 10:05:00 the result is
        // negative, and the int cast drops fractions toward zero.
        var completed = this.Modified + new TimeSpan(0, 0, wait_time);
        return (int)(new TimeSpan(completed.Ticks - LSDateTime.JapanNow.Ticks).TotalSeconds);
    }

    /// <summary>
    /// 建設経過時間を取得
    /// </summary>
    /// <returns></returns>
    public int GetElapsedConstructionTime()
	{
		var start = this.Modified;
		// Seconds since Modified, the same start point the remaining-time calculation uses.
		return (int)(new TimeSpan(LSDateTime.JapanNow.Ticks - start.Ticks).TotalSeconds);
    }

    /// <summary>
    /// 建物をアップグレードできるかどうかをチェックする
    /// </summary>
    /// <returns></returns>
    protected UpgradeStatus CheckUpgradeStatusBase()
    {
        //フレンドストリートにいる場合はアップグレードできない
        if (this.IsOwnedByFriendStreet())
            throw new InvalidOperationException("Cannot check upgrade status because this is owned by friend street");

        // 次のレベルがなければアップグレードできない
        if (this.NextLevelData == null)
            return UpgradeStatus.None;

        // アイテムを作成中であればアップグレードできない
        switch (this.Status) {
        // Any of these in-progress states blocks an upgrade; in every other state, a running or
        // uncollected item blocks it too.
        case player_buildings_status.UnderConstructing:
        case player_buildings_status.UnderUpgrading:
        case player_buildings_status.Deploying:
        case player_buildings_status.UnderLevelChanging:
            return UpgradeStatus.None;
        default:
	        if (this.IsGeneratingItem() || this.HasGenerationCompletedItem()) {
		        return UpgradeStatus.None;
	        }
	        break;
        }

        // NextLevelでのコストで購買できるかどうかチェック
        var playerBuildings = this.Context.PlayerBuildings;
        // The next level's cost is checked with coin reduction applied; any error type other than
        // None gives InValid rather than None.
        var error = playerBuildings.CheckPayBuildingCost(this.BuildingId, this.NextLevelData.Level, ignoreCoinDiminish: false);
        if (error.type != BuyErrorInformation.ErrorType.None)
            return UpgradeStatus.InValid;

        return UpgradeStatus.Valid;
    }

	/// <summary>
	/// 建物作成か、アップグレード中の待ち時間を短縮する
	/// </summary>
	public void ShortenBuildTime()
	{
		// Shrinking the wait by the remaining time makes Modified + wait equal now, so
		// construction ends at once: a wait of 300 with 90 remaining becomes 210. If now is before
		// Modified the result is negative and SetWaitTime clamps it to 0.
		var waitTime = this.GetWaitTime();
		var requiredTime = this.GetRemainConstructionTime();
		waitTime -= requiredTime;
		int actualWaitTime;
		this.SetWaitTime(waitTime, out actualWaitTime);
	}

	/// <summary>
	/// 建設等が完了しているか
	/// </summary>
	public virtual bool IsConstructed
	{
		get
		{
			// None and every status other than these four count as constructed, the generation and
			// storage statuses included.
			return this.Status != player_buildings_status.UnderConstructing &&
			this.Status != player_buildings_status.UnderUpgrading &&
			this.Status != player_buildings_status.Deploying &&
			this.Status != player_buildings_status.UnderLevelChanging;
		}
	}

	/// <summary>
	/// スリープ装置をセットしたかどうかの判定
	/// </summary>
	public bool IsSleepBuilding
	{
		get { return this.Status == player_buildings_status.SleepBuilding; }
	}

	/// <summary>
	/// 倉庫をセットしたかどうかの判定
	/// </summary>
	public bool IsWarehouseBuilding
	{
		get { return this.Status == player_buildings_status.WarehouseBuilding; }
	}

	/// <summary>
	/// 売却代金
	/// </summary>
	/// <value>施設の価格</value>
	public int SellingPrice
	{
		// The current level's coin price; SellingMarblePrice below returns 0 when there is no
		// master record.
		get { return this.NowLevelData.SellingPrice; }
	}

	/// <summary>
	/// 売却代金（マーブル）
	/// </summary>
	/// <value>施設の価格</value>
	public int SellingMarblePrice
	{
		get { return this.BuildingData == null ? 0 : (int)this.BuildingData.SellingMarblePrice; }
	}

	/// <summary>
	/// アニメーションアセットバンドルをロードする。不要になったら Release() を。
	/// この施設が無い場合、アセットバンドルがない場合は、nullを返す。
	/// </summary>
	/// <returns></returns>
	public LSSmartAssetBundleRef LoadAnimationAssetBundle()
	{
		if (this.BuildingData == null)
			return null;

		// Loads for Level, not AppearanceLevel.
		return this.BuildingData.LoadAnimationAssetBundle(this.Level);
	}

    /// <summary>
    /// 現在のレベルが参照しているアニメーションのアセットバンドルを
    /// 誰も参照していなければ、アセットバンドルやキャッシュから削除する
    /// </summary>
    public void UnloadAnimationAssetBundleIfNoReferences()
    {
        if (this.BuildingData == null)
            return;

        // Uses the same Level as LoadAnimationAssetBundle, so it refers to the same bundle only if
        // the level has not changed in between.
        this.BuildingData.UnloadAnimationAssetBundleIfNoReferences(this.Level);
    }




	public bool IsDecoRoad()
	{
		// Each lane test is false without master data, so such a building falls into the building
		// lane.
		return this.BuildingData != null && this.BuildingData.IsDecoRoad();
	}

	public bool IsWallpaper()
	{
		return this.BuildingData != null && this.BuildingData.IsWallpaper();
	}

	public bool IsPin()
	{
		return this.BuildingData != null && this.BuildingData.IsPin();
	}

	/// <summary>
	/// 削除される前に呼ばれる
	/// </summary>
	public virtual void OnBeforeRemove()
	{
	}

	/// <summary>
	/// 削除された後に呼ばれる
	/// </summary>
	public virtual void OnRemoved()
	{
	}

    /// <summary>
    /// 施設を建てるのに必要な素材を返す。（区画を開くためのアイテム含む）
    /// 施設のデータが無い場合、空のリストを返す
    /// </summary>
    public IEnumerable<RequiredItemsToBuild> GetRequiredItemsToBuild(int targetLevel = 1)
    {
	    if (this.BuildingData == null)
		    return Enumerable.Empty<RequiredItemsToBuild>();

	    return this.BuildingData.GetRequiredItemsToBuild(targetLevel);
    }

	public IEnumerable<RequiredItemsToBuild> GetRequiredItemsToUpgrade()
	{
		// Upgrading needs the items for Level + 1, looked up the same way as for construction.
		return this.GetRequiredItemsToBuild(this.Level + 1);
	}

	public static IEnumerable<AssetBundleData> GetRequiredAssetBundlesForFriendStreet(GameContext context, IEnumerable<PlayerBuilding> playerBuildings)
	{
		var calc = new Building.RequiredAssetBundlesCalculator(context, true);
		// Buildings without master data are skipped; each other one counts at AppearanceLevel when
		// set, else at Level, and the calculator merges all of them into one flat list. Reading
		// Building throws for an entity with no Context.
		foreach (PlayerBuilding playerBuilding in playerBuildings) {
			Building building = playerBuilding.Building;
			if (building == null)
				continue;
			int targetAppearanceLevel = playerBuilding.AppearanceLevel == null
				? playerBuilding.Level
				: (int)playerBuilding.AppearanceLevel.Value;
			calc.AddTargetForFriendStreet(building, targetAppearanceLevel);
		}
		return calc.CalculateFlatten();
	}

	private void UpdateLandX2()
	{
		// Width reaches the master record through Context, so with no Context the right edge stays
		// as is until a later LeftSection or BuildingId change.
		if (this.Context == null)
			return;

		int rightSection = this.LeftSection + this.Width;
		// RightSection is raised only when the stored edge actually moves.
		if (rightSection != this._landX2) {
			this._landX2 = rightSection;
			OnPropertyChanged("RightSection");
		}
	}

	/// <summary>
	/// 指定時刻の時点で建設が完了しているか
	/// </summary>
	public bool IsConstructionCompletedAsAt(DateTime time)
	{
		// Upgrading and level-changing buildings already stood before the change, so they count as
		// built; the statuses listed first compare the completion time; any other status, such as
		// SleepBuilding or WarehouseBuilding, logs a warning and returns false.
		switch (this.Status)
		{
		case player_buildings_status.None:
		case player_buildings_status.UnderConstructing:
		case player_buildings_status.ConstructCompleted:
		case player_buildings_status.GeneratingItem:
		case player_buildings_status.GeneratingItemCompleted:
		case player_buildings_status.ReservationGeneratingItem:
		case player_buildings_status.ReservationGeneratingItemCompleted:
		case player_buildings_status.UnderLoading:
		case player_buildings_status.Deploying:
			return this.ConstructionCompletedAt <= time;
		case player_buildings_status.UnderUpgrading:
		case player_buildings_status.UnderLevelChanging:
			return true;
		default:
			Debug.LogWarning("unknown status: " + this.Status);
			return false;
		}
	}

	/// <summary>
	/// 建物を指定した位置に配置できるか
	/// </summary>
	/// <param name="newLeftSection">配置先の左端の区画</param>
	public bool CanDeployAt(int newLeftSection)
	{
		// A scene that can't be found rejects placement.
		var playerScene = this.Context.PlayerScenes.GetItem(this.SceneId);
		if (playerScene == null )
			return false;
		// The footprint must lie inside the scene's land: with LandX1 0, LandX2 20 and Width 3,
		// left 17 fits (right edge 20) and 18 does not.
		if(newLeftSection < playerScene.LandX1 ||
		   newLeftSection + this.Width > playerScene.LandX2)
			return false;
		var newRightSection = newLeftSection + this.Width;
		// The building itself is excluded from the overlap result, so it can move onto a span that
		// overlaps its own current footprint.
		var existBuildings = this.Context.PlayerBuildings.FindBetweenSections(this.SceneId, this.LaneType, newLeftSection, newRightSection);
		return !existBuildings.Any(x => x != this);
	}

	/// <summary>
	/// この施設があるシーンを取得する。
	/// </summary>
	/// <param name="createIfNone">Playerのシーンが無い場合でもあるようにするかどうか</param>
	public PlayerScene GetPlayerScene(bool createIfNone)
	{
		return this.Context.PlayerScenes.GetItem(this.SceneId, createIfNone);
	}

	/// <summary>
	/// 置いてある場所を交換する。
	/// </summary>
	public bool ReplacePositionWith(PlayerBuilding target)
	{
		// Both mismatches throw rather than return false; a target that is this same object
		// returns true without moving anything.
		if (SceneId != target.SceneId)
			throw new InvalidOperationException("Cannot replace with a building in the scene where this building exists.");
		if (LaneType != target.LaneType)
			throw new InvalidOperationException("Cannot replace with a building on the lane where this building is deploying.");

		if (ReferenceEquals(target, this))
			return true;

		PlayerBuilding narrow, wide;
		if (Width < target.Width) {
			narrow = this;
			wide = target;
		} else {
			narrow = target;
			wide = this;
		}

		// Free space is scanned one section at a time.
		const int border = 1;

		int wideNewLeftSection, narrowNewLeftSection;
		var sceneId = SceneId;
		var laneType = LaneType;
		if (narrow.Width != wide.Width) { // 幅が異なる場合、空きスペースを考えないといけない
			var context = this.Context.PlayerBuildings;

			// widthDelta is how many extra sections the wide building needs at the narrow one's
			// spot.
			var widthDelta = wide.Width - narrow.Width;

			// 幅が狭い方の左側に空いている幅を調べる
			int availLeftWidth = 0;

			// Walks left from the narrow building at most widthDelta steps, counting each
			// one-section span that the wide building covers or that the context reports empty,
			// and stops at the first blocked span.
			for (int x = narrow.LeftSection; x >= narrow.LeftSection - widthDelta + border; x--) {
				if (wide.LeftSection <= x - border && x <= wide.RightSection ||
				    context.IsEmptyBetweenSections(sceneId, laneType, x - border, x)) {
					availLeftWidth++;
				} else
					break;
			}

			int availRightWidth = 0;

			// Mirrors the left scan on the right side.
			for (int x = narrow.RightSection; x <= narrow.RightSection + widthDelta - border; x++) {
				if (
					wide.LeftSection <= x && x + border <= wide.RightSection ||
					context.IsEmptyBetweenSections(sceneId, laneType, x, x + border)) {
					availRightWidth++;
				} else
					break;
			}

			// If the narrow slot plus the free sections on both sides can't hold the wide
			// building, nothing moves and false is returned.
			if (availLeftWidth + availRightWidth + narrow.Width < wide.Width) {
				return false;
			}

			// Despite the names, narrowNewLeftSection is where the wide building will start and
			// wideNewLeftSection where the narrow one will start. Wide on the right: narrow at 0
			// width 2, wide at 2 width 4, nothing free left of 0; the right scan counts 2, so wide
			// starts at 2 + 2 - 4 = 0 and, since 0 <= 2 < 4, narrow starts at 4.
			if (wide.LeftSection > narrow.LeftSection) {
				narrowNewLeftSection = narrow.RightSection + availRightWidth - wide.Width;
				if (narrowNewLeftSection <= wide.LeftSection && wide.LeftSection < narrowNewLeftSection + wide.Width)
					wideNewLeftSection = narrowNewLeftSection + wide.Width;
				else
					wideNewLeftSection = wide.LeftSection;
			} else {
				// Wide on the left: wide at 0 width 4, narrow at 4 width 2; the left scan counts
				// 2, so wide starts at 4 - 2 = 2 and, since 2 < 4 <= 6, narrow starts at 2 - 2 =
				// 0.
				narrowNewLeftSection = narrow.LeftSection - availLeftWidth;
				if (narrowNewLeftSection < wide.RightSection && wide.RightSection <= narrowNewLeftSection + wide.Width)
					wideNewLeftSection = narrowNewLeftSection - narrow.Width;
				else
					wideNewLeftSection = wide.RightSection - narrow.Width;
			}
		} else {
			// 幅が同じだから、単純に置き替える
			wideNewLeftSection = wide.LeftSection;
			narrowNewLeftSection = narrow.LeftSection;
		}

		// Both assignments go through LeftSection, so each building raises PropertyChanged and
		// LeftSectionChanged and refreshes its right edge.
		narrow.LeftSection = wideNewLeftSection;
		wide.LeftSection = narrowNewLeftSection;

		return true;
	}

	/// <summary>
	/// Raised by the LeftSection setter with the old and the new left edge.
	/// </summary>
	public event Action<PlayerBuilding, int, int> LeftSectionChanged;

	protected virtual void OnLeftSectionChanged(int oldValue, int newValue)
	{
		// The local copy keeps the null check and the call on one delegate even if a handler
		// unsubscribes in between.
		var action = this.LeftSectionChanged;
		if (action != null)
			action(this, oldValue, newValue);
	}

    // アイテム作成関連



	public TallaZa.Data.StreetContext Context
	{
		// Must be attached before master data, placement, generation or level queries are used.
		get;
		set;
	}

	public IEnumerable<LevelBuilding> LevelBuildings
	{
		get
		{
			if (Context == null)
				throw new InvalidOperationException("Context not yet attached.");
			// Every level row for this building, in the order the context returns them.
			return (IEnumerable<LevelBuilding>)Context.LevelBuildings.FindAllByBuildingId(BuildingId);
		}
	}

	/// <summary>
	/// Whether this instance is generating item.
	/// </summary>
	/// <returns><c>true</c> if this instance is generating item; otherwise, <c>false</c>.</returns>
	public bool IsGeneratingItem()
	{
		// When IsOwnedByFriendStreet holds, only Status is consulted; otherwise the items'
		// remaining times decide, so a finished but uncollected item doesn't count as generating.
		if (this.IsOwnedByFriendStreet()) {
			return this.Status == player_buildings_status.GeneratingItem || this.Status == player_buildings_status.ReservationGeneratingItem;
		}
		return (GeneratingPlayerItem != null && GenerationRemainingTime > 0) || (ReservationGeneratingPlayerItem != null && ReservationGenerationRemainingTime > 0);
	}

	/// <summary>
	/// Determines whether this instance has generation completed item.
	/// </summary>
	/// <returns><c>true</c> if this instance has generation completed item; otherwise, <c>false</c>.</returns>
	public bool HasGenerationCompletedItem(bool checkByBuildingStatus = false)
	{
		// With checkByBuildingStatus the stored status decides; otherwise an item in either slot
		// whose remaining time has reached 0 counts as completed.
		if (checkByBuildingStatus)
		{
			return Status == player_buildings_status.GeneratingItemCompleted ||
				Status == player_buildings_status.ReservationGeneratingItemCompleted;
		}

		return (GeneratingPlayerItem != null && GenerationRemainingTime <= 0) ||
			   (ReservationGeneratingPlayerItem != null && ReservationGenerationRemainingTime <= 0);
	}

	/// <summary>
	/// このワークショップで、アイテムを生成を開始する
	/// </summary>
	/// <param name="itemMaterial">Target item material.</param>
	public void StartGeneratingItem(ItemMaterial itemMaterial)
	{
		var generatingItem = itemMaterial.Item;
		// A finished item is collected first so the new one can take the regular slot.
		if (this.HasGenerationCompletedItem()) {
			this.AcquireGeneratedItem();
		}

		// Materials are consumed before the new generating item is added.
		this.ConsumeMaterialsToGenerate(itemMaterial);

		var playerItems = this.Context.PlayerItems;
		if (playerItems == null)
			throw new InvalidOperationException("Player Item data not yet loaded or not fetched?");

		var generationDurationSec = this.GetItemGenerationTime(itemMaterial);
		// The duration comes from the current Level via GetItemGenerationTime; the notification
		// uses the remaining seconds read back from the new item.
		this.GeneratingPlayerItem = playerItems.AddGeneratingItem(itemMaterial, generationDurationSec);
		var remainingSecToGenerating = this.GeneratingPlayerItem.GetRemainingTimeForGenerating(this.Level);
		LSLocalNotificationManager.Instance.RegisterNotification(NotifyType.CraftCreate, generatingItem.Id, generatingItem.Name, remainingSecToGenerating);

		// Status is set last, after the slot and notification are in place.
		this.Status = player_buildings_status.GeneratingItem;
	}

	/// <summary>
	/// 作業台予約する
	/// </summary>
	/// <param name="itemMaterial">Target item material.</param>
	public void StartReservationGeneratingItem(ItemMaterial itemMaterial)
	{
		// A reservation can only queue behind a regular item that is still running; each unmet
		// precondition logs a warning and returns before anything is consumed.
		if (GeneratingPlayerItem == null)
		{
			Debug.LogWarning("StartReservationGeneratingItemError : GeneratingPlayerItem is null");
			return;
		}

		if (HasGenerationCompletedItem())
		{
			Debug.LogWarning("StartReservationGeneratingItemError : HasGenerationCompletedItem");
			return;
		}

		var reservationBuilding = Context.PlayerReservationBuildings.FindByPlayerBuildingId(Id);
		if (reservationBuilding == null)
		{
			Debug.LogWarning("StartReservationGeneratingItemError : PlayerReservationBuilding is null");
			return;
		}

		var reservationItem = itemMaterial.Item;
		ConsumeMaterialsToGenerate(itemMaterial);

		var playerItems = Context.PlayerItems;
		if (playerItems == null)
			throw new InvalidOperationException("Player Item data not yet loaded or not fetched?");

		var generationDurationSec = GetItemGenerationTime(itemMaterial);
		// With 120 seconds left on the regular item, the reserved one starts at now + 120 and so
		// begins when the current one ends; Status is not changed here.
		var reservedGenerationDateTime = LSDateTime.JapanNow.AddSeconds(GenerationRemainingTime);
		// The setter stores the new player item id on the reservation record.
		ReservationGeneratingPlayerItem = playerItems.AddGeneratingItem(itemMaterial, generationDurationSec, reservedGenerationDateTime);
		var remainingSecToGenerating = ReservationGeneratingPlayerItem.GetRemainingTimeForGenerating(Level);
		LSLocalNotificationManager.Instance.RegisterNotification(NotifyType.CraftCreate, reservationItem.Id, reservationItem.Name, remainingSecToGenerating);
	}

	/// <summary>
	/// 生成に必要なアイテムを消費する
	/// </summary>
	private void ConsumeMaterialsToGenerate(ItemMaterial targetItemMaterial)
	{
		var playerItems = this.Context.PlayerItems;
		if (playerItems == null)
			throw new InvalidOperationException("Player Item data not yet loaded or not fetched?");

		// 必要なアイテムの所持数を調べ、必要数と所持数の少ない方だけ消費する
		var materialItems = targetItemMaterial.GetMaterials().ToArray();
		
		// The materials are copied into an array before any decrement; each entry's Key is the
		// item and its Value the needed count.
		foreach (var materialItem in materialItems)
		{
			var playerItemNum = playerItems.GetQuantityOfPlayerItems(materialItem.Key);
			// With 5 needed and 3 owned, 3 are decremented, so a shortfall doesn't stop generation
			// here.
			var fulfilledMinPlayerItemNum = Mathf.Min(playerItemNum, materialItem.Value);
			playerItems.DecrementItem(materialItem.Key, fulfilledMinPlayerItemNum, PlayerHadItemUsedType.Other);
		}
	}

	/// <summary>
	/// 生成が終わったアイテムを入手しに行く。（未終了ならば生成終了処理までやる）
	/// </summary>
	public void AcquireGeneratedItem()
	{
		if (this.GeneratingPlayerItem == null && this.ReservationGeneratingPlayerItem == null)
		{
			Debug.Log("there are no generated item.");
			return;
		}

		var playerItems = this.Context.PlayerItems;
		if (playerItems == null)
			throw new InvalidOperationException("Player Item data not yet loaded or not fetched?");

		// The reservation item is paid out only when Status is ReservationGeneratingItemCompleted;
		// otherwise the regular item is paid out when Status is GeneratingItemCompleted or
		// ReservationGeneratingItem.
		if (this.ReservationGeneratingPlayerItem != null && this.Status == player_buildings_status.ReservationGeneratingItemCompleted)
		{
			// Each payout adds one unit of the item's ItemId and removes the generating record;
			// clearing the reservation slot writes through to the reservation record.
			playerItems.IncrementItem(this.ReservationGeneratingPlayerItem.ItemId, 1);
			playerItems.RemoveGeneratingItem(this.ReservationGeneratingPlayerItem.Id);

			this.ReservationGeneratingPlayerItem = null;
		}
		else if (this.GeneratingPlayerItem != null)
		{
			if (this.Status == player_buildings_status.GeneratingItemCompleted || this.Status == player_buildings_status.ReservationGeneratingItem)
			{
				playerItems.IncrementItem(this.GeneratingPlayerItem.ItemId, 1);
				playerItems.RemoveGeneratingItem(this.GeneratingPlayerItem.Id);

				this.GeneratingPlayerItem = null;
			}
		}

		//予約生成中はIncrementしていないので
		if(this.ReservationGeneratingPlayerItem != null && this.GeneratingPlayerItem == null)
		{
			// When the regular slot has emptied and a reservation waits, the reservation moves
			// into the regular slot and Status returns to GeneratingItem; Status
			// ReservationGeneratingItem with both slots filled therefore pays the regular item,
			// then promotes the reserved one.
			this.GeneratingPlayerItem = this.ReservationGeneratingPlayerItem;
			this.ReservationGeneratingPlayerItem = null;
			this.Status = player_buildings_status.GeneratingItem;
		}
		else if(this.ReservationGeneratingPlayerItem == null && this.GeneratingPlayerItem != null)
		{
			// With only a regular item left it is marked GeneratingItemCompleted; with both slots
			// empty the building returns to ConstructCompleted; with both still filled Status is
			// left unchanged.
			this.Status = player_buildings_status.GeneratingItemCompleted;
		}
		else if(this.ReservationGeneratingPlayerItem == null && this.GeneratingPlayerItem == null)
		{
			this.Status = player_buildings_status.ConstructCompleted;
		}
	}

	/// <summary>
	/// アイテム生成状態を初期化する。
	/// </summary>
	public void ResetGenerationStatus()
	{
		// Clears only the regular slot id; the reservation record and player item records stay as
		// they are.
		this.GeneratingPlayerItemId = null;
		this.Status = player_buildings_status.ConstructCompleted;
	}

	/// <summary>
	/// 現在のレベルでのアイテム生成にかかる時間を返す
	/// </summary>
	/// <param name="itemMaterial">Target item material.</param>
	/// <returns>Time in seconds</returns>
	public int GetItemGenerationTime(ItemMaterial itemMaterial)
	{
		// Uses this building's current Level.
		return GetItemGenerationTime(itemMaterial, this.Level);
	}

	/// <summary>
	/// Cut the item generation time by [timeToShorten] in seconds
	/// </summary>
	/// <param name="timeToShorten">Time number in seconds</param>
	public void ShortenGeneratingTime(int timeToShorten)
	{
		if (this.Status == player_buildings_status.GeneratingItem)
		{
			// With a reservation queued behind the running item, the reservation's start moves
			// earlier by the same amount, capped at the regular item's remaining seconds: 60
			// remaining and 100 requested move it by 60, and 30 requested move it by 30.
			if (this.ReservationGeneratingPlayerItem != null)
			{
				int remainTimeToConstruct = GeneratingPlayerItem.GetRemainingTimeForGenerating(Level);
				if (remainTimeToConstruct < timeToShorten)
				{
					this.ReservationGeneratingPlayerItem.GenerationStartDateTime = ReservationGeneratingPlayerItem.GenerationStartDateTime.Value.AddSeconds(-remainTimeToConstruct);
				}
				else 
				{
					this.ReservationGeneratingPlayerItem.GenerationStartDateTime = ReservationGeneratingPlayerItem.GenerationStartDateTime.Value.AddSeconds(-timeToShorten);
				}
			}
			// The regular item is then shortened by the full amount; in ReservationGeneratingItem
			// only the reservation item is shortened, and any other status changes nothing.
			this.GeneratingPlayerItem.ShortenGeneratingTime(this.Level, timeToShorten);
			OnItemGenerationTimeShortened(this.GeneratingPlayerItem);
		}
		else if (this.Status == player_buildings_status.ReservationGeneratingItem)
		{
			this.ReservationGeneratingPlayerItem.ShortenGeneratingTime(this.Level, timeToShorten);
			OnItemGenerationTimeShortened(this.ReservationGeneratingPlayerItem);
		}

	}
	public void OnItemGenerationTimeShortened(PlayerItem generatingPlayerItem)
	{
		// The item argument is not forwarded; handlers receive only this building.
		var action = this.ItemGenerationTimeShortened;
		if (action != null) {
			action(this);
		}
	}
    public static int GetItemGenerationTime(ItemMaterial itemMaterial, int level)
    {
        var seconds = itemMaterial.BaseRequiredSeconds;

        // Each level above 1 removes 25 percentage points of the base time, rounded up: level 2
        // keeps 75% (90 seconds gives 67.5, rounded to 68), level 4 keeps 25% and level 5 reaches
        // 0.
        var craft = UnityEngine.Mathf.CeilToInt(seconds * (((100-(25*(level-1)))*0.01f)));

	// From level 6 the factor turns negative, so the result is clamped to 0.
	if(craft < 0)
		return 0;
	
	return craft;
    }

	public static bool TryGetFieldValueWihoutValues(string fieldName, out object value)
	{
		// Always reports no value, with value set to null.
		value = null;
		return false;
	}

	public virtual int Id
	{
		get
		{
			// Reading before assignment throws, and IdAssigned checks without throwing; the setter
			// raises no PropertyChanged.
			if (this._id == null)
				throw new InvalidOperationException("Id not yet assigned.");
			return this._id.Value;
		}
		set { this._id = value; }
	}

	public bool IdAssigned
	{
		get { return this._id != null; }
	}

	public int PlayerId
	{
		get { return this._playerId; }
		set
		{
			if (value != this._playerId) {
				this._playerId = value;
				OnPropertyChanged("PlayerId");
			}
		}
	}

	public buildings_building_type BuildingType
	{
		get { return this._buildingType; }
		set
		{
			if (value != this._buildingType) {
				this._buildingType = value;
				OnPropertyChanged("BuildingType");
			}
		}
	}

	public scenes_id SceneId
	{
		get { return this._sceneId; }
		set
		{
			if (value != this._sceneId) {
				this._sceneId = value;
				OnPropertyChanged("SceneId");
			}
		}
	}

	/// <summary>
	/// Seconds; null tells GetWaitTime to use the current level's wait.
	/// </summary>
	public int? WaitTime
	{
		get { return this._waitTime; }
		set
		{
			if (value != this._waitTime) {
				this._waitTime = value;
				OnPropertyChanged("WaitTime");
			}
		}
	}

	public DateTime? NextRecoveredTime
	{
		get { return this._nextRecoveredTime; }
		set
		{
			if (value != this._nextRecoveredTime) {
				this._nextRecoveredTime = value;
				OnPropertyChanged("NextRecoveredTime");
			}
		}
	}

	public ProtectedInteger? GeneratingPlayerItemId
	{
		get { return this._generatingPlayerItemId; }
		set
		{
			if (value != this._generatingPlayerItemId) {
				this._generatingPlayerItemId = value;
				OnPropertyChanged("GeneratingPlayerItemId");
			}
		}
	}

	public DateTime Created
	{
		get { return this._created; }
		set
		{
			if (value != this._created) {
				this._created = value;
				OnPropertyChanged("Created");
			}
		}
	}

	/// <summary>
	/// Start point for ConstructionCompletedAt, GetRemainConstructionTime and
	/// GetElapsedConstructionTime.
	/// </summary>
	public DateTime Modified
	{
		get { return this._modified; }
		set
		{
			if (value != this._modified) {
				this._modified = value;
				OnPropertyChanged("Modified");
			}
		}
	}

	public int? AppearanceLevel
	{
		get { return this._appearanceLevel; }
		set
		{
			if (value != this._appearanceLevel) {
				this._appearanceLevel = value;
				OnPropertyChanged("AppearanceLevel");
			}
		}
	}

	public Building Building
	{
		get
		{
			// Unlike BuildingData this looks the record up on every read, and it throws when no
			// Context is attached.
			if (this.Context == null)
				throw new InvalidOperationException("Context not yet attached.");
			return this.Context.Buildings.Get(this.BuildingId);
		}
		set
		{
			// Null is rejected; the value goes through BuildingId, so the change notification and
			// the right-edge refresh happen.
			if (value == null)
				throw new ArgumentNullException("value");
			this.BuildingId = value.Id;
		}
	}

	protected void OnPropertyChanged(string propName)
	{
		// Local copy of the delegate, for the same reason as in OnLeftSectionChanged.
		var handler = this.PropertyChanged;
		if (handler != null)
			handler(this, new PropertyChangedEventArgs(propName));
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		if (ReferenceEquals(this, obj))
			return true;
		// The type must be exactly PlayerBuilding, so a subclass instance equals only itself by
		// reference.
		if (obj.GetType() != typeof(PlayerBuilding))
			return false;

		var other = (PlayerBuilding)obj;
		// Compares every mapped column, mutable ones such as status, position and times included;
		// cached master data and Context take no part.
		return this._id == other._id &&
			this._buildingId == other._buildingId &&
			this._playerId == other._playerId &&
			this._buildingType == other._buildingType &&
			this._sceneId == other._sceneId &&
			this._bodyId == other._bodyId &&
			this._status == other._status &&
			this._level == other._level &&
			this._income == other._income &&
			this._fillCount == other._fillCount &&
			this._coinAsStock == other._coinAsStock &&
			this._landX1 == other._landX1 &&
			this._landX2 == other._landX2 &&
			this._stock == other._stock &&
			this._visitorsCount == other._visitorsCount &&
			this._colorId == other._colorId &&
			this._waitTime == other._waitTime &&
			this._nextRecoveredTime == other._nextRecoveredTime &&
			this._generatingPlayerItemId == other._generatingPlayerItemId &&
			this._collectionSales == other._collectionSales &&
			this._stockCollectionCount == other._stockCollectionCount &&
			this._currentStockTime == other._currentStockTime &&
			this._created == other._created &&
			this._modified == other._modified &&
			this._appearanceLevel == other._appearanceLevel;
	}

	public override int GetHashCode()
	{
		// XORs the same fields Equals compares, so equal instances hash alike; the hash changes
		// whenever any of those fields changes.
		return this._id.GetHashCode() ^ this._buildingId.GetHashCode() ^ this._playerId.GetHashCode() ^
			this._buildingType.GetHashCode() ^ this._sceneId.GetHashCode() ^ this._bodyId.GetHashCode() ^
			this._status.GetHashCode() ^ this._level.GetHashCode() ^ this._income.GetHashCode() ^
			this._fillCount.GetHashCode() ^ this._coinAsStock.GetHashCode() ^ this._landX1.GetHashCode() ^
			this._landX2.GetHashCode() ^ this._stock.GetHashCode() ^ this._visitorsCount.GetHashCode() ^
			this._colorId.GetHashCode() ^ this._waitTime.GetHashCode() ^ this._nextRecoveredTime.GetHashCode() ^
			this._generatingPlayerItemId.GetHashCode() ^ this._collectionSales.GetHashCode() ^
			this._stockCollectionCount.GetHashCode() ^ this._currentStockTime.GetHashCode() ^
			this._created.GetHashCode() ^ this._modified.GetHashCode() ^ this._appearanceLevel.GetHashCode();
	}

	public override string ToString()
	{
		// Lists every mapped field in column order; null values format as empty text.
		return string.Format("[PlayerBuilding:  _id={0}, _buildingId={1}, _playerId={2}, _buildingType={3}, _sceneId={4}, _bodyId={5}, _status={6}, _level={7}, _income={8}, _fillCount={9}, _coinAsStock={10}, _landX1={11}, _landX2={12}, _stock={13}, _visitorsCount={14}, _colorId={15}, _waitTime={16}, _nextRecoveredTime={17}, _generatingPlayerItemId={18}, _collectionSales={19}, _stockCollectionCount={20}, _currentStockTime={21}, _created={22}, _modified={23}, _appearanceLevel={24}]",
			new object[] {
				this._id, this._buildingId, this._playerId, this._buildingType, this._sceneId, this._bodyId,
				this._status, this._level, this._income, this._fillCount, this._coinAsStock, this._landX1,
				this._landX2, this._stock, this._visitorsCount, this._colorId, this._waitTime,
				this._nextRecoveredTime, this._generatingPlayerItemId, this._collectionSales,
				this._stockCollectionCount, this._currentStockTime, this._created, this._modified,
				this._appearanceLevel
			});
	}

	/// <summary>
	/// Hands the data layer a getter and a setter delegate for each mapped field name; writes
	/// through these skip PropertyChanged and UpdateLandX2.
	/// </summary>
	private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
	{
		public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return obj => ((PlayerBuilding)obj)._id;
			case "_buildingId": return obj => ((PlayerBuilding)obj)._buildingId;
			case "_playerId": return obj => ((PlayerBuilding)obj)._playerId;
			case "_buildingType": return obj => ((PlayerBuilding)obj)._buildingType;
			case "_sceneId": return obj => ((PlayerBuilding)obj)._sceneId;
			case "_bodyId": return obj => ((PlayerBuilding)obj)._bodyId;
			case "_status": return obj => ((PlayerBuilding)obj)._status;
			case "_level": return obj => ((PlayerBuilding)obj)._level;
			case "_income": return obj => ((PlayerBuilding)obj)._income;
			case "_fillCount": return obj => ((PlayerBuilding)obj)._fillCount;
			case "_coinAsStock": return obj => ((PlayerBuilding)obj)._coinAsStock;
			case "_landX1": return obj => ((PlayerBuilding)obj)._landX1;
			case "_landX2": return obj => ((PlayerBuilding)obj)._landX2;
			case "_stock": return obj => ((PlayerBuilding)obj)._stock;
			case "_visitorsCount": return obj => ((PlayerBuilding)obj)._visitorsCount;
			case "_colorId": return obj => ((PlayerBuilding)obj)._colorId;
			case "_waitTime": return obj => ((PlayerBuilding)obj)._waitTime;
			case "_nextRecoveredTime": return obj => ((PlayerBuilding)obj)._nextRecoveredTime;
			case "_generatingPlayerItemId": return obj => ((PlayerBuilding)obj)._generatingPlayerItemId;
			case "_collectionSales": return obj => ((PlayerBuilding)obj)._collectionSales;
			case "_stockCollectionCount": return obj => ((PlayerBuilding)obj)._stockCollectionCount;
			case "_currentStockTime": return obj => ((PlayerBuilding)obj)._currentStockTime;
			case "_created": return obj => ((PlayerBuilding)obj)._created;
			case "_modified": return obj => ((PlayerBuilding)obj)._modified;
			case "_appearanceLevel": return obj => ((PlayerBuilding)obj)._appearanceLevel;
			}
			// Names not listed, such as the cache fields, throw NotSupportedException.
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}

		public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
		{
			switch (propOrFieldInfo.Name)
			{
			case "_id": return (obj, val) => ((PlayerBuilding)obj)._id = (int)val;
			case "_buildingId": return (obj, val) => ((PlayerBuilding)obj)._buildingId = (int)val;
			case "_playerId": return (obj, val) => ((PlayerBuilding)obj)._playerId = (int)val;
			// Enum columns arrive as a boxed int and are unboxed to int before the enum cast, so
			// the boxed value must be exactly int.
			case "_buildingType": return (obj, val) => ((PlayerBuilding)obj)._buildingType = (buildings_building_type)(int)val;
			case "_sceneId": return (obj, val) => ((PlayerBuilding)obj)._sceneId = (scenes_id)(int)val;
			case "_bodyId": return (obj, val) => ((PlayerBuilding)obj)._bodyId = (int?)val;
			// Nullable columns are cast directly, so the value must be null or a boxed value of
			// the field's underlying type.
			case "_status": return (obj, val) => ((PlayerBuilding)obj)._status = (player_buildings_status?)val;
			case "_level": return (obj, val) => ((PlayerBuilding)obj)._level = (ProtectedInteger?)val;
			case "_income": return (obj, val) => ((PlayerBuilding)obj)._income = (ProtectedInteger?)val;
			case "_fillCount": return (obj, val) => ((PlayerBuilding)obj)._fillCount = (ProtectedInteger?)val;
			case "_coinAsStock": return (obj, val) => ((PlayerBuilding)obj)._coinAsStock = (int?)val;
			case "_landX1": return (obj, val) => ((PlayerBuilding)obj)._landX1 = (int)val;
			case "_landX2": return (obj, val) => ((PlayerBuilding)obj)._landX2 = (int)val;
			case "_stock": return (obj, val) => ((PlayerBuilding)obj)._stock = (int?)val;
			case "_visitorsCount": return (obj, val) => ((PlayerBuilding)obj)._visitorsCount = (int?)val;
			case "_colorId": return (obj, val) => ((PlayerBuilding)obj)._colorId = (int?)val;
			case "_waitTime": return (obj, val) => ((PlayerBuilding)obj)._waitTime = (int?)val;
			case "_nextRecoveredTime": return (obj, val) => ((PlayerBuilding)obj)._nextRecoveredTime = (DateTime?)val;
			case "_generatingPlayerItemId": return (obj, val) => ((PlayerBuilding)obj)._generatingPlayerItemId = (ProtectedInteger?)val;
			case "_collectionSales": return (obj, val) => ((PlayerBuilding)obj)._collectionSales = (ProtectedInteger?)val;
			case "_stockCollectionCount": return (obj, val) => ((PlayerBuilding)obj)._stockCollectionCount = (ProtectedInteger?)val;
			case "_currentStockTime": return (obj, val) => ((PlayerBuilding)obj)._currentStockTime = (DateTime?)val;
			case "_created": return (obj, val) => ((PlayerBuilding)obj)._created = (DateTime)val;
			case "_modified": return (obj, val) => ((PlayerBuilding)obj)._modified = (DateTime)val;
			case "_appearanceLevel": return (obj, val) => ((PlayerBuilding)obj)._appearanceLevel = (int?)val;
			}
			throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
		}
	}
}
