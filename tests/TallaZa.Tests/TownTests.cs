/*
 * Drives the town's shop economy through the data classes alone. NewGame builds a GameContext
 * whose tables hold one shop building with two levels and three player levels. It then adds a
 * street with one player, one Loft scene and empty item and building sets, and every test starts
 * from that street. Buy wraps the callback-style BuyBuilding so a test can read its result
 * directly. The tests check a purchase's cost and placement, capped background income, how
 * residents' trips are split between shops while away, and chained level-ups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The town's economy through the game's own data classes: buying buildings,
    /// sales made while the app was away, and the player's level-ups.
    /// The contexts are built from entity lists, as friend streets are.
    /// </summary>
    public class TownTests
    {
        /// <summary>
        /// Id of the only building in the master data; Buy, the counts and the level rows all refer
        /// to it.
        /// </summary>
        internal const int ShopId = 7;

        internal static GameContext NewGame(int coins)
        {
            var game = new GameContext();
            var shop = new Building { Id = ShopId, Name = "shop", BuildingType = buildings_building_type.Shop, Width = 2, MaxBuildings = 0 };
            game.Buildings = new BuildingSet(game, new[] { shop });
            // The level 1 row prices a new shop at 300 coins, caps its income at 100, and gives it
            // a stock of 5 when full; the tests' numbers come from these three values.
            game.LevelBuildings = new LevelBuildingSet(game, new[] {
                new LevelBuilding { Id = 1, BuildingId = ShopId, Level = 1, RequiredCoin = 300, WaitTime = 60, Income = 100, MaxCollectionStock = 5, MinCollectionTime = 60, ExperienceOrFillCount = 0 },
                new LevelBuilding { Id = 2, BuildingId = ShopId, Level = 2, RequiredCoin = 500, WaitTime = 120, Income = 200, MaxCollectionStock = 5, MinCollectionTime = 60 },
            });
            game.RequiredItemsToBuilds = new RequiredItemsToBuildSet(game);
            // Thresholds of 0, 10 and 20 make level 3 the top, so one large gain can climb past
            // both later levels.
            game.LevelPlayers = new LevelPlayerSet(game, new[] {
                new LevelPlayer { Id = 1, Level = 1, ExperienceOrFillCount = 0 },
                new LevelPlayer { Id = 2, Level = 2, ExperienceOrFillCount = 10 },
                new LevelPlayer { Id = 3, Level = 3, ExperienceOrFillCount = 20 },
            });

            var street = game.Street;
            var player = new Player { Id = 1, Created = DateTime.Now };
            street.Players = new PlayerSet(street, player);
            player.AddCoin(coins, "TEST");
            street.PlayerScenes = new PlayerSceneSet(street, new[] {
                new PlayerScene { Id = 1, PlayerId = 1, SceneId = scenes_id.Loft, LandX1 = 0, LandX2 = 6 },
            });
            street.PlayerItems = new PlayerItemSet(street);
            street.PlayerBuildings = new PlayerBuildingSet(street);
            return game;
        }

        internal static PlayerBuilding Buy(GameContext game, out BuyErrorInformation error)
        {
            BuyErrorInformation got = null;
            PlayerBuilding bought = null;
            // The result comes back only through the callback, and the locals are read right after
            // the call, so a callback that ran later would leave both null.
            game.Street.PlayerBuildings.BuyBuilding(scenes_id.Loft, game.Buildings.Get(ShopId), (e, pb) => { got = e; bought = pb; });
            error = got;
            return bought;
        }

        [Fact]
        public void BuyingABuildingFailsWithoutTheCoinsAndOtherwisePaysItsCostAndPlacesIt()
        {
            var game = NewGame(299);
            BuyErrorInformation error;

            var bought = Buy(game, out error);

            Assert.Null(bought);
            Assert.Equal(BuyErrorInformation.ErrorType.Coin, error.type);
            // 299 against the price of 300 leaves the player one coin short, so nothing is paid or
            // placed.
            Assert.Equal(1, error.shortOfAmount);
            Assert.Equal(299, game.Player.Coin);
            Assert.Equal(0, game.Street.PlayerBuildings.CountByBuildingId(ShopId));

            game.Player.AddCoin(701, "TEST");
            bought = Buy(game, out error);

            Assert.Equal(BuyErrorInformation.ErrorType.None, error.type);
            Assert.IsType<PlayerShopBuilding>(bought);
            // 299 + 701 = 1000, and paying the price of 300 leaves 700.
            Assert.Equal(700, game.Player.Coin);
            // The first purchase lands at x 0 of the Loft's building lane.
            Assert.Same(bought, game.Street.PlayerBuildings.GetPlayerBuildingAt(0, scenes_id.Loft, BuildingLaneType.Building));
            Assert.Equal(player_buildings_status.UnderConstructing, bought.Status);
            Assert.Equal(1, game.Street.PlayerBuildings.CountByBuildingId(ShopId));
        }

        [Fact]
        public void BackgroundSalesAddTheIncomeEarnedWhileAway()
        {
            var game = NewGame(1000);
            BuyErrorInformation error;
            var shop = (PlayerShopBuilding)Buy(game, out error);
            shop.Status = player_buildings_status.ConstructCompleted;
            shop.Income = 90;

            var buildings = game.Street.PlayerBuildings;
            // The 30 paid while away would take the shop's income from 90 to 120.
            buildings.AcquireBackgroundSales(600f, new Dictionary<PlayerShopBuilding, int> { { shop, 30 } });

            // The level's total income (100) caps the sales.
            Assert.Equal(100, shop.Income);
            // Only the 10 that fits under the cap, 100 − 90, counts as earned while away.
            Assert.Equal(10, buildings.LastAbsenceIncome);
        }

        [Fact]
        public void AShopWhoseStockWasFullBeforeTheAbsenceTakesNoExperienceEarnedAtAnother()
        {
            var game = NewGame(1000);
            BuyErrorInformation error;
            var full = (PlayerShopBuilding)Buy(game, out error);
            var open = (PlayerShopBuilding)Buy(game, out error);
            full.Status = open.Status = player_buildings_status.ConstructCompleted;
            // Full an hour ago; the other has its whole stock and income still to sell.
            full.StockCollectionCount = 5;
            // A stock of 5 equals the level's MaxCollectionStock, so this shop was already full an
            // hour ago.
            full.CurrentStockTime = LSDateTime.JapanNow.AddHours(-1);
            game.BalanceSettingsSet = new BalanceSettingsSet(game, new[] { new BalanceSettings { Id = 1, BackgroundSalesCoefficientResidentOneTripTime = 60, BackgroundSalesCoefficientResidentExperience = 1 } });
            game.LevelCharacters = new LevelCharacterSet(game, new[] { new LevelCharacter { Id = 1, Level = 1, Budget = 10 } });
            var resident = new PlayerNonThemeCharacterTableItem { Id = 1, PlayerId = 1, Level = 1 };
            game.Street.PlayerCharacters = new PlayerCharacterSet(game.Street, new PlayerCharacter[] { resident });
            resident.Budget = 10;

            Dictionary<PlayerShopBuilding, int> payments;
            // 600 s away at 60 s a trip: ten trips, all to the open shop, one experience each.
            int experience = game.Street.PlayerCharacters.AcquireBackgroundExperience(LSDateTime.JapanNow, 600f, out payments);

            Assert.Equal(10, experience);
            Assert.Equal(10, resident.Experience);
            // The full shop still gets an entry in payments, with nothing paid into it.
            Assert.Equal(0, payments[full]);
            Assert.Equal(20, payments[open]);
        }

        [Fact]
        public void ExperiencePastTheThresholdRaisesTheLevel()
        {
            var game = NewGame(0);
            var player = game.Player;
            var raised = new List<int>();
            player.OnLevelUp += p => raised.Add((int)p.Level);

            // 9 is under level 2's threshold of 10, so the level stays and no event fires.
            player.AddExperience(9);
            Assert.Equal(1, (int)player.Level);
            Assert.Empty(raised);

            // 9 + 25 = 34: 10 is spent reaching level 2 and 20 more reaching level 3, leaving 4.
            // OnLevelUp fires once for each level, in order.
            player.AddExperience(25);

            Assert.Equal(new[] { 2, 3 }, raised);
            Assert.Equal(3, (int)player.Level);
            Assert.Equal(4, player.Experience);
            // Level 3 is the last row in the player-level table.
            Assert.True(player.IsReachingToMaxLevel);
        }
    }
}
