/*
 * Chooses which building asset bundles to fetch at launch and which to prefetch, using a
 * Building.RequiredAssetBundlesCalculator to collect targets and compute bundles. The launch list
 * covers active street buildings at their displayed level, shop-menu buildings for scenes the
 * player has plus the Loft, and collection-item buildings. The prefetch list covers buildings
 * displayable within five days and five levels, with lower priority the further off they are, plus
 * each owned building's next level at priority 100. DownloadForMyStreet fetches one building's
 * bundles for a given level on demand.
 */
using TallaZa.Data;
using EVVEVEX;
using EVVEVEX.Promise;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LSBuildingAssetBundleDownloader : LSAssetBundleDownloaderBase
{
    // 建物 CSV には release_level 以外のレベルの情報がなく、release_level から数えて何レベル分の建物を先読みしておけば良いのかはわからないので、


    // だいたいのレベルで切っておく。
    private const int LEVELS_TO_PREFETCH = 5;
    /// <summary>
    /// This is 5 × 24 × 60 × 60 = 432000 seconds, which is five days.
    /// </summary>
    private const int SECONDS_TO_PREFETCH = /*5日*/5 * /*24時間*/24 * /*60分*/60 * /*秒*/60;

    public override IEnumerable<AssetBundleData> GetAssetBundlesDataToDownloadOnLaunch()
    {
        var street = LSGameManager.GameContext.Street;

        // Without street data no targets can be computed, so an empty set is returned after
        // logging.
        if (street == null)
        {
            Debug.LogError("street data not yet loaded.");
            return Enumerable.Empty<AssetBundleData>();
        }

        // 自街
        // MEMO: ローディング中に必要な建物
        // 初回以外 ロフト広場 必要 => buildingsのon_launch=true
        // 初回 商店街広場 必要 => buildingsのon_launch=true
        // 初回 導入NPC全部 必要
        street.Load<PlayerBuilding>();
        var buildings = LSGameManager.GameContext.Buildings;
        // Only active buildings are taken, including visiting ones, read in non-visit mode.
        var pbs = street.PlayerBuildings.GetAll(enableVisitingPlayerBuilding: true, onlyActiveBuilding: true, isVisitMode: false);
        var requiredAssetBundlesCalculator = new Building.RequiredAssetBundlesCalculator(street.GameContext, true);
        foreach (var pb in pbs)
        {
            var building = pb.Building;

            if (building == null)
            {
                continue;
            }

            // MEMO: ローディング中には「建築中」状態などをアセットの先読みに加味していないので、レベル1に対する読み込みはしない。
            var level = pb.Level;
            if (pb.AppearanceLevel != null)
            {
                // レベル4~7の建物は、見た目が一緒なので level 4 指定。
                level = pb.AppearanceLevel.Value;
            }
            requiredAssetBundlesCalculator.AddTargetForMyStreet(building, level);
        }

        // メニュー用
        // MEMO: ローディング中に必要なメニュー用の建物
        // 初回以外 古着屋出現可能な建物 必要 => buildings.on_launch=true (ロフトと商店街広場で建物は区別する)
        // 初回以外 花屋出現可能な建物 必要 => buildings.on_launch=true（ロフトと商店街広場で建物は区別する）
        var scenes = new HashSet<scenes_id>(street.PlayerScenes.Select(x => x.SceneId));
        // ロフトはリブート後すぐに入れるように
        scenes.Add(scenes_id.Loft);

        // These are the menu buildings for the player's current level, minus gacha buildings and
        // minus any whose DisplayScene is not among the player's scenes or the Loft.
        IEnumerable<Building> buildingsInMenu = LSShopMenuMainPanel
            .GetMenuBuildings(street, (int)street.Player.Level)
            .Values
            .SelectMany(xs => xs)
            .Where(b => b.BuildingClass != buildings_building_class.gacha)
            .Where(b => scenes.Contains(b.DisplayScene));

        foreach (var building in buildingsInMenu)
        {
            requiredAssetBundlesCalculator.AddTargetForShopMenu(building);
        }

        // ローディング中に必要なコレクションアイテム用の建物
        // 初回以外 コレクション出現可能な建物 必要 => buildings.on_launch=true
        var collectionItemBuildingList = buildings.GetCollectionItemBuildings(street);
        foreach (var building in collectionItemBuildingList)
        {
            requiredAssetBundlesCalculator.AddTargetForShopMenu(building);
        }

        // Returns the bundles for every target added above, combined into one sequence.
        return requiredAssetBundlesCalculator.CalculateFlatten();
    }

    public override IEnumerable<LSAssetBundleDownloaderBase.AssetBundleDownloadEntry> GetAssetBundlesDataToPrefetch()
    {
        var street = LSGameManager.GameContext.Street;

        if (street == null)
        {
            Debug.LogError("street data not yet loaded.");
            return Enumerable.Empty<AssetBundleDownloadEntry>();
        }

        var gameContext = LSGameManager.GameContext;
        var buildings = gameContext.Buildings;
        var player = street.Player;
        // For example, a level-12 player prefetches buildings with ReleaseLevel up to 17.
        var toReleaseLevel = player.Level + LEVELS_TO_PREFETCH;
        var now = LSDateTime.LocalNow;
        var toDateTime = now.AddSeconds(SECONDS_TO_PREFETCH);
        // メニュー用
        // MEMO: リブート後、ローディング中に必要&今のレベルと新しい建物の解放レベルが近いのをとっておく。CDNから落とすダウンロードの順番の最初の方に優先して処理されるようにしておく。

        var requiredAssetBundlesCalculator = new Building.RequiredAssetBundlesCalculator(gameContext, true);

        var entries = new List<AssetBundleDownloadEntry>();

        // 皿割とわら出しは解放レベル解放日に左右されないアセット。ここには入れない

        // shopmenu
        var buildingsInMenu = buildings
            .Where(x =>
                x.Display &&
                (x.DisplayFromDatetime == null || x.DisplayFromDatetime <= toDateTime) &&
                (x.DisplayToDatetime == null || x.DisplayToDatetime >= now) &&
                x.ReleaseLevel <= (int)toReleaseLevel &&
                x.BuildingClass != buildings_building_class.gacha
            );
        // The filter above keeps displayed, non-gacha buildings whose display window overlaps now
        // to now plus five days and whose ReleaseLevel is within reach. Each one adds both its
        // menu bundles and its level-1 street bundles.
        foreach (var building in buildingsInMenu)
        {
            requiredAssetBundlesCalculator.AddTargetForShopMenu(building);
            requiredAssetBundlesCalculator.AddTargetForMyStreet(building, 1);
        }

        // 表示レベルにある建物に必要
        foreach (var kvp in requiredAssetBundlesCalculator.Calculate())
        {
            var building = kvp.Key;
            var bundleSet = kvp.Value;
            // レベルが今のレベルから遠いほど優先順位は下げる（enqueue 順は LIFO）
            var defaultPriority = 100;
            var decreasePriorityPerLevel = 100;
            var decreasePriorityPerLevelForLocked = 100; // 錠がついている状態では建物のロードはレベルが開錠されるより優先度が低くて良い。だから優先度をよわめる。
            // Each level beyond the next one adds 100. For example, player level 10 and
            // ReleaseLevel 13 give max(13 - 10 - 1, 0) × 100 = 200.
            var releaseLevelLevelBased = Mathf.Max(
                (int)(building.ReleaseLevel - player.Level - 1),
                0
            ) * decreasePriorityPerLevel;
            // Takes the days until display, rounds them, subtracts one and multiplies by 100. A
            // display date 3.4 days away rounds to 3, giving (3 - 1) × 100 = 200. Dates at most
            // about a day away, or already past, give 0.
            var displayFromDatetimeLevelBased = building.DisplayFromDatetime == null ? 0 : Mathf.Max(
                (int)Math.Round(((DateTime)building.DisplayFromDatetime - LSDateTime.LocalNow).TotalDays) - 1,
                0
            ) * decreasePriorityPerLevelForLocked;
            // Example total: 100 + 200 + 200 = 500. A building already released and already
            // displayable gets the base 100.
            var priority = defaultPriority + releaseLevelLevelBased + displayFromDatetimeLevelBased;
            foreach (var bundle in bundleSet)
            {
                entries.Add(new AssetBundleDownloadEntry(priority, bundle));
            }
        }

        // 自街
        // MEMO: リブート後、ローディング中に必要な建物の先読み

        requiredAssetBundlesCalculator.Reset();
        // The calculator is reset just above so the menu targets are not emitted again. Here each
        // owned building below MaxLevel contributes its next level.
        var pbs = street.PlayerBuildings;
        foreach (var pb in pbs)
        {
            var building = pb.Building;
            if (building == null || pb.Level >= building.MaxLevel)
            {
                // 全てのレベルは取得済み
                continue;
            }

            requiredAssetBundlesCalculator.AddTargetForMyStreet(building, pb.Level + 1);
        }
        // All next-level street entries use a fixed priority of 100, equal to the base menu
        // priority.
        entries.AddRange(
            requiredAssetBundlesCalculator.CalculateFlatten().Select(x => new AssetBundleDownloadEntry(100, x))
        );

        return entries;
    }

    /// <summary>
    /// Downloads the bundles that one building needs on the player's street at the given level,
    /// through the base class Download.
    /// </summary>
    public EVVEVEX.Promise.IPromise DownloadForMyStreet(Building building, int level)
    {
        var assetBundleList = building.GetRequiredAssetBundlesForMyStreet(level);

        return Download(assetBundleList);
    }
}
