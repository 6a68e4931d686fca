using System;
using System.Collections.Generic;
using System.Linq;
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
    }
}
