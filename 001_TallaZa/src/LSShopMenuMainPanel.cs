/*
 * Builds and runs the shop window. The tab row comes from a per-scene tab asset, the buildings on
 * offer are cached per building class, and a content object is shown for each kind of tab. The
 * static ShowSpecifiedMenu entry points find or create the window, run Prepare (build tabs, cache
 * buildings, download their asset bundles), then Show, whose OnShow picks the first tab and calls
 * SetTabActive, which swaps contents through ShowMenuContents. The selected tab index lives in
 * static lastTabIndex, so it is shared by every instance and outlives Close. List clicks end in
 * RequestBuilding, which enters decoration mode or buys the building and closes the panel.
 */
using TallaZa.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSShopMenuMainPanel : LSBasePanel
{
    public ShopMenuTabDefine shopMenuDefineAsset;

    /// <summary>
    /// Returned by CurrentShopMenuDefineAsset instead of shopMenuDefineAsset while the balance
    /// setting IsBillingExit is on.
    /// </summary>
    public ShopMenuTabDefine shopMenuDefineAssetExceptForMarble;

    public GameObject scrollContentPrefab;

    public GameObject shopTabItemPrefab;

    public GameObject marblePurchaseMenuPrefab;

    public GameObject exchnageMenuPrefab;

    public GameObject gachaMenuPrefab;

    /// <summary>
    /// topLeft and bottomRight are handed to every scroll content in SetListViewItemData.
    /// </summary>
    public Transform topLeft;

    public Transform bottomRight;

    public Transform gachaTopLeft;

    public Transform tabMenuArea;

    /// <summary>
    /// Parent of purchase and exchange contents; scroll and gacha contents are parented to the
    /// panel's own transform.
    /// </summary>
    public Transform contentParent;

    #region EVENTHANDLER
    /// <summary>
    /// Raised by SetTabActive with the newly active tab, only when a switch was actually made.
    /// </summary>
    public event Action<TabDefine> OnTabSwitched;
    public event Action OnListItemSelected;
    #endregion EVENTHANDLER

    #region PRIVATE PARAM
    /// <summary>
    /// Set by ShowMenuContents and read by the shortage dialog handler to reach the shown scroll
    /// list.
    /// </summary>
    private LSShopMenuContentBase currentContent;

    /// <summary>
    /// False from the start of Prepare and after Close, true once CreateTabMenu finishes;
    /// _ShowSpecifiedMenu rebuilds the tabs when it finds this false.
    /// </summary>
    private bool isTabCreated;

    private LSShopScrollListView shopList;

    private LSShopBadgesContainer badgesContainer;

    /// <summary>
    /// Keyed by menu type, not by tab, so all Scroll tabs share one LSShopScrollContent whose list
    /// is refilled on each switch.
    /// </summary>
    private Dictionary<TabDefine.TabMenuType, LSShopMenuContentBase> mMenuContentsTable = new Dictionary<TabDefine.TabMenuType, LSShopMenuContentBase>();

    /// <summary>
    /// Replaced wholesale by CacheMenuBuildings; before that it is empty, so lookups find nothing.
    /// </summary>
    private Dictionary<buildings_building_class, List<Building>> mScrollContentsTable = new Dictionary<buildings_building_class, List<Building>>();

    private List<TabDefine> tabDefineList = new List<TabDefine>();

    /// <summary>
    /// Static, so InitializeTabIndex and the ShowHouse, ShowShop and ShowDeco helpers can set it
    /// before any panel exists. ShowMenuContents also reads it as the previous tab.
    /// </summary>
    private static int lastTabIndex;

    private const int SILHOUETTE_BUILDING_COUNT = 6;

    /// <summary>
    /// None means nothing is reserved; OnShow consumes a reservation once and resets it.
    /// </summary>
    private TabDefine.TabMenuType reservedTabMenuType;
    #endregion PRIVATE PARAM

    #region PREPAREDPROPERTIES
    public ShopMenuTabDefine CurrentShopMenuDefineAsset
    {
        get
        {
            if (LSGameManager.GameContext.BalanceSettings.IsBillingExit)
            {
                return this.shopMenuDefineAssetExceptForMarble;
            }
            return this.shopMenuDefineAsset;
        }
    }

    public UIStretch backgroundStretch;


    /// <summary>
    /// Clamps lastTabIndex to 0 when it is past the end of the list, e.g. index 4 with three tabs
    /// gives tab 0. On an empty list the index 0 access throws ArgumentOutOfRangeException.
    /// </summary>
    public TabDefine CurrentTabData
    {
        get
        {
            if (tabDefineList.Count <= lastTabIndex)
            {
                lastTabIndex = 0;
            }

            return tabDefineList[lastTabIndex];
        }
    }
    #endregion PREPAREDPROPERTIES

    #region INNER ENGINE
    /// <summary>
    /// Only stores the requested type; OnShow turns it into a tab index once the window is shown.
    /// </summary>
    public bool Show(TabDefine.TabMenuType tabMenuType)
    {
        reservedTabMenuType = tabMenuType;
        return Show(false);
    }

    public static void InitializeTabIndex(scenes_id scenesId)
    {
        lastTabIndex = 0; // ローカルショップ
        if (scenesId == scenes_id.Loft)
        {
            // サードショップ
            lastTabIndex = 1;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Sets the background stretch to full relative size on both axes.
        backgroundStretch.relativeSize = new Vector2(1.0f, 1.0f);
        badgesContainer = GetComponent<LSShopBadgesContainer>();
    }

    /// <summary>
    /// Coroutine that yields every frame until the download callback runs. onFinished receives the
    /// success flag before the loop ends, and a failed download still ends the coroutine.
    /// </summary>
    public IEnumerator Prepare(Action<bool> onFinished)
    {
        isTabCreated = false;
        CreateTabMenu();

        CacheMenuBuildings();

        StreetContext street = LSGameManager.GameContext.Street;

        // The gacha class entries are skipped, and the Building values of every other class are
        // collected for download.
        var menuBuildings = mScrollContentsTable
            .Where(x => x.Key != buildings_building_class.gacha) // ガチャ用の仮データは無視
            .SelectMany(x => x.Value);
        // The query is lazy, so the bundle list is built only when the downloader enumerates it,
        // from the table cached just above.
        var assetBundlesToDownload = menuBuildings.SelectMany(b => b.GetRequiredAssetBundlesForShopMenu());

        var assetBundleDownloader = new LSAssetBundleDownloader();
        bool done = false;
        assetBundleDownloader.Download(0, assetBundlesToDownload, (succeeded, exp) =>
        {
            if (!succeeded)
            {
                Debug.LogWarning("AssetBundle Download failed: " + exp);
            }
            onFinished(succeeded);
            done = true;
        });
        while (!done)
        {
            yield return null;
        }
    }

    protected override IEnumerator OnShow()
    {

        // relationalWindows is emptied before the base show runs.
        relationalWindows.Clear();
        yield return StartCoroutine(base.OnShow());
        if (tabDefineList != null)
        {
            // Badge targets are rebuilt on every show because CreateTabMenu may have replaced
            // tabDefineList with another scene's list.
            badgesContainer.badgeTargets = tabDefineList.Select(t => t.TabItemScript.gameObject).ToArray();
            badgesContainer.UpdateBadges();
        }

        // A reserved type wins when a tab of that type exists, e.g. reserved Gacha with tabs
        // [Scroll, Scroll, Gacha] gives 2. FindIndex returns -1 when no tab matches, so the
        // remembered lastTabIndex is used instead, clamped to 0 when out of range.
        int initialTabIdx = -1;
        if (reservedTabMenuType != TabDefine.TabMenuType.None)
        {
            initialTabIdx = tabDefineList.FindIndex(tabData => tabData.menuType == reservedTabMenuType);
            reservedTabMenuType = TabDefine.TabMenuType.None;
        }
        if (initialTabIdx < 0)
        {
            initialTabIdx = (tabDefineList.Count <= lastTabIndex) ? 0 : lastTabIndex;
        }
        // initialize true forces the content to be shown even when the index equals lastTabIndex.
        SetTabActive(initialTabIdx, true);
    }

    public override void Close()
    {
        isTabCreated = false;
        base.Close();
        SE9UIManager.DismissAllWindow(false);
        SE9UIManager.DismissAllListView();
        ClearMenuContentsTable();

        // lastTabIndex is left as it is, so the next opening returns to the same tab.
        foreach (TabDefine item in this.tabDefineList)
        {
            item.TabItemScript.ActiveTab(false);
        }

        badgesContainer.ResetBadges();

        LSCoroutineExecutor.CallDelay(0.01f, () =>
        {
            SE9Singleton<LSAssetBundleManager>.Instance.DelayToUnloadAllWithNoReferences();
        });
    }

    /// <summary>
    /// Tab objects are stored on the TabDefine entries of the asset and reused across calls; a new
    /// one is instantiated only when an entry has none. Tabs from the previous list are hidden
    /// first because the new scene's list may not contain them.
    /// </summary>
    private void CreateTabMenu()
    {
        foreach (TabDefine tabItem in tabDefineList)
        {
            tabItem.TabItemScript.gameObject.SetActive(false);
        }

        var tabDefine = GetCurrentSceneTabDefine();
        // Takes the asset's own list by reference, so changes to its TabItemScript fields persist
        // across panel instances.
        tabDefineList = tabDefine.tabDefineList;

        GameContext context = LSGameManager.GameContext;
        scenes_id sceneId = LSGameManager.CurrentScene;
        for (int i = 0; i < tabDefineList.Count; i++)
        {
            TabDefine tabData = tabDefineList[i];
            var obj = (tabData.TabItemScript != null) ?
                tabData.TabItemScript.gameObject : UnityEngine.Object.Instantiate(this.shopTabItemPrefab) as GameObject;
            obj.transform.parent = this.tabMenuArea;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;

            //Assign tab index to name of GameObject. (0000)
            obj.name = string.Format("{0:0000}", i);
            tabData.TabItemScript = obj.GetComponent<LSShopTabItem>();
            tabData.TabItemScript.ApplyData(tabData, this.gameObject, "Tab_Click");
            tabData.shopMenuTabDefine = CurrentShopMenuDefineAsset;
            // A tab that holds only resource products (no building class) is hidden when the scene
            // has none. It stays in tabDefineList, so later indices do not shift.
            if (tabData.showResourceProductsInThis &&
                tabData.building_class == buildings_building_class.None &&
                !context.ResourceProducts.Any(x => x.SceneId == sceneId))
            {
                obj.SetActive(false);
            }
            else
            {
                obj.SetActive(true);
            }


        }

        UIGrid grid = tabMenuArea.GetComponent<UIGrid>();
        // Asks the grid to lay out again, since tabs were shown or hidden.
        grid.repositionNow = true;

        isTabCreated = true;
    }

    private SceneShopMenuTabDefine GetCurrentSceneTabDefine()
    {
        List<SceneShopMenuTabDefine> tabDefineList = CurrentShopMenuDefineAsset.tabDefineList;
        // Matches both the scene and whether it is the player's own street. Find returns null when
        // nothing matches, and CreateTabMenu then throws on the next line.
        return tabDefineList.Find(data => (data.scene == LSGameManager.CurrentScene) && (data.myStreet == LSGameManager.IsPlayerScene));
    }

    private TabDefine GetTabDataFromIndex(int index)
    {
        if (index < tabDefineList.Count)
        {
            return tabDefineList[index];
        }

        return null;
    }

    /// <summary>
    /// Returns null when the class is not in the table, e.g. before Prepare has cached the
    /// buildings.
    /// </summary>
    public List<Building> GetMasterDataFromType(buildings_building_class buildingClass)
    {
        List<Building> tmpList = null;
        mScrollContentsTable.TryGetValue(buildingClass, out tmpList);
        return tmpList;
    }

    private void CacheMenuBuildings()
    {
        var playerLevel = (int)LSGameManager.GameContext.Player.Level;
        mScrollContentsTable = GetMenuBuildings(LSGameManager.GameContext.Street, playerLevel);
    }

    /// <summary>
    /// Uses the local current time for release checks.
    /// </summary>
    public static Dictionary<buildings_building_class, List<Building>> GetMenuBuildings(StreetContext street, int toReleaseLevel)
    {
        return GetMenuBuildings(street, toReleaseLevel, LSDateTime.LocalNow);
    }

    public static Dictionary<buildings_building_class, List<Building>> GetMenuBuildings(StreetContext street, int toReleaseLevel, DateTime now)
    {
        BuildingSet masterBuildingsDataManager = LSGameManager.GameContext.Buildings;
        List<Building> buildableBuildings = masterBuildingsDataManager.GetBuildableBuildings(street, toReleaseLevel, now);
        // Every value of the enum gets an entry, None and gacha included, so each class maps to a
        // list, possibly empty.
        IEnumerable<buildings_building_class> pClassList = ((IEnumerable)Enum.GetValues(typeof(buildings_building_class))).OfType<buildings_building_class>();
        // Each list holds the buildable buildings of that class for which IsHideFromShopMenu
        // returns true, followed by the silhouette buildings requested with count
        // SILHOUETTE_BUILDING_COUNT.
        return pClassList.ToDictionary(buildingClass => buildingClass, buildingClass =>
        buildableBuildings.Where(x => x.BuildingClass == buildingClass && IsHideFromShopMenu(x)).Concat(
            masterBuildingsDataManager.GetSilhouetteBuildings(street,
            buildingClass, SILHOUETTE_BUILDING_COUNT)).ToList());
    }

    /// <summary>
    /// Returns false only when the building has a marble selling price, needs no items at level 1,
    /// and its level 1 data is missing or costs neither coin nor marble. For example, price 50, no
    /// items and both costs 0 gives false, so GetMenuBuildings drops it. A RequiredCoin of 100
    /// gives true.
    /// </summary>
    public static bool IsHideFromShopMenu(Building building)
    {
        var levelData = building.GetLevelData(1);
        var requiredItems = building.GetRequiredItemListFromLevel(1).ToList();
        if ((building.SellingMarblePrice > 0) && (!requiredItems.Any()))
        {
            if ((levelData == null) || ((levelData.RequiredCoin <= 0) && (levelData.RequiredMarble <= 0)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The sender sits under the tab object, whose name is the zero-padded index, e.g. "0002" gives
    /// 2. A name that does not parse leaves the index at 0.
    /// </summary>
    private void Tab_Click(GameObject sender)
    {
        int tabDataListIndex = 0;
        int.TryParse(sender.transform.parent.gameObject.name, out tabDataListIndex);

        // The scroll list is found once and cached; any open navigation areas on its items are
        // closed before switching.
        if (shopList == null)
        {
            shopList = UnityEngine.Object.FindObjectOfType(typeof(LSShopScrollListView)) as LSShopScrollListView;
        }
        if (shopList != null)
        {
            shopList.AllItemNavigationActive(false);
        }

        SetTabActive(tabDataListIndex, false);
    }

    private void SetTabActive(int pTabDataListIndex, bool initialize = false)
    {
        // Clicking the active tab does nothing unless initialize is set.
        if (initialize || pTabDataListIndex != lastTabIndex)
        {
            if (!ShowMenuContents(pTabDataListIndex))
            {
                return;
            }

            // lastTabIndex can be out of range after a scene change gave a shorter list.
            if (tabDefineList.Count <= lastTabIndex)
            {
                lastTabIndex = 0;
            }
            // change activation.
            TabDefine tmpTabData = tabDefineList[lastTabIndex];
            // The old tab is turned off before the new one is turned on, so reselecting the same
            // index ends with it active.
            tmpTabData.TabItemScript.ActiveTab(false);

            TabDefine currentTabData = tabDefineList[pTabDataListIndex];
            currentTabData.TabItemScript.ActiveTab(true);

            // Updated only after ShowMenuContents, which reads lastTabIndex as the previous tab.
            lastTabIndex = pTabDataListIndex;

            badgesContainer.UpdateBadges();

            if (OnTabSwitched != null)
            {
                OnTabSwitched(currentTabData);
            }
        }
    }

    /// <summary>
    /// Hides the previous content only when its menu type differs; switching between two Scroll
    /// tabs keeps the same object and only refills it. Contents are created on first use and cached
    /// per type.
    /// </summary>
    private bool ShowMenuContents(int pTabDataListIndex)
    {
        TabDefine previosTabData = null;
        if (lastTabIndex >= 0 && lastTabIndex < tabDefineList.Count)
        {
            previosTabData = tabDefineList[lastTabIndex];
        }
        TabDefine tabData = tabDefineList[pTabDataListIndex];
        LSShopMenuContentBase pContents = null;
        if (previosTabData != null && previosTabData.menuType != tabData.menuType && mMenuContentsTable.TryGetValue(previosTabData.menuType, out pContents))
        {
            pContents.Hide();
            // Runs after hiding so the hidden content's bundles can be released.
            SE9Singleton<LSAssetBundleManager>.Instance.UnloadAllWithNoReferences();
        }

        if (!mMenuContentsTable.TryGetValue(tabData.menuType, out pContents))
        {
            pContents = CreateMenuContents(pTabDataListIndex);
            mMenuContentsTable.Add(tabData.menuType, pContents);
        }
        else if (tabData.menuType == TabDefine.TabMenuType.Scroll)
        {
            var currentSceneId = LSGameManager.CurrentScene;
            ((LSShopScrollContent)pContents).SetListViewItemData(GetShopListContents(currentSceneId, tabData), this.topLeft, this.bottomRight);
        }

        if (pContents.shopMenuMainPanel == null)
        {
            pContents.SetShopMenuMainPanel();
        }

        // Started, not awaited, so the method returns while the content is still showing.
        StartCoroutine(pContents.Show());
        currentContent = pContents;
        return true;
    }

    /// <summary>
    /// Destroys every cached content; ShowMenuContents recreates them on demand after the next
    /// open.
    /// </summary>
    private void ClearMenuContentsTable()
    {
        foreach (LSShopMenuContentBase menuContent in mMenuContentsTable.Values)
        {
            menuContent.Destroy();
        }
        mMenuContentsTable.Clear();
    }

    private LSShopMenuContentBase CreateMenuContents(int pTabDataListIndex)
    {
        LSShopMenuContentBase pContents = null;
        TabDefine tabData = tabDefineList[pTabDataListIndex];
        buildings_building_class pFilteringClass = tabData.building_class;

        // Scroll and gacha contents come from their own prefabs and component types. Purchase and
        // exchange share one branch that picks the prefab by type and takes the base component.
        switch (tabData.menuType)
        {
            case TabDefine.TabMenuType.Scroll:
                {
                    var obj = UnityEngine.Object.Instantiate(this.scrollContentPrefab as UnityEngine.GameObject) as UnityEngine.GameObject;
                    obj.transform.parent = this.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    var scriptPt = obj.GetComponent<LSShopScrollContent>();
                    scriptPt.parentPanel = this.gameObject;
                    var currentSceneId = LSGameManager.CurrentScene;
                    scriptPt.SetListViewItemData(GetShopListContents(currentSceneId, tabData), this.topLeft, this.bottomRight);
                    pContents = scriptPt;
                    break;
                }

            case TabDefine.TabMenuType.Gacha:
                {
                    var obj = UnityEngine.Object.Instantiate(this.gachaMenuPrefab as UnityEngine.GameObject) as UnityEngine.GameObject;
                    obj.transform.parent = this.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    var scriptPt = obj.GetComponent<LSGachaMenuController>();
                    scriptPt.parentPanel = this.gameObject;
                    pContents = scriptPt;
                    break;
                }

            case TabDefine.TabMenuType.Purchase:
            case TabDefine.TabMenuType.Exchange:
                {
                    GameObject menuPrefab = null;
                    if (tabData.menuType == TabDefine.TabMenuType.Exchange)
                    {
                        menuPrefab = this.exchnageMenuPrefab;
                    }
                    else if (tabData.menuType == TabDefine.TabMenuType.Purchase)
                    {
                        menuPrefab = this.marblePurchaseMenuPrefab;
                    }

                    var obj = UnityEngine.Object.Instantiate(menuPrefab) as UnityEngine.GameObject;
                    obj.transform.parent = this.contentParent;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    pContents = obj.GetComponent<LSShopMenuContentBase>();
                    pContents.parentPanel = this.gameObject;
                    break;
                }
        }

        // tabType records the menu type that produced this content.
        pContents.tabType = tabData.menuType;
        return pContents;
    }

    /// <summary>
    /// Building entries of the tab's class come first. Resource products for the scene are added
    /// only when the tab is flagged for them and the player's language code is ja, and only those
    /// that pass IsEnabledResourceProduct.
    /// </summary>
    private List<IShopListItemDescription> GetShopListContents(scenes_id sceneId, TabDefine tabData)
    {
        List<IShopListItemDescription> descList = new List<IShopListItemDescription>();
        // Add to descList form mScrollContentsTable
        if (mScrollContentsTable.ContainsKey(tabData.building_class))
        {
            List<Building> bList = mScrollContentsTable[tabData.building_class];
            IEnumerable<IShopListItemDescription> bDescs = bList.Select(x => new ShopListBuildingDescription(x, x.Context.Street)).Cast<IShopListItemDescription>();
            descList.AddRange(bDescs);
        }
        StreetContext context = LSGameManager.GameContext.Street;
        if (tabData.showResourceProductsInThis)
        {
            if (context.Player.Language.Code == LSUserLanguageCode.ja)
            {
                IEnumerable<IShopListItemDescription> resDescs = context.ResourceProducts
                    .Where(x => x.SceneId == sceneId)
                    .Where(x => IsEnabledResourceProduct(context, x))
                    .Select(x => new ShopListResProductDescription(x, x.Context.Street))
                    .Cast<IShopListItemDescription>();
                descList.AddRange(resDescs);
            }
        }

        return descList;
    }

    /// <summary>
    /// A product with asset bundle data is enabled while its slot is not already injected with that
    /// bundle. One without is enabled while its slot is not empty.
    /// </summary>
    private static bool IsEnabledResourceProduct(StreetContext context, ResourceProduct product)
    {
        if (product.AssetBundleData != null)
        {
            return !context.PlayerResourceInjectionSlots.IsInjected(product.Slot, product.AssetBundleData);
        }
        else
        {
            return !context.PlayerResourceInjectionSlots.IsEmpty(product.Slot);
        }
    }

    private void Navigation_Click(GameObject sender)
    {
        badgesContainer.HideBadgeMessage();
        // The clicked object is two levels below the list item that owns the description.
        LSShopScrollListViewItem item = sender.transform.parent.parent.GetComponent<LSShopScrollListViewItem>();
        item.TargetDescription.OnNavigationAreaClick(this);
    }

    /// <summary>
    /// Waits DERAY_ON_BUILD_REQUEST seconds before requesting.
    /// </summary>
    public IEnumerator DelayRequestBuilding(Building buildingData)
    {
        yield return new WaitForSeconds(DERAY_ON_BUILD_REQUEST);
        RequestBuilding(buildingData);
    }

    /// <summary>
    /// Deco roads and wallpapers close the panel and enter decoration mode at once, passing
    /// different flags to the vacant-section search. Other buildings are bought while a waiting
    /// animation shows. Only a successful purchase saves, closes and places the result.
    /// </summary>
    public void RequestBuilding(Building buildingData)
    {
        PlayerBuildingSet playerBuildings = LSGameManager.GameContext.Street.PlayerBuildings;
        if (buildingData.IsDecoRoad())
        {
            Close();
            BuildingManager.Instance.StartDecoConstructionMode(buildingData, BuildingManager.Instance.GetProperVacantSectionNumber(buildingData, true, false, false));
        }
        else if (buildingData.IsWallpaper())
        {
            Close();
            BuildingManager.Instance.StartDecoConstructionMode(buildingData, BuildingManager.Instance.GetProperVacantSectionNumber(buildingData, false, true, false));
        }
        else
        {
            var loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
            playerBuildings.BuyBuilding(LSGameManager.CurrentScene, buildingData, delegate (BuyErrorInformation errorInfo, PlayerBuilding playerBuilding)
            {
                loadingAnim.Dismiss();
                // Success needs both no error type and a returned building. On failure only the
                // animation is dismissed and the panel stays open.
                if (errorInfo.type == BuyErrorInformation.ErrorType.None && playerBuilding != null)
                {
                    LSGameManager.Instance.SavePlayerData();
                    Close();
                    if (buildingData.IsPin())
                    {
                        BuildingManager.Instance.PinAdded(playerBuilding);
                    }
                    else
                    {
                        BuildingManager.Instance.BuildingAdded(playerBuilding);
                    }
                }
            });
        }
    }

    public void OnListViewSelect(SE9UIListViewItem sender, Hashtable pItemData)
    {
        badgesContainer.HideBadgeMessage();
        LSShopScrollListViewItem item = (LSShopScrollListViewItem)sender;
        var listView = (LSShopScrollListView)item.listView;
        bool isAnyNaviAreaToogledOn = listView.IsExistsActiveNavigation();
        // Open navigation areas on any item are closed before the tapped item handles the
        // selection.
        if (isAnyNaviAreaToogledOn)
        {
            listView.AllItemNavigationActive(false);
        }
        item.OnItemSelect(this);

        if (OnListItemSelected != null)
        {
            OnListItemSelected();
        }
    }

    public static void ShowGachaMenu()
    {
        ShowSpecifiedMenu(TabDefine.TabMenuType.Gacha);
    }

    public static void ShowHouseMenu()
    {
        // ShowHouse, ShowShop and ShowDeco pick tabs by fixed position and pass type None, so
        // OnShow falls back to lastTabIndex. When the panel is already shown, None is looked up
        // among the tabs' menu types instead.
        lastTabIndex = 1;
        ShowSpecifiedMenu(TabDefine.TabMenuType.None);
    }

    public static void ShowShopMenu()
    {
        lastTabIndex = 2;
        ShowSpecifiedMenu(TabDefine.TabMenuType.None);
    }

    public static void ShowDecoMenu()
    {
        lastTabIndex = 3;
        ShowSpecifiedMenu(TabDefine.TabMenuType.None);
    }

    public static void ShowPurchaseMenu()
    {
        ShowSpecifiedMenu(TabDefine.TabMenuType.Purchase);
    }

    public static void ShowCoinExchangeMenu()
    {
        ShowSpecifiedMenu(TabDefine.TabMenuType.Exchange);
    }

    public static Coroutine ShowSpecifiedMenu(TabDefine.TabMenuType type)
    {
        // Runs on LSCoroutineExecutor so these static helpers work without a panel instance.
        return LSCoroutineExecutor.Start(_ShowSpecifiedMenu(type));
    }

    /// <summary>
    /// Three cases: no panel yet (create, prepare, show), closed or opening (reserve the type for
    /// OnShow), or shown (switch tabs directly).
    /// </summary>
    private static IEnumerator _ShowSpecifiedMenu(TabDefine.TabMenuType type)
    {
        LSShopMenuMainPanel self = SE9UIManager.GetShownWindow<LSShopMenuMainPanel>();
        if (self == null)
        {
            self = SE9UIManager.CreateWindow<LSShopMenuMainPanel>(string.Empty);
            var loadingAnim = LoadingAnimationManager.Instance.ShowWaitingAnimation();
            bool succeeded = false;
            // Prepare's callback sets succeeded, and this waits for it to finish.
            yield return LSCoroutineExecutor.Start(self.Prepare(s => succeeded = s));
            loadingAnim.Dismiss();
            if (!succeeded)
            {
                var errDialogOpts = new LSShowDialog.DialogOptions() { Error = "Shop menu asset bundle download failed.", UseHelpButton = true, UseSysFontIfNotFontLoaded = true };
                LSShowDialog.ShowErrorDialog("CommonErrorDialogTitle", "CommonErrorDialogMessage", errDialogOpts);
                // The panel was created but is never shown after a failed download.
                yield break;
            }
            self.Show(type);
        }
        else if (self.State == SE9UIWindowState.Closed || self.State == SE9UIWindowState.Opening)
        {
            // OnShow will pick this reservation up when the window appears.
            self.reservedTabMenuType = type;
        }
        else
        {
            if (!self.isTabCreated)
            {
                self.CreateTabMenu();
            }

            int tabIdx = self.tabDefineList.FindIndex(tabData => tabData.menuType == type);
            if (tabIdx < 0)
            {
                SE9Logger.LogWarning("there are tabs with specified type.");
                yield break;
            }
            // initialize true redisplays the content even when the tab is already selected.
            self.SetTabActive(tabIdx, true);
        }
    }

    #endregion INNER ENGINE

    #region EventHandler
    /// <summary>
    /// After the shortage dialog's OK, if the shown content is the scroll list and the building's
    /// level 1 item and coin materials now suffice, its list item is selected again as if tapped.
    /// </summary>
    public void LSShortOfBuildingMaterialsDialog_OkClick(LSShortOfMaterialsDialog materialsDialog, Building building)
    {
        StreetContext context = LSGameManager.GameContext.Street;
        if (currentContent != null && currentContent is LSShopScrollContent && building.AreItemMaterialsEnough(context, 1) && building.AreCoinMaterialsEnough(1))
        {
            SE9UIListViewItem buildingListItem = ((LSShopScrollContent)currentContent).FindBuildingListViewItem(building);
            if (buildingListItem != null)
            {
                OnListViewSelect(buildingListItem, buildingListItem.Settings);
            }
        }
    }
    #endregion EventHandler

    /// <summary>
    /// Seconds waited by DelayRequestBuilding.
    /// </summary>
    private const float DERAY_ON_BUILD_REQUEST = 0.1f;
}
