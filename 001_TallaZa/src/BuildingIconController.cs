/*
 * Creates, places and shows the floating status icons above one building: stock collection,
 * upgrade, resurrection, fortune telling, pet, generated item, friend help and
 * put-out-of-warehouse. AddIcon instantiates each icon under a shared container, records it in
 * iconsList with a priority, and wires its click to a handler on this object by method name. Every
 * LateUpdate (unless isAnimationPlaying is set), Reposition projects a point above the building
 * from the main 3D camera into the icon 2D camera. UpdateIcon is the central refresh, called from
 * game-state callbacks, building and pet events and the stock timer. It runs each per-icon
 * updater, then hides every active icon except the highest-priority one, or except the stock icon
 * while a collection is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TallaZa.Data;

[RequireComponent(typeof(BuildingController))]
public class BuildingIconController : MonoBehaviour
{
    /// <summary>
    /// Swapped onto the upgrade icon's sprite: the first when the upgrade status is Valid, the
    /// second when it is InValid.
    /// </summary>
    private const string UPGRADE_ICON_NAME = "fukidashi_gradeup_green";
    private const string NON_UPGRADE_ICON_NAME = "fukidashi_gradeup_gray";
    private const int STAR_MAX_STORED = 30;
    private const string STAR_ANIMATION_NAME = "Prefab/Replenish/StarAnimation";
    /// <summary>
    /// FriendIconAdd picks one of these three sprites: the first for in-progress statuses, the
    /// second for shop buildings and the third for all other buildings.
    /// </summary>
    private const string FRIEND_HELP_CLOCK_ICON_SPRITE_NAME = "hukidashi_tetsudau_clock";
    private const string FRIEND_HELP_COIN_ICON_SPRITE_NAME = "hukidashi_tetsudau_coin";
    private const string FRIEND_HELP_HOUSE_ICON_SPRITE_NAME = "hukidashi_tetsudau_clover";

    /// <summary>
    /// Only the highest-priority active icon survives UpdateIcon. Generated item (11000) beats
    /// stock (10000), which beats friend help (300), fortune telling and pet icons (200) and
    /// upgrade (100). For example, if the stock and upgrade icons are both active, the upgrade icon
    /// is hidden. Resurrection (20000) and put-warehouse (30000) pass their priorities as literals.
    /// </summary>
    private const float STOCK_ICON_PRIORITY = 10000f;
    private const float FRIEND_HELP_ICON_PRIORITY = 300f;
    private const float GENERATED_ITEM_ICON_PRIORITY = 11000f;
    private const float FORTUNE_TELLING_ICON_PRIORITY = 200f;
    private const float UPGRADE_ICON_PRIORITY = 100f;

    /// <summary>
    /// Compared against the squared distance, so Reposition skips moves shorter than about 0.0032
    /// units (the square root of 0.00001) and avoids rewriting the transform every frame.
    /// </summary>
    private const float ICON_POSITION_EQUALITY_THRESHOLD = 0.00001f;

    /// <summary>
    /// Invoked by StockIcon_Click after the collection coroutine has been started.
    /// </summary>
    public Action<BuildingIconController> OnStockIconClicked;

    /// <summary>
    /// Covers viewport x and y from -0.5 up to 1.0 (origin -0.5 plus size 1.5). An icon stays
    /// tappable slightly off the left and bottom edges, but not past the right or top edge.
    /// </summary>
    private static Rect VIEWPORT_RECT_TO_ENABLE_COLLIDER = new Rect(-0.5f, -0.5f, 1.5f, 1.5f);

    public GameObject stockIconPrefab;
    public GameObject upgradeIconPrefab;
    public GameObject friendHelpIconPrefab;
    public GameObject fortuneTellingIconPrefab;
    public GameObject resurrectionIconPrefab;
    public GameObject putWarehouseIconPrefab;

    public GameObject petActionIconPrefab;
    public GameObject petActionCountIconPrefab;
    public GameObject petEggGetIconPrefab;

    public GameObject generatedItemIconPrefab;

    [UnityEngine.Serialization.FormerlySerializedAsAttribute("defaultIconHeight")]
    public float defaultIconPosY = 500f;

    /// <summary>
    /// True from a stock tap until the collection coroutine ends, or until the stock icon reports
    /// it was disabled. While it is true, further taps and UpdateStockIcon are ignored, and
    /// UpdateIcon hides every icon but the stock one.
    /// </summary>
    public bool IsCollecting { get; private set; }

    /// <summary>
    /// Icons are parented to this shared container, not to the building. That is why Reposition
    /// must move them every frame and OnDestroy must destroy them explicitly.
    /// </summary>
    GameObject iconsGo;
    LSStockIconController stockIconController;
    GameObject helpIcon;
    GameObject upgradeIcon;
    UISprite upgradeSprite;
    GameObject fortuneTellingIcon;
    GameObject resurrectionIcon;
    GameObject putWarehouseIcon;
    GameObject petActionIcon;
    GameObject petActionCountIcon;
    GameObject petGetEggIcon;
    GameObject generatedItemIcon;

    protected BuildingController controller;

    /// <summary>
    /// Null until LoadSpriteHeight finds a present-box animation height or a sprite mesh height.
    /// Once set, a later failed lookup leaves the previous value in place.
    /// </summary>
    float? spriteHeight;
        /// <summary>
        /// Gains one entry per AddIcon call. Drives positioning, bulk visibility, the priority pass
        /// and destruction.
        /// </summary>
        List<IconData> iconsList;
        LSGameManager gameManager;
        PetManager petManager;
        Transform cachedTrans;
        LSInvisibleUIWidgetsDisabler invisibleIconDisabler;

        PresentBoxController presentBoxController;

        BuildingIconKeyEventNotifier keyEventNotifier;

        PetSettings petSettingItem;

        /// <summary>
        /// フレンドストリートの建物を示すフラグ
        /// </summary>
        private bool isFriendStreetBuilding;

        /// <summary>
        /// Returns null when no BuildingController was found.
        /// </summary>
        public PlayerBuilding PlayerBuilding
        {
            get
            {
                if (controller == null) return null;
                return controller.PlayerBuildingData;
            }
        }

        /// <summary>
        /// Caches singletons and subscribes to events. Start must come later, because the building
        /// data is read there, not here.
        /// </summary>
        protected virtual void Awake()
        {
            cachedTrans = transform;
            iconsList = new List<IconData>();
            iconsGo = LSTaggedObjectCache.Instance.Get("IconsContainer");

            controller = GetComponent<BuildingController>();
            invisibleIconDisabler = gameObject.GetOrAddComponent<LSInvisibleUIWidgetsDisabler>();
            gameManager = LSGameManager.Instance;

            keyEventNotifier = BuildingIconKeyEventNotifier.Instance;
            keyEventNotifier.AddReceiver(this);

            petManager = PetManager.Instance;

            petSettingItem = LSGameManager.GameContext.PetSettings;

            // Only variants with a pet prefab assigned refresh on pet parameter changes. OnDestroy
            // unsubscribes in every case, which is a no-op when nothing was added.
            if (petActionCountIconPrefab != null || petActionIconPrefab != null || petEggGetIconPrefab != null)
            {
                petManager.OnParameterChanged += UpdateIcon;
            }

            // A newly loaded sprite changes the building's height, so the icon anchor height is
            // recomputed.
            controller.OnSpriteLoaded += BuildingController_SpriteLoaded;
        }

        /// <summary>
        /// If the building data is still null here, the component disables itself. That stops
        /// LateUpdate and makes the !enabled guards in the updaters return early.
        /// </summary>
        protected virtual void Start()
        {
            var playerBuilding = controller.PlayerBuildingData;
            if (playerBuilding == null)
            {
                Debug.LogWarning("BuildingController.PlayerBuildingData must be set before BuildingIconController.Start()");
                enabled = false;
            }
            else
            {
                // PlayerBuildingの情報をもとにisFriendStreetBuildingを更新する
                this.isFriendStreetBuilding = playerBuilding.IsOwnedByFriendStreet();
            }

            // Income and collection count changes can switch the stock and upgrade icons, so both
            // trigger a full refresh.
            if (playerBuilding is PlayerShopBuilding)
            {
                var shop = (PlayerShopBuilding)playerBuilding;
                shop.OnIncomeChanged += UpdateIcon;
                shop.OnCollectionCountChanged += UpdateIcon;
            }

            // A house's sprite size can change with its resident level, so the refresh recomputes
            // the icon height.
            var house = playerBuilding as PlayerHouseBuilding;
            if (house != null)
            {
                house.OnResidentLevelRaised += HandleOnResidentLevelRaised;
            }
        }

        void BuildingController_SpriteLoaded(BuildingSpriteBase sprite)
        {
            LoadSpriteHeight();
        }

        /// <summary>
        /// Refreshes only the stock icon. No priority pass runs, so other icons keep their current
        /// visibility.
        /// </summary>
        public void OnBackgroundSalesProcessed()
        {
            UpdateStockIcon();
        }

        /// <summary>
        /// Coin, heart and item changes all run the full refresh. Heart, for instance, decides the
        /// fortune telling icon through RequiredHeartForGacha.
        /// </summary>
        public void OnCoinChanged()
        {
            UpdateIcon();
        }

        public void OnHeartChanged()
        {
            UpdateIcon();
        }

        public void OnItemChanged(int itemId, int quantity)
        {
            UpdateIcon();
        }
        #region Monobehaviour

        /// <summary>
        /// Stock accrual runs before positioning, so an icon created by accrual in this frame is
        /// placed in the same frame. Friend street buildings never accrue stock here.
        /// </summary>
        void LateUpdate()
        {
            if (!this.isFriendStreetBuilding) {
                IntervalCollectionStock();
            }

            // Set from outside while an animation moves the icons, so the position computed here
            // does not override it.
            if (!isAnimationPlaying) {
                Reposition();
            }
        }

        /// <summary>
        /// The destroyed flag makes any later UpdateIcon call (from events or the delayed Invoke)
        /// return at once. Icons live under the shared container, so they would outlive the
        /// building unless destroyed here.
        /// </summary>
        protected virtual void OnDestroy()
        {
            destroyed = true;
            if(keyEventNotifier != null)
            {
                keyEventNotifier.RemoveReceiver(this);
            }

            if (petManager != null)
            {
                petManager.OnParameterChanged -= UpdateIcon;
            }

            var playerBuilding = controller.PlayerBuildingData as PlayerShopBuilding;
            if (playerBuilding != null)
            {
                playerBuilding.OnIncomeChanged -= UpdateIcon;
                playerBuilding.OnCollectionCountChanged -= UpdateIcon;
            }

            foreach (var i in iconsList)
            {
                if (i.transform != null)
                {
                    Destroy(i.transform.gameObject);
                }
            }

            var house = controller.PlayerBuildingData as PlayerHouseBuilding;
            if (house != null)
            {
                house.OnResidentLevelRaised -= HandleOnResidentLevelRaised;
            }
        }

        #endregion


        #region PublicMethod
        // Managerから呼ばれるアイコン制御
        public void Reposition()
        {
            Reposition(iconsList);
        }

        /// <summary>
        /// Wraps one icon in a temporary list so a fresh icon can be placed without moving the
        /// others.
        /// </summary>
        public void Reposition(IconData icon)
        {
            List<IconData> iconListSingle = new List<IconData>();
            iconListSingle.Add(icon);
            Reposition(iconListSingle);
        }

        /// <summary>
        /// The local anchor Y is the measured sprite height, or defaultIconPosY (500) if none.
        /// TransformPoint converts it to world space, and only the Y is kept. The building's world
        /// X and Z complete the point, which the main camera projects to viewport coordinates. The
        /// icon camera then maps the same viewport coordinates back into its own world, so the icon
        /// overlays the building on screen. Each icon keeps its own Z, so its depth ordering among
        /// other icons is unchanged.
        /// </summary>
        public void Reposition(List<IconData> icons)
        {
            float iconFixHeight = !spriteHeight.HasValue ? defaultIconPosY : spriteHeight.Value;

            // 建物モデルに追従させる
            var localPos = cachedTrans.localPosition;
            Vector3 localIconPos = new Vector3(localPos.x, iconFixHeight, cachedTrans.localPosition.z); // ローカル座標 

            float iconWorldY = cachedTrans.TransformPoint(localIconPos).y;  // 建物モデルからアイコン相対位置のワールド座標を取り出す

            // 現在地のXZ座標を取って、ワールド座標のアイコンの位置を仮決めし、ビューポート座標に変換
            var position = cachedTrans.position;
            Vector3 worldIconPos = new Vector3(position.x, iconWorldY, cachedTrans.position.z); // ワールド座標
            // The returned z is the distance from the main camera. It is passed on unchanged, but
            // only x and y of the unprojected point are applied to icons.
            Vector3 vpIconPos = gameManager.main3dCamera.camera.WorldToViewportPoint(worldIconPos); // ビューポート座標 アイコン位置

            // ビューポート座標をもとに、UI層にズラす
            Vector3 wpUIPos = gameManager.Icon2dCamera.camera.ViewportToWorldPoint(vpIconPos);

            for (int i = 0; i < icons.Count; i++)
            {
                var icon = icons[i];

                var iconTransform = icon.transform;
                if (iconTransform == null)
                {
                    continue;
                }

                Vector3 newPosition = new Vector3(wpUIPos.x, wpUIPos.y, iconTransform.position.z);
                if ((iconTransform.position - newPosition).sqrMagnitude > ICON_POSITION_EQUALITY_THRESHOLD)
                {
                    iconTransform.position = newPosition;
                }

                // Collider state is refreshed on every call, so icons that drift outside the
                // rectangle stop receiving taps. For example, a viewport point of (0.4, 1.2)
                // disables the collider because 1.2 is above 1.0.
                iconTransform.collider.enabled = VIEWPORT_RECT_TO_ENABLE_COLLIDER.Contains(vpIconPos);
            }
        }

        /// <summary>
        /// Shows or hides every icon at once, ignoring priority. The next UpdateIcon call reapplies
        /// the per-icon rules.
        /// </summary>
        public void VisibleIcon(bool visible)
        {
            foreach (var icon in iconsList)
            {
                if (icon.transform != null && icon.transform.gameObject != null)
                {
                    icon.transform.gameObject.SetActive(visible);
                }
            }
        }

        /// <summary>
        /// Signature adapter so item-change notifications can trigger the full refresh.
        /// </summary>
        public void UpdateIcon(int item_id, int quantity)
        {
            UpdateIcon();
        }

        /// <summary>
        /// Returns early after destruction or while inactive or disabled. The sprite height is
        /// refreshed before any icon is created, so new icons are placed at the current height. In
        /// the warehouse scene or with non-player data, only the height is updated. Each updater
        /// sets its own icon's active state first. The pass below then narrows the result:
        /// put-warehouse and friend help icons are not touched by the updaters, but they still take
        /// part in it.
        /// </summary>
        public virtual void UpdateIcon()
        {
            if (this.gameObject == null ||
                !this.gameObject.activeInHierarchy ||
                !this.enabled ||
                this.destroyed) return;

            LoadSpriteHeight();

            // Wereehouseで呼ばれない用
            if (LSGameManager.CurrentScene == scenes_id.Warehouse) return;
            if (LSGameManager.CurrentData != DataType.Player) return;

            UpdateResurrectionIcon();
            UpdateStockIcon();
            UpdateUpgradeIcon();
            UpdateFortuneTellingIcon();
            UpdatePetIcon();
            UpdateGeneratedItemIcon();

            // 収穫中は他のアイコンを消してしまう
            if (stockIconController != null &&
                IsCollecting)
            {
                // The stock icon is kept and all others are hidden. Returning here exempts the
                // stock icon from the priority pass, even though others outrank it.
                foreach (var i in iconsList)
                {
                    if (i.transform == stockIconController.transform)
                    {
                        continue;
                    }
                    i.transform.gameObject.SetActive(false);
                }
                return;
            }

            // 収穫中でない場合は優先度最大以外すべて消す
            foreach (var i in iconsList.Where(x => x.transform.gameObject.activeSelf)
                                       .OrderByDescending(x => x.priority)
                                       .Skip(1))
            {
                i.transform.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Acts only while the panel currently in use is a shown LSPanel. The icon is created
        /// lazily at priority 30000, the highest used anywhere, and every icon is repositioned
        /// after creation.
        /// </summary>
        public void UpdatePutWarehouseIcon(bool isVisisble)
        {
            if (this.gameObject == null ||
                !this.gameObject.activeInHierarchy) return;

            var pearent = LSPanelController.Instance.CurrentInUse as LSPanel;
            if (pearent == null) return;
            if (!pearent.IsShown) return;

            if (putWarehouseIcon == null)
            {
                putWarehouseIcon = AddIcon(putWarehouseIconPrefab, this.gameObject, "putWarehouseIcon_Click", 30000f);
                Reposition();
            }
            putWarehouseIcon.SetActive(isVisisble);
        }

        /// <summary>
        /// Only sleeping buildings get the icon, created lazily at priority 20000. It is shown only
        /// when the building is also not a warehouse building.
        /// </summary>
        public void UpdateResurrectionIcon()
        {
            if (this.gameObject == null ||
                !this.gameObject.activeInHierarchy ||
                !this.enabled) return;

            bool isResurrectionTarget = ResurrectionIconTargetFilter();
            if (isResurrectionTarget)
            {
                if (resurrectionIcon == null)
                {
                    resurrectionIcon = AddIcon(resurrectionIconPrefab, this.gameObject, "ResurrectionIcon_Click", 20000f);
                    Reposition();
                }
                resurrectionIcon.SetActive(CheckResurrectionStatus());
            }
        }

        /// <summary>
        /// Skipped while collecting, so the coroutine alone decides the stock icon's visibility
        /// until it finishes. On first creation, the icon is bound to this building and its disable
        /// event is hooked to clear IsCollecting.
        /// </summary>
        public void UpdateStockIcon()
        {
            if (this.gameObject == null ||
                !this.gameObject.activeInHierarchy ||
                !this.enabled ||
                IsCollecting) return;

            bool isStockTarget = StockIconTargetFilter();
            if (!isStockTarget) return;

            // 作った瞬間にタイマーも起動するので、表示後は毎秒呼び出される
            if (stockIconController == null)
            {
                var go = AddIcon(stockIconPrefab, this.gameObject, "StockIcon_Click", STOCK_ICON_PRIORITY);
                stockIconController = go.GetComponent<LSStockIconController>();
                stockIconController.SetBuildingController(this.controller);
                stockIconController.OnDisabled += OnStockIconDisabled;
            }

            // Visible exactly when CheckStockStatus holds: a constructed shop, not on a friend
            // street, with at least one stored collection and no item being generated.
            stockIconController.gameObject.SetActive(CheckStockStatus());
        }

        bool ResurrectionIconTargetFilter()
        {
            var building = controller.PlayerBuildingData;
            return building != null &&
                   building.IsSleepBuilding;
        }

        /// <summary>
        /// Limits the stock icon to shop buildings that are constructed.
        /// </summary>
        bool StockIconTargetFilter()
        {
            var shop = controller.PlayerBuildingData as PlayerShopBuilding;
            return shop != null &&
                   shop.IsConstructed;
        }

        /// <summary>
        /// Compares against a fixed building id, so only that building type gets a fortune telling
        /// icon.
        /// </summary>
        bool FortuneTellingIconTargetFilter()
        {
            int buildingId = controller.PlayerBuildingData.BuildingId;
            return buildingId == 25;
        }

        /// <summary>
        /// The pet house is identified by the id in the game's pet settings, not by a constant.
        /// </summary>
        bool PetIconTargetFilter()
        {
            int buildingId = controller.PlayerBuildingData.BuildingId;
            return buildingId == this.petSettingItem.PetHouseBuildingId;
        }

        /// <summary>
        /// The egg icon applies when the player has no current egg or larva but eggs are still
        /// available.
        /// </summary>
        bool PetGetEggIconTargetFilter()
        {
            return (petManager.PlayerEggOrLarva == null && petManager.GetRestEggsNum() > 0);
        }

        /// <summary>
        /// True only while a countdown is running: the action timer for an egg or larva, or the
        /// evolution timer while evolving. Evolution-waiting states and zero timers return false.
        /// </summary>
        bool PetActionIconCountTargetFilter()
        {
            var pet = petManager.PlayerEggOrLarva;
            if (pet == null) return false;

            switch (pet.Status)
            {
                case pet_status.Egg:
                case pet_status.Larva:
                    return petManager.GetActionTime() > 0;

                case pet_status.EvolveForLarva:
                case pet_status.EvolveForPet:
                    return petManager.GetRemainEvolutionTime() > 0;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Also accepts the evolution-waiting states. UpdatePetIcon reaches this only after the
        /// countdown filter has failed, so in effect it covers finished timers and the waiting
        /// states.
        /// </summary>
        bool PetActionIconTargetFilter()
        {
            var pet = petManager.PlayerEggOrLarva;
            if (pet == null) return false;

            switch (pet.Status)
            {
                case pet_status.Egg:
                case pet_status.Larva:
                case pet_status.EvolveForLarva:
                case pet_status.EvolveForPet:
                case pet_status.EvolveWaitingForLarva:
                case pet_status.EvolveWaitingForPet:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Friend street buildings always hide the icon. Other buildings must implement IUpgradable
        /// and allow the icon. The icon and its sprite are created only for a status other than
        /// None, so the Valid and InValid cases below can use them directly.
        /// </summary>
        public void UpdateUpgradeIcon()
        {
            if (this.gameObject == null ||
                !this.gameObject.activeInHierarchy ||
                !this.enabled) return;

            // フレンドストリートのアイコンを表示しない
            if(this.isFriendStreetBuilding)
            {
                if(this.upgradeIcon != null && this.upgradeIcon.gameObject != null)
                {
                    this.upgradeIcon.gameObject.SetActive(false);
                }
                return;
            }

            var upgradableBuilding = controller.PlayerBuildingData as IUpgradable;
            if (upgradableBuilding != null)
            {
                if (upgradableBuilding.UpgradeIconEnable())
                {
                    var upgradeStatus = upgradableBuilding.CheckUpgradeStatus();
                    
                    if (upgradeStatus != UpgradeStatus.None)
                    {
                        if (upgradeIcon == null)
                        {
                            upgradeIcon = AddIcon(upgradeIconPrefab, this.gameObject, "UpgradeIcon_Click", UPGRADE_ICON_PRIORITY);
                            upgradeSprite = upgradeIcon.GetComponentInChildren<UISprite>();
                        }
                    }
                        
                    switch (upgradeStatus)
                    {
                        case UpgradeStatus.Valid:
                            upgradeSprite.spriteName = UPGRADE_ICON_NAME;
                            upgradeIcon.gameObject.SetActive(true);
                            break;
                        case UpgradeStatus.InValid:
                            upgradeSprite.spriteName = NON_UPGRADE_ICON_NAME;
                            upgradeIcon.gameObject.SetActive(true);
                            break;
                        case UpgradeStatus.None:
                            if (upgradeIcon != null)
                            {
                                upgradeIcon.gameObject.SetActive(false);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        #endregion


        #region OnClick
        /// <summary>
        /// Like every click handler here, it is found by name through the UIButtonMessage that
        /// AddIcon attaches.
        /// </summary>
        void putWarehouseIcon_Click(GameObject sender)
        {
            BuildingController building = this.gameObject.GetComponent<BuildingController>();
            if (building != null)
            {
                WarehouseManager.Instance.PutOutBuidlging(building);
            }
            UpdateIcon(); // アイコンの表示を更新
        }

        /// <summary>
        /// Marking the building ConstructCompleted ends the sleep state, which may change combos,
        /// so the combo map is rebuilt before the refresh.
        /// </summary>
        void ResurrectionIcon_Click(GameObject sender)
        {
            BuildingController building = this.gameObject.GetComponent<BuildingController>();
            if (building != null)
            {
                building.PlayerBuildingData.Status = player_buildings_status.ConstructCompleted;
            }

            ComboManager.Instance.UpdateComboMap();

            // 次のフレームに回すと正しく消えないのでここで消す
            resurrectionIcon.SetActive(false);
            UpdateIcon(); // アイコンの表示を更新
        }

        /// <summary>
        /// Ignored while a collection is running, so fast repeated taps cannot start overlapping
        /// coroutines.
        /// </summary>
        void StockIcon_Click(GameObject sender)
        {
            if (IsCollecting)
            {
                return;
            }

            StartCoroutine(DoTapStockIconAnimation());
            APISingletonModel<LogActionAPI>.Instance.IncrementCountOfStockReplenishment();

            if (this.OnStockIconClicked != null)
            {
                this.OnStockIconClicked(this);
            }
        }

        /// <summary>
        /// The stored count is read once at the start. For example, a count of 3 gives three
        /// replenishments 0.1 s apart. Each one starts a star animation for that reward's
        /// experience and a coin spawn, then refreshes the icons (the stock icon stays visible
        /// because IsCollecting is set). The sprite is then hidden and only the coin coroutines are
        /// awaited; the star animations may still be running. The icon is deactivated if no stock
        /// remains, and the flag is cleared.
        /// </summary>
        IEnumerator DoTapStockIconAnimation()
        {
            IsCollecting = true;
            var playerShopBuilding = this.controller.PlayerBuildingData as PlayerShopBuilding;
 
            int stockCollectionCount = playerShopBuilding.StockCollectionCount;
            var cos = new List<Coroutine>();

            for (int i=0; i<stockCollectionCount; i++)
            {
                var reward = playerShopBuilding.InventoryReplenishment();                       // 在庫を補充し、報酬を受け取る
                StartCoroutine(StarAnimation(reward.Experience)); // 経験値更新アニメーション

                SoundManager.Instance.PlaySe(SoundManager.SeType.se13);
                cos.Add(StartCoroutine(stockIconController.SpawnCoin(reward.Coin, stockCollectionCount))); // コインを異常して表示

                yield return new WaitForSeconds(0.1f);
                UpdateIcon(); // 即座にアイコン表示を更新
            }

            stockIconController.HideSprite();

            //wait for last animation
            for (int n = 0; n < cos.Count; n++)
            {
                yield return cos[n];
            }

            if (stockIconController != null && !CheckStockStatus())
            {
                stockIconController.gameObject.SetActive(false);
            }
            IsCollecting = false;
        }

        /// <summary>
        /// Hides the building's other icons first, so the help icon appears alone. Its sprite
        /// follows the building: clock for any in-progress status, otherwise coin for shops and the
        /// third sprite for other buildings.
        /// </summary>
        public void FriendIconAdd()
        {
            VisibleIcon(false);

            if (friendHelpIconPrefab == null)
            {
                Debug.LogWarning("help icon prefab not set. invalid building?");
                return;
            }

            helpIcon = AddIcon(friendHelpIconPrefab, this.gameObject, "FriendIconClick", FRIEND_HELP_ICON_PRIORITY);
            var sprite = helpIcon.GetComponentInChildren<UISprite>();
            var building = controller.PlayerBuildingData;
            switch (building.Status)
            {
                case player_buildings_status.UnderUpgrading: //建築中
                case player_buildings_status.UnderConstructing: // 建設中
                case player_buildings_status.Deploying:  // 配置中
                case player_buildings_status.GeneratingItem: //生成中
                case player_buildings_status.UnderLevelChanging: //レベル変更中
                    sprite.spriteName = FRIEND_HELP_CLOCK_ICON_SPRITE_NAME;
                    break;
                default:
                    if (controller.PlayerBuildingData is PlayerShopBuilding)
                    {
                        sprite.spriteName = FRIEND_HELP_COIN_ICON_SPRITE_NAME;
                    }
                    else
                    {
                        sprite.spriteName = FRIEND_HELP_HOUSE_ICON_SPRITE_NAME;
                    }
                    break;
            }

            // Resizes the widget to the native size of the sprite that was just chosen.
            sprite.MakePixelPerfect();

            helpIcon.SetActive(true);
        }

        /// <summary>
        /// Passes this building to the friend help manager; the UIButtonMessage call reaches it by
        /// name.
        /// </summary>
        public void FriendIconClick()
        {
            BuildingController building = this.gameObject.GetComponent<BuildingController>();
            if (building != null)
            {
                LSFriendHelpManager.Instance.Help(building);
            }
        }

        /// <summary>
        /// Launches one flying star per experience point, 0.5 s apart. For example, 4 points takes
        /// about 2 s; 0 points only yields once.
        /// </summary>
        IEnumerator StarAnimation(int playerExperience)
        {
            //  EXP加算分を経過時間で分割する
            for (int i = 0; i < playerExperience; i++)
            {
                // アイコンからの飛行アニメーションを開始させる
                FlyingStatusObjectManager.StartFlyingFrom(this.gameObject, FlyingObjectType.Star);

                yield return new WaitForSeconds(0.5f);
            }

            yield return null;
        }

        /// <summary>
        /// Opens the upgrade dialog configured with this building's controller.
        /// </summary>
        void UpgradeIcon_Click(GameObject sender)
        {
            LSBuildingUpgradeDialog upgradeDialog = SE9UIManager.CreateWindow<LSBuildingUpgradeDialog>(string.Empty, true);
            upgradeDialog.DialogSettings(this.controller);
            SE9UIManager.ShowWindow(upgradeDialog, false, true);
        }
        #endregion


        #region GameObject

        /// <summary>
        /// The UIButtonMessage routes a click to the method named by function on the target object.
        /// The string must match a handler name exactly, such as "StockIcon_Click".
        /// </summary>
        protected GameObject AddIcon(GameObject prefab, GameObject target, string function, float priority)
        {
            var obj = AddIcon(prefab, priority);
            var tgt = obj.GetOrAddComponent<UIButtonMessage>();
            tgt.target = target;
            tgt.functionName = function;
            return obj;
        }

        /// <summary>
        /// Assigning transform.parent keeps the world scale by changing the local scale, so the
        /// instantiated local scale is restored afterwards to keep the prefab's own size under the
        /// container. Only the root object gets the icon layer. Child widgets are registered with
        /// the invisible-widget disabler, and the icon is placed immediately so it does not show at
        /// the container origin for a frame.
        /// </summary>
        protected GameObject AddIcon(GameObject prefab, float priority)
        {
            var icon = Instantiate(prefab) as GameObject;
            var parentScale = icon.transform.localScale;
            icon.transform.parent = iconsGo.transform;
            icon.transform.localScale = parentScale;
            icon.layer = LayerMask.NameToLayer("2DforIcons");

            var data = new IconData
            {
                transform = icon.transform,
                priority = priority
            };
            
            iconsList.Add(data);

            invisibleIconDisabler.AddTargets(icon.GetComponentsInChildren<UIWidget>());
            Reposition(data);

            return icon;
        }
        #endregion


        #region Check Status
        /// <summary>
        /// Friend street buildings never show stock. For a shop, all three conditions must hold:
        /// constructed, a stored count above zero, and no item generation in progress.
        /// </summary>
        bool CheckStockStatus()
        {
            if(this.isFriendStreetBuilding)
            {
                return false;
            }

            bool result = false;

            var playerShopBuilding = this.controller.PlayerBuildingData as PlayerShopBuilding;
            if (playerShopBuilding != null)
            {
                result = playerShopBuilding.IsConstructed && (playerShopBuilding.StockCollectionCount > 0) && !playerShopBuilding.IsGeneratingItem();
            }

            return result;
        }

        /// <summary>
        /// Converts elapsed time into stored collections. For example, with MinCollectionTime 60
        /// and 185 s since CurrentStockTime, loopCount is 3. Each pass stamps CurrentStockTime with
        /// the current time, so the leftover 5 s is not carried over. Each pass then stops if the
        /// shop cannot stack more, and otherwise copies Income into CollectionSales and adds one to
        /// the count. A full shop still has its timer reset by the first pass.
        /// </summary>
        void IntervalCollectionStock() 
        {
            // 収穫間隔毎に収穫できる数を加算
            var playerShopBuilding = this.controller.PlayerBuildingData as PlayerShopBuilding;
            if (playerShopBuilding != null && playerShopBuilding.BuildingData != null) 
            {
                bool stockUpdatedFlag = false;
                var currentLevelData = playerShopBuilding.NowLevelData;
                double collectionInterval = currentLevelData.MinCollectionTime; 
                var time = LSDateTime.JapanNow - playerShopBuilding.CurrentStockTime;
                var loopCount = (int)(time.TotalSeconds / collectionInterval);

                for (int i = 0; i < loopCount; i++)
                {
                    playerShopBuilding.CurrentStockTime = LSDateTime.JapanNow;

                    if (!playerShopBuilding.IsStackable)
                    {
                        break;
                    }

                    playerShopBuilding.CollectionSales = playerShopBuilding.Income;
                    ++playerShopBuilding.StockCollectionCount;
                    stockUpdatedFlag = true;
                }

                if (stockUpdatedFlag)
                {
                    UpdateIcon();
                }

            }

            // A visible countdown icon whose timer has just run out triggers a refresh, so it can
            // be swapped for the action icon.
            if (petActionCountIcon != null && petActionCountIcon.activeSelf == true &&
                this.PetActionIconCountTargetFilter() == false)
            {
                UpdateIcon();
            }
        }

        #endregion

        #region Fortune Telling
        /// <summary>
        /// Creates the icon lazily for the target building. CheckFortuneTellingStatus then decides
        /// visibility on every refresh.
        /// </summary>
        void UpdateFortuneTellingIcon()
        {
            if (this.gameObject == null ||
                !this.gameObject.activeInHierarchy ||
                !this.enabled) return;

            bool isFortuneTellingTarget = FortuneTellingIconTargetFilter();
            if (isFortuneTellingTarget)
            {
                if (fortuneTellingIcon == null)
                {
                    fortuneTellingIcon = AddIcon(fortuneTellingIconPrefab, this.gameObject, "FortuneTellingIcon_Click", FORTUNE_TELLING_ICON_PRIORITY);
                }
                fortuneTellingIcon.SetActive(CheckFortuneTellingStatus());
            }
        }
        #endregion
        #region Pet
        /// <summary>
        /// All three pet icons are hidden first, before the guards, so even an inactive or disabled
        /// component turns them off. Then at most one is shown, checked in order: egg, countdown,
        /// action. All three share priority 200.
        /// </summary>
        void UpdatePetIcon()
        {
            if(this.petGetEggIcon != null)
            {
                this.petGetEggIcon.SetActive(false);
            }

            if(this.petActionCountIcon != null)
            {
                this.petActionCountIcon.SetActive(false);
            }

            if (this.petActionIcon != null)
            {
                this.petActionIcon.SetActive(false);
            }

            if (this.gameObject == null ||
                !this.gameObject.activeInHierarchy ||
                !this.enabled) return;

            bool isPetIconTarget = PetIconTargetFilter();
            if (isPetIconTarget)
            {
                if (PetGetEggIconTargetFilter())
                {
                    if (this.petGetEggIcon == null)
                    {
                        this.petGetEggIcon = AddIcon(this.petEggGetIconPrefab, this.gameObject, 
                            "PetGetEggIcon_Click", FORTUNE_TELLING_ICON_PRIORITY);
                    }
                    this.petGetEggIcon.SetActive(CheckPetActionStatus());

                } else if(PetActionIconCountTargetFilter())
                {
                    if (petActionCountIcon == null)
                    {
                        petActionCountIcon = AddIcon(this.petActionCountIconPrefab, this.gameObject,
                            "PetActionCountIcon_Click", FORTUNE_TELLING_ICON_PRIORITY);
                    }

                    // Makes the countdown icon redraw its displayed value on each refresh.
                    var iconClass = this.petActionCountIcon.GetComponent<LSPetActionIconController>();
                    iconClass.OnValueChanged();

                    petActionCountIcon.SetActive(CheckPetActionStatus());
                }
                else if (PetActionIconTargetFilter())
                {
                    if (this.petActionIcon == null)
                    {
                        this.petActionIcon = AddIcon(this.petActionIconPrefab, this.gameObject,
                            "PetActionIcon_Click", FORTUNE_TELLING_ICON_PRIORITY);
                    }
                    this.petActionIcon.SetActive(CheckPetActionStatus());
                }
            }

        }
        #endregion

        #region  GeneratedItemIcon
        /// <summary>
        /// An icon is shown while the building has a completed generated item. Its image comes from
        /// the generating item, or from the reserved item for the reservation-completed status.
        /// Removing the handler before adding it keeps repeated refreshes from stacking
        /// subscriptions. When no item remains, hiding waits until the tween has stopped; the
        /// tween-finished callback then refreshes again so the hide happens.
        /// </summary>
        void UpdateGeneratedItemIcon()
        {
            if (this.gameObject == null ||
                !this.gameObject.activeInHierarchy ||
                !this.enabled)
            { return; }

            PlayerBuilding building = controller.PlayerBuildingData;

            // 生成完了アイテムがあればアイコン表示する
            if (building.HasGenerationCompletedItem())
            {
                // アイテムアイコン生成
                if (this.generatedItemIcon == null)
                {
                    this.generatedItemIcon = AddIcon(this.generatedItemIconPrefab, this.gameObject,
                        "GeneratedItemIcon_Click", GENERATED_ITEM_ICON_PRIORITY);
                }

                // アイテムを表示し、トゥイーンを再生して見えるようにする
                this.generatedItemIcon.SetActive(true);
                ItemIcon itemIcon = this.generatedItemIcon.GetComponent<ItemIcon>();
                itemIcon.Reset();
                if (building.Status == player_buildings_status.GeneratingItemCompleted ||
                    building.Status == player_buildings_status.ReservationGeneratingItem)
                {
                    itemIcon.SetItemImage(building.GeneratingPlayerItem.MasterItem, -1);
                }
                else if (building.Status == player_buildings_status.ReservationGeneratingItemCompleted)
                {
                    itemIcon.SetItemImage(building.ReservationGeneratingPlayerItem.MasterItem, -1);
                }
                itemIcon.OnTweenFinished -= OnGeneratedItemIconTweenFinished;
                itemIcon.OnTweenFinished += OnGeneratedItemIconTweenFinished;
            }

            // 生成完了アイテムがなくなっていたら非表示にする
            else if (this.generatedItemIcon != null &&
                !this.generatedItemIcon.GetComponent<ItemIcon>().IsTweening())
            {
                this.generatedItemIcon.SetActive(false);
            }
        }

        /// <summary>
        /// 生成中アイテムアイコンのトゥイーン終了時のコールバック
        /// </summary>
        /// <param name="icon"></param>
        void OnGeneratedItemIconTweenFinished(ItemIcon icon)
        {
            // Calls UpdateIcon by name after a very short delay, so the refresh runs later rather
            // than inside the tween's callback.
            Invoke("UpdateIcon", 0.001f);
        }
        #endregion

        #region booleans

        /// <summary>
        /// A sleeping building qualifies for resurrection only if it is not also a warehouse
        /// building.
        /// </summary>
        bool CheckResurrectionStatus()
        {
            var building = controller.PlayerBuildingData;

            if (building.IsSleepBuilding == false) return false;

            if (building.IsWarehouseBuilding == true) return false;

            return true;
        }

        bool CheckPutWarehouseOutStatus()
        {
            var building = controller.PlayerBuildingData;

            if (building.SceneId != scenes_id.Warehouse) return false;

            return true;
        }

        /// <summary>
        /// Requires a non-friend-street building in ConstructCompleted status and enough hearts.
        /// The heart count is truncated to an int first, so 9.9 hearts against a requirement of 10
        /// returns false.
        /// </summary>
        bool CheckFortuneTellingStatus()
        {
            if(this.isFriendStreetBuilding)
            {
                return false;
            }

            var building = controller.PlayerBuildingData;
            if (building.Status != player_buildings_status.ConstructCompleted)
            {
                return false;
            }

            int nowHeart = (int)LSGameManager.GameContext.Player.Heart;
            BalanceSettings balanceSettings = LSGameManager.GameContext.BalanceSettings;
            int gameProbability = balanceSettings.RequiredHeartForGacha;
            if (nowHeart < gameProbability)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// All pet icons also need a non-friend-street building in ConstructCompleted status, plus
        /// an active pet event from the pet manager.
        /// </summary>
        bool CheckPetActionStatus()
        {
            if (this.isFriendStreetBuilding)
            {
                return false;
            }

            var building = controller.PlayerBuildingData;
            if (building.Status != player_buildings_status.ConstructCompleted)
            {
                return false;
            }

            var evt = this.petManager.GetActiveEvent();
            if (evt == null)
            {
                return false;
            }

            return true;
        }

        void FortuneTellingIcon_Click(GameObject sender)
        {
            LSFortuneTellingRoomPanel window = SE9UIManager.CreateWindow<LSFortuneTellingRoomPanel>(string.Empty, true);
                window.forceClose = false;
                SE9UIManager.ShowWindow(window, false, true);
        }

        /// <summary>
        /// Free eggs are used first. Only when none are left does the paid purchase flow start.
        /// With no eggs at all, nothing happens.
        /// </summary>
        void PetGetEggIcon_Click(GameObject sender)
        {
            // 無料の卵が残っているならそっち
            if(this.petManager.GetRestFreeEggsNum() > 0)
            {
                petManager.StartFreeEggGetProcess();
            }
            // お金で買う必要があるなら課金宝箱を開く
            else if(this.petManager.GetRestEggsNum() > 0)
            {
                petManager.StartChargedEggBuyProcess();
            }
        }

        /// <summary>
        /// Opens the same panel as PetActionCountIcon_Click, and shows it only if the window was
        /// created.
        /// </summary>
        void PetActionIcon_Click(GameObject sender)
        {
            LSPetRenkinPanel window = SE9UIManager.CreateWindow<LSPetRenkinPanel>(string.Empty, true);
            if (window != null)
            {
                SE9UIManager.ShowWindow(window, false, true);
            }
        }

        void PetActionCountIcon_Click(GameObject sender)
        {
            LSPetRenkinPanel window = SE9UIManager.CreateWindow<LSPetRenkinPanel>(string.Empty, true);
            if (window != null)
            {
                SE9UIManager.ShowWindow(window, false, true);
            }
        }

        #endregion




        /// <summary>
        /// Pairs an icon's root transform with the priority used by UpdateIcon's visibility pass.
        /// </summary>
        public class IconData
        {
            public Transform transform;
            public float priority;
        }

        /// <summary>
        /// Returns the live icon object for a type, or null if it was never created. PetAction has
        /// no case, so it reaches the warning and returns null.
        /// </summary>
        public GameObject GetIcon(IconType type)
        {
            switch (type)
            {
                case IconType.Upgrade:
                    return upgradeIcon == null ? null : upgradeIcon.gameObject;
                case IconType.Stock:
                    return stockIconController == null ? null : stockIconController.gameObject;
                case IconType.HelpFriend:
                    return helpIcon;
                case IconType.FortuneTelling:
                    return fortuneTellingIcon;
                case IconType.Resurrection:
                    return resurrectionIcon;
            }

            SE9Logger.LogWarning("unknown building icon type: " + type);
            return null;
        }

        /// <summary>
        /// Set in OnDestroy and checked by UpdateIcon.
        /// </summary>
        protected bool destroyed = false;

        public enum IconType
        {
            Upgrade,
            Stock,
            HelpFriend,
            FortuneTelling,
            Resurrection,
            PetAction,
        }

        /// <summary>
        /// For an unconstructed building, the present box's animation height is preferred. The
        /// cached present box is looked up again whenever its Target is not this object. Otherwise
        /// the Y size of the sprite mesh bounds is used. If neither is available, spriteHeight
        /// keeps its earlier value (or stays null, falling back to defaultIconPosY).
        /// </summary>
        private void LoadSpriteHeight()
    {
        if (controller == null)
        {
            return;
        }

        if (controller.PlayerBuildingData != null && !controller.PlayerBuildingData.IsConstructed)
        {
            if (presentBoxController == null || presentBoxController.Target != gameObject)
            {
                presentBoxController = controller.GetComponentInChildren<PresentBoxController>();
            }

            float height;
            if (presentBoxController != null && presentBoxController.TryGetAnimationHeight(out height))
            {
                spriteHeight = height;
                return;
            }
        }

        BuildingSpriteBase buildingSprite = controller.Sprite;
        if (buildingSprite != null)
        {
            Mesh spMesh = buildingSprite.GetSpriteMesh(false);
            if (spMesh != null)
            {
                spriteHeight = spMesh.bounds.size.y;
            }
        }
    }

        void HandleOnResidentLevelRaised(PlayerHouseBuilding house)
        {
        // スプライトの大きさによってアイコンの高さが変わるので更新しなおす
            UpdateIcon();
        }

        /// <summary>
        /// Runs whenever the stock icon reports it was disabled, including the coroutine's own
        /// final hide, so taps are accepted again even if the coroutine did not reach its end.
        /// </summary>
        void OnStockIconDisabled (LSStockIconController stockIcon)
        {
        IsCollecting = false;
        }

        /// <summary>
        /// When set from outside, LateUpdate stops repositioning so another animation can move the
        /// icons.
        /// </summary>
        public bool isAnimationPlaying = false;
}
