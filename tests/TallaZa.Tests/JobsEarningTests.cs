using System;
using System.Linq;
using TallaZa.Data;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The earning loop in town (jobs 8-15): collecting shop sales, harvesting and crafting items, the item bag,
    /// vehicles, taps in town and the carnival. The town is built from entity lists (TownTests) and handed to
    /// LSGameManager (ManagersTests).
    /// </summary>
    [Collection("Engine")]
    public class JobsEarningTests
    {
        static GameContext NewTown(int coins)
        {
            EngineLoop.Reset();
            var game = TownTests.NewGame(coins);
            ManagersTests.HandToGameManager(game);
            new GameObject("SoundManager").AddComponent<SoundManager>();
            var street = game.Street;
            street.PlayerActivities = new PlayerActivitySet(street);
            street.PlayerActivityHistories = new PlayerActivityHistorySet(street);
            street.PlayerMissions = new PlayerMissionSet(street);
            return game;
        }

        static PlayerShopBuilding BuiltShop(GameContext game)
        {
            BuyErrorInformation error;
            var shop = (PlayerShopBuilding)TownTests.Buy(game, out error);
            shop.Status = player_buildings_status.ConstructCompleted;
            return shop;
        }

        [Fact]
        public void ASoldOutShopPaysItsWholeIncomeOverItsStockCollections()
        {
            var game = NewTown(1000);
            var shop = BuiltShop(game);

            shop.ShoppingAll(true, true);
            Assert.Equal(100, shop.Income);
            Assert.Equal(5, shop.StockCollectionCount);

            int coins = 0;
            for (int i = 0; i < 5; i++)
                coins += shop.InventoryReplenishment().Coin;

            Assert.Equal(100, coins);
            Assert.Equal(0, shop.Income);
            Assert.Equal(0, shop.StockCollectionCount);
            Assert.Equal(5, game.Street.PlayerActivityHistories.GetCount((int)ActivityType.ChargeCommodity));
        }
    }
}
