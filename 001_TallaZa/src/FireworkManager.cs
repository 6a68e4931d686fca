/*
 * Keeps a set of fireworks alive on screen for the firework sets that are within their valid
 * period. ChangeSceneInitialSetUp picks those sets, prepares the prefab and pool, and downloads
 * the sets' asset bundles. On success, ChangeSceneInitialFireworkSetUp spawns each set's full
 * quota and turns on the refill done in Update. Each spawned controller is tracked in
 * fireworkList. SaveFirework returns one to the pool, after which Update draws a replacement;
 * SaveAll clears everything and stops refilling until the next initial setup. Spawn X is random
 * between the visible scroll and section bounds, and Z depends on the current scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FireworkManager : SE9Singleton<FireworkManager>
{
    private const string PREFAB_FIREWORK_NAME = "Prefab/Firework/Firework";
    public const float APPEAR_POSITION_Y = -315f;
    private const float APPEAR_LOFT_POSITION_Z = -3f;
    private const float APPEAR_FOREST_POSITION_Z = 35f;
    private const float APPEAR_CRAFT_POSITION_Z = 20f;
    private const float APPEAR_SWEETS_POSITION_Z = 25f;
    public const float APPEAR_MAX_INTERVAL = 3f;
    public const float APPEAR_MIN_INTERVAL = 0f;

    /// <summary>
    /// Narrower left edge: the larger of the scroll bound and the left section position, e.g.
    /// scroll -500 and section -400 give -400. Both managers are looked up on first read and cached
    /// in the fields below.
    /// </summary>
    public float LeftPositionX
    {
        get
        {
            if (scrollManager == null || sectionManager == null)
            {
                scrollManager = LSScrollManager.Instance;
                sectionManager = LSSectionManager.Instance;
            }

            var leftBound = scrollManager.LeftLocalBoundX;
            var leftSection = sectionManager.LeftSectionLocalPositonX;
            return leftBound < leftSection ? leftSection : leftBound;
        }
    }

    /// <summary>
    /// Mirror of LeftPositionX: the smaller of the two right edges, e.g. scroll 600 and section 450
    /// give 450, so spawn X stays inside both ranges.
    /// </summary>
    public float RightPositionX
    {
        get
        {
            if (scrollManager == null || sectionManager == null)
            {
                scrollManager = LSScrollManager.Instance;
                sectionManager = LSSectionManager.Instance;
            }

            var rightBound = scrollManager.RightLocalBoundX;
            var rightSection = sectionManager.RightSectionLocalPositonX;
            return rightBound > rightSection ? rightSection : rightBound;
        }
    }

    /// <summary>
    /// Scene-dependent depth for spawned fireworks; any scene not listed falls back to the loft
    /// depth.
    /// </summary>
    public float AppearPositionZ
    {
        get
        {
            switch (LSGameManager.CurrentScene)
            {
                case scenes_id.Loft:
                    return APPEAR_LOFT_POSITION_Z;
                case scenes_id.Forest:
                    return APPEAR_FOREST_POSITION_Z;
                case scenes_id.Craft:
                    return APPEAR_CRAFT_POSITION_Z;
                case scenes_id.Sweets:
                    return APPEAR_SWEETS_POSITION_Z;
                default:
                    return APPEAR_LOFT_POSITION_Z;
            }
        }
    }

    //--------------------------------------------------
    // インスペクタで設定するパラメータ

    public FireworkController fireworkController;

    //--------------------------------------------------

    private SE9PrefabObjectPool fireworkPool;
    /// <summary>
    /// Sets active in the current scene, replaced on each ChangeSceneInitialSetUp.
    /// </summary>
    private List<FireworkSetData> fireworkSetsItems;
    private Transform fireworkParent;
    /// <summary>
    /// Live controllers taken from the pool; Update counts these per set id to decide refills.
    /// </summary>
    private List<FireworkController> fireworkList;
    /// <summary>
    /// Gate for Update's refilling; true only between the initial spawn and SaveAll.
    /// </summary>
    private bool changeSceneInitialFireworkSetUp;
    private LSScrollManager scrollManager;
    private LSSectionManager sectionManager;

    protected override void Awake()
    {
        base.Awake();

        fireworkList = new List<FireworkController>();
        fireworkSetsItems = new List<FireworkSetData>();
    }

    /// <summary>
    /// Per frame, each set with fewer live fireworks than its MaxNumberOfAppearing gets one new
    /// firework, so a set with a quota of 3 and 2 alive spawns one this frame; at most one per set
    /// per frame.
    /// </summary>
    private void Update()
    {
        if (fireworkSetsItems == null || !fireworkSetsItems.Any())
        {
            return;
        }

        for (var setIndex = 0; setIndex < fireworkSetsItems.Count; setIndex++)
        {
            var setData = fireworkSetsItems[setIndex];
            if (setData == null)
            {
                continue;
            }

            var spawned = 0;
            for (var i = 0; i < fireworkList.Count; i++)
            {
                if (fireworkList[i].firework.FireworkSetId == setData.Id)
                {
                    spawned++;
                }
            }

            // Refilling is skipped until the initial setup has run, so nothing spawns while asset
            // bundles are still downloading.
            if (changeSceneInitialFireworkSetUp && setData.MaxNumberOfAppearing > spawned)
            {
                CreateFirework(DrawFireworkLot(setData));
            }
        }
    }

    /// <summary>
    /// Entry point on entering a scene; the warehouse scene returns at once and leaves the current
    /// state untouched.
    /// </summary>
    public void ChangeSceneInitialSetUp()
    {
        if (LSGameManager.CurrentScene == scenes_id.Warehouse)
        {
            return;
        }

        var context = LSGameManager.GameContext;
        // Only sets within their valid period are kept; the previous list is replaced even when
        // the new one is empty.
        fireworkSetsItems = context.FireworkSetData.Where(x => x.WithinValidPeriod).ToList();

        if (fireworkSetsItems == null || !fireworkSetsItems.Any())
        {
            return;
        }

        // Uses the inspector prefab if one is set, otherwise loads it from Resources.
        if (fireworkController == null)
        {
            var fireworkPrefab = Resources.Load(PREFAB_FIREWORK_NAME) as GameObject;
            fireworkController = fireworkPrefab.GetComponent<FireworkController>();
        }

        if (fireworkPool == null)
        {
            fireworkPool = SE9PrefabObjectPool.GetPool(fireworkController);
        }

        // Spawning waits for the downloader's callback and happens only on success; on failure
        // nothing spawns and refilling stays off.
        EnsureLatestAssetBundles((isAssetBundlesSucceeded, exp) =>
                                 {
                                     if (isAssetBundlesSucceeded)
                                     {
                                         ChangeSceneInitialFireworkSetUp();
                                     }
                                 });
    }

    /// <summary>
    /// Spawns MaxNumberOfAppearing fireworks per set at once, e.g. sets with quotas 2 and 3 give 5,
    /// then turns on Update's refilling.
    /// </summary>
    public void ChangeSceneInitialFireworkSetUp()
    {
        for (var setIndex = 0; setIndex < fireworkSetsItems.Count; setIndex++)
        {
            for (var count = 0; count < fireworkSetsItems[setIndex].MaxNumberOfAppearing; count++)
            {
                CreateFirework(DrawFireworkLot(fireworkSetsItems[setIndex]), true);
            }
        }
        changeSceneInitialFireworkSetUp = true;
    }

    /// <summary>
    /// Collects the bundle requirements of every active set into one list and passes onFinish
    /// straight to the downloader.
    /// </summary>
    private void EnsureLatestAssetBundles(System.Action<bool, System.Exception> onFinish)
    {
        var assetBundleDataList = new List<AssetBundleData>();
        foreach (var setitem in fireworkSetsItems)
        {
            assetBundleDataList.AddRange(setitem.GetAssetBundleRequirements());
        }

        var assetBundleDownloader = new LSAssetBundleDownloader();
        assetBundleDownloader.Download(0, assetBundleDataList, onFinish, null);
    }

    /// <summary>
    /// Null draws are dropped, so a set whose lottery returns nothing spawns nothing on that pass.
    /// </summary>
    public void CreateFirework(Firework fireworkItem, bool changeSceneInitialSetup = false)
    {
        if (fireworkItem == null)
        {
            return;
        }

        SetFirework(fireworkItem, changeSceneInitialSetup);
    }

    /// <summary>
    /// Removing the controller from fireworkList lowers its set's live count, so Update spawns a
    /// replacement next frame while refilling is on.
    /// </summary>
    public void SaveFirework(FireworkController firework)
    {
        fireworkList.Remove(firework);
        fireworkPool.Save(firework, true);
    }

    /// <summary>
    /// Returns every live firework to the pool and turns refilling off;
    /// ChangeSceneInitialFireworkSetUp must run again to restart spawning.
    /// </summary>
    public void SaveAll()
    {
        if (fireworkList != null)
        {
            foreach (var firework in fireworkList)
            {
                fireworkPool.Save(firework, true);
            }
            fireworkList.Clear();
            changeSceneInitialFireworkSetUp = false;
        }
    }

    /// <summary>
    /// X is uniform between the clamped left and right edges; Y is fixed and Z comes from the
    /// scene.
    /// </summary>
    public Vector3 GetAppearPosition(Firework firework, bool changeSceneInitialSetup = false)
    {
        var x = UnityEngine.Random.Range(LeftPositionX, RightPositionX);
        return new Vector3(x, APPEAR_POSITION_Y, AppearPositionZ);
    }

    /// <summary>
    /// Null-safe wrapper around the set's own lottery.
    /// </summary>
    private Firework DrawFireworkLot(FireworkSetData data)
    {
        if (data == null)
            return null;

        return data.DrawFireworkLot();
    }

    private bool AssetBundleExists(AssetBundleData item)
    {
        if (item == null)
            return false;

        return item.IsDownloaded();
    }

    /// <summary>
    /// The parent is found by tag once and cached. The pooled controller is reparented, given the
    /// parent's layer, placed, and tracked before Set hands it the firework data.
    /// </summary>
    private void SetFirework(Firework fireworkItem, bool changeSceneInitialSetup = false)
    {
        if (fireworkParent == null)
        {
            fireworkParent = GameObject.FindWithTag("FireworkParent").transform;
        }

        var fireworkController = (FireworkController)fireworkPool.Get();
        fireworkController.transform.parent = fireworkParent;
        fireworkController.gameObject.layer = fireworkParent.gameObject.layer;
        fireworkController.transform.localPosition = GetAppearPosition(fireworkItem, changeSceneInitialSetup);
        // Assigning a parent keeps the world transform, so the local scale is reset to one
        // explicitly.
        fireworkController.transform.localScale = Vector3.one;

        fireworkList.Add(fireworkController);

        fireworkController.Set(fireworkItem);
    }
}
