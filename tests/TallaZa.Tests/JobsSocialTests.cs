using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TallaZa.Data;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>Jobs 28-29: the hungry visitor and another player's town, against the server stand-in.</summary>
    public sealed partial class JobsServerTests
    {
        /// <summary>A player whose town is on the server; then this device signs in as another player.</summary>
        int SaveATownAndSignInAsAnother(Action<GameContext> build)
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            build(game);
            game.SaveChanges(true);
            Wait(game.SaveToServer(true));
            int friendId = game.Player.Id;
            // Another account signs in on this device: its LINE profile is read afresh.
            Environment.SetEnvironmentVariable("TALLAZA_HSP_MEMBER_NO", "4343");
            System.IO.File.Delete(SE9IOHelper.GetUserDataPath("line_profile.xml"));
            game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            Assert.NotEqual(friendId, game.Player.Id);
            return friendId;
        }

        /// <summary>Steps frames while the server answers.</summary>
        static void WaitFor(Func<bool> done)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!done() && DateTime.UtcNow < deadline) { EngineLoop.Step(); System.Threading.Thread.Sleep(2); }
            Assert.True(done(), "timed out");
        }

        [Fact]
        public void VisitingAnotherPlayerLoadsTheTownTheySavedOnTheServer()
        {
            int friendId = SaveATownAndSignInAsAnother(game => {
                game.Player.AddCoin(4321, "TEST");
                game.Player.Name = "Tallan";
                game.Street.PlayerScenes.AddScene(scenes_id.Loft, -7, 9);
            });

            var load = APISingletonModel<PlayerInfoAPI>.Instance.GetPlayerInfo(friendId, new List<string>());
            Wait(load);

            var town = load.Result.StreetContext;
            Assert.True(town.IsFriendStreet);
            Assert.Equal(friendId, town.Player.Id);
            Assert.Equal("Tallan", town.Player.Name);
            Assert.True(town.Player.Coin >= 4321);
            var loft = Assert.Single(town.PlayerScenes);
            Assert.Equal(scenes_id.Loft, loft.SceneId);
            Assert.Equal(9, loft.LandX2);
        }

        [Fact]
        public void AHungryVisitorIsCreatedOnTheServerAndKeepsWhatItWasFed()
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            var rice = new Item { Id = 2, Name = "rice", LanguageMask = new LSLanguageMask(0xff) };
            game.Items = new ItemSet(game, new[] { rice });
            var master = new HarapekoData { Id = 1, FeedItemId1 = 2, FeedItemQuantity1 = 5, FeedExchangeItemQuantity1 = 1 };
            game.HarapekoData = new HarapekoDataSet(game, new[] { master });
            game.Street.PlayerItems.IncrementItem(rice, 3);
            game.SaveChanges(true);

            var harapeko = new PlayerHarapekoModelData(game, game.Player.Id, master, false) { PositionX = 1.5f };
            bool? created = null;
            harapeko.CreateOnServer(false, ok => created = ok);
            WaitFor(() => created != null);
            Assert.True(created, "" + harapeko.LastUpdateError);
            Assert.True(harapeko.AlreadyCreatedOnServer);
            Assert.Equal(PlayerHarapekoStatus.Hungry, harapeko.Status);

            LSFeedHarapekoAction.Result fed = null;
            harapeko.FeedItems(new Dictionary<Item, int> { { rice, 2 } }, (result, model, failed) => fed = result);
            WaitFor(() => fed != null);

            Assert.Equal(1, game.Street.PlayerItems.GetQuantityOfPlayerItems(rice));
            Assert.Equal(2, harapeko.GetEatenItemsCount(rice));
            Assert.Equal(3, harapeko.GetRemainingRequiredItemsQuantity(harapeko.WantItems.Single()));
            // Another look at it from the server hands back the same visitor and its meal.
            var again = new PlayerHarapekoModelData(game, game.Player.Id);
            bool? updated = null;
            again.UpdateFromServer(false, false, ok => updated = ok);
            WaitFor(() => updated != null);
            Assert.True(updated);
            Assert.Equal(harapeko.Id, again.Id);
            Assert.Equal(1.5f, again.PositionX);
            Assert.Equal(2, again.GetEatenItemsCount(rice));
        }

        [Fact]
        public void ABuildingGiftedToAnotherPlayerIsBuiltInTheirTownAtTheirNextStart()
        {
            int friendId = SaveATownAndSignInAsAnother(game => game.Street.PlayerScenes.AddScene(scenes_id.Loft, 0, 9));
            LSAPIResponse gave = null;
            APISingletonModel<GiftBuildingForFriendAPI>.Instance.Call(friendId, r => gave = r);
            WaitFor(() => gave != null);
            Assert.True(gave.IsSucceeded, gave.ToString());

            // The friend starts the game again on their own device.
            Environment.SetEnvironmentVariable("TALLAZA_HSP_MEMBER_NO", "4242");
            System.IO.File.Delete(SE9IOHelper.GetUserDataPath("line_profile.xml"));
            var friend = StartOnNewDevice();
            var sequence = CreatePlayer(friend);
            LoadAll(friend);
            Assert.Equal(friendId, friend.Player.Id);
            friend.Buildings = new BuildingSet(friend, new[] { new Building { Id = 40, Name = "gift house", BuildingType = buildings_building_type.House, Width = 2 } });
            friend.BalanceSettingsSet = new BalanceSettingsSet(friend, new[] { new BalanceSettings { Id = 1, GiftFriendBuildingId = 40 } });
            Wait((EVVEVEX.Promise.IPromise)typeof(GameStartingSequence).GetMethod("AuthUser", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sequence, null));
            Assert.Equal(friendId, Assert.Single(friend.PlayerGiftBuildings).PlayerId);

            typeof(GameStartingSequence).GetMethod("ReceiveGiftBuilding", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sequence, null);
            WaitFor(() => friend.Street.PlayerBuildings.Any());

            Assert.Equal(40, Assert.Single(friend.Street.PlayerBuildings).BuildingId);
            Assert.Empty(store.Find(friendId.ToString()).GiftBuildings);
        }
    }
}
