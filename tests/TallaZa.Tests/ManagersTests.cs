using System;
using System.Linq;
using System.Reflection;
using TallaZa.Data;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// Jobs that run through the game's managers: storing buildings in the warehouse, the loading overlays. The game context
    /// is built from entity lists and handed to LSGameManager, whose component is added to an inactive
    /// object so that it does not start the whole game.
    /// </summary>
    [Collection("Engine")]
    public class ManagersTests
    {
        static readonly LSUserLanguage Japanese = new LSUserLanguage(LSUserLanguageCode.ja);

        internal static GameContext NewGame()
        {
            EngineLoop.Reset();
            var game = new GameContext();
            var street = game.Street;
            var player = new Player { Id = 1, Created = DateTime.Now, Language = Japanese };
            street.Players = new PlayerSet(street, player);
            return Manage(game);
        }

        /// <summary>Hands the game context to an LSGameManager on an inactive object.</summary>
        internal static GameContext Manage(GameContext game)
        {
            var holder = new GameObject("LSGameManager");
            holder.SetActive(false);
            var manager = holder.AddComponent<LSGameManager>();
            var contexts = new GameContextManager();
            typeof(GameContextManager).GetProperty("GameContext").GetSetMethod(true).Invoke(contexts, new object[] { game });
            typeof(LSGameManager).GetField("gameContextManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, contexts);
            typeof(LSGameManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, manager);
            return game;
        }

        [Fact]
        public void StoringABuildingTakesItOffTheTownAndTakingItOutPutsItBack()
        {
            var game = NewGame();
            const int shopId = 7;
            game.Buildings = new BuildingSet(game, new[] {
                new Building { Id = shopId, Name = "shop", BuildingType = buildings_building_type.Shop, Width = 2, MaxBuildings = 0 },
            });
            game.LevelBuildings = new LevelBuildingSet(game, new[] {
                new LevelBuilding { Id = 1, BuildingId = shopId, Level = 1, RequiredCoin = 300, WaitTime = 60, Income = 100, MaxCollectionStock = 5, MinCollectionTime = 60, ExperienceOrFillCount = 0 },
            });
            game.RequiredItemsToBuilds = new RequiredItemsToBuildSet(game);
            game.LevelPlayers = new LevelPlayerSet(game, new[] { new LevelPlayer { Id = 1, Level = 1, ExperienceOrFillCount = 0 } });
            var street = game.Street;
            street.PlayerScenes = new PlayerSceneSet(street, new[] {
                new PlayerScene { Id = 1, PlayerId = 1, SceneId = scenes_id.Loft, LandX1 = 0, LandX2 = 4 },
                new PlayerScene { Id = 2, PlayerId = 1, SceneId = scenes_id.Warehouse, LandX1 = 0, LandX2 = 4 },
            });
            street.PlayerItems = new PlayerItemSet(street);
            street.PlayerBuildings = new PlayerBuildingSet(street);
            game.Player.AddCoin(1000, "TEST");
            PlayerBuilding shop = null;
            street.PlayerBuildings.BuyBuilding(scenes_id.Loft, game.Buildings.Get(shopId), (e, pb) => shop = pb);
            shop.Status = player_buildings_status.ConstructCompleted;

            var holder = new GameObject("shop");
            holder.SetActive(false);
            var controller = holder.AddComponent<BuildingController>();
            controller.Initialize(shop);
            var warehouse = SE9Singleton<WarehouseManager>.Instance;

            Assert.True(WarehouseManager.CanPutType(shop));
            Assert.True(warehouse.PutInBuidlging(controller));
            Assert.Empty(street.PlayerBuildings.GetAllInScene(scenes_id.Loft, false, true, false));
            Assert.Equal(scenes_id.Warehouse, shop.SceneId);
            Assert.True(shop.IsWarehouseBuilding);

            Assert.True(warehouse.PutOutBuidlging(controller));
            Assert.Same(shop, street.PlayerBuildings.GetAllInScene(scenes_id.Loft, false, true, false).Single());
            Assert.Equal(player_buildings_status.ConstructCompleted, shop.Status);
            Assert.Empty(street.PlayerBuildings.GetAllInScene(scenes_id.Warehouse, false, true, false));
        }

        /// <summary>
        /// The loading overlays' manager and the wait overlay's prefab, with the UI and the gestures the overlays switch
        /// off while they show (no UI layers here) and the fonts their labels ask for.
        /// </summary>
        internal static LoadingAnimationManager LoadingOverlays()
        {
            // The game is launching here, as in a process of its own (a boot before may have left it Playing): the
            // gestures switched back on don't set up the town's scrolling, which has no camera here.
            typeof(LSGameManager).GetField("gameState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, LSGameState.Launching);
            var s = new TallaZa.Start.SceneBuilder();
            var ui = s.Root("SE9UIManager");
            s.Add(ui, "SE9UIManager");
            s.Fill(s.Add(ui, "FingerGesturesActivator"), 2);
            ui.GetComponentInChildren<TapManager>(true).gameObject.AddComponent<TapRecognizer>();
            s.Add(ui, "LSFontManager");
            ui.SetActive(true);
            var prefab = s.Child(s.Assets, "LoadingAnimationModalWait");
            s.Fill(s.Add(prefab, "LoadingAnimation"), 3);
            Resources.Register("Prefab/LoadingAnimation/LoadingAnimationModalWait", prefab);
            return new GameObject("LoadingAnimationManager").AddComponent<LoadingAnimationManager>();
        }

        /// <summary>
        /// A game reset while one loading overlay shows and another waits in the queue dismisses both: none stays
        /// showing to keep the UI off.
        /// </summary>
        [Fact]
        public void ForceDismissAllDismissesTheShownOverlayAndTheQueuedOne()
        {
            NewGame();
            var manager = LoadingOverlays();
            var shown = manager.ShowWaitingAnimation();
            var queued = manager.ShowWaitingAnimation();
            Assert.Equal(LoadingAnimationState.Showing, shown.State);
            Assert.Equal(LoadingAnimationState.Ready, queued.State);

            manager.ForceDismissAll();
            Assert.Equal(LoadingAnimationState.Dismissed, shown.State);
            Assert.Equal(LoadingAnimationState.Dismissed, queued.State);
        }
    }
}
