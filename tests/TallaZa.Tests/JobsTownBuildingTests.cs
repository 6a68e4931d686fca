/*
 * These tests check the town-building rules: what the shop refuses, where decos land, when
 * upgrades are offered, how level changes behave, how login bonuses are entered and paid, and what
 * happens when a resource pack's download fails. Each test builds a fresh save database through
 * NewTown, which migrates it, registers one player with a loft scene and a chosen coin balance,
 * and replaces the master tables with the small lists below. The helpers Place, WhyNot, Decorate
 * and BuyFromShop drive the real player-building and construction-mode code, so the coin totals
 * the tests assert follow from the prices in those lists. The connection, the engine loop and the
 * data directory are process-wide, so the constructor sets them up and Dispose tears them down for
 * every test.
 */
using System;
using System.IO;
using System.Linq;
using TallaZa.BuildingManagerMode;
using TallaZa.Data;
using TallaZa.Data.SQLite;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The rules beneath the town-building jobs (the login bonus the start panel enters, the shop's refusals, where decos
    /// go, upgrade offers and level changes), which the jobs played from the start (JobsTownBuildingStartTests) don't reach. The town is a fresh save database, migrated as at start,
    /// with the master tables given as entity lists; the context is handed to LSGameManager as in ManagersTests.
    /// </summary>
    [Collection("Boot")]
    public sealed class JobsTownBuildingTests : IDisposable
    {
        /// <summary>
        /// Arbitrary master ids. The shop is two sections wide and may be owned once, while the
        /// marble shop is one wide and priced in marbles. The five decos are one section each, one
        /// per deco type, with two roads so that one can be laid over the other.
        /// </summary>
        const int ShopId = 7, DecoId = 300, RoadId = 301, OtherRoadId = 302, WallpaperId = 303, PinId = 304, MarbleShopId = 8;
        /// <summary>
        /// A new directory per test instance, so each test opens its own save database and none
        /// sees another's files.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "tallaza-jobs-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The data directory is read from this environment variable when the save connection
        /// opens, so it must be set before NewTown runs.
        /// </summary>
        public JobsTownBuildingTests()
        {
            Environment.SetEnvironmentVariable("TALLAZA_DATA_DIR", root);
        }

        /// <summary>
        /// The connection is closed before the directory is deleted so the database file is no
        /// longer held open. An IOException from the delete is ignored so cleanup cannot fail a
        /// test that passed.
        /// </summary>
        public void Dispose()
        {
            SaveDataConnectionProvider.Close();
            EngineLoop.Reset();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Steps run in order: clear any save file, open a new connection, migrate the schema,
        /// reset the engine loop and hand the context to the managers. The player tables are loaded
        /// before a player is created, and the master sets are replaced before any building is
        /// bought.
        /// </summary>
        static GameContext NewTown(int coins, int landX2 = 6)
        {
            SaveDataTests.NoSaveFile();
            SaveDataConnectionProvider.Open(true);
            LSSaveDataMigrator.Migrate();

            EngineLoop.Reset();
            var game = ManagersTests.Manage(new GameContext(SaveDataConnectionProvider.Get()));
            // The platform SDK's bridge object is in the scene, as at start (a new player asks it for the region).
            new GameObject("HSPUnityPluginController").AddComponent<HSPUnityPluginController>();
            var street = game.Street;
            street.Load<Player>();
            street.Load<PlayerScene>();
            street.Load<PlayerItem>();
            street.Load<PlayerBuilding>();
            street.Load<PlayerActivity>();
            street.Load<PlayerActivityHistory>();
            street.Load<PlayerMission>();
            street.Load<PlayerReservationBuilding>();
            street.Load<PlayerLoginBonus>();
            // The marble transaction table is loaded on the game context itself, not on the
            // street.
            game.Load<PlayerMarbleActionTransaction>();
            var player = game.Players.Create(new PlayerRegistrationData { playerID = "1", installKey = "key" });
            player.Language = new LSUserLanguage(LSUserLanguageCode.ja);

            game.Buildings = new BuildingSet(game, new[] {
                new Building { Id = ShopId, Name = "shop", BuildingType = buildings_building_type.Shop, Width = 2, MaxBuildings = 1 },
                new Building { Id = MarbleShopId, Name = "marble shop", BuildingType = buildings_building_type.Shop, Width = 1, MaxBuildings = 0 },
                new Building { Id = DecoId, Name = "bench", BuildingType = buildings_building_type.Deco, DecoType = buildings_deco_type.Other, Width = 1 },
                new Building { Id = RoadId, Name = "stone road", BuildingType = buildings_building_type.Deco, DecoType = buildings_deco_type.Road, Width = 1 },
                new Building { Id = OtherRoadId, Name = "brick road", BuildingType = buildings_building_type.Deco, DecoType = buildings_deco_type.Road, Width = 1 },
                new Building { Id = WallpaperId, Name = "wallpaper", BuildingType = buildings_building_type.Deco, DecoType = buildings_deco_type.Wallpaper, Width = 1 },
                new Building { Id = PinId, Name = "lamp", BuildingType = buildings_building_type.Deco, DecoType = buildings_deco_type.Pin, Width = 1 },
            });
            game.LevelBuildings = new LevelBuildingSet(game, new[] {
                new LevelBuilding { Id = 1, BuildingId = ShopId, Level = 1, RequiredCoin = 300, WaitTime = 60, Income = 100, MaxCollectionStock = 5, MinCollectionTime = 60 },
                new LevelBuilding { Id = 2, BuildingId = ShopId, Level = 2, RequiredCoin = 500, WaitTime = 120, Income = 200, MaxCollectionStock = 5, MinCollectionTime = 60 },
                new LevelBuilding { Id = 3, BuildingId = MarbleShopId, Level = 1, RequiredMarble = 30, WaitTime = 60, Income = 100, MaxCollectionStock = 5, MinCollectionTime = 60 },
                new LevelBuilding { Id = 4, BuildingId = DecoId, Level = 1, RequiredCoin = 50 },
                new LevelBuilding { Id = 5, BuildingId = RoadId, Level = 1, RequiredCoin = 10 },
                new LevelBuilding { Id = 6, BuildingId = OtherRoadId, Level = 1, RequiredCoin = 10 },
                new LevelBuilding { Id = 7, BuildingId = WallpaperId, Level = 1, RequiredCoin = 20 },
                new LevelBuilding { Id = 8, BuildingId = PinId, Level = 1, RequiredCoin = 20 },
            });
            // No required-item entries, so no building here needs items to be built.
            game.RequiredItemsToBuilds = new RequiredItemsToBuildSet(game);
            game.LevelPlayers = new LevelPlayerSet(game, new[] { new LevelPlayer { Id = 1, Level = 1, ExperienceOrFillCount = 0 } });

            // Every test builds in this loft. Its landX2 value limits how many sections the shop
            // check finds free.
            street.PlayerScenes.AddScene(scenes_id.Loft, 0, landX2);
            // The balance is moved by the difference from whatever a new player starts with, so it
            // ends at exactly coins.
            player.AddCoin(coins - player.Coin, "TEST");
            game.SaveChanges(true);
            return game;
        }

        /// <summary>
        /// The purchase is taken through the path that skips marbles, and the status is then forced
        /// to completed, so the building counts as finished without waiting out its build time.
        /// </summary>
        static PlayerBuilding Place(GameContext game, int buildingId)
        {
            var pb = game.Street.PlayerBuildings.BuyBuildingWithoutMarbles(scenes_id.Loft, game.Buildings.Get(buildingId));
            pb.Status = player_buildings_status.ConstructCompleted;
            return pb;
        }

        /// <summary>
        /// The assertion ties CanBuy's return value to the cause, so a null result always means the
        /// entry is buyable.
        /// </summary>
        static ShopBuyRejectionCause WhyNot(GameContext game, int buildingId)
        {
            ShopBuyRejectionCause cause;
            var entry = new ShopListBuildingDescription(game.Buildings.Get(buildingId), game.Street);
            var canBuy = entry.CanBuy(out cause);
            Assert.Equal(cause == null, canBuy);
            return cause;
        }

        // Job 2: the shop refuses what can't be bought, and a marble price is paid only through the platform's coins.
        [Fact]
        public void TheShopRefusesWhatCannotBeBoughtAndMarblesAreNeverTakenUnpaid()
        {
            // With 1000 coins and landX2 of 4, the shop (300 coins, width 2) is buyable at first.
            var game = NewTown(1000, landX2: 4);
            Assert.Null(WhyNot(game, ShopId));

            // Owning one shop reaches MaxBuildings of 1. Setting the limit to 0 afterwards makes
            // it buyable again, as the next assertion expects.
            Place(game, ShopId);
            Assert.Equal(ShopBuyRejectionCauseType.ReachedToPossessionsLimit, WhyNot(game, ShopId).CauseType);
            game.Buildings.Get(ShopId).MaxBuildings = 0;
            Assert.Null(WhyNot(game, ShopId));
            // Reducing landX2 to 3 leaves no free room for a second two-wide shop.
            game.Street.PlayerScenes.GetItem(scenes_id.Loft, true).LandX2 = 3;
            Assert.Equal(ShopBuyRejectionCauseType.NoAvailableSections, WhyNot(game, ShopId).CauseType);
            // Sections are still lacking here, but the level cause is the one reported, so the
            // release level (5, against the player's level 1) is checked ahead of free sections.
            game.Buildings.Get(ShopId).ReleaseLevel = 5;
            Assert.Equal(5, ((ShopBuyRejectionCauses.LevelConditionNotSatisfied)WhyNot(game, ShopId)).RequiredLevel);

            // The platform's balance is empty (the billing stand-in sells nothing), though the game thinks it has 50.
            Assert.Equal(ShopBuyRejectionCauseType.CouldNotPayPrice, WhyNot(game, MarbleShopId).CauseType);
            // The platform's coin balance is set to 0 before its core instance is created and
            // logged in. The login completes asynchronously, so the loop runs for up to 5 seconds
            // until the callback fires.
            JavaSide.HSPUnityPluginActivity.SetCoinBalanceForTest(0);
            Assert.True(HSPCore.CreateInstance(1, "tallaza", "1.0.0"));
            HSPResult signedIn = null;
            HSPCore.GetInstance().Login(true, new HSPLoginCallback((r, playable) => signedIn = r));
            Assert.True(EngineLoop.RunUntil(() => signedIn != null, 5) && signedIn.IsSuccess());
            // 50 marbles cover the marble shop's price of 30, so the local check passes even
            // though the platform's balance is 0.
            game.Player.SetMarble(50);
            Assert.Null(WhyNot(game, MarbleShopId));

            BuyErrorInformation error = null;
            PlayerBuilding bought = null;
            // The marble purchase reports asynchronously, so the loop runs for up to 30 seconds
            // until the callback sets error.
            game.Street.PlayerBuildings.BuyBuilding(scenes_id.Loft, game.Buildings.Get(MarbleShopId), (e, pb) => { error = e; bought = pb; });
            EngineLoop.RunUntil(() => error != null, 30);

            Assert.Equal(BuyErrorInformation.ErrorType.MarbleRequest, error.type);
            Assert.Equal(LSMarbleActionErrorType.RejectedOnApplicationLayer, error.marbleActionResult.ErrorType);
            Assert.Null(bought);
            Assert.Equal(0, game.Street.PlayerBuildings.CountByBuildingId(MarbleShopId));
            // The refused purchase changes nothing: 1000 minus the shop's 300 leaves 700, and no
            // marble shop is owned.
            Assert.Equal(700, game.Player.Coin);
        }

        /// <summary>
        /// A minimal construction-mode target. Its lane and width come from the deco, it has no
        /// transform, and it only keeps the building handed over when the mode finishes.
        /// </summary>
        sealed class DecoTarget : IDecoConstructionModeTarget
        {
            public Building Deco { get; set; }
            public BuildingLaneType LaneType { get { return Deco.LaneType; } }
            public int SectionWidth { get { return Deco.Width; } }
            public Transform transform { get { return null; } }
            public PlayerBuilding Placed;
            public void OnModeStarted(DecoConstructionMode mode) { }
            public void OnPositionChanged(DecoConstructionMode mode) { }
            public void OnModeFinished(DecoConstructionMode mode, bool commited, PlayerBuilding commitedBuilding) { Placed = commitedBuilding; }
        }

        /// <summary>
        /// Dropping at a fractional position places the deco on a whole section; at 2.5,
        /// LeftSection comes out as 2. Commit must finish the mode, or Placed would still be null.
        /// </summary>
        static PlayerBuilding Decorate(GameContext game, int decoId, float section)
        {
            var deco = game.Buildings.Get(decoId);
            var target = new DecoTarget { Deco = deco };
            var mode = new DecoConstructionMode(game.Street, scenes_id.Loft, deco.LaneType, target, 0);
            mode.MoveTo(section);
            mode.Commit();
            Assert.True(mode.IsFinished);
            return target.Placed;
        }

        /// <summary>
        /// The purchase goes into whatever scene is current. The error is read right after
        /// BuyBuilding returns, so the callback has to run before the call returns, or error would
        /// still be null here.
        /// </summary>
        static PlayerBuilding BuyFromShop(GameContext game, int buildingId)
        {
            BuyErrorInformation error = null;
            PlayerBuilding bought = null;
            game.Street.PlayerBuildings.BuyBuilding(LSGameManager.CurrentScene, game.Buildings.Get(buildingId), (e, pb) => { error = e; bought = pb; });
            Assert.Equal(BuyErrorInformation.ErrorType.None, error.type);
            return bought;
        }

        // Job 3: floors and wallpapers are laid where the player drops them (a floor over another replaces it); decos
        // and pins are bought from the shop onto a free section of their own lane.
        [Fact]
        public void FloorsAndWallpapersGoWhereDroppedAndDecosAndPinsOnTheirLanes()
        {
            var game = NewTown(1000);

            // Coins: 1000, minus 10 for the stone road, minus 10 for the brick road, minus 20 for
            // the wallpaper, leaves 960. The replaced stone road is not refunded.
            var stone = Decorate(game, RoadId, 2.5f);
            Assert.Equal(2, stone.LeftSection);
            Assert.Equal(player_buildings_status.ConstructCompleted, stone.Status);
            // The brick road dropped on the same section takes the road lane's slot there, and the
            // stone road can no longer be found by its id.
            var brick = Decorate(game, OtherRoadId, 2.5f);
            Assert.Same(brick, game.Street.PlayerBuildings.GetPlayerBuildingAt(2, scenes_id.Loft, BuildingLaneType.Road));
            Assert.Null(game.Street.PlayerBuildings.GetPlayerBuilding(stone.Id));
            var wallpaper = Decorate(game, WallpaperId, 3.5f);
            Assert.Same(wallpaper, game.Street.PlayerBuildings.GetAllWallpapers(false).Single());
            Assert.Equal(3, wallpaper.LeftSection);
            Assert.Equal(960, game.Player.Coin);

            // The shop fills sections 0 and 1 of the building lane, so the bench goes to section
            // 2. The pin has its own lane and takes section 0 there. The road at section 2 lies on
            // another lane and does not block the bench. Coins: 960 minus 300, 50 and 20 leaves
            // 590.
            var shop = Place(game, ShopId);
            var bench = BuyFromShop(game, DecoId);
            var pin = BuyFromShop(game, PinId);
            Assert.Same(bench, game.Street.PlayerBuildings.GetPlayerBuildingAt(2, scenes_id.Loft, BuildingLaneType.Building));
            Assert.Same(pin, game.Street.PlayerBuildings.GetPlayerBuildingAt(0, scenes_id.Loft, BuildingLaneType.Pin));
            Assert.Same(shop, game.Street.PlayerBuildings.GetPlayerBuildingAt(0, scenes_id.Loft, BuildingLaneType.Building));
            Assert.Equal(590, game.Player.Coin);
            game.SaveChanges(true);
        }

        // Job 6: an upgrade is offered only when the next level can be paid and nothing is being built; shortening
        // the wait finishes it; a level change shows a lower level for three seconds.
        [Fact]
        public void AnUpgradeIsOfferedOnlyWhenPayableAndALevelChangeShowsTheLowerLevel()
        {
            var game = NewTown(800);
            // A shop still under construction is offered no upgrade. 800 minus the shop's 300
            // leaves 500, exactly the level-2 price.
            var shop = (PlayerShopBuilding)game.Street.PlayerBuildings.BuyBuildingWithoutMarbles(scenes_id.Loft, game.Buildings.Get(ShopId));
            Assert.Equal(UpgradeStatus.None, shop.CheckUpgradeStatus());
            // Shortening the build time does not change the status, so the test sets it to
            // completed before checking again.
            shop.ShortenBuildTime();
            Assert.True(shop.GetRemainConstructionTime() <= 0);
            shop.Status = player_buildings_status.ConstructCompleted;
            Assert.Equal(UpgradeStatus.Valid, shop.CheckUpgradeStatus());

            // With 499 coins the level-2 price of 500 cannot be paid, so the offer becomes
            // invalid. The coin is then given back.
            game.Player.RemoveCoin(1, "TEST");
            Assert.Equal(UpgradeStatus.InValid, shop.CheckUpgradeStatus());
            game.Player.AddCoin(1, "TEST");

            BuyErrorInformation upgradeError = null;
            // Paying the upgrade leaves 0 coins and starts level 2's 120-second wait. While that
            // wait runs, no further upgrade is offered.
            game.Street.PlayerBuildings.PayAndUpgradeBuilding(shop, 2, e => upgradeError = e);
            Assert.Equal(BuyErrorInformation.ErrorType.None, upgradeError.type);
            Assert.Equal(0, game.Player.Coin);
            Assert.Equal(UpgradeStatus.None, shop.CheckUpgradeStatus());
            Assert.InRange(shop.GetRemainConstructionTime(), 119, 120);
            shop.ShortenBuildTime();
            Assert.True(shop.GetRemainConstructionTime() <= 0);
            Assert.True(shop.IsConstructionCompletedAsAt(LSDateTime.JapanNow));

            shop.Status = player_buildings_status.ConstructCompleted;
            // A change to level 1 keeps Level at 2 and shows level 1 as AppearanceLevel, under a
            // status and wait of about three seconds.
            shop.LevelChange(1);
            Assert.Equal(player_buildings_status.UnderLevelChanging, shop.Status);
            Assert.Equal(1, shop.AppearanceLevel);
            Assert.Equal(2, shop.Level);
            Assert.InRange(shop.GetRemainConstructionTime(), 2, 3);
        }

        // Job 1: the start panel's Prepare enters the day's login bonus once; the start-up dialog's receive pays it and
        // the next day's is the following bonus.
        [Fact]
        public void TheStartPanelEntersTheDaysLoginBonusOnceAndReceivingItPays()
        {
            // The series runs from three days before now to three days after, and the daily border
            // falls at 4 hours.
            var game = NewTown(0);
            var now = LSDateTime.LocalNow;
            game.LoginBonusSettingsSet = new LoginBonusSettingsSet(game, new[] { new LoginBonusSettings { Id = 1, DailyLoginBorderTime = TimeSpan.FromHours(4) } });
            game.LoginBonusSeries = new LoginBonusSeriesSet(game, new[] {
                new LoginBonusSeries { Id = 1, LanguageMask = new LSLanguageMask(1), StartDatetime = now.AddDays(-3), EndDatetime = now.AddDays(3) },
            });
            game.LoginBonuses = new LoginBonusSet(game, new[] {
                new LoginBonus { Id = 1, LoginBonusSeriesId = 1, Day = 1, RewardType = LSReceivableRewardType.Coin, RewardQuantity = (ProtectedInteger)100 },
                new LoginBonus { Id = 2, LoginBonusSeriesId = 1, Day = 2, RewardType = LSReceivableRewardType.Coin, RewardQuantity = (ProtectedInteger)200 },
            });
            var street = game.Street;

            // Calling the entry twice still leaves one receivable bonus, so the same day is never
            // entered twice.
            street.PlayerLoginBonuses.MakeEntryLoginBonus();
            street.PlayerLoginBonuses.MakeEntryLoginBonus();

            var bonus = street.PlayerLoginBonuses.GetReceivableBonuses().Single();
            Assert.Equal(1, bonus.Day);
            Assert.True(bonus.Receive(street));
            Assert.Equal(100, game.Player.Coin);
            Assert.Equal(player_login_bonuses_status.Received, bonus.Status);
            Assert.True(street.PlayerLoginBonuses.IsReceivedLoginBonus());
            // Once the day's bonus is received, a further entry adds nothing for that day.
            street.PlayerLoginBonuses.MakeEntryLoginBonus();
            Assert.Empty(street.PlayerLoginBonuses.GetReceivableBonuses());

            // The next day (the border passed), the series goes on with day 2.
            bonus.LoggedInDatetime = bonus.LoggedInDatetime.AddDays(-1);
            street.PlayerLoginBonuses.MakeEntryLoginBonus();
            Assert.Equal(2, street.PlayerLoginBonuses.GetReceivableBonuses().Single().Day);
        }

        /// <summary>The bundle server unreached: each download fails with a network error, as the downloader reports it.</summary>
        sealed class UnreachedBundleServer : LSAssetBundleDownloader
        {
            /// <summary>
            /// The rejected promise is returned at once, without any request.
            /// </summary>
            public override EVVEVEX.Promise.IPromise Download(AssetBundleData assetBundleData)
            {
                return EVVEVEX.Promise.Promise.Reject(new SE9AssetBundleError(SE9AssetBundleErrorCode.NetworkError, "network error", assetBundleData.Path));
            }
        }

        // Job 2: a resource pack bought from the shop whose bundle fails to download takes its wait overlay away again,
        // so the UI is not left off.
        [Fact]
        public void AResourcePackWhoseBundleFailsToDownloadTakesItsWaitOverlayAway()
        {
            var game = NewTown(1000);
            var street = game.Street;
            // The slot table is loaded on top of what NewTown loads, and the bundle, environment
            // and product sets give the pack one bundle to download.
            street.Load<PlayerResourceInjectionSlot>();
            game.EnvironmentSettingsSet = new EnvironmentSettingsSet(game, new[] { new EnvironmentSettings { Id = 1, AssetBundleServerUrl = "http://127.0.0.1:9/" } });
            game.AssetBundleData = new AssetBundleDataSet(game, new[] { new AssetBundleData { Id = 1, Name = "resource_pack", Path = "resource_pack", Version = 1 } });
            var product = new ResourceProduct { Id = 1, Name = "pack", Slot = 1, AssetBundleId = 1, Price = 300, SceneId = scenes_id.Loft };
            game.ResourceProducts = new ResourceProductSet(game, new[] { product });
            // The loading overlays must exist before the click, since the test then looks for any
            // of them left active.
            ManagersTests.LoadingOverlays();
            var slots = SE9Singleton<ResourceInjectionSlotManager>.Instance;
            slots.Initialize(street);
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Private members are reached by name through reflection. If either name changes,
            // GetField or GetMethod returns null and the test fails here.
            typeof(ResourceInjectionSlotManager).GetField("assetBundleDownloader", flags).SetValue(slots, new UnreachedBundleServer());
            // The player's town is entered: the slots' resources are applied, and a new one is downloaded.
            typeof(ResourceInjectionSlotManager).GetMethod("GameManager_OnBeforeSceneSwitched", flags).Invoke(slots, null);

            // The click starts the purchase and the download. The condition never holds, so the
            // loop runs its full 5 seconds and lets the rejection and its handlers finish.
            new ShopListResProductDescription(product, street).OnNavigationAreaClick(null);
            EngineLoop.RunUntil(() => false, 5);

            // The test passes only if no loading animation is still active once the download has
            // failed.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(LoadingAnimation)).Cast<LoadingAnimation>(), o => o.gameObject.activeInHierarchy);
        }
    }
}
