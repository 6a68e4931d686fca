using System;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>Job 28: the hungry visitor, against the server stand-in (visiting and gifting to another player's town are
    /// played from the start: JobsFriendsStartTests).</summary>
    public sealed partial class JobsServerTests
    {
        /// <summary>Steps frames while the server answers.</summary>
        static void WaitFor(Func<bool> done)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!done() && DateTime.UtcNow < deadline) { EngineLoop.Step(); System.Threading.Thread.Sleep(2); }
            Assert.True(done(), "timed out");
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
    }
}
