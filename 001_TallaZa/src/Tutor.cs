/*
 * Points a tutorial finger sprite at the UI element or world object the player should tap next for
 * the current tutorial mission. RefreshTarget picks a mission and walks its navigations from
 * highest DisplayPriority down. It keeps the first navigation whose display condition holds and
 * whose target FindTarget can locate, and stores the target, its config entry and two cameras in
 * fields that LateUpdate reads. Most game and UI events only set a flag through
 * ReserveRefreshTarget, so the search runs at most once per frame in LateUpdate, which also
 * projects the target position into the finger's camera. The FindTarget helpers each turn a target
 * type and its integer parameter into candidate GameObjects, which may be empty or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TallaZa.Data;

public class Tutor : MonoBehaviour
{
    /// <summary>
    /// FindTargetUIShopTab casts the navigation's integer parameter to this enum, so member order
    /// fixes the numbers: Marble is 0, Coin is 2 and Special is 8. Reordering or inserting members
    /// changes which tab an existing parameter names.
    /// </summary>
    public enum ShopTabType
    {
        Marble,
        PremiumGacha,
        Coin,
        House,
        Shop,
        Deco,
        Forest,
        Craft,
        Special,
    }

    private static Tutor instance;
    /// <summary>
    /// The getter caches the first Tutor found in the scene and only instantiates the prefab held
    /// by LSGameManager when none exists, so merely reading it can create the component.
    /// </summary>
    public static Tutor Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType(typeof(Tutor)) as Tutor;

            if (instance == null)
                instance = Instantiate(LSGameManager.Instance.tutorPrefab) as Tutor;

            return instance;
        }
    }

    public GameObject fingerPrefab;
    public TutorConfig config;
    public bool debugMode;

    private Transform finger;
    private UIPanel fingerPanel;
    private PlayerMission currentMission;
    private TutorialNavigation currentNavigation;
    private tutorial_navigations_target_type currentTargetType;
    private Transform currentTarget;
    private Transform prevTarget;
    private Camera currentTargetCamera;
    private Camera currentNavigationCamera;
    private TutorConfig.Entry currentConfigEntry;
    private Dictionary<int, Camera> cachedCameras;
    private bool targetRefreshReserved;
    private MissionManager missionManager;

    private bool waitingFirstTutorial;

    /// <summary>
    /// A Tutor that is not the one the singleton resolves to destroys its own GameObject and
    /// returns before caching MissionManager, so only one copy goes on to subscribe to events in
    /// Start.
    /// </summary>
    void Awake()
    {
        if (Tutor.Instance != this)
        {
            SE9Logger.LogWarning("Tutor already instantiated.");
            Destroy(gameObject);
            return;
        }

        missionManager = MissionManager.Instance;
    }

    /// <summary>
    /// Subscriptions are made here rather than in Awake so the other managers exist; every handler
    /// only reserves a refresh, so a burst of events in one frame costs a single search.
    /// </summary>
    void Start()
    {
        // 各UIが開く前にイベント発火してるかもしれないからここで非同期でイベント登録
        MissionManager.Instance.OnInitialized += () => ReserveRefreshTarget();
        MissionManager.Instance.OnMissionActivated += (_) => ReserveRefreshTarget();
        MainMenuController.Instance.OnMainMenuToggled += () => ReserveRefreshTarget();
        LSStatusBarController.Instance.OnCarnivalButtonToggled += () => ReserveRefreshTarget();
        LSPanelController.Instance.OnPanelOpened += (_) => ReserveRefreshTarget();
        LSPanelController.Instance.OnPanelClosed += (_) => ReserveRefreshTarget();
        SE9UIManager.OnWindowOpened += (_) => ReserveRefreshTarget();
        SE9UIManager.OnWindowClosed += (_) => ReserveRefreshTarget();
        SE9UIManager.OnListViewOpened += (_) => ReserveRefreshTarget();
        SE9UIManager.OnListViewClosed += (_) => ReserveRefreshTarget();
        LSSectionManager.Instance.OnAddSection += (_) => ReserveRefreshTarget();
        CanPopItemManager.Instance.OnCollected += (_) => ReserveRefreshTarget();
        FishGameManager.OnFishActivated += () => ReserveRefreshTarget();
        PasserbyManager.Instance.OnPasserbyCame += (_) => ReserveRefreshTarget();
        TapManager.Instance.GetComponent<TapRecognizer>().OnGesture += (_) => ReserveRefreshTarget();

        // A scene switch calls RefreshTarget at once instead of reserving it, so the target search
        // runs against the new scene before the next LateUpdate.
        LSGameManager.Instance.OnSceneSwitched += RefreshTarget;

        // Shop panels get their own handlers only when newly created; a cached window was already
        // given these handlers when it was first created, so skipping it keeps each event from
        // being subscribed twice.
        SE9UIManager.OnWindowCreated += delegate(SE9UIWindow window, bool cachedWindowUsed)
        {
            if (cachedWindowUsed) return;

            if (window is LSShopMenuMainPanel)
            {
                var shop = (LSShopMenuMainPanel)window;
                shop.OnTabSwitched += (_) => ReserveRefreshTarget();
                shop.OnListItemSelected += () => ReserveRefreshTarget();
            }
        };

        // One refresh at start, so a target can be shown before any of the subscribed events has
        // fired.
        RefreshTarget();
    }

    /// <summary>
    /// Recomputes the target from scratch. The player mission with id 1 picks the mode: while it is
    /// Unknown or Waiting, a synthetic navigation toward its navigator character is used and
    /// currentMission is left alone. Otherwise currentMission is kept unless it is null, completed
    /// or waiting for its goal, in which case ChooseNextTutorialMission replaces it.
    /// </summary>
    private void RefreshTarget()
    {
        var context = LSGameManager.GameContext.Street;

        var firstTutorial = context.PlayerMissions
            .GetPlayerMissionsByMissionId(1)
            .FirstOrDefault();

        // When no player mission with id 1 exists, firstTutorial is null and the normal mission
        // path runs.
        if (firstTutorial != null &&
            (firstTutorial.Status == player_missions_status.Unknown ||
             firstTutorial.Status == player_missions_status.Waiting))
            waitingFirstTutorial = true;
        else
            waitingFirstTutorial = false;

        if (!waitingFirstTutorial)
        {
            // ターゲットの存在しないミッションの場合、次のミッションを選択する（ミッションまたぎ対応）
            if (currentMission == null ||
                currentMission.IsCompleted() ||
                missionManager.IsWaitingGoal(currentMission))
                currentMission = ChooseNextTutorialMission();

            // Only the type and navigation are reset on this early return; LateUpdate hides the
            // finger whenever the type is None, so the older target fields are not used for
            // drawing.
            if (currentMission == null)
            {
                currentTargetType = tutorial_navigations_target_type.None;
                currentNavigation = null;
                return;
            }
        }

        // All target state is cleared before the search, so a search that finds nothing leaves
        // type None and the finger hidden.
        currentTargetType = tutorial_navigations_target_type.None;
        currentNavigation = null;
        currentTarget = null;
        currentConfigEntry = null;
        currentTargetCamera = null;
        currentNavigationCamera = null;

        IEnumerable<TutorialNavigation> navigations;
        // 新規プレイヤー対応用。最初のミッションをターゲットに設定する
        if (waitingFirstTutorial)
            navigations = new[] { GetNavigationWaitingFirstTutorial(firstTutorial.Mission) };
        else
            navigations = context.TutorialNavigations.FindAllByPlayerMission(currentMission);

        // The first navigation that passes wins. For example, with priorities 10 (condition
        // false), 5 (target off screen, config ignoring that) and 1 (target found), the priority 1
        // navigation is shown. A passing navigation with target type None stops the search with no
        // target, so it suppresses every lower-priority pointer.
        foreach (var t in navigations.OrderByDescending(t => t.DisplayPriority))
        {
            if (!t.IsDisplayConditionSatisfied(context))
                continue;

            if (t.TargetType == tutorial_navigations_target_type.None)
            {
                currentTargetType = tutorial_navigations_target_type.None;
                currentNavigation = t;
                break;
            }

            // A target type missing from the config is logged and skipped rather than ending the
            // search, so a lower-priority navigation can still be chosen.
            var configEntry = config.FindEntry(t.TargetType);
            if (configEntry == null)
            {
                SE9Logger.LogWarning("Tutor: config entry for " + t.TargetType + " not found.");
                continue;
            }

            var target = FindTarget(t.TargetType, t.TargetParameter, configEntry.ignoreIfOutOfScreen, configEntry.ignoreIfInFriendScene);
            if (target != null)
            {
                currentTarget = target.transform;
                currentNavigation = t;
                currentTargetType = t.TargetType;
                currentConfigEntry = configEntry;
                break;
            }
        }

        // Two cameras are resolved: the one rendering the target's own layer, used to project its
        // position, and the one rendering the config entry's layer, under which the finger is
        // placed.
        if (currentTarget != null)
        {
            currentTargetCamera = FindCameraForLayer(currentTarget.gameObject.layer);
            currentNavigationCamera = FindCameraForLayer(currentConfigEntry.layer);
        }
    }

    //新規プレイヤーの場合、チュートリアル案内がないので；最初のチュートリアルを案内するために
    private TutorialNavigation GetNavigationWaitingFirstTutorial(Mission firstTutorial)
    {
        // Builds a navigation object in memory with the quest icon target type, which FindTarget
        // resolves through FindTargetObjectNpc, and no display condition, so it passes the
        // condition check. A mission without a navigator character gives parameter 0.
        TutorialNavigation navigation = new TutorialNavigation();
        navigation.Context = firstTutorial.Context;
        navigation.TargetType = tutorial_navigations_target_type.UICharacterQuestIcon;
        navigation.TargetParameter = firstTutorial.NavigatorCharacterId != null ? firstTutorial.NavigatorCharacterId.Value : 0;
        navigation.DisplayConditionType = tutorial_navigations_display_condition_type.None;
        navigation.DisplayConditionParameter = 0;
        navigation.SceneId = scenes_id.Loft;

        return navigation;
    }

    /// <summary>
    /// 来たるLateUpdateでターゲットを更新する
    /// </summary>
    private void ReserveRefreshTarget()
    {
        // Only a flag is set; LateUpdate clears it and refreshes, so several events in the same
        // frame collapse into one search.
        this.targetRefreshReserved = true;
    }

    /// <summary>
    /// Runs after every Update, so UI and objects changed this frame are already in place when the
    /// target is searched and the finger positioned.
    /// </summary>
    private void LateUpdate()
    {
        // A reserved refresh, or the current mission becoming completed or waiting for its goal,
        // triggers a full refresh and clears the flag.
        if (this.targetRefreshReserved ||
            (this.currentMission != null && (this.currentMission.IsCompleted() || this.missionManager.IsWaitingGoal(this.currentMission))))
        {
            this.targetRefreshReserved = false;
            this.RefreshTarget();
        }

        // 指が指している画像がシステム的に見えなくなってしまっている（当該オブジェクトが非表示になる・画面外に移動する、等）
        else if (this.currentTargetType != tutorial_navigations_target_type.None &&
            (this.currentTarget == null ||
            !this.currentTarget.gameObject.activeInHierarchy ||
            (this.currentConfigEntry.ignoreIfOutOfScreen && this.IsOutOfScreen(this.currentTarget, this.currentTargetCamera))))
        {
            // The type is only non-None after a search that also set currentConfigEntry, so the
            // condition above can read it. Refreshing while the target is hidden, destroyed or off
            // screen may select a lower-priority navigation or none.
            this.RefreshTarget();
        }

        var finger = this.GetFinger(); // must be called always because LSGameManager.GameContext is not ready when initializing.
        // When the target changes, the finger is hidden for this frame; from the next LateUpdate
        // prevTarget matches and the finger is positioned and shown.
        if (prevTarget != currentTarget)
        {
            prevTarget = currentTarget;
            finger.gameObject.SetActive(false);
        }
        else if (this.currentTargetType != tutorial_navigations_target_type.None &&
            this.currentTargetCamera != null &&
            this.currentNavigationCamera != null)
        {
            // Moving the finger onto the config entry's layer lets the navigation camera, found
            // for that same layer, render it.
            NGUITools.SetLayer(finger.gameObject, this.currentConfigEntry.layer);

            // The finger is reparented each frame so the projected point is converted into that
            // camera's local space below.
            finger.parent = this.currentNavigationCamera.transform;

            // チュートリアル開始地点はターゲットが画面外にあることがあるので（住人など）、RefreshTarget()で弾くことができない。
            // そのため、指の座標は指自体のカメラの可視範囲に合わせて調整する。
            // 具体的には、指自体がターゲットと同じカメラで描画されているとする時……

            // ターゲットがいる座標（指自体が描画されているカメラ基準）
            Vector3 pointInTargetCamera = this.currentTargetCamera.WorldToScreenPoint(this.currentTarget.position);
            // 指を指す座標（指自体が描画されているカメラ基準）
            Vector3 pointInNavigationCamera = this.currentNavigationCamera.ScreenToWorldPoint(pointInTargetCamera);
            // 指を指す座標（指の親から見た座標系に直す）
            Vector3 relativePoint = finger.parent.InverseTransformPoint(pointInNavigationCamera);
            // オフセットを適用する
            relativePoint += (Vector3)this.currentConfigEntry.offset;
            // z座標だけは適当
            relativePoint.z = this.currentConfigEntry.zPosition;

            // 未更新のときは設定しない（不要な再描画の防止）
            if (finger.localPosition != relativePoint) {
                // Refreshing the NGUI panel makes the moved finger show at its new position.
                finger.localPosition = relativePoint;
                this.fingerPanel.Refresh();
            }

            // スケールを１で設定
            finger.localScale = Vector3.one;

            finger.gameObject.SetActive(true);
        }
        else
        {
            finger.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Scans the active mission list in its given order and returns the first mission that is not
    /// waiting for its goal and has at least one tutorial navigation; null when none qualify. It
    /// reads MissionManager.Instance directly, not the field cached in Awake.
    /// </summary>
    private PlayerMission ChooseNextTutorialMission()
    {
        var list = LSGameManager.GameContext.Street.PlayerMissions.GetActiveMissionList();
        var missionManager = MissionManager.Instance;

        foreach (var playerMission in list)
        {
            if (missionManager.IsWaitingGoal(playerMission))
            {
                // ゴール未クリアのミッションはスルー
                continue;
            }

            if (this.IsTutorialMission(playerMission))
            {
                SE9Logger.LogDebug("Tutor: chosen next mission => " + playerMission.Id);
                return playerMission;
            }
        }

        return null; // チュートリアルが存在しない
    }

    public bool IsTutorialMission(PlayerMission playerMission)
    {
        return this.IsTutorialMission(playerMission.Mission);
    }

    /// <summary>
    /// A mission counts as a tutorial when the tutorial navigation table holds any entry for it;
    /// the overload above delegates here with the player mission's Mission.
    /// </summary>
    public bool IsTutorialMission(Mission mission)
    {
        return LSGameManager.GameContext.TutorialNavigations.FindAllByMission(mission).Any();
    }

    /// <summary>
    /// Creates the finger from fingerPrefab on first use and caches its UIPanel. If the instance is
    /// destroyed, Unity's null comparison makes this call create a new one.
    /// </summary>
    public Transform GetFinger()
    {
        if (this.finger == null)
        {
            var go = Instantiate(this.fingerPrefab) as GameObject;
            this.finger = go.transform;
            this.fingerPanel = go.GetComponent<UIPanel>();
        }
        return this.finger;
    }

    /// <summary>
    /// Viewport coordinates run from 0 to 1 across the camera's view, so x = 1.2 or y = -0.1 counts
    /// as off screen, while points exactly on an edge count as on screen.
    /// </summary>
    public bool IsOutOfScreen(Transform trans, Camera camera)
    {
        Vector3 viewport = camera.WorldToViewportPoint(trans.position);
        return 0 > viewport.x || viewport.x > 1 ||
               0 > viewport.y || viewport.y > 1;
    }

    /// <summary>
    /// Caches one camera per layer. A cached entry that has since been destroyed compares as null
    /// and is looked up again; a null lookup result is stored but retried on the next call for the
    /// same reason.
    /// </summary>
    private Camera FindCameraForLayer(int layer)
    {
        if (this.cachedCameras == null)
        {
            this.cachedCameras = new Dictionary<int, Camera>();
        }

        Camera result;

        if (this.cachedCameras.ContainsKey(layer))
        {
            result = this.cachedCameras[layer];
            if (result != null)
            {
                return result;
            }
        }

        result = NGUITools.FindCameraForLayer(layer);
        this.cachedCameras[layer] = result;
        return result;
    }

    /// <summary>
    /// Maps the target type to a candidate list, throwing for types not listed. A null list gives
    /// null. Otherwise it returns the first candidate that is non-null, active in the hierarchy, on
    /// screen when ignoreIfOutOfScreen is set, and, when ignoreIfFriendStreet is set, only while
    /// the player's own scene is shown; with that flag set in another scene nothing is returned.
    /// </summary>
    public GameObject FindTarget(tutorial_navigations_target_type targetType, int targetParameter, bool ignoreIfOutOfScreen, bool ignoreIfFriendStreet)
    {
        IEnumerable<GameObject> targets;
        switch (targetType)
        {
            case tutorial_navigations_target_type.ObjectNpc:
                targets = this.FindTargetObjectNpc(targetParameter);
                break;
            case tutorial_navigations_target_type.ObjectBuildingLevelChange:
                targets = FindTargetObjectLevelChangeBuilding();
                break;
            case tutorial_navigations_target_type.ObjectBuilding:
            case tutorial_navigations_target_type.ObjectFloor:
            case tutorial_navigations_target_type.ObjectWallpaper:
            case tutorial_navigations_target_type.ObjectPin:
                targets = this.FindTargetObjectBuilding(targetParameter);
                break;
            case tutorial_navigations_target_type.ObjectFieldItem:
                targets = this.FindTargetObjectFieldItem(targetParameter);
                break;
            case tutorial_navigations_target_type.ObjectFish:
                targets = this.FindTargetWithTag("Fish");
                break;
            case tutorial_navigations_target_type.ObjectLeftScroll:
                targets = this.FindTargetWithTag("LeftScrollObject");
                break;
            case tutorial_navigations_target_type.ObjectRightScroll:
                targets = this.FindTargetWithTag("RightScrollObject");
                break;
            case tutorial_navigations_target_type.ObjectTappablePasserby:
                targets = this.FindTargetObjectTappablePasserby();
                break;
            case tutorial_navigations_target_type.ObjectKesaranPasaran:
                targets = this.FindTargetWithTag("KeseranPasaran");
                break;
            case tutorial_navigations_target_type.UIMainMenuTrigger:
                targets = this.FindTargetUIMainMenuTrigger();
                break;
            case tutorial_navigations_target_type.UIMainMenuShopIcon:
                targets = this.FindTargetWithTag("MainMenuShop");
                break;
            case tutorial_navigations_target_type.UIMainMenuFriendIcon:
                targets = this.FindTargetWithTag("MainMenuFriend");
                break;
            case tutorial_navigations_target_type.UIMainMenuItemIcon:
                targets = this.FindTargetWithTag("MainMenuItem");
                break;
            case tutorial_navigations_target_type.UIShopTab:
                targets = this.FindTargetUIShopTab(targetParameter);
                break;
            case tutorial_navigations_target_type.UIShopListItemBuilding:
                targets = this.FindTargetUIShopListItemBuilding(targetParameter);
                break;
            case tutorial_navigations_target_type.UIShopBuyQuestion:
                targets = this.FindTargetUIShopBuyQuestion(targetParameter);
                break;
            case tutorial_navigations_target_type.UISidePanelUpgrade:
            case tutorial_navigations_target_type.UISidePanelProduce:
            case tutorial_navigations_target_type.UISidePanelUrikiri:
            case tutorial_navigations_target_type.UISidePanelPump:
            case tutorial_navigations_target_type.UISidePanelPinMove:
            case tutorial_navigations_target_type.UISidePanelMissionLibrary:
            case tutorial_navigations_target_type.UISidePanelUtilityButton:
                targets = this.FindBuildingDetailSidePanel(targetParameter);
                break;
            case tutorial_navigations_target_type.UISidePanelMove:
            case tutorial_navigations_target_type.UISidePanelReplace:
            case tutorial_navigations_target_type.UISidePanelSell:
            case tutorial_navigations_target_type.UISidePanelDetailButton:
            case tutorial_navigations_target_type.UISidePanelInsert:
            case tutorial_navigations_target_type.UISidePanelRangeSelection:
            case tutorial_navigations_target_type.UISidePanelWarehouse:
                targets = this.FindBuildingUtilitySidePanel(targetParameter);
                break;
            case tutorial_navigations_target_type.UIWorkShopListItem:
                targets = FindTargetUIWorkShopListItem(targetParameter);
                break;
            case tutorial_navigations_target_type.UIVisitFriendListItemNPC:
                targets = FindTargetUIVisitFriendListItemNPC();
                break;
            case tutorial_navigations_target_type.UIBuildingIconUpgrade:
                targets = FindTargetUIBuildingIcon(targetParameter, BuildingIconController.IconType.Upgrade);
                break;
            case tutorial_navigations_target_type.UIBuildingIconCollect:
                targets = FindTargetUIBuildingIcon(targetParameter, BuildingIconController.IconType.Stock);
                break;
            case tutorial_navigations_target_type.UIBuildingIconFortuneTelling:
                targets = FindTargetUIBuildingIcon(targetParameter, BuildingIconController.IconType.FortuneTelling);
                break;
            case tutorial_navigations_target_type.UIBuildingIconHelpFriend:
                targets = FindTargetUIBuildingIconHelpFriend();
                break;
            case tutorial_navigations_target_type.UITopBarCarnivalButton:
                targets = FindTargetWithTag("CarnivalButton");
                break;
            case tutorial_navigations_target_type.UISidePanelClock:
                targets = this.FindTargetWithTag("ResidentPanelClockButton");
                break;
            case tutorial_navigations_target_type.UIClockPanelNumber:
                targets = this.FindTargetObjectClockNumber(targetParameter);
                break;
            case tutorial_navigations_target_type.UIDecoDeployButton:
                targets = this.FindTargetWithTag("DecoDeployButton");
                break;
            case tutorial_navigations_target_type.UISidePanelLevelChange:
                targets = this.FindTargetUISidePanelLevelChange();
                break;
            case tutorial_navigations_target_type.UILevelChangesDialogChangeButton:
                targets = this.FindTargetBuildingLevelChangeDialog();
                break;
            case tutorial_navigations_target_type.UIMissionLibrariesPanelGroupButton:
                targets = this.FindTargetMissionLibraryGroupsListView(targetParameter);
                break;
            case tutorial_navigations_target_type.UIMissionLibrariesPanelStartButton:
                targets = this.FindTargetMissionLibraryListView(targetParameter);
                break;
            case tutorial_navigations_target_type.UICharacterQuestIcon:
                // The quest icon type reuses the NPC lookup, so the finger points at the character
                // object itself.
                targets = this.FindTargetObjectNpc(targetParameter);
                break;
            default:
                throw new ArgumentOutOfRangeException("targetType");
        }

        if (targets == null)
        {
            return null;
        }

        return targets.FirstOrDefault(c =>
        {
            if (c != null && c.activeInHierarchy &&
                (!ignoreIfOutOfScreen || !this.IsOutOfScreen(c.transform, this.FindCameraForLayer(c.layer))) &&
                (!ignoreIfFriendStreet || LSGameManager.IsPlayerScene))
                return true;
            else
                return false;
        });
    }

    public IEnumerable<GameObject> FindTargetWithTag(string tagName)
    {
        // Unity's tag search returns only active objects; a tag not defined in the project makes
        // it throw.
        return GameObject.FindGameObjectsWithTag(tagName);
    }

    public IEnumerable<GameObject> FindTargetUIMainMenuTrigger()
    {
        // The main menu trigger is only looked for in the player's own scene; elsewhere the list
        // is empty.
        if (LSGameManager.IsPlayerScene)
            return this.FindTargetWithTag("MainMenuTrigger");
        else
            return Enumerable.Empty<GameObject>();
    }

    public IEnumerable<GameObject> FindTargetObjectBuilding(int buildingId)
    {
        // Every player building with this id in the active street is a candidate, in the order
        // returned; buildings without a scene object are dropped.
        var result = LSGameManager.GameContext.ActiveStreet.PlayerBuildings.GetByBuildingId(buildingId, all: true, canMove: true, order: false);
        return result.Select(b => b.BuildingObject).Where(go => go != null);
    }

    /// <summary>
    /// Candidates are sorted by how many sections their left edge lies from the section at the
    /// screen's horizontal center, nearest first, so FindTarget's first visible match is the
    /// closest. Example: center section 7 and buildings at left sections 3 and 9 give distances 4
    /// and 2, so the building at 9 comes first.
    /// </summary>
    public IEnumerable<GameObject> FindTargetObjectLevelChangeBuilding()
    {
        var game = LSGameManager.Instance;

        // カメラ画面中央位置を取得する
        // 画面中央位置
        Transform buildings = game.buildings.transform;
        Vector3 viewportCenter = game.main3dCamera.camera.ViewportToWorldPoint(new Vector3(0.5f, 0f, 0f));
        Vector3 viewportCenterInCurrentSection = buildings.InverseTransformPoint(viewportCenter);

        // 画面中央から一番近いセクションを取得する
        float viewportCenterSection = LSMoveObjectUtil.ConvertXPositionToSectionNumber(viewportCenterInCurrentSection.x);

        // 近いLvChange建物を探す
        var result = LSGameManager.GameContext.ActiveStreet.PlayerBuildings.GetAllBuildingLv(3);
        // Both values are cast to int, which truncates toward zero, so a center of 6.8 is treated
        // as section 6.
        var levelChangeBuilding = result.OrderBy(b => Math.Abs((int)viewportCenterSection - (int)b.LeftSection));

        return levelChangeBuilding.Select(b => b.BuildingObject).Where(go => go != null);
    }

    private IEnumerable<GameObject> FindTargetUIShopTab(int shopTabType)
    {
        // Parameters outside 0 to 8 reach the default case and throw, and the exception propagates
        // out of FindTarget.
        switch ((ShopTabType)shopTabType)
        {
            case ShopTabType.Coin:
                return this.FindTargetWithTag("ShopMenuTabCoin");
            case ShopTabType.Craft:
                return this.FindTargetWithTag("ShopMenuTabCraft");
            case ShopTabType.Deco:
                return this.FindTargetWithTag("ShopMenuTabDeco");
            case ShopTabType.Marble:
                return this.FindTargetWithTag("ShopMenuTabMarble");
            case ShopTabType.Forest:
                return this.FindTargetWithTag("ShopMenuTabForest");
            case ShopTabType.House:
                return this.FindTargetWithTag("ShopMenuTabHouse");
            case ShopTabType.PremiumGacha:
                return this.FindTargetWithTag("ShopMenuTabPremiumGacha");
            case ShopTabType.Shop:
                return this.FindTargetWithTag("ShopMenuTabShop");
            case ShopTabType.Special:
                return this.FindTargetWithTag("ShopMenuTabSpecial");
            default:
                throw new ArgumentOutOfRangeException("shopTabType");
        }
    }

    private IEnumerable<GameObject> FindTargetUIShopListItemBuilding(int buildingId)
    {
        // Only the list view currently shown is searched; any other list type yields no
        // candidates.
        var listview = SE9UIManager.CurrentListview as LSShopScrollListView;
        if (listview == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        // The first row whose description is a building with this id is used; rows for other kinds
        // of shop entries fail the type check and are skipped.
        var listItem = listview.Items.Find(item =>
        {
            var sitem = (LSShopScrollListViewItem)item;
            var buildingDescription = sitem.TargetDescription as ShopListBuildingDescription;
            return (buildingDescription != null && buildingDescription.Building.Id == buildingId);
        });

        if (listItem == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        return new[] { listItem.gameObject };
    }

    private IEnumerable<GameObject> FindTargetUIShopBuyQuestion(int buildingId)
    {
        // Points at the row's navigationObj rather than the whole row; an absent row gives an
        // empty list.
        return FindTargetUIShopListItemBuilding(buildingId).Select(i => i.GetComponent<LSShopScrollListViewItem>().navigationObj);
    }

    private IEnumerable<GameObject> FindTargetObjectFieldItem(int itemId)
    {
        // Only items that are currently spawned are candidates.
        var items = CanPopItemManager.Instance.GetSpawnItems((items_id)itemId);

        return items.Where(c => c.IsSpawned).Select(c => c.gameObject);
    }

    /// <summary>
    /// Checks the panel in use against three panel kinds in turn. A right panel or pin panel must
    /// belong to the building with this id, while any shown mission library panel matches
    /// regardless of the id.
    /// </summary>
    private IEnumerable<GameObject> FindBuildingDetailSidePanel(int buildingId)
    {
        var currentPanel = LSPanelController.Instance.CurrentInUse;

        var panel = currentPanel as LSRightPanelBase;
        if (panel != null && panel.IsShown &&
            panel.Controller != null && panel.Controller.PlayerBuildingData.BuildingId == buildingId)
        {
            return new[] { panel.gameObject };
        }

        var pin = currentPanel as LSPanelPin;
        if (pin != null &&
            pin.IsShown &&
            pin.Controller.BuildingData.Id == buildingId)
            return new[] { pin.gameObject };

        var missionLib = currentPanel as LSPanelMissionLibrary;
        if (missionLib != null &&
            missionLib.IsShown)
            return new[] { missionLib.gameObject };

        return Enumerable.Empty<GameObject>();
    }

    /// <summary>
    /// A shown building utility panel or pin panel counts only when its building id matches the
    /// parameter.
    /// </summary>
    private IEnumerable<GameObject> FindBuildingUtilitySidePanel(int buildingId)
    {
        var currentPanel = LSPanelController.Instance.CurrentInUse;

        var panel = currentPanel as LSPanelBuildingUtility;
        if (panel != null && panel.IsShown &&
            panel.TargetBuildingController.PlayerBuilding.BuildingId == buildingId)
        {
            return new[] { panel.gameObject };
        }

        var pin = currentPanel as LSPanelPin;
        if (pin != null &&
            pin.IsShown &&
            pin.Controller.BuildingData.Id == buildingId)
            return new[] { pin.gameObject };

        return Enumerable.Empty<GameObject>();
    }

    private IEnumerable<GameObject> FindTargetUISidePanelLevelChange()
    {
        // Matches a shown right panel whose building has no next level data and a level above 1.
        var currentPanel = LSPanelController.Instance.CurrentInUse;

        var panel = currentPanel as LSRightPanelBase;
        if (panel != null && panel.IsShown &&
            panel.Controller.PlayerBuildingData.NextLevelData == null &&
            panel.Controller.PlayerBuildingData.Level > 1)
        {
            return new[] { panel.gameObject };
        }

        return Enumerable.Empty<GameObject>();
    }

    private IEnumerable<GameObject> FindTargetBuildingLevelChangeDialog()
    {
        // Only the level-change dialog as the current window is searched.
        var dialog = SE9UIManager.CurrentWindow as LSBuildingLevelChangeDialog;
        if (dialog == null)
            return Enumerable.Empty<GameObject>();

        GameObject currentEnabledButton = null;
        // Every button is visited, so the last one with an enabled BoxCollider wins; with buttons
        // 1 and 3 enabled, button 3 is returned.
        foreach (var button in dialog.LevelChangeButtons)
        {
            if (button.GetComponent<BoxCollider>().enabled)
                currentEnabledButton = button.gameObject;
        }

        if (currentEnabledButton == null)
            return Enumerable.Empty<GameObject>();
        else
            return new[] { currentEnabledButton };
    }

    private IEnumerable<GameObject> FindTargetMissionLibraryGroupsListView(int itemId)
    {
        var groupId = (itemId != 0) ? itemId : 1; // 1 =>チュートリアル2 のGROUP ID
        var listview = SE9UIManager.CurrentListview as LSMissionLibraryGroupsListView;
        if (listview == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        // The first group row with the resolved id is returned; for example, parameter 0 searches
        // for group 1.
        var listItem = listview.Items.Find(item =>
        {
            var elem = item as LSMissionLibraryGroupsListViewItem;
            return (elem.missionLibraryGroupItem.Id == groupId);
        });
        if (listItem == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        return new[] { listItem.gameObject };
    }

    private IEnumerable<GameObject> FindTargetMissionLibraryListView(int itemId)
    {
        var listview = SE9UIManager.CurrentListview as LSMissionLibrariesListView;
        if (listview == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        // Parameter 0 matches the first row in the list; any other value matches the row whose
        // mission id equals it.
        var listItem = listview.Items.Find(item =>
        {
            var elem = item as LSMissionLibrariesListViewItem;

            if (itemId == 0)
                return true;

            return elem.missionLibrarieTableItem.MissionId == itemId;
        });
        if (listItem == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        return new[] { listItem.gameObject };
    }

    private IEnumerable<GameObject> FindTargetUIWorkShopListItem(int itemId)
    {
        var listview = SE9UIManager.CurrentListview as LSWorkShopListView;
        if (listview == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        // Rows without material data are skipped; the first row whose material item id equals the
        // parameter is returned.
        var listItem = listview.Items.Find(item =>
        {
            var elem = item as LSWorkShopListViewItem;
            return ((elem.ItemMaterialData != null) &&
                    (elem.ItemMaterialData.ItemId == itemId));
        });
        if (listItem == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        return new[] { listItem.gameObject };
    }

    private IEnumerable<GameObject> FindTargetUIVisitFriendListItemNPC()
    {
        var listview = SE9UIManager.CurrentListview as LSFriendListMiniListView;
        if (listview == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        // Only LSGoFriendTownListViewItem rows are considered, and the first whose friend data has
        // player id 2 is returned.
        var listItem = listview.Items.OfType<LSGoFriendTownListViewItem>().FirstOrDefault(item =>
        {
            var friend = item.FriendPlayerData;
            return friend != null && friend.playerId == 2;
        });

        if (listItem == null)
        {
            return Enumerable.Empty<GameObject>();
        }

        return new[] { listItem.gameObject };
    }

    private IEnumerable<GameObject> FindTargetUIBuildingIcon(int buildingId, BuildingIconController.IconType iconType)
    {
        // Icons of the requested type are taken from every building object with this id. Objects
        // without a BuildingIconController are dropped, and a null icon is removed by FindTarget's
        // null check.
        IEnumerable<GameObject> buildings = this.FindTargetObjectBuilding(buildingId);
        return buildings.Select(b => b.GetComponent<BuildingIconController>())
            .Where(bi => bi != null)
            .Select(bi => bi.GetIcon(iconType));
    }

    private IEnumerable<GameObject> FindTargetUIBuildingIconHelpFriend()
    {
        // Help-friend icons are gathered from all building objects, whatever their id.
        IEnumerable<GameObject> buildings = BuildingManager.Instance.GetAllBuildingObjects();
        return buildings.Select(b => b.GetComponent<BuildingIconController>())
            .Where(bi => bi != null)
            .Select(bi => bi.GetIcon(BuildingIconController.IconType.HelpFriend));
    }

    private IEnumerable<GameObject> FindTargetObjectTappablePasserby()
    {
        IEnumerable<GameObject> passersby = PasserbyManager.Instance.GetPassersby();
        // Only passersby in the ComingIntoScene state are candidates.
        return passersby.Where(p => p.GetComponent<PasserbyController>().GetState() == PasserbyController.State.ComingIntoScene);
    }

    public IEnumerable<GameObject> FindTargetObjectNpc(int targetId)
    {
        // An unknown character id returns null rather than an empty list; FindTarget treats both
        // as no target. A null object from CharacterObjectManager is removed by FindTarget's null
        // check.
        Character characterEntity = LSGameManager.GameContext.Characters.Get((characters_id)targetId);
        if(characterEntity == null) {
            return null;
        }

        return new[] { CharacterObjectManager.Instance.Get(characterEntity) };
    }


    public IEnumerable<GameObject> FindTargetObjectClockNumber(int targetId)
    {
        // Only the first clock panel found in the scene is used.
        LSClockPanel clockPanel = (LSClockPanel) UnityEngine.Object.FindObjectOfType(typeof(LSClockPanel));
        if(clockPanel == null) {
            return null;
        }
        // targetId is one-based, so 1 maps to clockItem[0]. Zero, negative ids and ids above the
        // array length give null; with 12 items, 12 gives index 11 and 13 gives null.
        if(clockPanel.clockItem.Length < targetId || targetId <= 0) {
            return null;
        }
        int idx = targetId - 1;
        if(clockPanel.clockItem[idx] == null) {
            return null;
        }

        return new[] { clockPanel.clockItem[idx].gameObject };
    }
}
