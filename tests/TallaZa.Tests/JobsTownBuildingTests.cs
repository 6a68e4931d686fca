using System;
using System.Linq;
using TallaZa.BuildingManagerMode;
using TallaZa.Data;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The player's town-building jobs (start panel, shop, decorating, moving and selling, changing area, upgrading,
    /// expanding the land) through their core rules, on a game context built from entity lists and handed to
    /// LSGameManager as ManagersTests does.
    /// </summary>
    [Collection("Engine")]
    public class JobsTownBuildingTests
    {
        const int ShopId = 7, DecoId = 300, RoadId = 301, OtherRoadId = 302, MarbleShopId = 8;

        static GameContext NewTown(int coins, int landX2 = 6)
        {
            var game = ManagersTests.NewGame();
            game.Buildings = new BuildingSet(game, new[] {
                new Building { Id = ShopId, Name = "shop", BuildingType = buildings_building_type.Shop, Width = 2, MaxBuildings = 1 },
                new Building { Id = MarbleShopId, Name = "marble shop", BuildingType = buildings_building_type.Shop, Width = 1, MaxBuildings = 0 },
                new Building { Id = DecoId, Name = "bench", BuildingType = buildings_building_type.Deco, DecoType = buildings_deco_type.Other, Width = 1 },
                new Building { Id = RoadId, Name = "stone road", BuildingType = buildings_building_type.Deco, DecoType = buildings_deco_type.Road, Width = 1 },
                new Building { Id = OtherRoadId, Name = "brick road", BuildingType = buildings_building_type.Deco, DecoType = buildings_deco_type.Road, Width = 1 },
            });
            game.LevelBuildings = new LevelBuildingSet(game, new[] {
                new LevelBuilding { Id = 1, BuildingId = ShopId, Level = 1, RequiredCoin = 300, WaitTime = 60, Income = 100, MaxCollectionStock = 5, MinCollectionTime = 60, },
                new LevelBuilding { Id = 2, BuildingId = ShopId, Level = 2, RequiredCoin = 500, WaitTime = 120, Income = 200, MaxCollectionStock = 5, MinCollectionTime = 60, },
                new LevelBuilding { Id = 3, BuildingId = MarbleShopId, Level = 1, RequiredMarble = 30, WaitTime = 60, Income = 100, MaxCollectionStock = 5, MinCollectionTime = 60 },
                new LevelBuilding { Id = 4, BuildingId = DecoId, Level = 1, RequiredCoin = 50 },
                new LevelBuilding { Id = 5, BuildingId = RoadId, Level = 1, RequiredCoin = 10 },
                new LevelBuilding { Id = 6, BuildingId = OtherRoadId, Level = 1, RequiredCoin = 10 },
            });
            game.RequiredItemsToBuilds = new RequiredItemsToBuildSet(game);
            game.LevelPlayers = new LevelPlayerSet(game, new[] { new LevelPlayer { Id = 1, Level = 1, ExperienceOrFillCount = 0 } });
            game.PlayerMarbleActionTransactions = new PlayerMarbleActionTransactionSet(game);

            var street = game.Street;
            street.PlayerScenes = new PlayerSceneSet(street, new[] {
                new PlayerScene { Id = 1, PlayerId = 1, SceneId = scenes_id.Loft, LandX1 = 0, LandX2 = landX2 },
            });
            street.PlayerItems = new PlayerItemSet(street);
            street.PlayerBuildings = new PlayerBuildingSet(street);
            street.PlayerActivities = new PlayerActivitySet(street);
            street.PlayerMissions = new PlayerMissionSet(street);
            game.Player.AddCoin(coins, "TEST");
            return game;
        }

        static PlayerBuilding Place(GameContext game, int buildingId)
        {
            var pb = game.Street.PlayerBuildings.BuyBuildingWithoutMarbles(scenes_id.Loft, game.Buildings.Get(buildingId));
            pb.Status = player_buildings_status.ConstructCompleted;
            return pb;
        }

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
            var game = NewTown(1000, landX2: 4);
            Assert.Null(WhyNot(game, ShopId));

            Place(game, ShopId);
            Assert.Equal(ShopBuyRejectionCauseType.ReachedToPossessionsLimit, WhyNot(game, ShopId).CauseType);
            game.Buildings.Get(ShopId).MaxBuildings = 0;
            Assert.Null(WhyNot(game, ShopId));
            game.Street.PlayerScenes.GetItem(scenes_id.Loft, true).LandX2 = 3;
            Assert.Equal(ShopBuyRejectionCauseType.NoAvailableSections, WhyNot(game, ShopId).CauseType);
            game.Buildings.Get(ShopId).ReleaseLevel = 5;
            Assert.Equal(5, ((ShopBuyRejectionCauses.LevelConditionNotSatisfied)WhyNot(game, ShopId)).RequiredLevel);

            // The platform's balance is empty (the billing stand-in sells nothing), though the game thinks it has 50.
            Assert.Equal(ShopBuyRejectionCauseType.CouldNotPayPrice, WhyNot(game, MarbleShopId).CauseType);
            new GameObject("HSPUnityPluginController").AddComponent<HSPUnityPluginController>();
            Assert.True(HSPCore.CreateInstance(1, "tallaza", "1.0.0"));
            game.Player.SetMarble(50);
            Assert.Null(WhyNot(game, MarbleShopId));

            BuyErrorInformation error = null;
            PlayerBuilding bought = null;
            game.Street.PlayerBuildings.BuyBuilding(scenes_id.Loft, game.Buildings.Get(MarbleShopId), (e, pb) => { error = e; bought = pb; });
            EngineLoop.RunUntil(() => error != null, 30);

            Assert.Equal(BuyErrorInformation.ErrorType.MarbleRequest, error.type);
            Assert.False(error.marbleActionResult.IsSucceeded);
            Assert.Null(bought);
            Assert.Equal(0, game.Street.PlayerBuildings.CountByBuildingId(MarbleShopId));
            Assert.Equal(700, game.Player.Coin);
        }
    }
}
