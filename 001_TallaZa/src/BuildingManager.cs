/*
 * Creates, tracks and tears down the scene objects for a street's player buildings, floors,
 * wallpapers and pins. It also runs the editing modes (move, replace, insert, deco construction,
 * range selection) that let the player place them. BuildObjectInScene, BuildingAdded and PinAdded
 * load prefabs from Resources, position them by section and register each object in a table keyed
 * by player-building id, and most of them attach a present-box animation taken from an object
 * pool. Newly deployed buildings wait in a queue, which Update drains into move mode one building
 * per call. Taps reach the active mode through TapEventFilter, which TapManager consults before
 * passing a gesture on. CurrentMode holds at most one mode, and every Start*Mode call returns null
 * until that mode finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TallaZa.BuildingManagerMode;
using TallaZa.Data;

/// <summary>
/// Scene-level singleton MonoBehaviour. Awake must run before the pools, caches and tables below
/// are usable. Start must run before StartDecoConstructionMode, which clamps against
/// sectionManager.
/// </summary>
public class BuildingManager : MonoBehaviour
{
    // resources path of each object
    private const string BUILDING_PREFAB_PATH = "Prefab/Buildings/";
    /// <summary>
    /// Folder prefix for present-box animations; GetPresentBoxController appends the formatted file
    /// name to it.
    /// </summary>
    private const string PRESENT_BOX_PATH = "Animation/Building/";
    /// <summary>
    /// One prefab serves every wallpaper, and likewise one each for floors and pins.
    /// CreateWallpaper, CreateFloor and CreatePin load these prefabs on each call and fill in the
    /// data afterwards.
    /// </summary>
    private const string WALLPAPAER_PREFAB_PATH = "Prefab/MainStreet/Wallpaper/WallpaperObject";
    private const string FLOOR_PREFAB_PATH = "Prefab/MainStreet/Floor/DecoFloorObject";
    private const string PIN_PREFAB_PATH = "Prefab/MainStreet/Pin/Pin";

    /// <summary>
    /// The arguments are width, level and an optional suffix. Width 2 and level 3 on a gacha prize
    /// give "building2_3_gacha_ssa"; otherwise they give "building2_3_ssa".
    /// </summary>
    private const string PRESENT_BOX_FORMAT = "building{0}_{1}{2}_ssa";

    // Inspector Settings
    [SerializeField]
    private GameObject progressBarPrefab = null;
    [SerializeField]
    private GameObject validSectionArrowPrefab = null;
    [SerializeField]
    private GameObject validSectionBackgroundPrefab = null;
    [SerializeField]
    private GameObject validSectionFloorBackgroundPrefab = null;
    /// <summary>
    /// Cloned by the PresentBox pool. Each clone must carry a PresentBoxController, which
    /// GetPresentBoxController reads without a null check.
    /// </summary>
    [SerializeField]
    private GameObject presentBoxPrefab = null;

    /// <summary>
    /// Clones are parented under a container object and put on the UICamera3D layer by the pool
    /// that Awake sets up.
    /// </summary>
    [SerializeField]
    private GameObject premiumGachaBuildEffectPrefab = null;

    /// <summary>
    /// StartRangeSelectionMode clones one of these three according to lane. Each must implement
    /// IBuildingRangeSelectionModeTarget, because the clone is cast to that interface.
    /// </summary>
    [SerializeField]
    private BuildingRangeSelectionController buildingRangeSelectionPrefab = null;

    [SerializeField]
    private FloorRangeSelectionController floorRangeSelectionPrefab = null;

    [SerializeField]
    private WallpaperRangeSelectionController wallpaperRangeSelectionPrefab = null;

    // ObjectPool
    Dictionary<ObjectPoolType, SE9GenericObjectPool<GameObject>> objectPool;
    /// <summary>
    /// Cache of loaded building prefabs by PrefabType, filled lazily by GetBuildingPrefab, so each
    /// resource path is loaded at most once per manager.
    /// </summary>
    private Dictionary<PrefabType, GameObject> buildingPrefabs = new Dictionary<PrefabType, GameObject>();

    /// <summary>
    /// Present-box animations by file name, filled on first request in GetPresentBoxController.
    /// </summary>
    Dictionary<string, SsAnimation> presentBoxAnimationTable;

    /// <summary>
    /// Deploying buildings that are waiting for move mode, taken from the front by
    /// ProcessDeploymentBuildings. BuildObjectInScene and BuildingAdded fill it, and ResetBuildings
    /// empties it.
    /// </summary>
    List<BuildingController> deploymentBuildings;

    //Building object table for building destructor
    Dictionary<int, GameObject> playerbuildingInBuildingObject;

    /// <summary>
    /// Cached in Awake. Its PetHouseBuildingId selects the pet-house prefab and panel, because that
    /// building is matched by data rather than by a buildings_id constant.
    /// </summary>
    PetSettings petSettingItem;

    /// <summary>
    /// Cached in Awake and cleared in OnDestroy; every mode is constructed with its ActiveStreet.
    /// </summary>
    private TallaZa.Data.GameContext context;
    TapManager tapManager;
    LSSectionManager sectionManager;

    static BuildingManager instance;

    /// <summary>
    /// Backing field for CurrentMode; read it through the property, so that a finished mode is
    /// cleared first.
    /// </summary>
    private IBuildingManagerMode _currentMode;
    /// <summary>
    /// Frame on which the last mode reported finishing; TapEventFilter keeps swallowing taps until
    /// one frame after it.
    /// </summary>
    private int lastModeFinishedFrame;
    /// <summary>
    /// Cached result of looking up the object tagged WallpaperParent.
    /// </summary>
    private GameObject wallControllerParent;

    /// <summary>
    /// Finds the first active BuildingManager in the scene on first access and caches it. It
    /// returns null while no such object exists.
    /// </summary>
    public static BuildingManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(BuildingManager)) as BuildingManager;
            }

            return instance;
        }
    }

    /// <summary>
    /// Raised after a building or pin is created through BuildingAdded or PinAdded.
    /// </summary>
    public event Action<PlayerBuilding> OnBuildingBought;
    /// <summary>
    /// Relayed from each BuildingController that CreateBuilding wires up.
    /// </summary>
    public event Action<PlayerBuilding> OnBuildingUpgradeStarted;

    /// <summary>
    /// Reading this property has a side effect: a finished mode is dropped and its finish frame
    /// recorded. As a result, IsBuildingFloating, the Start*Mode guards and TapEventFilter all see
    /// null from the first read after the mode finishes.
    /// </summary>
    public IBuildingManagerMode CurrentMode
    {
        get
        {
            /*
             * Mode インスタンス自身が終了したかどうかを自分で決めて IsFinished を立てる実装になっている都合上、
             * CurrentMode プロパティが参照された時点では Mode が終了しているのに、
             * 上位層が Mode 終了を知ることができない単数フレームがあり得る。
             * この単数フレームでマッググが Mode 起動してしまうと、同一フレームに二つの Mode が開始されているからという理由でアサートに失敗する場合があるので
             * Mode が終了状態かどうかは、このプロパティを参照する場面ごとに確認する必要がある
             */
            if (_currentMode != null && _currentMode.IsFinished)
            {
                lastModeFinishedFrame = _currentMode.FinishedFrame;
                _currentMode = null;
            }

            return _currentMode;
        }
        private set
        {
            _currentMode = value;
        }
    }

    public HashSet<BuildingController> ChangeBuildingController { get; private set; }

    public bool IsReplacePosition { get; set; }

    public bool IsMovingBuilding { get; set; }

    /// <summary>
    /// Found by the WallpaperParent tag on first read. It is searched again whenever the cached
    /// object is null or destroyed, since a destroyed Unity object compares equal to null.
    /// </summary>
    public GameObject WallControllerParent
    {
        get
        {
            if (wallControllerParent == null)
            {
                wallControllerParent = GameObject.FindGameObjectWithTag("WallpaperParent");
            }

            return wallControllerParent;
        }
        private set
        {
            wallControllerParent = value;
        }
    }

    void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Registers the tap filter, builds the object pools keyed by ObjectPoolType and caches the
    /// game context. Most public members rely on these fields, so Awake has to run before them.
    /// </summary>
    void Awake()
    {
        tapManager = TapManager.Instance;
        // From here on, TapEventFilter vets every gesture TapManager handles; OnDestroy removes it
        // again.
        tapManager.CanReceiveGesture += TapEventFilter;

        //create each of GameObject object pool
        objectPool = new Dictionary<ObjectPoolType, SE9GenericObjectPool<GameObject>>();
        //progressbar object pool
        var progressBarObjectPool = new SE9GenericObjectPool<GameObject>()
        {
            CreateLogic = delegate {
                // For this pool, CreateLogic clones the prefab, GetLogic re-enables the clone's
                // UIPanel if it has one, and DestroyLogic destroys the clone.
                return Instantiate(progressBarPrefab) as GameObject;
            },
            GetLogic = delegate(GameObject go) {
                UIPanel panel = go.GetComponent<UIPanel>();
                if (panel != null)
                {
                    panel.enabled = true;
                }
                return go;
            },
            DestroyLogic = delegate(GameObject go) {
                Destroy(go);
            }
        };
        objectPool.Add(ObjectPoolType.progressBar, progressBarObjectPool);

        //background object pool
        var backgroundObjectPool = new SE9GenericObjectPool<GameObject>()
        {
            CreateLogic = delegate {
                // This pool has no GetLogic; GetPoolObject activates the object itself after
                // taking it from the pool.
                return Instantiate(validSectionBackgroundPrefab) as GameObject;
            },

            DestroyLogic = delegate(GameObject go) {
                Destroy(go);
            }
        };
        objectPool.Add(ObjectPoolType.validSectionBackground, backgroundObjectPool);

        //floor background object pool
        var floorBackgroundObjectPool = new SE9GenericObjectPool<GameObject>()
        {
            CreateLogic = delegate {
                return Instantiate(validSectionFloorBackgroundPrefab) as GameObject;
            },

            DestroyLogic = delegate(GameObject go) {
                Destroy(go);
            }
        };
        objectPool.Add(ObjectPoolType.validSectionFloorBackground, floorBackgroundObjectPool);

        //present box object pool
        var presentBoxObjectPool = new SE9GenericObjectPool<GameObject>()
        {
            CreateLogic = delegate {
                return Instantiate(presentBoxPrefab) as GameObject;
            },
            DestroyLogic = delegate(GameObject go) {
                Destroy(go);
            }
        };
        objectPool.Add(ObjectPoolType.PresentBox, presentBoxObjectPool);

        //premium gacha build effect object pool
        var premiumGachaBuildEffectPool = new SE9GenericObjectPool<GameObject>();

        // place under this object in hierarchy during not active
        GameObject premiumGachaBuildEffectPoolGOContainer = new GameObject("_PremiumGachaBuildEffectPool");

        // Clones are kept under the container, so inactive effects sit in one place in the
        // hierarchy. They are moved to the UICamera3D layer so that they render with the objects
        // on that layer.
        premiumGachaBuildEffectPool.CreateLogic = delegate() {
            GameObject cloned = Instantiate(premiumGachaBuildEffectPrefab) as GameObject;
            cloned.transform.parent = premiumGachaBuildEffectPoolGOContainer.transform;
            cloned.layer = LayerMask.NameToLayer("UICamera3D");
            return cloned;
        };
        // Clearing AnimationFinished on every SsSprite, including inactive ones, drops handlers
        // attached during the previous use, so a reused effect does not invoke them again.
        premiumGachaBuildEffectPool.SaveLogic = delegate(GameObject effect) {
            var sprites = effect.GetComponentsInChildren<SsSprite>(true);
            foreach (var sprite in sprites)
            {
                sprite.AnimationFinished = null;
            }
            effect.transform.parent = premiumGachaBuildEffectPoolGOContainer.transform;
            effect.SetActive(false);
            return effect;
        };
        // The effect is reactivated when handed out, matching SaveLogic, which deactivates it.
        premiumGachaBuildEffectPool.GetLogic = delegate(GameObject effect) {
            effect.SetActive(true);
            return effect;
        };
        premiumGachaBuildEffectPool.DestroyLogic = delegate(GameObject effect) {
            Destroy(effect);
        };
        objectPool.Add(ObjectPoolType.PremiumGachaBuildEffect, premiumGachaBuildEffectPool);

        presentBoxAnimationTable = new Dictionary<string, SsAnimation>();
        playerbuildingInBuildingObject = new Dictionary<int, GameObject>();
        ChangeBuildingController = new HashSet<BuildingController>();
        IsReplacePosition = false;

        deploymentBuildings = new List<BuildingController>();

        // cache
        petSettingItem = LSGameManager.GameContext.PetSettings;
        // Cached for the mode constructors and for the level-up subscription below, which
        // OnDestroy undoes.
        context = LSGameManager.GameContext;

        context.Player.OnLevelUp += OnPlayerLevelUp;
    }

    void Start()
    {
        // sectionManager is set only here, so StartDecoConstructionMode needs Start to have run
        // before its clamp can work.
        sectionManager = SE9Singleton<LSSectionManager>.Instance;
    }

    void Update()
    {
        // 入場直後は再生できないので、プレイヤー入場後に判定する
        if (LSGameManager.IsPlayerScene)
        {
            // Runs every frame in the player's scene; the guards inside ProcessDeploymentBuildings
            // decide whether anything actually starts.
            ProcessDeploymentBuildings();
        }
    }

    public GameObject GetPoolObject(ObjectPoolType type)
    {
        // The dictionary indexer throws KeyNotFoundException for a type that Awake did not
        // register; the object is activated even if the pool's GetLogic did not do so.
        GameObject go = objectPool[type].Get(false);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// オブジェクトプールにオブジェクトを保存する。
    /// </summary>
    /// <param name="type"></param>
    /// <param name="obj"></param>
    public void SavePoolObject(ObjectPoolType type, GameObject obj)
    {
        // Null is ignored. Otherwise the object is deactivated and parented under this manager
        // before going back to the pool, so pooled objects stay inactive and outside the building
        // containers.
        if (obj == null) return;
        obj.SetActive(false);
        obj.transform.parent = transform;
        objectPool[type].Save(obj);
    }

    /// <summary>
    /// 引越しに関わるボックス
    /// </summary>
    public PresentBoxController GetPresentBoxController(PlayerBuilding item, int? changeLevel = null)
    {
        // The animation is chosen from the building's width, from its level (or changeLevel when
        // given), and from whether it is a premium gacha prize. BuildObjectInScene passes
        // AppearanceLevel for buildings that are still under construction.
        bool isGachaPrize = item.IsPremiumGachaPrize;
        int level   = item.Level;
        if (changeLevel != null)
        {
            level = (int)changeLevel;
        }
        // "{横幅の数字}_{レベル}(ガチャプライズだった場合は`_gacha`を後ろにつけてください)"
        string animationFileName = string.Format(PRESENT_BOX_FORMAT, item.Width, level, isGachaPrize ? "_gacha" : string.Empty);

        // Each distinct file name is loaded from Resources once and kept in
        // presentBoxAnimationTable for later calls.
        if (!presentBoxAnimationTable.ContainsKey(animationFileName))
        {
            string path = string.Format("{0}{1}", PRESENT_BOX_PATH, animationFileName);
            SsAnimation anim = Resources.Load(path) as SsAnimation;
            presentBoxAnimationTable.Add(animationFileName, anim);
        }

        // オブジェクトを生成
        GameObject go = GetPoolObject(ObjectPoolType.PresentBox);
        // The returned controller's object is already active; callers then position and play it
        // through ShowPresentBox.
        var controller = go.GetComponent<PresentBoxController>();

        // 取得してきたアニメーションを変える
        controller.SetAnimation(presentBoxAnimationTable[animationFileName]);

        return controller;
    }

    /// <summary>
    /// Builds each player building of the current scene from the active street, then the floors,
    /// wallpapers and pins. Status decides the rest. Deploying buildings get a present box and join
    /// the deployment queue. Constructing, upgrading or level-changing buildings get a present box
    /// at their appearance level, plus a construction-timer coroutine for the player's own data.
    /// Finished buildings get a tag and a refreshed icon.
    /// </summary>
    public void BuildObjectInScene()
    {
        var streetContext = LSGameManager.GameContext.ActiveStreet;
        var list = streetContext.PlayerBuildings.GetAllWithoutSpecialDeco(false, true).ToList();

        foreach (var item in list)
        {
            // Only buildings whose SceneId matches the current scene are built.
            if (item.SceneId != LSGameManager.CurrentScene)
            {
                continue;
            }

            // ゲストの場合は工事中も表示しない
            if (streetContext.IsFriendStreet && item.Status == player_buildings_status.Deploying)
            {
                continue;
            }

            GameObject buildingObject = CreateBuilding(item);

            // CreateBuilding returns null when the building data or its prefab is missing; such
            // entries are skipped without a message.
            if (buildingObject == null)
            {
                continue;
            }

            // シーン上に建物を設置中の場合は引越しアニメーションを再生
            BuildingController controller = buildingObject.GetComponent<BuildingController>();
            if (item.Status == player_buildings_status.Deploying)
            {
                PresentBoxController presentBox = GetPresentBoxController(item);
                presentBox.ShowPresentBox(buildingObject, false);

                // Queued rather than put into move mode here. ProcessDeploymentBuildings starts
                // move mode for it once the game is Playing and the play button has been pushed.
                deploymentBuildings.Add(controller);
            }
            else if (item.Status == player_buildings_status.UnderConstructing ||
                     item.Status == player_buildings_status.UnderUpgrading ||
                     item.Status == player_buildings_status.UnderLevelChanging) // 建設中の場合は引越しアニメーションを再生後に建設期間用のフレームアニメーションを再生
            {
                // maintain current level animation while constructing.
                PresentBoxController presentBox = GetPresentBoxController(item, item.AppearanceLevel);
                presentBox.ShowPresentBox(buildingObject, false);

                if (LSGameManager.CurrentData == DataType.Player)
                {
                    // The coroutine runs on this manager, so it stops if the manager is destroyed
                    // or its GameObject is deactivated.
                    StartCoroutine(controller.StartConstructionTimer());
                }
            }
            else
            {
                // Completed buildings are tagged by type through GetBuildingTag.
                buildingObject.tag = GetBuildingTag(controller.PlayerBuildingData);

                // プレイヤーの場合はアイコン表示
                if (LSGameManager.CurrentData == DataType.Player)
                {
                    BuildingIconController iconController = buildingObject.GetComponent<BuildingIconController>();
                    if (iconController != null)
                    {
                        iconController.UpdateIcon();
                    }
                }
            }
        }

        // put floor
        PutFloor();

        // put wallpaper
        PutWallpaper();

        // put pin
        PutPin();
    }

    /// <summary>
    /// シーン上にフロアを配置する。
    /// </summary>
    public void PutFloor()
    {
        // Floors exist only in the Loft scene; in every other scene the switch does nothing.
        switch (LSGameManager.CurrentScene)
        {
            case scenes_id.Loft:
                {
                    // put floor object
                    var list = LSGameManager.GameContext.ActiveStreet.PlayerBuildings.GetAllRoads(false).ToList();

                    foreach (var item in list)
                    {
                        // The cast assumes every road entry is a PlayerDecoBuilding; any other
                        // type would throw InvalidCastException.
                        var playerFloorObject = (PlayerDecoBuilding)item;
                        if (item.SceneId != LSGameManager.CurrentScene)
                        {
                            continue;
                        }

                        // Passing the player's deco building makes CreateFloor mark it
                        // ConstructCompleted and register the floor in the object table.
                        GameObject floorObj = CreateFloor(playerFloorObject.BuildingData,
                                                          playerFloorObject);
                        // Tagged Floor regardless of status, unlike buildings, whose tag comes
                        // from GetBuildingTag.
                        floorObj.tag = "Floor";
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// シーン上に壁紙を配置する。
    /// </summary>
    public void PutWallpaper()
    {
        switch (LSGameManager.CurrentScene)
        {
            case scenes_id.Loft:
                {
                    var playerBuildingSet = LSGameManager.GameContext.ActiveStreet.PlayerBuildings;

                    // put wallpaper object
                    var list = playerBuildingSet.GetAllWallpapers(false).ToList();

                    foreach (var item in list)
                    {
                        // 本シーン対象のプレイヤー壁紙データのみをシーン上に配置する
                        if (item.SceneId != LSGameManager.CurrentScene)
                        {
                            continue;
                        }

                        // Goes through the PlayerBuilding overload, which places the wallpaper at
                        // its own LeftSection and adds it to the object table.
                        GameObject wallObj = CreateWallpaper(item.BuildingData, item);
                        wallObj.tag = "Wallpaper";
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// シーン上にピンを配置する。
    /// </summary>
    public void PutPin()
    {
        switch (LSGameManager.CurrentScene)
        {
            case scenes_id.Loft:
                {
                    // put pin object
                    var list = LSGameManager.GameContext.ActiveStreet.PlayerBuildings.GetAllPins(false).ToList();

                    foreach (var item in list)
                    {
                        //本シーン以外のデータはスキップ
                        if (item.SceneId != LSGameManager.CurrentScene)
                        {
                            continue;
                        }

                        // Pins are placed at the centre of the sections they cover, computed from
                        // LeftSection and Width; CreatePin takes that x directly.
                        float draggedPositionX = LSMoveObjectUtil.ConvertSectionCenterPositionX(item.LeftSection, item.Width);

                        GameObject buildingObject = CreatePin(item, draggedPositionX);

                        if (buildingObject == null)
                        {
                            continue;
                        }

                        // シーン上に建物を設置中の場合は引越しアニメーションを再生
                        PinController controller = buildingObject.GetComponent<PinController>();

                        if (item.Status == player_buildings_status.UnderConstructing ||
                            item.Status == player_buildings_status.UnderUpgrading) // 建設中の場合は引越しアニメーションを再生後に建設期間用のフレームアニメーションを再生
                        {
                            // Unlike buildings, pins get a present box only for UnderConstructing
                            // and UnderUpgrading, and the box uses the pin's current level rather
                            // than AppearanceLevel.
                            PresentBoxController presentBox = GetPresentBoxController(item);
                            presentBox.ShowPresentBox(buildingObject, true);

                            if (LSGameManager.CurrentData == DataType.Player)
                            {
                                StartCoroutine(controller.StartConstructionTimer());
                            }
                        }
                        else
                        {
                            buildingObject.tag = GetBuildingTag(controller.PlayerBuildingData);
                        }
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 建設状態に応じて建物オブジェクトにつけるタグ名を取得する。
    /// </summary>
    /// <param name="playerBuilding"></param>
    /// <returns></returns>
    public string GetBuildingTag(PlayerBuilding playerBuilding)
    {
        // A completed Deco whose DecoType is Road yields "Road" if that name is in
        // LSGlobals.TagNameList, and "Untagged" otherwise. A completed Shop yields "Shop" under
        // the same check. UnderLevelChanging is not in the construction list, so it takes the
        // type-based path.
        string tagName = "";
        switch (playerBuilding.Status)
        {
            // 建設中のものはタグ名をunderConstructionにする
            case player_buildings_status.UnderConstructing:
            case player_buildings_status.UnderUpgrading:
            case player_buildings_status.Deploying:
                tagName = "underConstruction";
                break;

            default:
                var type = playerBuilding.BuildingType;

                // DecoayBuilding
                if (type == buildings_building_type.Deco)
                {
                    // A Deco entry must be a PlayerDecoBuilding; otherwise the as-cast gives null
                    // and the next line throws.
                    var decoPB = playerBuilding as PlayerDecoBuilding;
                    tagName = decoPB.DecoType.ToString();
                }
                else
                {
                    tagName = type.ToString();
                }

                // Tag登録されていないものは、タグ名未設定にする
                if (LSGlobals.TagNameList.Contains(tagName) == false)
                {
                    // Unity raises an error when GameObject.tag is set to a tag that is not
                    // defined, so unknown names fall back to Untagged.
                    tagName = "Untagged";
                }
                break;
        }
        return tagName;
    }

    /// <summary>
    /// 本シーン上の建物を破棄する。
    /// </summary>
    public void ResetBuildings()
    {
        // Destroys every object in the table, which holds floors, wallpapers and pins as well as
        // buildings. It then empties the table and the deployment queue, so no queued controller
        // refers to a destroyed object.
        foreach (var item in playerbuildingInBuildingObject.Values)
        {
            SE9UnityTools.StopAndDestroy(item);
        }

        playerbuildingInBuildingObject.Clear();
        deploymentBuildings.Clear();
    }

    /// <summary>
    /// 建物プレハブを取得する。
    /// </summary>
    /// <param name="buildingData"></param>
    /// <returns></returns>
    public UnityEngine.Object GetBuildingPrefab(Building buildingData)
    {
        // Maps the building type, and for some types the building id, to a PrefabType; anything
        // not matched keeps buildingBase. Null data returns null, which CreateBuilding treats as a
        // failure.
        if (buildingData == null)
        {
            return null;
        }

        var prefabType = PrefabType.buildingBase;
        switch (buildingData.BuildingType)
        {
            case buildings_building_type.Shop:
                // Only these shop ids get their own prefab; other shops use buildingBase.
                if (buildingData.Id == (int)buildings_id.PikoPikoHammer
                 || buildingData.Id == (int)buildings_id.PikoPikoHammerVP)
                {
                    prefabType = PrefabType.PikoPikoHammer;
                }
                else if (buildingData.Id == (int)buildings_id.SlotMachine)
                {
                    prefabType = PrefabType.SlotMachine;
                }
                break;

            case buildings_building_type.Craft:
                prefabType = PrefabType.WorkShop;
                break;

            case buildings_building_type.Stop:
                prefabType = PrefabType.VehicleStation;
                break;

            case buildings_building_type.Gate:
                prefabType = PrefabType.gate;
                break;

            case buildings_building_type.Fishing:
                prefabType = PrefabType.fishing;

                // Fishing buildings default to the fishing prefab. The id checks override it for
                // the special cases, and the pet house is matched against the id from PetSettings.
                if (buildingData.Id == (int)buildings_id.KeseranPasaranBottle)
                {
                    prefabType = PrefabType.KeseranPasaranBottle;
                }
                else if (buildingData.Id == (int)buildings_id.SweetsShooter)
                {
                    prefabType = PrefabType.SweetsShooter;
                }
                else if (buildingData.Id == (int)buildings_id.ContinuousCollectionForest
                      || buildingData.Id == (int)buildings_id.ContinuousCollectionCraft
                      || buildingData.Id == (int)buildings_id.ContinuousCollectionSweets)
                {
                    prefabType = PrefabType.ContinuousCollection;
                }
                else if (buildingData.Id == petSettingItem.PetHouseBuildingId)
                {
                    prefabType = PrefabType.PetHouse;
                }

                break;

            case buildings_building_type.Deco:
                // Ridable parachute ids stay on buildingBase. Non-parachute Decos read
                // DecoType.Value, which throws if the entry has no deco type.
                if (buildingData.Id == (int)buildings_id.Parachute ||
                    buildingData.Id == (int)buildings_id.ParachuteVP)
                {
                    // ドラえもんバンブーコプター以外であればパラシュートタイプ
                    if (!buildingData.IsRidable)
                    {
                        prefabType = PrefabType.Parachute;
                    }
                }
                else if (buildingData.DecoType.Value == buildings_deco_type.Road)
                {
                    prefabType = PrefabType.Road;
                }
                break;

            case buildings_building_type.Exchange:
                if (buildingData.Id == (int)buildings_id.WaterWheel)
                {
                    prefabType = PrefabType.WaterWheel;
                }
                break;

            case buildings_building_type.Collect:
                prefabType = PrefabType.Collect;
                break;

            case buildings_building_type.ItemAutoCollector:
                prefabType = PrefabType.ItemAutoCollector;
                break;

            default:
                break;
        }

        GameObject prefab;
        if (!buildingPrefabs.TryGetValue(prefabType, out prefab))
        {
            // The path is the folder plus the enum member's name, e.g.
            // "Prefab/Buildings/WorkShop", so renaming a PrefabType member changes which resource
            // is loaded. A null result is cached as well, so a missing resource is not looked up
            // again.
            prefab = Resources.Load(BUILDING_PREFAB_PATH + prefabType) as GameObject;

            buildingPrefabs[prefabType] = prefab;
        }

        return prefab;
    }

    /// <summary>
    /// 売却ボタン操作に応じて、削除対象の建物GameObjectを破棄する。
    /// </summary>
    /// <param name="id"></param>
    public void RemoveBuildingObject(int id)
    {
        // Unknown ids are ignored. The entry is removed from the table before Destroy, and the
        // PlayerBuilding's BuildingObject reference is left as it is.
        if (playerbuildingInBuildingObject.ContainsKey(id))
        {
            var obj = playerbuildingInBuildingObject[id];
            playerbuildingInBuildingObject.Remove(id);
            Destroy(obj);
        }
    }

    /// <summary>
    /// 建物に固有のカスタムスクリプトを追加する
    /// </summary>
    /// <returns></returns>
    private void AttachCustomScriptToBuildingObject(PlayerBuilding playerBuilding)
    {
        // Needs playerBuilding.BuildingObject to be set already, which CreateBuilding does before
        // calling this.
        var buildingid = (buildings_id)playerBuilding.BuildingId;

        switch (buildingid)
        {
            case buildings_id.CircusTent:
                var shop0 = playerBuilding as PlayerShopBuilding;
                // Both circus-tent ids get the tent action only when the entry is not a
                // PlayerShopBuilding or has no accessories.
                if (shop0 == null || !shop0.Accessories.Any())
                {
                    SE9UnityTools.GetOrAddComponent<LSCircusTentAction>(playerBuilding.BuildingObject);
                }
                break;

            case buildings_id.CircusTentVP:
                var shop1 = playerBuilding as PlayerShopBuilding;
                if (shop1 == null || !shop1.Accessories.Any())
                {
                    SE9UnityTools.GetOrAddComponent<LSCircusTentAction>(playerBuilding.BuildingObject);
                }
                break;
            case buildings_id.JheonsShop:
                SE9UnityTools.GetOrAddComponent<JheonsShopController>(playerBuilding.BuildingObject);
                break;
        }

        // Independent of the id switch, any ridable building also gets BuildingRideController.
        if (playerBuilding.BuildingData.IsRidable)
        {
            SE9UnityTools.GetOrAddComponent<BuildingRideController>(playerBuilding.BuildingObject);
        }
    }

    /// <summary>
    /// Gives the panel opened when the player's own building is tapped; CreateBuilding uses it in
    /// the player scene. Null data returns None without a warning. Fishing and Exchange buildings
    /// without a dedicated panel, and unlisted types, fall through to a warning and PanelType.None.
    /// </summary>
    public PanelType GetBuildingPanelType(Building buildingTableItem)
    {
        if (buildingTableItem == null)
        {
            return PanelType.None;
        }

        buildings_building_type buildingType = buildingTableItem.BuildingType;
        buildings_id buildingId = (buildings_id)buildingTableItem.Id;

        switch (buildingType)
        {
            case buildings_building_type.House:
                return PanelType.HousePanel;

            case buildings_building_type.Shop:
                return PanelType.LSPanelShop;

            case buildings_building_type.Craft:
                return PanelType.WorkShopPanel;

            case buildings_building_type.Stop:
                return PanelType.VehicleStationPanel;

            case buildings_building_type.Deco:
                return PanelType.LSBonusPanel;

            case buildings_building_type.Gate:
                return PanelType.LSGatePanel;

            case buildings_building_type.Fishing:
                if (buildingId == buildings_id.FishingHouse)
                {
                    return PanelType.FishingPanel;
                }

                if (buildingId == buildings_id.KeseranPasaranBottle)
                {
                    return PanelType.KeseranPasaranPanel;
                }

                if (buildingId == buildings_id.ContinuousCollectionForest
                 || buildingId == buildings_id.ContinuousCollectionCraft
                 || buildingId == buildings_id.ContinuousCollectionSweets)
                {
                    return PanelType.LSPanelContinuousCollection;
                }
                if (buildingId == buildings_id.SweetsShooter)
                {
                    return PanelType.SweetsCatchPanel;
                }

                if ((int)buildingId == petSettingItem.PetHouseBuildingId)
                {
                    return PanelType.LSPanelPetHouse;
                }

                break;

            case buildings_building_type.Exchange:
                if (buildingId == buildings_id.WaterWheel)
                {
                    return PanelType.WaterWheelPanel;
                }
                break;
            case buildings_building_type.Collect:
                return PanelType.Collect;

            case buildings_building_type.MissionLibrary:
                return PanelType.LSPanelMissionLibrary;

            case buildings_building_type.TakarakujiSeller:
                return PanelType.LSPanelTakarakujiSeller;

            case buildings_building_type.ItemAutoCollector:
                return PanelType.LSPanelItemAutoCollector;

            default:
                break;
        }

        SE9Logger.LogWarning(string.Format("unknown building type: {0}, id: {1}", buildingType, (int)buildingId));
        return PanelType.None;
    }

    /// <summary>
    /// フロアを生成
    /// </summary>
    /// <param name="floorBuilding"></param>
    /// <returns></returns>
    public GameObject CreateFloor(Building floorBuilding, int leftSection)
    {
        // Preview overload with no player data, so nothing is registered and no status changes.
        // StartDecoConstructionMode uses it.
        return CreateFloor(floorBuilding, null, leftSection);
    }

    /// <summary>
    /// フロアを生成
    /// </summary>
    /// <param name="floorBuilding"></param>
    /// <param name="decoBuilding">配置済フロアの場合、対応する PlayerDecoBuilding　を渡す．</param>
    /// <returns></returns>
    public GameObject CreateFloor(Building floorBuilding, PlayerDecoBuilding decoBuilding)
    {
        // decoBuilding must be non-null, since its LeftSection is read first.
        return CreateFloor(floorBuilding, decoBuilding, decoBuilding.LeftSection);
    }

    /// <summary>
    /// Loads the shared floor prefab, names the clone after the Building and places it under the
    /// decoFloor container at the position derived from its sections. The panel type depends on
    /// whose street is shown. Returns null when the prefab cannot be loaded.
    /// </summary>
    public GameObject CreateFloor(Building floorBuilding, PlayerDecoBuilding decoBuilding, int leftSection)
    {

        GameObject prefab = Resources.Load(FLOOR_PREFAB_PATH) as GameObject;
        if (prefab == null)
        {
            return null;
        }

        // ゲームオブジェクトを生成
        GameObject go = Instantiate(prefab) as GameObject;

        FloorController floorController = go.GetComponent<FloorController>();
        floorController.BuildingData = floorBuilding;

        go.name = floorBuilding.Name;

        // transform
        Transform transform = go.transform;
        // The parent is set first, so the scale, position and rotation that follow are local to
        // decoFloor.
        transform.parent = LSGameManager.Instance.decoFloor.transform;
        transform.localScale = Vector3.one;
        transform.localPosition = GetFloorPosition(leftSection, floorBuilding.Width);
        transform.localRotation = Quaternion.Euler(Vector3.zero);

        // BuildingPanel
        LSPanelEvent panelEvent = go.GetComponent<LSPanelEvent>();
        if (panelEvent != null)
        {
            // フレンド踏み台だったら
            if (!LSGameManager.IsPlayerScene)
            {
                panelEvent.panelType = PanelType.LSPanelFriendBuilding;
            }
            // プレイヤー踏み台だったら
            else
            {
                panelEvent.panelType = PanelType.LSPanelBuildingUtility;
            }
        }

        // プレイヤーのデータを設定しているならば
        if (decoBuilding != null)
        {
            decoBuilding.BuildingObject = go;

            // 状態を変える
            decoBuilding.Status = player_buildings_status.ConstructCompleted;
            floorController.DecoBuildingData = decoBuilding;

            // If the id is already registered, the table keeps its first object; the new object is
            // still returned and linked to the deco building.
            if (!playerbuildingInBuildingObject.ContainsKey(decoBuilding.Id))
            {
                playerbuildingInBuildingObject.Add(decoBuilding.Id, go);
            }
        }

        return go;
    }

    public static Vector3 GetFloorPosition(PlayerDecoBuilding playerFloor)
    {
        return GetFloorPosition(playerFloor.LeftSection, playerFloor.Width);
    }

    /// <summary>
    /// x is the centre of the covered sections as given by LSMoveObjectUtil; y and z are fixed for
    /// the floor lane.
    /// </summary>
    public static Vector3 GetFloorPosition(int leftSection, int width)
    {
        float centerPositionX = LSMoveObjectUtil.ConvertSectionCenterPositionX(leftSection, width);
        return new Vector3(centerPositionX, -90.0f, -0.2f);
    }

    public GameObject CreateWallpaper(Building wallpaperBuilding, int leftSection)
    {
        return CreateWallpaper(wallpaperBuilding, null, leftSection);
    }

    /// <summary>
    /// 壁紙を生成
    /// </summary>
    /// <param name="wallpaperBuilding"></param>
    /// <returns></returns>
    public GameObject CreateWallpaper(Building wallpaperBuilding, PlayerBuilding playerBuilding)
    {
        return CreateWallpaper(wallpaperBuilding, playerBuilding, playerBuilding.LeftSection);
    }

    /// <summary>
    /// Follows the same steps as CreateFloor, but under the wallpaper container and without setting
    /// rotation. With player data it marks the wallpaper ConstructCompleted and registers it, and
    /// Dictionary.Add throws if that id is already in the table.
    /// </summary>
    public GameObject CreateWallpaper(Building wallpaperBuilding, PlayerBuilding playerBuilding, int leftSection)
    {
        GameObject prefab = Resources.Load(WALLPAPAER_PREFAB_PATH) as GameObject;
        if (prefab == null)
        {
            return null;
        }

        // ゲームオブジェクトを生成
        GameObject go = Instantiate(prefab) as GameObject;

        WallpaperController wallpaperController = go.GetComponent<WallpaperController>();
        wallpaperController.BuildingData = wallpaperBuilding;

        go.name = wallpaperBuilding.Name;

        // transform
        Transform transform = go.transform;
        transform.parent = LSGameManager.Instance.wallpaper.transform;
        transform.localScale = Vector3.one;
        transform.localPosition = GetWallpaperPosition(leftSection, wallpaperBuilding.Width);

        // BuildingPanel
        LSPanelEvent panelEvent = go.GetComponent<LSPanelEvent>();
        if (panelEvent != null)
        {
            // フレンド踏み台だったら
            if (!LSGameManager.IsPlayerScene)
            {
                panelEvent.panelType = PanelType.LSPanelFriendBuilding;
            }
            // プレイヤー踏み台だったら
            else
            {
                panelEvent.panelType = PanelType.LSPanelBuildingUtility;
            }
        }

        // プレイヤーのデータを設定しているならば
        if (playerBuilding != null)
        {
            playerBuilding.BuildingObject = go;

            // 状態を変える
            playerBuilding.Status = player_buildings_status.ConstructCompleted;
            wallpaperController.PlayerBuildingData = playerBuilding;

            playerbuildingInBuildingObject.Add(playerBuilding.Id, go);
        }

        return go;
    }

    public static Vector3 GetWallpaperPosition(PlayerBuilding playerWallpaper)
    {
        return GetWallpaperPosition(playerWallpaper.LeftSection, playerWallpaper.Width);
    }

    public static Vector3 GetWallpaperPosition(int leftSection, int width)
    {
        float centerPositionX = LSMoveObjectUtil.ConvertSectionCenterPositionX(leftSection, width);
        return new Vector3(centerPositionX, 0.0f, 0.0f);
    }

    /// <summary>
    /// Places a newly bought pin. It first commits or cancels any floating move, so that move mode
    /// is free for the new pin. It then picks the vacant pin section nearest the screen centre,
    /// creates the pin with its present box and puts it straight into move mode.
    /// </summary>
    public void PinAdded(PlayerBuilding playerBuilding)
    {
        if (!playerBuilding.IsPin()) return;

        FinishFloatingBuildingMode();

        playerBuilding.LeftSection = Instance.GetProperVacantSectionNumber(playerBuilding.BuildingData, false, false, true, playerBuilding);
        float centerPositionX = LSMoveObjectUtil.ConvertSectionCenterPositionX(playerBuilding.LeftSection, playerBuilding.Width);
        GameObject buildingObject = CreatePin(playerBuilding, centerPositionX);

        if (buildingObject != null)
        {
            // 引越しボックスの生成
            // ピンはアニメーションが逆なのでtrue
            PinController controller = buildingObject.GetComponent<PinController>();
            PresentBoxController presentBox = GetPresentBoxController(playerBuilding);
            presentBox.ShowPresentBox(buildingObject, true);

            StartMoveMode(controller, isTargetNewBuilding: true);

            // Saving is deferred by one frame through CallAfterFrames, while OnBuildingBought
            // fires right away.
            SE9UnityTools.CallAfterFrames(1, LSGameManager.Instance.SavePlayerData, this);
            if (OnBuildingBought != null)
                OnBuildingBought(playerBuilding);
        }
    }

    /// <summary>
    /// Returns null when the pin has no building data or the pin prefab cannot be loaded. Otherwise
    /// it links the object and the PlayerBuilding both ways, places the object under the buildings
    /// container at the given x, and registers it. A pin id already in the table makes
    /// Dictionary.Add throw.
    /// </summary>
    public GameObject CreatePin(PlayerBuilding playerBuilding, float localPositionX)
    {
        if (playerBuilding.BuildingData == null)
        {
            return null;
        }

        GameObject prefab = Resources.Load(PIN_PREFAB_PATH) as GameObject;
        if (prefab == null)
        {
            return null;
        }

        GameObject go = Instantiate(prefab) as GameObject;
        go.name = playerBuilding.Name;

        PinController bpScript = go.GetComponent<PinController>();
        playerBuilding.BuildingObject = go;
        bpScript.PlayerBuildingData = playerBuilding;

        Transform transform = go.transform;
        transform.parent = LSGameManager.Instance.buildings.transform;
        transform.localScale = Vector3.one;
        transform.localPosition = new Vector3(localPositionX, -120.0f, -100.0f);

        // Panel
        LSPanelEvent panelEvent = go.GetComponent<LSPanelEvent>();
        if (panelEvent != null)
        {
            panelEvent.panelType = PanelType.Pin;
        }

        if (!bpScript.enableDelayLoading) // フレンド画面ではローディングしないのでピンはここで加工済み画像を設定する
        {
            bpScript.LoadAnimation(true);
        }

        // 辞書に格納
        playerbuildingInBuildingObject.Add(playerBuilding.Id, go);

        return go;
    }

    /// <summary>
    /// Plain purchase with no gacha series, cost type None and no stamps.
    /// </summary>
    public void BuildingAdded(PlayerBuilding playerBuilding)
    {
        BuildingAdded(playerBuilding, null, LSPremiumGachaController.CostType.None);
    }

    /// <summary>
    /// Purchase flow for a building. Deco roads are ignored, and any floating move is committed or
    /// cancelled. The building gets the vacant building-lane section nearest the screen centre. The
    /// created object receives a present box and joins the deployment queue with its gacha details.
    /// ProcessDeploymentBuildings then runs at once, so move mode can start in the same frame when
    /// its other guards pass.
    /// </summary>
    public void BuildingAdded(PlayerBuilding playerBuilding, GachaSeries gachaSeries, LSPremiumGachaController.CostType gachaCostType, int addStampCount = 0)
    {
        if (playerBuilding.IsDecoRoad())
        {
            Debug.Log("there are nothing to do with deco road...");
            return;
        }

        FinishFloatingBuildingMode();

        // LeftSection is overwritten before CreateBuilding, because CreateBuilding positions the
        // object from it.
        playerBuilding.LeftSection = Instance.GetProperVacantSectionNumber(playerBuilding.BuildingData, false, false, false, playerBuilding);

        GameObject buildingObject = CreateBuilding(playerBuilding, isNew: true);
        if (buildingObject != null)
        {
            // 引越しボックスの生成
            BuildingController controller = buildingObject.GetComponent<BuildingController>();
            PresentBoxController presentBox = GetPresentBoxController(playerBuilding);
            // Gacha series, cost type and stamp count are stored on the controller; the
            // single-argument overload passes null, None and 0.
            controller.GachaSeries = gachaSeries;
            controller.GachaCostType = gachaCostType;
            controller.AddStampCount = addStampCount;

            presentBox.ShowPresentBox(buildingObject, false);
            deploymentBuildings.Add(controller);

            if (OnBuildingBought != null)
                OnBuildingBought(playerBuilding);

            ProcessDeploymentBuildings();
        }
    }

    /// <summary>
    /// Instantiates the prefab chosen by GetBuildingPrefab and links the object and its data. The
    /// controller is initialised before any custom scripts are attached; the object is then
    /// positioned from LeftSection and registered. Returns null when the data or the prefab is
    /// missing. The id must not already be in the table, since Dictionary.Add throws on a duplicate
    /// key.
    /// </summary>
    public GameObject CreateBuilding(PlayerBuilding playerBuilding, bool isNew = false)
    {
        if (playerBuilding.BuildingData == null)
        {
            return null;
        }

        UnityEngine.Object prefab = GetBuildingPrefab(playerBuilding.BuildingData);
        if (prefab == null)
        {
            return null;
        }

        // 取得したプレハブを元にゲームオブジェクトを作る
        GameObject go = Instantiate(prefab) as GameObject;
        go.name = playerBuilding.Name;

        // The prefab must carry a BuildingController, because Initialize is called on it without a
        // null check.
        BuildingController bpController = go.GetComponent<BuildingController>();
        playerBuilding.BuildingObject = go;
        bpController.Initialize(playerBuilding);

        AttachCustomScriptToBuildingObject(playerBuilding);

        Transform transform = go.transform;
        transform.parent = LSGameManager.Instance.buildings.transform;
        transform.localScale = Vector3.one;
        transform.localPosition = GetBuildingPosition(playerBuilding, LSGameManager.CurrentScene);

        // プレハブにセットしているパネルはプレイヤーの家に合わせている
        // 違うならパネルの種類を差し替える
        LSPanelEvent panelEvent = go.GetComponent<LSPanelEvent>();
        if (panelEvent != null)
        {
            // フレンド踏み台だったら
            if (!LSGameManager.IsPlayerScene)
            {
                panelEvent.panelType = PanelType.LSPanelFriendBuilding;
            }
            // プレイヤー踏み台だったら
            else
            {
                panelEvent.panelType = GetBuildingPanelType(playerBuilding.BuildingData);
            }
        }

        // 辞書に格納
        playerbuildingInBuildingObject.Add(playerBuilding.Id, go);

        // アップグレード開始のイベントをここで拾ってから、 BuildingManager を通じて発火する
        bpController.OnBuildingUpgradeStarted += delegate(PlayerBuilding playerBldg)
        {
            // Listeners of the manager's event thereby hear upgrade starts from every building
            // created here.
            if (OnBuildingUpgradeStarted != null)
                OnBuildingUpgradeStarted(playerBldg);
        };

        BuildingIconController iconController = bpController.gameObject.GetComponent<BuildingIconController>();
        if (iconController != null)
        {
            // Stock-icon clicks go to HandleOnShopStockIconClicked, which raises
            // OnShopStockIconClicked with the building's controller.
            iconController.OnStockIconClicked += this.HandleOnShopStockIconClicked;
        }

        return go;
    }

    /// <summary>
    /// x is the centre of the building's sections. The switch reads LSGameManager.CurrentScene, and
    /// the Forest scene places buildings 20 units along z.
    /// </summary>
    public static Vector3 GetBuildingPosition(PlayerBuilding playerBuilding, scenes_id sceneId)
    {
        float centerPositionX = LSMoveObjectUtil.ConvertSectionCenterPositionX(playerBuilding.LeftSection, playerBuilding.Width);

        switch (LSGameManager.CurrentScene)
        {
        case scenes_id.Forest:
            return new Vector3(centerPositionX, 0.0f, 20.0f);
        default:
            return new Vector3(centerPositionX, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Lists section numbers from the scene's minimum up to, but excluding, its maximum: min 1 and
    /// max 5 give 1, 2, 3, 4. scenes_id.None means the current scene.
    /// </summary>
    public List<int> GetAllSectionNoList(scenes_id sceneId = scenes_id.None)
    {
        if (sceneId == scenes_id.None)
        {
            sceneId = LSGameManager.CurrentScene;
        }

        var list = new List<int>();

        var minSection = LSGameManager.sectionManager.GetSceneMinimumSection(sceneId);
        var maxSection = LSGameManager.sectionManager.GetSceneMaxSection(sceneId);

        for (var i = minSection; i < maxSection; i++)
        {
            list.Add(i);
        }

        return list;
    }

    /// <summary>
    /// 設置できる空き区画を取得する
    /// 戻り値が０以下は失敗
    /// </summary>
    /// <param name="buildingData"></param>
    /// <param name="isDecoRoad"></param>
    /// <param name="isWallpaper"></param>
    /// <param name="isPin"></param>
    /// <returns></returns>
    public int GetProperVacantSectionNumber(Building buildingData, bool isDecoRoad = false, bool isWallpaper = false, bool isPin = false, PlayerBuilding playerBuilding = null)
    {
        List<int> allSections;

        // 踏み台の場合
        PlayerBuildingSet playerBuildingSet = LSGameManager.GameContext.ActiveStreet.PlayerBuildings;
        // For DecoFloor, an empty GetSectionNoDecoFloorList returns 0 at once. The list is then
        // replaced by the lane's vacant sections, and only DecoFloor gets the second empty check.
        if (buildingData.Id == (int)buildings_id.DecoFloor)
        {
            // 一つでも空いてないと区画取れない
            allSections = playerBuildingSet.GetSectionNoDecoFloorList();
            if (allSections.Count <= 0)
            {
                return 0;
            }
        }

        // The flags are checked in the order road, wallpaper, pin, so the first true one sets the
        // lane; if all are false, the building lane is used.
        BuildingLaneType lane;
        if (isDecoRoad)
        {
            lane = BuildingLaneType.Road;
        }
        else if (isWallpaper)
        {
            lane = BuildingLaneType.Wallpaper;
        }
        else if (isPin)
        {
            lane = BuildingLaneType.Pin;
        }
        else
        {
            lane = BuildingLaneType.Building;
        }

        allSections = playerBuildingSet.GetValidVacantSections(
            lane, 
            LSGameManager.CurrentScene,
            buildingData.Width, playerBuilding
            );

        // 一つでも空いてないと区画取れない
        if (buildingData.Id == (int)buildings_id.DecoFloor &&
            allSections.Count <= 0 )
        {
            return 0;
        }

        // カメラから一番近いセクションを探すよ

        LSGameManager gameManager = LSGameManager.Instance;
        var t = gameManager.buildings.transform;
        // The bottom-centre viewport point of the main 3D camera is converted into the buildings
        // container's local space. sectionNo is therefore the fractional section under the
        // horizontal centre of the screen.
        var cPos = gameManager.main3dCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 0, 0));
        var localPos = t.InverseTransformPoint(cPos);

        float sectionNo = LSMoveObjectUtil.ConvertXPositionToSectionNumber(localPos.x);

        int nearestSection = 0;
        int nearestDataKey = 0;
        float lastDistance = -1;

        // Finds the vacant section nearest to sectionNo; the strict comparison keeps the first one
        // on ties. For example, vacant sections [3,4,5,8,9] and sectionNo 8.4 pick 8 at index 3.
        for (int i = 0; i < allSections.Count; i++)
        {
            float distance = Mathf.Abs(sectionNo - allSections [i]);

            if (lastDistance < 0 || (lastDistance >= 0 && lastDistance > distance))
            {
                nearestSection = allSections [i];
                nearestDataKey = i;
                lastDistance = distance;
            }
        }

        // 設置する建物の大きさで場所が必要
        int needSpace = 0;
        int determinedSection = 0;
        // Walks left from the nearest index over at most Width entries while they stay
        // consecutive, and returns the leftmost one reached. In the example above with width 2, 8
        // is taken; 5 is less than 8-1, so the walk stops and 8 is returned. With vacant sections
        // [3,4,5], sectionNo 5.2 and width 3, the walk returns 3.
        for (int i = nearestDataKey; i > nearestDataKey - buildingData.Width; i--)
        {
            // 配列がこれ以上ないならbreak
            if (i < 0)
            {
                break;
            }

            // 空いてないならbreak
            if (allSections [i] < nearestSection - needSpace)
            {
                break;
            }

            determinedSection = allSections [i];
            needSpace ++;
        }

        return determinedSection;
    }

    /// <summary>
    /// Registers an object created elsewhere, so that ResetBuildings, RemoveBuildingObject and the
    /// door lookups see it; Dictionary.Add throws if the id is already present.
    /// </summary>
    public void AddBuildingObject(PlayerBuilding playerBuilding, GameObject buildingObj)
    {
        playerbuildingInBuildingObject.Add(playerBuilding.Id, buildingObj);
    }

    public void MoveCameraInFrontOfBuilding(Transform trans)
    {
        // The coroutine runs on this manager, so destroying the manager or deactivating its
        // GameObject stops the camera motion.
        StartCoroutine(_MoveCameraInFrontOfBuilding(trans));
    }

    /// <summary>
    /// Eases only the camera's x towards the target's x with SmoothDamp (smooth time 0.1 s), one
    /// step per frame; the camera's y and z are kept. If the two x values already match at the
    /// start, the loop is skipped.
    /// </summary>
    public IEnumerator _MoveCameraInFrontOfBuilding(Transform trans)
    {
        Transform main3dCameraTransform = LSGameManager.Instance.main3dCamera.transform;
        float distanceXToCamera = Mathf.Abs(main3dCameraTransform.position.x - trans.position.x);
        float velocity = 0.0f;

        while (distanceXToCamera > 0.0f)
        {
            float xPosition = Mathf.SmoothDamp(main3dCameraTransform.position.x, trans.position.x, ref velocity, 0.1f);

            main3dCameraTransform.position = new Vector3(xPosition, main3dCameraTransform.position.y, main3dCameraTransform.position.z);
            distanceXToCamera = Mathf.Abs(main3dCameraTransform.position.x - trans.position.x);

            // SmoothDamp slows down as it nears the target, so this cutoff ends the motion once
            // the gap is under 0.2 units.
            if (distanceXToCamera < 0.2f)
            {
                break;
            }

            yield return null;
        }
    }

    public bool IsBuildingFloating()
    {
        // True while any mode is active, not only move mode.
        return CurrentMode != null;
    }

    public void HandleOnShopStockIconClicked(BuildingIconController iconController)
    {
        if (iconController == null || iconController.gameObject == null)
        {
            return;
        }
        if (OnShopStockIconClicked != null)
        {
            // The controller is read from the icon's own GameObject, so the event receives null if
            // that object has no BuildingController.
            var bc = iconController.GetComponent<BuildingController>();
            OnShopStockIconClicked(bc);
        }
    }

    public IEnumerable<GameObject> GetAllBuildingObjects()
    {
        // Returns the table's live value collection; adding or removing objects while enumerating
        // it throws.
        return playerbuildingInBuildingObject.Values;
    }

    public void FinishFloatingBuildingMode()
    {
        // Only move mode is resolved here, and a commit that fails is cancelled instead. Any other
        // active mode is left running.
        if (CurrentMode != null && CurrentMode is BuildingMoveMode)
        {
            var buildingMoveMode = CurrentMode as BuildingMoveMode;
            if (!buildingMoveMode.Commit())
            {
                buildingMoveMode.Cancel();
            }
        }
    }

    #region ドアを取得

    private GameObject GetDoor(int buildingId)
    {
        // Takes the first player building with this building id on the active street and returns
        // its registered object, or null when either is missing.
        PlayerBuilding playerBuilding = LSGameManager.GameContext.ActiveStreet.PlayerBuildings.GetByBuildingId(buildingId, false, false, false).FirstOrDefault();

        if (playerBuilding != null)
        {
            if (playerbuildingInBuildingObject.ContainsKey(playerBuilding.Id))
            {
                return playerbuildingInBuildingObject[playerBuilding.Id];
            }
        }
        return null;
    }

    /// <summary>
    /// Maps the destination scene to the door object in the current scene. For Loft the door
    /// depends on which scene is current, and any other combination gives null.
    /// </summary>
    public GameObject GetDoorObject(scenes_id sceneId)
    {
        switch (sceneId)
        {
        case scenes_id.Forest:
            return GetDoor((int)buildings_id.UnderBridgeTransportObject);

        case scenes_id.Craft:
            return GetDoor((int)buildings_id.FactoryDoor);

        case scenes_id.Sweets:
            return GetDoor((int)buildings_id.SweetsDoor);

        case scenes_id.Loft:
            switch (LSGameManager.CurrentScene)
            {
            case scenes_id.Forest:
                return GetDoor((int)buildings_id.BackDoor);

            case scenes_id.Craft:
                return GetDoor((int)buildings_id.FactoryEntry);

            case scenes_id.Sweets:
                return GetDoor((int)buildings_id.SweetsEntry);

            default:
                break;
            }
            break;
        }

        return null;
    }

    #endregion

    #region BuildingMoveMode

    public BuildingMoveMode StartMoveMode(IBuildingMoveModeTarget target, bool isTargetNewBuilding)
    {
        // Like every Start*Mode method, this refuses with a warning and returns null while another
        // mode is active, so callers must handle null.
        if (CurrentMode != null)
        {
            Debug.LogWarning("There are another mode started: " + CurrentMode);
            return null;
        }

        var scene = LSGameManager.CurrentScene;
        CurrentMode = new BuildingMoveMode(context.ActiveStreet, scene, target, isTargetNewBuilding);

        return CurrentMode as BuildingMoveMode;
    }

    private void OnTapWhileMoveMode(IBuildingManagerMode mode, TapGesture gesture)
    {
        var buildingMoveMode = mode as BuildingMoveMode;

        //UI上での TAP は無視する
        if (IsOnCurrentWindow(gesture.Position)) return;

        // The tap's screen point becomes a fractional section number on the buildings plane for
        // MoveTo.
        float r = ScreenPointToSectionPosition(gesture.Position);

        buildingMoveMode.MoveTo(r);
    }

    #endregion


    #region BuildingReplaceMode

    public BuildingReplaceMode StartReplaceMode(IBuildingReplaceModeTarget target)
    {
        if (CurrentMode != null)
        {
            Debug.LogWarning("There are another mode started: " + CurrentMode);
            return null;
        }

        var scene = LSGameManager.CurrentScene;
        CurrentMode = new BuildingReplaceMode(context.ActiveStreet, scene, target);

        return CurrentMode as BuildingReplaceMode;
    }

    private void OnTapWhileReplaceMode(IBuildingManagerMode mode, TapGesture gesture)
    {
        var buildingReplaceMode = mode as BuildingReplaceMode;

        // Commits on a tapped building of the mode's lane; taps on other lanes or on empty space
        // do nothing.
        var target = GetTappedBuilding(gesture, buildingReplaceMode.LaneType);
        if (target != null)
        {
            buildingReplaceMode.Commit(target);
        }
    }

    #endregion


    #region BuildingInsertMode

    public BuildingInsertMode StartInsertMode(IBuildingInsertModeTarget target, bool isMovingToEmptySectionEnabled)
    {
        if (CurrentMode != null)
        {
            Debug.LogWarning("There are another mode started: " + CurrentMode);
            return null;
        }

        var scene = LSGameManager.CurrentScene;
        // isMovingToEmptySectionEnabled is passed to BuildingInsertMode unchanged.
        CurrentMode = new BuildingInsertMode(context.ActiveStreet, scene, target, isMovingToEmptySectionEnabled);

        return CurrentMode as BuildingInsertMode;
    }

    private void OnTapWhileInsertMode(IBuildingManagerMode mode, TapGesture gesture)
    {
        var buildingInsertMode = mode as BuildingInsertMode;

        //UI上での TAP は無視する
        if (IsOnCurrentWindow(gesture.Position)) return;

        buildingInsertMode.InsertTo(ScreenPointToSectionPosition(gesture.Position));
    }

    #endregion


    #region DecoMode

    public DecoConstructionMode StartDecoConstructionMode(Building targetDeco, int initialLeftSection)
    {
        if (CurrentMode != null)
        {
            Debug.LogWarning("There are another mode started: " + CurrentMode);
            return null;
        }

        // Clamps the start section into the section manager's range; for example, 55 with a range
        // of 1 to 40 becomes 40. It then creates an unregistered preview floor or wallpaper; other
        // lanes throw NotSupportedException.
        initialLeftSection = Mathf.Clamp(initialLeftSection, sectionManager.MinimumSectionNumber, sectionManager.MaxSectionNumber);

        GameObject gameObject;

        switch (targetDeco.LaneType)
        {
        case BuildingLaneType.Road:
            gameObject = CreateFloor(targetDeco, initialLeftSection);
            break;
        case BuildingLaneType.Wallpaper:
            gameObject = CreateWallpaper(targetDeco, initialLeftSection);
            break;
        default:
            throw new NotSupportedException("Not supported lane type: " + targetDeco.LaneType);
        }

        if (gameObject == null)
        {
            Debug.LogError("Failed to create building object");
            return null;
        }

        // The preview object must have a component implementing IDecoConstructionModeTarget, or
        // the mode is not started.
        IDecoConstructionModeTarget target = (IDecoConstructionModeTarget)gameObject.GetComponent(typeof(IDecoConstructionModeTarget));
        if (target == null)
        {
            Debug.LogError("Target of DecoConstructionMode must implements IDecoCOnstructionModeTarget.");
            return null;
        }

        return StartDecoConstructionMode(target, initialLeftSection);
    }

    public DecoConstructionMode StartDecoConstructionMode(IDecoConstructionModeTarget target, int initialLeftSection)
    {
        if (CurrentMode != null)
        {
            Debug.LogWarning("There are another mode started: " + CurrentMode);
            return null;
        }

        var scene = LSGameManager.CurrentScene;
        // The lane comes from the target itself rather than from a Building record.
        CurrentMode = new DecoConstructionMode(context.ActiveStreet, scene, target.LaneType, target, initialLeftSection);

        return CurrentMode as DecoConstructionMode;
    }

    private void OnTapWhileDecoConstructionMode(IBuildingManagerMode mode, TapGesture gesture)
    {
        var decoConstructionMode = mode as DecoConstructionMode;

        //UI上での TAP は無視する
        if (IsOnCurrentWindow(gesture.Position)) return;

        decoConstructionMode.MoveTo(ScreenPointToSectionPosition(gesture.Position));
    }

    #endregion


    #region BuildingRangeSelectionMode

    public BuildingRangeSelectionMode StartRangeSelectionMode(BuildingLaneType laneType, PlayerBuilding selectionBase)
    {
        if (CurrentMode != null)
        {
            Debug.LogWarning("There are another mode started: " + CurrentMode);
            return null;
        }

        // Clones the range-selection prefab for the lane, parents it under that lane's container
        // and resets its transform before starting the mode. Other lanes throw ArgumentException.
        var gm = LSGameManager.Instance;

        IBuildingRangeSelectionModeTarget originalSel;
        Transform parent;
        switch (laneType)
        {
        case BuildingLaneType.Building:
            originalSel = buildingRangeSelectionPrefab;
            parent = gm.buildings.transform;
            break;
        case BuildingLaneType.Road:
            originalSel = floorRangeSelectionPrefab;
            parent = gm.decoFloor.transform;
            break;
        case BuildingLaneType.Wallpaper:
            originalSel = wallpaperRangeSelectionPrefab;
            parent = gm.wallpaper.transform;
            break;
        default:
            throw new ArgumentException("Cannot start range selection mode for " + laneType, "laneType");
        }

        var selection = (IBuildingRangeSelectionModeTarget)Instantiate((UnityEngine.Object)originalSel);
        var t = ((MonoBehaviour)selection).transform;
        t.parent = parent;
        SE9UnityTools.ResetTransform(t);

        return StartRangeSelectionMode(selection, laneType, selectionBase);
    }

    public BuildingRangeSelectionMode StartRangeSelectionMode(
        IBuildingRangeSelectionModeTarget selection,
        BuildingLaneType laneType,
        PlayerBuilding selectionBase,
        IEnumerable<PlayerBuilding> initialSelections = null)
    {
        if (CurrentMode != null)
        {
            Debug.LogWarning("There are another mode started: " + CurrentMode);
            return null;
        }

        var scene = LSGameManager.CurrentScene;
        // initialSelections may be null; it is passed on unchanged.
        CurrentMode = new BuildingRangeSelectionMode(context.ActiveStreet, scene, laneType, selection, selectionBase, initialSelections);

        return CurrentMode as BuildingRangeSelectionMode;
    }

    private void OnTapWhileRangeSelectionMode(IBuildingManagerMode mode, TapGesture gesture)
    {
        var rangeSelectionMode = mode as BuildingRangeSelectionMode;

        //UI上での TAP は無視する
        if (IsOnCurrentWindow(gesture.Position)) return;

        var target = GetTappedBuilding(gesture, rangeSelectionMode.LaneType);
        if (target != null)
        {
            // Each tapped building of the matching lane grows or shrinks the selection.
            rangeSelectionMode.ExpandOrShrinkTo(target);
        }
    }

    #endregion

    #region Deploying Mode

    /// <summary>
    /// Called from Update in the player scene and right after BuildingAdded.
    /// </summary>
    private void ProcessDeploymentBuildings()
    {
        // 経由して来た Scene がプレイ開始から最初の Scene であれば Player の建物配置があるので、すぐ移動を開始しない
        if (LSGameManager.GameState != LSGameState.Playing ||
            deploymentBuildings.Count <= 0)
        {
            return;
        }

        // Nothing is taken from the queue while the moving-building panel is open or before the
        // play button has been pushed.
        if (SE9UIManager.WindowIsShown<LSMovingBuildingPanel>() || !LSGameManager.WasPlayButtonPushed)
        {
            return;
        }

        // Only one deploying building is taken per call, FIFO. The rest wait until no mode is
        // active, because StartMoveMode returns null while another mode runs. In that case the
        // building stays in the queue.
        if (CurrentMode != null)
        {
            return;
        }

        BuildingController bc = deploymentBuildings [0];
        // The entry is removed before StartMoveMode; the CurrentMode check above ensures
        // StartMoveMode does not refuse it.
        deploymentBuildings.RemoveAt(0);

        StartMoveMode(bc, isTargetNewBuilding: true);
    }

    #endregion

    private void OnPlayerLevelUp(Player player)
    {
        // Each level-up starts a prefetch of the asset bundles that the downloader selects; the
        // null second argument is passed straight through.
        var downloader = new LSBuildingAssetBundleDownloader();
        downloader.Download(downloader.GetAssetBundlesDataToPrefetch(), null);
    }

    #region TapEventFilter

    /// <summary>
    /// Built lazily on the first tap; maps each mode's exact runtime type to its tap handler.
    /// </summary>
    private Dictionary<Type, Action<IBuildingManagerMode, TapGesture>> tapEventHandlers;

    public event Action<BuildingController> OnShopStockIconClicked;

    /// <summary>
    /// Registered with TapManager.CanReceiveGesture. While a mode is active, the tap goes to that
    /// mode's handler and false is returned; a subclass of a listed mode type matches no entry.
    /// Taps stay blocked for one frame after a mode finishes: finishing on frame 100 blocks frames
    /// 100 and 101 and lets frame 102 through.
    /// </summary>
    private bool TapEventFilter(TapGesture gesture)
    {
        if (tapEventHandlers == null)
        {
            tapEventHandlers = new Dictionary<Type, Action<IBuildingManagerMode, TapGesture>>
            {
                { typeof(BuildingMoveMode), OnTapWhileMoveMode },
                { typeof(BuildingReplaceMode), OnTapWhileReplaceMode },
                { typeof(BuildingInsertMode), OnTapWhileInsertMode },
                { typeof(BuildingRangeSelectionMode), OnTapWhileRangeSelectionMode },
                { typeof(DecoConstructionMode), OnTapWhileDecoConstructionMode }
            };
        }

        //いずれかのモードが起動中であれば、現在のモードにジェスチャを通知して無視する
        if (CurrentMode != null)
        {
            var mode = CurrentMode.GetType();
            foreach (var pair in tapEventHandlers)
            {
                if (pair.Key == mode)
                {
                    pair.Value(CurrentMode, gesture);
                }
            }
            // Returns false even when no handler matched, so taps never pass through an active
            // mode.
            return false;
        }
        else if (Time.frameCount <= lastModeFinishedFrame + 1)
        {
            return false;
        }

        //それ以外のとき: モードが起動中でない場合はジェスチャをふつうに伝播させる
        return true;
    }

    /// <summary>
    /// Projects the screen point onto the plane of the buildings container, using the z gap between
    /// the container and the camera tagged Camera3D as depth. It then converts the local x to a
    /// fractional section number.
    /// </summary>
    public float ScreenPointToSectionPosition(Vector2 screenPoint)
    {
        var cameraObj = SE9Singleton<LSTaggedObjectCache>.Instance.Get("Camera3D");
        var cam = cameraObj.camera;
        var buildings = LSGameManager.Instance.buildings.transform;

        float depth = buildings.position.z - cam.transform.position.z;
        Vector3 targetPoint = cam.ScreenToWorldPoint((Vector3)screenPoint + Vector3.forward * depth);
        Vector3 localPos = buildings.InverseTransformPoint(targetPoint);
        return LSMoveObjectUtil.ConvertXPositionToSectionNumber(localPos.x);
    }

    public PlayerBuilding GetTappedBuilding(TapGesture gesture, BuildingLaneType laneType)
    {
        // Returns null unless the tapped object has a component implementing IBuildingController
        // whose lane matches the given one.
        if (gesture.Selection == null)
        {
            return null;
        }

        IBuildingController bc = (IBuildingController)gesture.Selection.GetComponent(typeof(IBuildingController));
        if (bc == null)
        {
            return null;
        }

        // タップした対象の LaneType が本モードの LaneType と一致した場合のみ
        if (bc.LaneType != laneType)
        {
            return null;
        }

        return bc.PlayerBuilding;
    }

    private bool IsOnCurrentWindow(Vector2 screenPosition)
    {
        // True when a ray cast through the UI camera for the current window's layer hits anything
        // under that window. With no window open, every tap counts as outside.
        var window = SE9UIManager.CurrentWindow;
        if (window == null)
        {
            return false;
        }

        var layer = window.gameObject.layer;
        var cam = UICamera.FindCameraForLayer(layer).camera;
        Ray ray = cam.ScreenPointToRay(screenPosition);

        // The mask 1 << layer limits the raycast to the window's own layer.
        RaycastHit[] rch = Physics.RaycastAll(ray, float.PositiveInfinity, 1 << layer);
        for (int i = 0; i < rch.Length; i++)
        {
            if (rch [i].transform.IsChildOf(window.transform))
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    void OnDestroy()
    {
        // Undoes the level-up and tap subscriptions made in Awake, so a destroyed manager receives
        // no further callbacks.
        if (context != null)
        {
            if (context.Player != null)
            {
                context.Player.OnLevelUp -= OnPlayerLevelUp;
            }
            context = null;
        }

        if (tapManager != null)
        {
            tapManager.CanReceiveGesture -= TapEventFilter;
        }
    }

    #region prefab types

    /// <summary>
    /// Member names double as resource file names under BUILDING_PREFAB_PATH, because
    /// GetBuildingPrefab builds the path from the name.
    /// </summary>
    public enum PrefabType
    {
        buildingBase = 0,
        Road = 1,
        gate = 2,
        WorkShop = 3,
        VehicleStation = 4,
        fishing = 5,
        KeseranPasaranBottle = 6,
        WaterWheel = 7,
        Parachute = 8,
        Collect = 9,
        PikoPikoHammer = 10,
        SweetsShooter = 11,
        SlotMachine = 12,
        ContinuousCollection = 13,
        PetHouse = 14,
        RideDeco = 15,
        Pin = 16,
        ItemAutoCollector = 17,
    }

    #endregion

}
