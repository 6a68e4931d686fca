/*
 * Maps one row of the buildings table to a game entity and answers gameplay questions about it:
 * which lane and scene it belongs to, whether the player holds enough items, coins or marbles for
 * a level, and whether it may be shown right now. Related rows such as level data, required items,
 * sprite, ride and display conditions are looked up through Context, so Context must be attached
 * before most members are used; level data and the display condition group are cached after their
 * first lookup. The nested MappedFieldAccessorProvider gives the storage layer name-keyed getters
 * and setters for the column fields. The nested RequiredAssetBundlesCalculator collects buildings
 * per scenario (shop menu, my street, friend street), and its Calculate step gathers the asset
 * bundles each one needs, grouped per building or flattened into one set without duplicate ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using TallaZa.CodeGenerator;
using System.Linq;


/// <summary>
/// The accessor provider named here is the nested class near the end of this type, and it must have
/// a case for every [Column] field by its exact field name.
/// </summary>
[Table("buildings", OptIn = true,
    CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true,
    CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false,
    CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false,
    MappedFieldAccessorProviderType = typeof(Building.MappedFieldAccessorProvider))]
public class Building : IEntity, IIdAssignableEntity, IHasLanguageMask, IHasContext<GameContext>
{
    

    
    /// <summary>
    /// Filled once by LevelDataList from Context and never refreshed, so level rows added to the
    /// context afterwards are not seen through this instance.
    /// </summary>
    private List<LevelBuilding> _levelDataList;
    
    

    /// <summary>
    /// Cached by DisplayConditionGroupData; it stays null when no group id is set or the lookup
    /// found nothing, and in that case the lookup runs again on the next access.
    /// </summary>
    private DisplayConditionGroup _displayConditionGroup = null;
    
    
    
    

    /// <summary>
    /// Building ids whose deco sprite is taken from the scene's floor sprite instead of the
    /// building's own atlas; LoadDecoSpriteTo checks membership with Array.IndexOf.
    /// </summary>
    private static readonly buildings_id[] DEFAULT_FLOOR_IDS = { buildings_id.DefaultLoftFloor };
    
    public BuildingLaneType LaneType
    {
        get
        {
            // Checks run in the order road, wallpaper, pin, and each of them requires BuildingType
            // Deco, so every non-deco building, and any deco building with another DecoType, falls
            // through to Building.
            if (IsDecoRoad()) return BuildingLaneType.Road;
            else if (IsWallpaper()) return BuildingLaneType.Wallpaper;
            else if (IsPin()) return BuildingLaneType.Pin;
            return BuildingLaneType.Building;
        }
    }
    
    public List<LevelBuilding> LevelDataList
    {
        get
        {
            // Loaded on first access only; every later read, including each GetLevelData call,
            // reuses this list.
            if (_levelDataList == null)
            {
                _levelDataList = Context.LevelBuildings.FindAllByBuildingId(Id).ToList();
            }

            return _levelDataList;
        }
    }
    
    public EntityLookupResult<RequiredItemsToBuild> RequiredItemDataList
    {
        get
        {
            // Runs a new lookup on every access; unlike LevelDataList this result is not cached.
            return Context.RequiredItemsToBuilds.FindAllByBuildingId(Id);
        }
    }
    
    public bool ShouldBeSoldByCoin
    {
        // Coin sale is the default: a marble price of 0 or below gives true, and any positive
        // price gives false, e.g. 0 gives true and 150 gives false.
        get { return SellingMarblePrice > 0 ? false : true; }
    }
    
    public bool IsThemeHouse
    {
        get
        {
            // A null column value counts as not a theme house.
            return ThemeBuilding.HasValue && ThemeBuilding.Value;
        }
    }
    
    public IEnumerable<ShopAccessory> Accessories
    {
        get
        {
            // Scans every shop accessory on each enumeration and compares ids, skipping
            // accessories that have no building.
            return Context.ShopAccessories.Where(a => a.Building != null && a.Building.Id == Id);
        }
    }
    
    [ProtectFromCodeGenerator()]
    public LSLanguageMask LanguageMask
    {
        // Each read wraps the raw long column in a new LSLanguageMask; the setter stores only the
        // mask's BitMask back into _languageMask.
        get { return new LSLanguageMask(_languageMask); }
        set { _languageMask = value.BitMask; }
    }
    
    public bool IsRidable
    {
        // Rideモデルとして、アセットが登録されているかどうか
        get { return (BuildingRide != null); }
    }
    
    public Mission ReleaseMission
    {
        get
        {
            // The mission is resolved by id on every read; the setter stores only the id, and
            // assigning null clears it.
            return ReleaseMissionId.HasValue ? Context.Missions.Get(ReleaseMissionId.Value) : null;
        }
        set
        {
            ReleaseMissionId = (value == null) ? (int?)null : value.Id;
        }
    }
    
    public scenes_id DisplayScene
    {
        get
        {
            // BuildingClass must have a value here, because reading Value from a null nullable
            // throws. Classes without their own case fall to the default and map to the Loft
            // scene.
            switch (BuildingClass.Value)
            {
                case buildings_building_class.Forest: return scenes_id.Forest;
                case buildings_building_class.Craft: return scenes_id.Craft;
                case buildings_building_class.sweets: return scenes_id.Sweets;
                default: return scenes_id.Loft;
            }
        }
    }
    
    [ProtectFromCodeGenerator()]
    public bool CollectorItem
    {
        get
        {
            // A null column reads as false; the setter always stores a non-null value.
            return _collectorItem.HasValue && _collectorItem.Value;
        }
        set
        {
            _collectorItem = value;
        }
    }
    
    public DisplayConditionGroup DisplayConditionGroupData
    {
        get
        {
            // Fetches only when an id exists and nothing is cached yet, so changing
            // DisplayConditionGroupId later does not replace a group that was already cached.
            if (DisplayConditionGroupId.HasValue && _displayConditionGroup == null)
            {
                _displayConditionGroup = Context.DisplayConditionGroups.Get(DisplayConditionGroupId.Value);
            }
            return _displayConditionGroup;
        }
    }
    
    /// <summary>
    /// Linear search over the cached level rows that returns the first row with a matching level,
    /// or null when none matches; with rows for levels 1 to 3, asking for level 4 gives null.
    /// Several members below rely on this null to skip work.
    /// </summary>
    public LevelBuilding GetLevelData(int level)
    {
        var datalist = this.LevelDataList;
        for (int i = 0; i < datalist.Count; i++)
        {
            if (datalist[i].Level == level)
            {
                return datalist[i];
            }
        }

        return null;
    }
    
    public IEnumerable<RequiredItemsToBuild> GetRequiredItemListFromLevel(int level)
    {
        // Deferred filter over the required-item rows; the level comparison runs when the result
        // is enumerated, not when this method returns.
        return this.RequiredItemDataList.Where(l => l.Level == level);
    }
    
    public bool IsDecoRoad()
    {
        // The && short-circuits, so DecoType.Value is only read for deco buildings; a deco
        // building whose DecoType is null makes this throw. IsWallpaper and IsPin below follow the
        // same rule.
        return (BuildingType == buildings_building_type.Deco && DecoType.Value == buildings_deco_type.Road);
    }
    
    public bool IsWallpaper()
    {
        return (BuildingType == buildings_building_type.Deco && DecoType.Value == buildings_deco_type.Wallpaper);
    }

    public bool IsPin()
    {
        return (BuildingType == buildings_building_type.Deco && DecoType.Value == buildings_deco_type.Pin);
    }
    
    public bool IsDisplay(bool isAddMission)
    {
        // With no condition group the building is always shown; otherwise the group's shop check
        // decides, with isAddMission passed through unchanged.
        if (DisplayConditionGroupData != null && !DisplayConditionGroupData.IsDisplayForShop(isAddMission))
        {
            return false;
        }
            
        return true;
    }
    
    public bool AreItemMaterialsEnough(StreetContext street, int level)
    {
        int shortItemId, shortAmount;
        // Discards the shortage details that the overload below reports.
        return AreItemMaterialsEnough(street, level, out shortItemId, out shortAmount);
    }
    
    /// <summary>
    /// Walks the required-item rows for the requested level in list order and stops at the first
    /// shortage, so only that first missing item is reported even when several are short. Rows with
    /// ItemId 0 are skipped. Example: 5 of item 12 required and 3 held gives shortItemId 12,
    /// shortAmount 2 and false.
    /// </summary>
    public bool AreItemMaterialsEnough(StreetContext street, int level, out int shortItemId, out int shortAmount)
    {
        var playerItemSet = street.PlayerItems;
        var requiredItemDataList = this.RequiredItemDataList;
        for (int i = 0; i < requiredItemDataList.Count; i++)
        {
            var requiredItemData = requiredItemDataList[i];
            if (requiredItemData.Level != level) continue;
            if (requiredItemData.ItemId == 0) continue;
            int holdingAmount = playerItemSet.GetQuantityOfPlayerItems(requiredItemData.ItemId);
            if (holdingAmount < requiredItemData.Quantity)
            {
                shortItemId = requiredItemData.ItemId;
                shortAmount = requiredItemData.Quantity - holdingAmount;
                return false;
            }
        }
        
        // Both outs are 0 on success, which includes a level that has no required-item rows at
        // all.
        shortItemId = 0;
        shortAmount = 0;
        return true;
    }
    
    public bool AreCoinMaterialsEnough(int level)
    {
        int shortAmount;
        return AreCoinMaterialsEnough(level, out shortAmount);
    }
    
    public bool AreCoinMaterialsEnough(int level, out int shortAmount)
    {
        var playerData = Context.Player;
        var levelData = GetLevelData(level);
        // Relies on GetLevelData finding a row for the level. Example: RequiredCoin 500 with 320
        // coins held gives shortAmount 180 and false, while exactly 500 coins is enough.
        if (playerData.Coin < levelData.RequiredCoin)
        {
            shortAmount = levelData.RequiredCoin - playerData.Coin;
            return false;
        }
        else
        {
            shortAmount = 0;
            return true;
        }
    }
    
    public bool AreMarbleMaterialsEnough(int level)
    {
        int shortAmount;
        return AreMarbleMaterialsEnough(level, out shortAmount);
    }
    
    public bool AreMarbleMaterialsEnough(int level, out int shortAmount)
    {
        var playerData = Context.Player;
        var levelData = GetLevelData(level);
        if (playerData.Marble < levelData.RequiredMarble)
        {
            // Marble is cast to int for the difference; RequiredMarble 30 with 12 held gives
            // shortAmount 18.
            shortAmount = levelData.RequiredMarble - (int)playerData.Marble;
            return false;
        }
        else
        {
            shortAmount = 0;
            return true;
        }
    }

    /// <summary>
    /// 建物シナリオ(Shopメニュー中)で必要となるアセットバンドルデータのリストを返す。
    /// </summary>
    /// <returns>依存アセットリストを返す</returns>
    public IEnumerable<AssetBundleData> GetRequiredAssetBundlesForShopMenu()
    {
        // Combos are excluded and only a shop-menu target is added, so Calculate visits only the
        // static sprite step, and the result is the menu sprite's bundle or empty when the
        // building has no sprite.
        var calc = new RequiredAssetBundlesCalculator(this.Context, containsComboDependencies: false);
        calc.AddTargetForShopMenu(this);
        return calc.CalculateFlatten();
    }

    /// <summary>
    /// 建物シナリオ(マイストリート/フレンドストリート)で必要となるアセットバンドルデータのリストを返す。
    /// (コンボを含めて計算するので計算量かかります)
    /// </summary>
    /// <returns>依存アセットリストを返す</returns>
    public static IEnumerable<AssetBundleData> GetRequiredAssetBundlesForStreet(
            GameContext context, IEnumerable<Building> buildings, int level)
    {
        var calc = new RequiredAssetBundlesCalculator(context);
        
        // Each building is registered for both streets at the same level; the my-street
        // registration adds vehicle station, pet, sprite and auto-collector bundles on top of what
        // both streets share.
        foreach (var building in buildings)
        {
            calc.AddTargetForMyStreet(building, level);
            calc.AddTargetForFriendStreet(building, level);
        }
        
        return calc.CalculateFlatten();
    }
    
    /// <summary>
    /// 建物シナリオ（マイストリート中）で必要となるアセットバンドルデータのリストを返す。
    /// (コンボを含めて計算するので計算量かかります)
    /// </summary>
    /// <returns>依存アセットリストを返す</returns>
    /// <params param="level">レベル</params>
    public IEnumerable<AssetBundleData> GetRequiredAssetBundlesForMyStreet(int level)
    {   
        // Combo dependencies use the calculator's default of true, which makes this the heavier of
        // the two my-street overloads.
        var calc = new RequiredAssetBundlesCalculator(this.Context);
        calc.AddTargetForMyStreet(this, level);
        return calc.CalculateFlatten();   
    }
    
    /// <summary>
    /// 建物シナリオ（マイストリート中）で必要となるアセットバンドルデータのリストを返す。
    /// (コンボを含む・含まないで計算を分ける)
    /// </summary>
    /// <returns>依存アセットリストを返す</returns>
    /// <params param="containsComboDependencies">コンボを含むかどうか</params>
    /// <params param="level">レベル</params>
    public IEnumerable<AssetBundleData> GetRequiredAssetBundlesForMyStreet(bool containsComboDependencies, int level)
    {
        // Same as the overload above, except that the caller decides whether combo bundles are
        // searched.
        var calc = new RequiredAssetBundlesCalculator(this.Context, containsComboDependencies);
        calc.AddTargetForMyStreet(this, level);
        return calc.CalculateFlatten();
    }
    
    /// <summary>
    /// 建物シナリオで必要となるオーディオクリップデータのリストを返す。
    /// </summary>
    /// <returns>依存アセットリストを返す</returns>
    public IEnumerable<AudioClipData> GetRequiredAudioClips()
    {
        // Iterator method, so nothing runs until the result is enumerated; a building without a
        // vehicle station yields an empty sequence.
        var vehicleStation = Context.VehicleStationData.FindByBuildingId(this.Id);
        if (vehicleStation != null)
        {
            foreach (var ab in vehicleStation.GetRequiredAudioClips())
            {
                yield return ab;
            }
        }
    }
    
    
    /// <summary>
    /// 建物が利用できる色のリストを返す
    /// </summary>
    public IEnumerable<CharacterColor> GetAvailableColors()
    {
        // Deferred query over every building-color row, evaluated again on each enumeration.
        return Context.BuildingColors
            .Where(x => x.BuildingId == this.Id)
            .Select(x => x.CharacterColor);
    }
    
    
    /// <summary>
    /// 建物で利用するアニメーションのアセットバンドルをロードして返す
    /// </summary>
    /// <returns>ロードしたアセットバンドル</returns>
    /// <param name="level">アニメーションで適用したい建物のレベル</param>
    public LSSmartAssetBundleRef LoadAnimationAssetBundle(int level)
    {
        // Missing level data and a level without an animation bundle both give null, so callers
        // must check the result before use.
        LevelBuilding levelData = GetLevelData(level);
        if (levelData == null)
        {
            return null;
        }


        AssetBundleData assetBundleData = levelData.AssetBundleData;
        
        if (assetBundleData == null)
        {
            return null;
        }
        
        // Loads by bundle name through the shared manager; the returned smart reference is what
        // counts the bundle as in use until it is released.
        return SE9Singleton<LSAssetBundleManager>.Instance
            .LoadSmartRef(assetBundleData.Name);
    }

    /// <summary>
    /// 建物で利用するアニメーションのアセットバンドルをアンロードする
    /// </summary>
    /// <param name="level">アニメーションで適用したい建物のレベル</param>
    public void UnloadAnimationAssetBundleIfNoReferences(int level)
    {
        // Uses the same lookups as LoadAnimationAssetBundle, so the same level resolves to the
        // same bundle; it does nothing when either lookup is empty.
        LevelBuilding levelData = GetLevelData(level);
        if (levelData == null)
        {
            return;
        }
        
        AssetBundleData assetBundleData = levelData.AssetBundleData;
        if (assetBundleData == null)
        {
            return;
        }
        
        // The bundle is unloaded only when no smart reference still holds it.
        assetBundleData.UnloadIfNoReferencesWithSmartRef();
    }
    
    /// <summary>
    /// ショップメニューの画像をロードする。
    /// </summary>
    /// <param name="uiSprite"></param>
    public void LoadShopMenuImageSpriteTo(UISprite uiSprite)
    {
        // Sprite is null when MenuImageSpriteId is unset, so this call expects the building to
        // have a menu sprite.
        this.Sprite.LoadWithSmartRefTo(uiSprite);
    }


    /// <summary>
    /// デコレーションのスプライトをロードして設定する
    /// </summary>
    /// <param name="uiSprite"></param>
    public void LoadDecoSpriteTo(UISprite uiSprite, SceneCompositionData sceneConfig)
    {
        // Pins are rejected here together with every non-deco building; only road and wallpaper
        // decorations get a sprite.
        if (!this.IsDecoRoad() && !this.IsWallpaper())
        {
            Debug.LogWarning("specified building is not deco road.");
            return;
        }
        
        // The id is cast to the enum so it can be found in DEFAULT_FLOOR_IDS; matching buildings
        // take the scene's floor sprite and load no bundle here.
        if (System.Array.IndexOf(DEFAULT_FLOOR_IDS, (buildings_id)this.Id) >= 0)
        {
            uiSprite.SetSpriteImage(sceneConfig.FloorSprite, false);
        }
        else
        {
            // A missing sprite or atlas only logs a warning and leaves uiSprite unchanged.
            if (this.Sprite == null || this.Sprite.Atlas == null)
            {
                Debug.LogWarning("sprite loading failed: " + this.Name);
            }
            else
            {
                // The atlas comes from DecoSpriteManager for this building and its sprite's atlas,
                // rather than being assigned from Sprite.Atlas directly.
                UIAtlas atlas = SE9Singleton<DecoSpriteManager>.Instance
                    .GetDecoAtlas(this, this.Sprite.Atlas);
                
                uiSprite.atlas = atlas;
                uiSprite.spriteName = this.Sprite.Name;
                
                // The bundle is loaded after the atlas and sprite name are assigned; the callback
                // registered below decides how long this reference counts as used.
                LSSmartAssetBundleRef assetBundleRef
                    = this.Sprite.AssetBundlesDataItem.LoadSmartRef();
                
                // スプライトを使わなくなったらアトラスのスマート
                // アセットバンドルの参照を解放する。
                assetBundleRef.AddCustomReference(() => {
                    // Reports the reference as still in use only while atlas and uiSprite are
                    // non-null and uiSprite still shows this exact atlas; once the sprite is given
                    // another atlas it returns false, so the bundle can be released.
                    if(atlas != null && uiSprite != null
                       && uiSprite.atlas == atlas)
                    {
                        return true;
                    }
                    return false;
                });
            }
        }
    }
    
    /// <summary>
    /// 建物の依存するアセットバンドルをメモリから解放します。
    /// </summary>
    public void UnloadShopMenuAssetBundleIfNoReferences()
    {
        // Buildings without a menu sprite have nothing to release.
        if (this.Sprite == null)
        {
            return;
        }
        
        this.Sprite.UnloadIfNoReferencesWithSmartRef();
    }
    
    public void UnloadDecoAssetBundleIfNoReferences()
    {
        // Deco sprites come from the same Sprite entity as the shop menu image, so releasing that
        // bundle covers both uses.
        this.UnloadShopMenuAssetBundleIfNoReferences();
    }

    //他のエンティティと形式を合わせるメソッド追加
    public IEnumerable<RequiredItemsToBuild> GetRequiredItemsToBuild(int targetLevel = 1)
    {
        // Defaults to level 1 when the caller gives no level, matching the signature other
        // entities use.
        return this.GetRequiredItemListFromLevel(targetLevel);
    }

    public scenes_id GetTargetSceneOfGate()
    {
        // Only the six door ids map to a scene, and the three loft doors all lead to Loft; every
        // other building gives None.
        switch((buildings_id)this.Id)
        {
            case buildings_id.ForestDoor: return scenes_id.Forest;
            case buildings_id.CraftDoor: return scenes_id.Craft;
            case buildings_id.SweetsDoor: return scenes_id.Sweets;
            case buildings_id.LoftDoorInForest: return scenes_id.Loft;
            case buildings_id.LoftDoorInCraft: return scenes_id.Loft;
            case buildings_id.LoftDoorInSweets: return scenes_id.Loft;
        }
        return scenes_id.None;
    }

    public IEnumerable<BuildingBodyClothSetData> GetAvailableThemeBodyClothSetData(Cloth.SelectionSituation situation)
    {
        // Deferred: the cloth availability check runs per row with the given situation when the
        // result is enumerated.
        return this.Context.BuildingBodyClothSetData.FindAllByBuildingId(this.Id)
            .Where(x => x.Cloth.IsAvailableWith(situation));
    }
    
    /// <summary>
    /// 工房が作成可能なアイテムをリストにして返す
    /// </summary>
    /// <param name="lang">現在の言語設定</param>
    /// <returns></returns>
    public IEnumerable<ItemMaterial> GetCraftableItems(LSUserLanguage lang)
    {
        // A building that is not a workshop logs an error and returns an empty sequence instead of
        // throwing.
        if (this.BuildingType != buildings_building_type.Craft)
        {
            Debug.LogError("this is not workshop.");
            return Enumerable.Empty<ItemMaterial>();
        }

        // 2つ目の工房は、1つ目が建築されていればボタンが消えるので代替工房IDを探す
        buildings_id altId = buildings_id.None;

        // A second workshop hands the query to its first workshop, whose id has no case in this
        // switch, so the recursion stops after one step; LoftWorkShop2, for example, returns
        // LoftWorkShop's items.
        switch((buildings_id)this.Id)
        {
            case buildings_id.LoftWorkShop2: altId = buildings_id.LoftWorkShop; break;
            case buildings_id.CraftWorkShop2: altId = buildings_id.CraftWorkShop; break;
            case buildings_id.ForestWorkShop2: altId = buildings_id.ForestWorkShop; break;
            case buildings_id.SweetsWorkShop2: altId = buildings_id.SweetsWorkShop; break;
        }

        if (altId != buildings_id.None)
        {
            var altBuilding = this.Context.Buildings.Get(altId);
            if (altBuilding == null)
            {
                // When the first workshop cannot be found, execution falls through and lists the
                // items whose CraftBuildingId is this second workshop's own id.
                Debug.LogWarning("alternative building is null.");
            }
            else 
            {
                return altBuilding.GetCraftableItems(lang);
            }
        }

        // Keeps items of the given language that are crafted at this building and are either
        // displayed, or not displayed but flagged inactive.
        return Context.ItemMaterials.OfLanguage(lang)
                                    .Where(x => x.CraftBuildingId == Id && (x.IsDisplay() || (!x.IsDisplay() && x.IsInactive)));
    }


    /// <summary>
    /// 現在日時の建物の表示期限内かどうか
    /// </summary>
    public bool IsWithinDisplayPeriod()
    {
        // Uses LSDateTime.LocalNow as the moment to test.
        return IsWithinDisplayPeriod(LSDateTime.LocalNow);
    }

    /// <summary>
    /// 指定日時内の建物表示期限かどうか
    /// </summary>
    /// <returns><c>true</c> if this instance is within display period the specified now; otherwise, <c>false</c>.</returns>
    public bool IsWithinDisplayPeriod(DateTime now)
    {
        // Both bounds are optional and checked separately, and a missing bound never excludes.
        // Example with from 10:00 and to 18:00: 09:59 gives false, 10:00 and 18:00 both give true,
        // and 18:01 gives false.
        var value = this.DisplayFromDatetime;
        
        if (value.HasValue)
        {
            //[display_from_datetime]の場合は、その日時を（含まない）以前の場合対象外
            if (now < this.DisplayFromDatetime.Value)
            {
                return false;
            }
        }
        {
            var value2 = this.DisplayToDatetime;
    
            if (value2.HasValue)
            {
                //[display_to_datetime]の場合は、その日時を（含む）以降の場合対象外
                if (this.DisplayToDatetime.Value < now)
                {
                    return false;
                }
            }
            
            return true;
        }
    }

    public bool IsDisplayable(StreetContext street, bool checkBuildingLimits = true)
    {
        return IsDisplayable(street, LSDateTime.LocalNow, checkBuildingLimits);
    }
    
    public bool IsDisplayable(StreetContext street, DateTime now, bool checkBuildingLimits = true)
    {
        // 言語による解禁チェック
        var player = this.Context.Player;
        
        // Checks run in the order language, release mission, building count, Display flag, display
        // period, and the first failure returns false. Without a player the language check is
        // skipped.
        if (player != null && !this.IsActiveWithLanguage(player.Language))
        {
            return false;
        }
        
        // ミッションによる解禁チェック
        var mission = this.ReleaseMission;
        
        var playerMissions = street.PlayerMissions;
        
        // A release mission blocks only when the mission exists, a player and the street's mission
        // list exist, the mission is not active for the player's language, and the player has not
        // completed it.
        if (mission != null && player != null && street.PlayerMissions != null &&
            !mission.IsActiveWithLanguage(player.Language) && !playerMissions.IsPlayerMissionsCompleteByMissionId(mission.Id, true))
        {
            return false;
        }

        // A MaxBuildings of 0 or less means no limit, so no count is taken. The count comes from
        // Context.Street and includes buildings in progress and staging but not those being
        // demolished. Example: MaxBuildings 3 with 3 counted gives false, while 2 counted passes.
        if (checkBuildingLimits && 0 < MaxBuildings)
        {
            // 個数解禁チェック
            int count = Context.Street.PlayerBuildings.CountByBuildingId(
                this.Id, progressCount: true, stagingAndProgressCount: true, demolishingCount: false
            );
            
            // 個数が上限に達しているので解禁しない
            if (MaxBuildings <= count)
            {
                return false;
            }
        }
        
        // 制作物解禁チェック
        if (!Display)
        {
            return false;
        }
        
        // The same now is passed through, so the whole check is made against a single moment.
        if (!IsWithinDisplayPeriod(now))
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// このエンティティのコンテキストです。通常設定する必要はありません。
    /// </summary>
    public TallaZa.Data.GameContext Context
    {
        get;
        set;
    }

    /// <summary>
    /// Nullable so that an unassigned id can be told apart from any real value; see Id and
    /// IdAssigned.
    /// </summary>
    [PrimaryKey]
    [Column("id")]
    protected int? _id;

    [Column("building_type")]
    protected buildings_building_type _buildingType;

    [Column("building_class")]
    protected buildings_building_class? _buildingClass;

    [Column("theme_building")]
    protected bool? _themeBuilding;

    [Column("sort_no")]
    protected int? _sortNo;

    [Column("deco_type")]
    protected buildings_deco_type? _decoType;

    [Column("name")]
    protected string _name;

    [Column("status")]
    protected int _status;

    [Column("release_level")]
    protected int _releaseLevel;

    [Column("release_mission_id")]
    protected int? _releaseMissionId;

    [Column("droppable")]
    protected int _droppable;

    [Column("max_buildings")]
    protected int _maxBuildings;

    [Column("max_level")]
    protected int? _maxLevel;

    [Column("max_stock")]
    protected int? _maxStock;

    [Column("width")]
    protected int _width;

    [Column("menu_image_sprite_id")]
    protected int? _menuImageSpriteId;

    [Column("collector_item")]
    protected bool? _collectorItem;

    [Column("summary")]
    protected string _summary;

    /// <summary>
    /// Stored as ProtectedInteger rather than int; ShouldBeSoldByCoin compares it against 0.
    /// </summary>
    [Column("selling_marble_price")]
    protected ProtectedInteger _sellingMarblePrice;

    [Column("display")]
    protected bool _display;

    [Column("display_from_datetime")]
    protected DateTime? _displayFromDatetime;

    [Column("display_to_datetime")]
    protected DateTime? _displayToDatetime;

    [Column("deleted")]
    protected int _deleted;

    [Column("created")]
    protected DateTime _created;

    [Column("modified")]
    protected DateTime _modified;

    [Column("pr_item")]
    protected bool _prItem;

    /// <summary>
    /// Raw bit mask behind the LanguageMask property.
    /// </summary>
    [Column("language_mask")]
    protected long _languageMask;

    [Column("display_condition_group_id")]
    protected int? _displayConditionGroupId;

    [Column("is_inactive")]
    protected bool _isInactive;

    /// <summary>
    /// このエンティティの主キーです。
    /// </summary>
    public virtual int Id
    {
        get
        {
            if (!_id.HasValue)
            {
                // Reading Id before one is assigned throws, and many lookups in this class read
                // Id, so check IdAssigned first for a row that may be new.
                throw new InvalidOperationException("Id not yet assigned.");
            }

            return _id.Value;
        }
        set
        {
            _id = value;
        }
    }

    /// <summary>
    /// このエンティティの主キーに、IDが割り当てられているかどうかを表す値を取得します。
    /// </summary>
    public bool IdAssigned
    {
        get { return _id.HasValue; }
    }

    public buildings_building_type BuildingType
    {
        get
        {
            return _buildingType;
        }
        set
        {
            _buildingType = value;
        }
    }

    public buildings_building_class? BuildingClass
    {
        get
        {
            return _buildingClass;
        }
        set
        {
            _buildingClass = value;
        }
    }

    public bool? ThemeBuilding
    {
        get
        {
            return _themeBuilding;
        }
        set
        {
            _themeBuilding = value;
        }
    }

    public int? SortNo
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

    public buildings_deco_type? DecoType
    {
        get
        {
            return _decoType;
        }
        set
        {
            _decoType = value;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    public int Status
    {
        get
        {
            return _status;
        }
        set
        {
            _status = value;
        }
    }

    public int ReleaseLevel
    {
        get
        {
            return _releaseLevel;
        }
        set
        {
            _releaseLevel = value;
        }
    }

    public int? ReleaseMissionId
    {
        get
        {
            return _releaseMissionId;
        }
        set
        {
            _releaseMissionId = value;
        }
    }

    public int Droppable
    {
        get
        {
            return _droppable;
        }
        set
        {
            _droppable = value;
        }
    }

    public int MaxBuildings
    {
        get
        {
            return _maxBuildings;
        }
        set
        {
            _maxBuildings = value;
        }
    }

    public int? MaxLevel
    {
        get
        {
            return _maxLevel;
        }
        set
        {
            _maxLevel = value;
        }
    }

    public int? MaxStock
    {
        get
        {
            return _maxStock;
        }
        set
        {
            _maxStock = value;
        }
    }

    public int Width
    {
        get
        {
            return _width;
        }
        set
        {
            _width = value;
        }
    }

    public int? MenuImageSpriteId
    {
        get
        {
            return _menuImageSpriteId;
        }
        set
        {
            _menuImageSpriteId = value;
        }
    }

    public string Summary
    {
        get
        {
            return _summary;
        }
        set
        {
            _summary = value;
        }
    }

    public ProtectedInteger SellingMarblePrice
    {
        get
        {
            return _sellingMarblePrice;
        }
        set
        {
            _sellingMarblePrice = value;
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

    public DateTime? DisplayFromDatetime
    {
        get
        {
            return _displayFromDatetime;
        }
        set
        {
            _displayFromDatetime = value;
        }
    }

    public DateTime? DisplayToDatetime
    {
        get
        {
            return _displayToDatetime;
        }
        set
        {
            _displayToDatetime = value;
        }
    }

    public int Deleted
    {
        get
        {
            return _deleted;
        }
        set
        {
            _deleted = value;
        }
    }

    public DateTime Created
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

    public DateTime Modified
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

    public bool PrItem
    {
        get
        {
            return _prItem;
        }
        set
        {
            _prItem = value;
        }
    }

    public int? DisplayConditionGroupId
    {
        get
        {
            return _displayConditionGroupId;
        }
        set
        {
            _displayConditionGroupId = value;
        }
    }

    public bool IsInactive
    {
        get
        {
            return _isInactive;
        }
        set
        {
            _isInactive = value;
        }
    }

    /// <summary>
    /// 関連するLoadWithSmartRefを実行してください
    /// </summary>
    public Sprite Sprite
    {
        get
        {
            // Throws without Context; returns null when no sprite id is set, and otherwise runs a
            // new Sprites lookup on every read.
            if (this.Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }

            return MenuImageSpriteId.HasValue ? this.Context.Sprites.Get(MenuImageSpriteId.Value) : null;
        }
        set
        {
            // Setting stores only the sprite's id; null clears it.
            MenuImageSpriteId = (value == null) ? (int?)null : value.Id;
        }
    }

    /// <summary>
    /// 関連するBuildingRide
    /// </summary>
    public BuildingRide BuildingRide
    {
        get
        {
            if (this.Context == null)
            {
                throw new InvalidOperationException("Context not yet attached.");
            }

            // Looked up by this building's Id on every read, so it also requires an assigned Id.
            return this.Context.BuildingRides.FindByBuildingId(this.Id);
        }
        set
        {
            // Assigning throws whenever a ride is already linked to this building; otherwise the
            // new ride's BuildingId is pointed at this building, so the link is stored on the ride
            // row.
            var entity = this.BuildingRide;
            if (entity != null)
            {
                throw new InvalidOperationException("cannot assign null to old BuildingRide.BuildingId.");
            }

            if (value != null)
            {
                value.BuildingId = this.Id;
            }
        }
    }

    /// <summary>
    /// このエンティティと指定したオブジェクトが等価かどうかを表す値を返します。
    /// </summary>
    /// <returns><c>true</c> このエンティティと<paramref name="obj"/>が等価の場合; それ以外の場合は <c>false</c></returns>
    /// <param name="obj">等価性をテストするオブジェクト</param>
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

        // Exact type match, so an instance of a derived type never compares equal to a Building.
        if (!obj.GetType().Equals(typeof(Building)))
        {
            return false;
        }

        var other = (Building)obj;

        // Compares every column field; Context and the cached level list and condition group are
        // ignored, so two instances loaded from the same row into different contexts compare
        // equal.
        return
            _id == other._id &&
            _buildingType == other._buildingType &&
            _buildingClass == other._buildingClass &&
            _themeBuilding == other._themeBuilding &&
            _sortNo == other._sortNo &&
            _decoType == other._decoType &&
            _name == other._name &&
            _status == other._status &&
            _releaseLevel == other._releaseLevel &&
            _releaseMissionId == other._releaseMissionId &&
            _droppable == other._droppable &&
            _maxBuildings == other._maxBuildings &&
            _maxLevel == other._maxLevel &&
            _maxStock == other._maxStock &&
            _width == other._width &&
            _menuImageSpriteId == other._menuImageSpriteId &&
            _collectorItem == other._collectorItem &&
            _summary == other._summary &&
            _sellingMarblePrice == other._sellingMarblePrice &&
            _display == other._display &&
            _displayFromDatetime == other._displayFromDatetime &&
            _displayToDatetime == other._displayToDatetime &&
            _deleted == other._deleted &&
            _created == other._created &&
            _modified == other._modified &&
            _prItem == other._prItem &&
            _languageMask == other._languageMask &&
            _displayConditionGroupId == other._displayConditionGroupId &&
            _isInactive == other._isInactive;
    }

    /// <summary>
    /// このエンティティのハッシュコードを返します。
    /// </summary>
    public override int GetHashCode()
    {
        // XOR of the same fields used by Equals, so equal instances always get equal hash codes;
        // null strings contribute 0.
        return
            _id.GetHashCode() ^
            _buildingType.GetHashCode() ^
            _buildingClass.GetHashCode() ^
            _themeBuilding.GetHashCode() ^
            _sortNo.GetHashCode() ^
            _decoType.GetHashCode() ^
            (_name == null ? 0 : _name.GetHashCode()) ^
            _status.GetHashCode() ^
            _releaseLevel.GetHashCode() ^
            _releaseMissionId.GetHashCode() ^
            _droppable.GetHashCode() ^
            _maxBuildings.GetHashCode() ^
            _maxLevel.GetHashCode() ^
            _maxStock.GetHashCode() ^
            _width.GetHashCode() ^
            _menuImageSpriteId.GetHashCode() ^
            _collectorItem.GetHashCode() ^
            (_summary == null ? 0 : _summary.GetHashCode()) ^
            _sellingMarblePrice.GetHashCode() ^
            _display.GetHashCode() ^
            _displayFromDatetime.GetHashCode() ^
            _displayToDatetime.GetHashCode() ^
            _deleted.GetHashCode() ^
            _created.GetHashCode() ^
            _modified.GetHashCode() ^
            _prItem.GetHashCode() ^
            _languageMask.GetHashCode() ^
            _displayConditionGroupId.GetHashCode() ^
            _isInactive.GetHashCode();
    }

    /// <summary>
    /// このエンティティの文字列表現を返します。
    /// </summary>
    /// <returns>このエンティティを表す文字列</returns>
    public override string ToString()
    {
        // Lists the column fields in declaration order with their raw values, using placeholder
        // indexes 0 to 28 in the same order as the arguments.
        return string.Format(
            "[Building: " +
            " _id={0}" +
            ", _buildingType={1}" +
            ", _buildingClass={2}" +
            ", _themeBuilding={3}" +
            ", _sortNo={4}" +
            ", _decoType={5}" +
            ", _name={6}" +
            ", _status={7}" +
            ", _releaseLevel={8}" +
            ", _releaseMissionId={9}" +
            ", _droppable={10}" +
            ", _maxBuildings={11}" +
            ", _maxLevel={12}" +
            ", _maxStock={13}" +
            ", _width={14}" +
            ", _menuImageSpriteId={15}" +
            ", _collectorItem={16}" +
            ", _summary={17}" +
            ", _sellingMarblePrice={18}" +
            ", _display={19}" +
            ", _displayFromDatetime={20}" +
            ", _displayToDatetime={21}" +
            ", _deleted={22}" +
            ", _created={23}" +
            ", _modified={24}" +
            ", _prItem={25}" +
            ", _languageMask={26}" +
            ", _displayConditionGroupId={27}" +
            ", _isInactive={28}" +
            "]",
            _id,
            _buildingType,
            _buildingClass,
            _themeBuilding,
            _sortNo,
            _decoType,
            _name,
            _status,
            _releaseLevel,
            _releaseMissionId,
            _droppable,
            _maxBuildings,
            _maxLevel,
            _maxStock,
            _width,
            _menuImageSpriteId,
            _collectorItem,
            _summary,
            _sellingMarblePrice,
            _display,
            _displayFromDatetime,
            _displayToDatetime,
            _deleted,
            _created,
            _modified,
            _prItem,
            _languageMask,
            _displayConditionGroupId,
            _isInactive
        );
    }

    /// <summary>
    /// <see cref="Building"/>の<see cref="IMappedFieldAccessorProvider"/>実装。
    /// </summary>
    private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider
    {
        /// <summary>
        /// Returns a getter that boxes the named column field; any name without a case throws
        /// NotSupportedException, so a new column field needs a case here and in GetSetFunc.
        /// </summary>
        public System.Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return obj => ((Building)obj)._id;

                case "_buildingType":
                    return obj => ((Building)obj)._buildingType;

                case "_buildingClass":
                    return obj => ((Building)obj)._buildingClass;

                case "_themeBuilding":
                    return obj => ((Building)obj)._themeBuilding;

                case "_sortNo":
                    return obj => ((Building)obj)._sortNo;

                case "_decoType":
                    return obj => ((Building)obj)._decoType;

                case "_name":
                    return obj => ((Building)obj)._name;

                case "_status":
                    return obj => ((Building)obj)._status;

                case "_releaseLevel":
                    return obj => ((Building)obj)._releaseLevel;

                case "_releaseMissionId":
                    return obj => ((Building)obj)._releaseMissionId;

                case "_droppable":
                    return obj => ((Building)obj)._droppable;

                case "_maxBuildings":
                    return obj => ((Building)obj)._maxBuildings;

                case "_maxLevel":
                    return obj => ((Building)obj)._maxLevel;

                case "_maxStock":
                    return obj => ((Building)obj)._maxStock;

                case "_width":
                    return obj => ((Building)obj)._width;

                case "_menuImageSpriteId":
                    return obj => ((Building)obj)._menuImageSpriteId;

                case "_collectorItem":
                    return obj => ((Building)obj)._collectorItem;

                case "_summary":
                    return obj => ((Building)obj)._summary;

                case "_sellingMarblePrice":
                    return obj => ((Building)obj)._sellingMarblePrice;

                case "_display":
                    return obj => ((Building)obj)._display;

                case "_displayFromDatetime":
                    return obj => ((Building)obj)._displayFromDatetime;

                case "_displayToDatetime":
                    return obj => ((Building)obj)._displayToDatetime;

                case "_deleted":
                    return obj => ((Building)obj)._deleted;

                case "_created":
                    return obj => ((Building)obj)._created;

                case "_modified":
                    return obj => ((Building)obj)._modified;

                case "_prItem":
                    return obj => ((Building)obj)._prItem;

                case "_languageMask":
                    return obj => ((Building)obj)._languageMask;

                case "_displayConditionGroupId":
                    return obj => ((Building)obj)._displayConditionGroupId;

                case "_isInactive":
                    return obj => ((Building)obj)._isInactive;

                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }

        /// <summary>
        /// Each setter casts the incoming object to the field's type, so the storage layer must
        /// supply a value boxed as that type, or null for the nullable fields.
        /// </summary>
        public System.Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo)
        {
            switch (propOrFieldInfo.Name)
            {
                case "_id":
                    return (obj, val) => ((Building)obj)._id = (int)val;

                case "_buildingType":
                    // The enum is unboxed as int first and then converted, so this setter expects
                    // the value boxed as an int.
                    return (obj, val) => ((Building)obj)._buildingType = (buildings_building_type)(int)val;

                case "_buildingClass":
                    return (obj, val) => ((Building)obj)._buildingClass = (buildings_building_class?)val;

                case "_themeBuilding":
                    return (obj, val) => ((Building)obj)._themeBuilding = (bool?)val;

                case "_sortNo":
                    return (obj, val) => ((Building)obj)._sortNo = (int?)val;

                case "_decoType":
                    return (obj, val) => ((Building)obj)._decoType = (buildings_deco_type?)val;

                case "_name":
                    return (obj, val) => ((Building)obj)._name = (string)val;

                case "_status":
                    return (obj, val) => ((Building)obj)._status = (int)val;

                case "_releaseLevel":
                    return (obj, val) => ((Building)obj)._releaseLevel = (int)val;

                case "_releaseMissionId":
                    return (obj, val) => ((Building)obj)._releaseMissionId = (int?)val;

                case "_droppable":
                    return (obj, val) => ((Building)obj)._droppable = (int)val;

                case "_maxBuildings":
                    return (obj, val) => ((Building)obj)._maxBuildings = (int)val;

                case "_maxLevel":
                    return (obj, val) => ((Building)obj)._maxLevel = (int?)val;

                case "_maxStock":
                    return (obj, val) => ((Building)obj)._maxStock = (int?)val;

                case "_width":
                    return (obj, val) => ((Building)obj)._width = (int)val;

                case "_menuImageSpriteId":
                    return (obj, val) => ((Building)obj)._menuImageSpriteId = (int?)val;

                case "_collectorItem":
                    return (obj, val) => ((Building)obj)._collectorItem = (bool?)val;

                case "_summary":
                    return (obj, val) => ((Building)obj)._summary = (string)val;

                case "_sellingMarblePrice":
                    // The value must already be a ProtectedInteger object when it arrives.
                    return (obj, val) => ((Building)obj)._sellingMarblePrice = (ProtectedInteger)val;

                case "_display":
                    return (obj, val) => ((Building)obj)._display = (bool)val;

                case "_displayFromDatetime":
                    return (obj, val) => ((Building)obj)._displayFromDatetime = (DateTime?)val;

                case "_displayToDatetime":
                    return (obj, val) => ((Building)obj)._displayToDatetime = (DateTime?)val;

                case "_deleted":
                    return (obj, val) => ((Building)obj)._deleted = (int)val;

                case "_created":
                    return (obj, val) => ((Building)obj)._created = (DateTime)val;

                case "_modified":
                    return (obj, val) => ((Building)obj)._modified = (DateTime)val;

                case "_prItem":
                    return (obj, val) => ((Building)obj)._prItem = (bool)val;

                case "_languageMask":
                    return (obj, val) => ((Building)obj)._languageMask = (long)val;

                case "_displayConditionGroupId":
                    return (obj, val) => ((Building)obj)._displayConditionGroupId = (int?)val;

                case "_isInactive":
                    return (obj, val) => ((Building)obj)._isInactive = (bool)val;

                default:
                    throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
        }
    }
    
    
    /// <summary>
    /// 建物の必須アセットバンドルを計算するための汎用クラス。
    /// 本クラスは建物が集まった状態でアセットバンドル一覧を計算する。
    /// 単一の建物に関しての必要アセットバンドルを求めたい場合は、
    /// <see cref="Building.GetRequiredAssetBundlesForShopMenu"/>
    /// などのメソッドを呼び出すこと。計算量が軽減される。
    /// </summary>
    public class RequiredAssetBundlesCalculator
    {
        /// <summary>
        /// Shop-menu targets are deduplicated by building id, while the two street sets use
        /// BuildingLevelPair, which compares building id plus level.
        /// </summary>
        private HashSet<Building> targetsForShopMenu;
        private HashSet<BuildingLevelPair> targetsForMyStreet;
        private HashSet<BuildingLevelPair> targetsForFriendStreet;
        /// <summary>
        /// When true, Calculate also adds the combo bundles of every street building.
        /// </summary>
        private bool containsComboDependencies;

        /// <summary>
        /// コンテキストを指定して初期化する
        /// </summary>
        public RequiredAssetBundlesCalculator(GameContext context,
                                              bool containsComboDependencies = true)
        {
            // A null context is rejected here because every lookup in the Calc steps goes through
            // it.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            this.Context = context;
            this.targetsForShopMenu
                = new HashSet<Building>(new EntityIdEqualityComparer<Building>());
            this.targetsForMyStreet
                = new HashSet<BuildingLevelPair>();
            this.targetsForFriendStreet
                = new HashSet<BuildingLevelPair>();
            this.containsComboDependencies
                = containsComboDependencies;
        }
        
        /// <summary>
        /// 計算対象のコンテキスト
        /// </summary>
        public GameContext Context
        {
            get;
            private set;
        }
        
        /// <summary>
        /// 計算対象の建物を追加
        /// </summary>
        /// <params param="building">グローバルメニューで表示する建物</params>
        public void AddTargetForShopMenu(Building building)
        {
            // Adding the same building id twice keeps one target, through the id comparer.
            this.targetsForShopMenu.Add(building);
        }
        
        /// <summary>
        /// 計算対象の建物を追加
        /// </summary>
        /// <params param="building">マイストリートで表示する建物</params>
        /// <params param="level">建物のレベル</params>
        public void AddTargetForMyStreet(Building building, int level)
        {
            if (building == null)
            {
                throw new ArgumentNullException("building");
            }
            // The same building at another level is a separate target, while the same building and
            // level again is ignored.
            this.targetsForMyStreet.Add(new BuildingLevelPair(building, level));
        }
        
        /// <summary>
        /// 計算対象の建物を追加
        /// </summary>
        /// <params param="building">フレンドストリートで表示する建物</params>
        /// <params param="level">建物のレベル</params>
        public void AddTargetForFriendStreet(Building building, int level)
        {
            if (building == null)
            {
                throw new ArgumentNullException("building");
            }
            this.targetsForFriendStreet.Add(new BuildingLevelPair(building, level));
        }
        
        /// <summary>
        /// 計算対象の建物をクリア
        /// </summary>
        public void Reset()
        {
            // Clears the targets only; Context and the combo flag stay, so the instance can be
            // reused for another batch.
            this.targetsForShopMenu.Clear();
            this.targetsForMyStreet.Clear();
            this.targetsForFriendStreet.Clear();
        }
        
        /// <summary>
        /// 計算を開始する。
        /// </summary>
        /// <returns>計算した依存リスト。
        /// Dictionaryの鍵に建物の参照が保存されるので
        /// ライフタイムに注意。</returns>
        public Dictionary<Building, HashSet<AssetBundleData>> Calculate()
        {
            // Keyed by entity id, so two Building instances with the same id share one bundle set;
            // buildings that end up with no bundles get no entry at all.
            var result = new Dictionary<Building, HashSet<AssetBundleData>>(
                new EntityIdEqualityComparer<Building>());
            
            // Union yields each building-level pair once even when it is in both street sets. It
            // is deferred and is enumerated again for the combo step below.
            var targets = this.targetsForMyStreet.Union(this.targetsForFriendStreet);
            foreach (var targetBuildingLevel in targets)
            {
                // Roads and wallpapers only contribute their static sprite; every other building,
                // pins included, contributes its level animation bundle and its ride animation
                // bundles.
                var building = targetBuildingLevel.Building;
                int level = targetBuildingLevel.Level;
                
                // 建物の場合は演出用アセットが登録されていたら追加
                if (! (building.IsDecoRoad() || building.IsWallpaper()))
                {
                    CalcStreetAnimationAssetBundle(result, building, level);
                    CalcBuildingRideAssetBundle(result, building);
                }
                else
                {
                    CalcStaticSpriteAssetBundle(result, building);
                }
            }
            
            if (this.containsComboDependencies)
            {
                // Combos are searched once per building id, however many levels that building was
                // registered at.
                var buildingsForAssetBundle
                    = targets.Select(x => x.Building)
                    .Distinct(new EntityIdEqualityComparer<Building>());
                AddComboAssetBundle(result, buildingsForAssetBundle);
            }
            
            // These bundles are needed only on the player's own street, so friend-street targets
            // skip them.
            foreach (var targetBuildingLevel in this.targetsForMyStreet)
            {
                var building = targetBuildingLevel.Building;
                int level = targetBuildingLevel.Level;
                
                CalcVehicleStationAssetBundle(result, building);
                CalcPetAssetBundle(result, building);
                CalcStaticSpriteAssetBundle(result, building);
                CalcItemAutoCollectorAssetBundle(result, building, level);
            }
            
            // Shop-menu targets contribute only their menu sprite bundle.
            foreach (var buildingForShopMenu in this.targetsForShopMenu)
            {
                CalcStaticSpriteAssetBundle(result, buildingForShopMenu);
            }
            
            return result;
        }
        
        /// <summary>
        /// 計算を開始する。返り値は重複削除済み。
        /// 建物の情報が必要ない場合はこちらを使用する。
        /// </summary>
        /// <returns>依存リス</returns>
        public IEnumerable<AssetBundleData> CalculateFlatten()
        {
            var result = this.Calculate();
            // Merges every building's set into one, dropping bundles that share an id; which
            // building needed each bundle is lost.
            var flattenResult = new HashSet<AssetBundleData>(
                new EntityIdEqualityComparer<AssetBundleData>());
            foreach (var assetBundles in result.Values)
            {
                flattenResult.UnionWith(assetBundles);
            }
            return flattenResult;
        }
        
        
        private void CalcStreetAnimationAssetBundle(
            Dictionary<Building, HashSet<AssetBundleData>> result, Building building, int level)
        {
            // A level without level data adds nothing, and AddToResult drops a null bundle.
            LevelBuilding levelData = building.GetLevelData(level);
            if (levelData == null)
            {
                return;
            }
            AssetBundleData assetBundleData = levelData.AssetBundleData;
            this.AddToResult(result, building, assetBundleData);
        }

        private void CalcStaticSpriteAssetBundle(
                Dictionary<Building, HashSet<AssetBundleData>> result, Building building)
        {
            Sprite sprite = building.Sprite;
            if (sprite != null)
            {
                this.AddToResult(result, building, sprite.AssetBundlesDataItem);
            }
        }
        
        private void CalcBuildingRideAssetBundle(Dictionary<Building, HashSet<AssetBundleData>> result,
                                                 Building building)
        {
            // Ride animations without a bundle id are skipped, and an id that resolves to no
            // bundle is dropped by AddToResult.
            var buildingRide = building.BuildingRide;
            if (buildingRide == null)
            {
                return;
            }
            foreach (var rideAnim
                    in buildingRide.BuildingRideCharacterAnimations)
            {
                var assetBundleDataId = rideAnim.AnimationAssetBundleId;
                if (!assetBundleDataId.HasValue)
                {
                    continue;
                }
                var assetBundleData
                    = Context.AssetBundleData.Get(assetBundleDataId.Value);
                this.AddToResult(result, building, assetBundleData);
            }
        }
        
        private void CalcVehicleStationAssetBundle(Dictionary<Building, HashSet<AssetBundleData>> result,
                                                   Building building)
        {
            // Buildings without a vehicle station add nothing; otherwise every bundle the station
            // reports is added.
            var vehicleStation
                = Context.VehicleStationData.FindByBuildingId(building.Id);
            if (vehicleStation == null)
            {
                return;
            }
            foreach (var assetBundle in vehicleStation.GetRequiredAssetBundles())
            {
                this.AddToResult(result, building, assetBundle);
            }
        }
        
        private void CalcPetAssetBundle(Dictionary<Building, HashSet<AssetBundleData>> result,
                                        Building building)
        {
            // Pet settings must be loaded before any my-street target is calculated, even when no
            // pet house is among the targets, because this throws before the id comparison.
            var petSettings = Context.PetSettings;
            if (petSettings == null)
            {
                throw new InvalidOperationException(
                    "PetSettings not yet loaded?"
                );
            }
            // Only the pet house building collects the sprite bundles of every pet personality and
            // every tribe background.
            if (petSettings.PetHouseBuildingId != building.Id)
            {
                return;
            }
            foreach (var petPersonality in Context.PetPersonalities)
            {
                var sprite = Context.Sprites.Get(petPersonality.SpriteId);
                if (sprite != null)
                {
                    this.AddToResult(result, building, sprite.AssetBundlesDataItem);
                }
            }
            foreach (var petTribe in Context.PetTribes)
            {
                var sprite = petTribe.MasterBackgroundSpriteItem;
                if (sprite != null)
                {
                    this.AddToResult(result, building, sprite.AssetBundlesDataItem);
                }
            }
        }

        private void CalcItemAutoCollectorAssetBundle(Dictionary<Building, HashSet<AssetBundleData>> result,
                                                      Building building, int level)
        {
            // Only item auto-collector buildings contribute here; the collector row is looked up
            // by building and level.
            if (building.BuildingType != buildings_building_type.ItemAutoCollector)
            {
                return;
            }
            var itemAutoCollector = Context.ItemAutoCollectors.FindByBuildingAndLevel(building, level);
            foreach (var ab in itemAutoCollector.GetRequiredAssetBundles())
            {
                this.AddToResult(result, building, ab);
            }
        }
        
        private void AddComboAssetBundle(Dictionary<Building, HashSet<AssetBundleData>> result,
                                         IEnumerable<Building> buildings)
        {
            // One searcher is reused for all buildings; SetTarget switches it to each building
            // before Result is read.
            ComboSet.Searcher searcher = Context.Combos.GetSearcher();
            foreach (var building in buildings)
            {
                searcher.SetTarget(building);
                foreach (var ab in searcher.Result.SelectMany(c => c.GetRequiredAssetBundles()))
                {
                    this.AddToResult(result, building, ab);
                }
            }
        }
        
        
        private void AddToResult(Dictionary<Building, HashSet<AssetBundleData>> result,
                                 Building building,
                                 AssetBundleData assetBundleData)
        {
            // Null buildings or bundles are ignored, so callers can pass lookup results without
            // checking them.
            if (building == null || assetBundleData == null)
            {
                return;
            }
            HashSet<AssetBundleData> assetBundleDataList;
            // The per-building set is created on first use with an id comparer, so adding the same
            // bundle twice keeps one entry.
            if (! result.TryGetValue(building, out assetBundleDataList))
            {
                result[building] = 
                    assetBundleDataList = 
                    new HashSet<AssetBundleData>(new EntityIdEqualityComparer<AssetBundleData>());
            }
            assetBundleDataList.Add(assetBundleData);
        }
        
        
        /// <summary>
        /// Value key for the street target sets: two pairs are equal when their buildings share an
        /// Id and their levels match, so building 12 at level 3 registered twice keeps one entry,
        /// while levels 2 and 3 stay separate.
        /// </summary>
        private struct BuildingLevelPair : IEquatable<BuildingLevelPair>
        {
            public BuildingLevelPair(Building building, int level)
                : this()
            {
                this.Building = building;
                this.Level = level;
            }

            public Building Building
            {
                get;
                private set;
            }
            public int Level
            {
                get;
                private set;
            }
            
            public bool Equals(BuildingLevelPair other)
            {
                // A pair with a null building is equal only to another null-building pair with the
                // same level.
                if (this.Building == null)
                {
                    return (other.Building == null && this.Level == other.Level);
                }
                if (other.Building == null)
                {
                    return false;
                }
                return (this.Building.Id == other.Building.Id
                            && this.Level == other.Level);
            }
            
            public override bool Equals (object obj)
            {
                
                if(obj == null)
                {
                    return false;
                }
                
                // Exact type check, so only a boxed BuildingLevelPair can match.
                if(!obj.GetType().Equals(typeof(BuildingLevelPair)))
                {
                    return false;
                }
                
                var other = (BuildingLevelPair)obj;
                
                return Equals(other);
            }
            
            public override int GetHashCode ()
            {
                // A null building hashes as id 0, and the id is XORed with the level, consistent
                // with Equals.
                int buildingId = (this.Building != null) ? this.Building.Id : 0;
                return buildingId.GetHashCode() ^ this.Level.GetHashCode();
            }
        }
    }
}
