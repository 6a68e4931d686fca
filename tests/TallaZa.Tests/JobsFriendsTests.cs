using System;
using System.Collections.Generic;
using System.Linq;
using EVVEVEX.Promise;
using TallaZa.Data;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>The friend parts the start's player can't reach yet (11 and 31: a friend answering a request with the item;
    /// 30: the lucky friend's present received), and 28's rule that a hungry visitor calls at most three
    /// friends (its job is played from the start: JobsHarapekoStartTests): players linked to LINE whose friends play on the
    /// same server stand-in.</summary>
    public sealed partial class JobsServerTests
    {
        /// <summary>Steps frames while the server answers.</summary>
        static void WaitFor(Func<bool> done)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!done() && DateTime.UtcNow < deadline) { UnityEngine.EngineLoop.Step(); System.Threading.Thread.Sleep(2); }
            Assert.True(done(), "timed out");
        }

        /// <summary>A device signed in as the LINE member with these LINE friends; the player is created (with the master data
        /// synced) and saved to the server.</summary>
        GameContext SignIn(string memberNo, string lineFriends)
        {
            Environment.SetEnvironmentVariable("TALLAZA_HSP_MEMBER_NO", memberNo);
            Environment.SetEnvironmentVariable("TALLAZA_LINE_FRIENDS", lineFriends);
            var lineProfile = SE9IOHelper.GetUserDataPath("line_profile.xml");
            if (System.IO.File.Exists(lineProfile)) System.IO.File.Delete(lineProfile);
            var game = StartOnNewDevice();
            LSHSPManager.Instance.ClearMidCache(); // as the starting sequence does
            Wait(CreatePlayer(game).Sync()); // the master data, as at boot
            LoadAll(game);
            game.SaveChanges(true);
            Wait(game.SaveToServer(true));
            return game;
        }

        static T Get<T>(IPromise<T> promise)
        {
            T result = default(T);
            Wait(promise.Then(r => { result = r; }));
            return result;
        }

        static LSAPIResponse Call(Action<APICallback> call)
        {
            LSAPIResponse response = null;
            call(r => response = r);
            WaitFor(() => response != null);
            return response;
        }

        static List<LSFriend> Friends() =>
            Get(SE9Singleton<LSFriendManager>.Instance.LoadAllFromCacheOrServer(false, LSFriendManager.CacheRefreshOptions.RefreshFriendLineProfile)).ToList();

        static GetMessagesAPI.Response Inbox()
        {
            GetMessagesAPI.Response messages = null;
            GetMessagesAPI.Instance.Call(r => messages = r);
            WaitFor(() => messages != null);
            Assert.True(messages.Succeeded);
            return messages;
        }

        [Fact]
        public void AnItemAskedOfAFriendComesBackAsAPresentThatTheAskerReceivesOnce()
        {
            const int apple = 181;
            SignIn("4343", "4242");
            var game = SignIn("4242", "4343");
            var friend = Assert.Single(Friends());
            Assert.True(Call(c => RequestItemAPI.Instance.RequestItemsToFriends(friend.playerId, apple, 1, c)).IsSucceeded);

            // The friend answers the request in its inbox with the item (as LSMessageController does).
            SignIn("4343", "4242");
            var request = Assert.Single(Inbox().RequestItems).requestItemData;
            Assert.Equal(game.Player.Id, request.PlayerId);
            request.Accepted = 1;
            Assert.True(Call(c => RequestItemAPI.Instance.RespondRequestedItemsFromFriends(request, c)).IsSucceeded);
            Assert.True(Call(c => PresentItemAPI.Instance.PresentItemsToFriends(new PlayerItemPresent
                { TargetPlayerId = request.PlayerId, ItemId = apple, Quantity = 1, ActionType = player_item_presents_action_type.RequestRes }, c)).IsSucceeded);
            Assert.Empty(Inbox().RequestItems);

            // The asker receives it from its inbox, once.
            game = SignIn("4242", "4343");
            var present = Assert.Single(Inbox().PresentItems).presentItemData;
            Assert.Equal(player_item_presents_action_type.RequestRes, present.ActionType);
            var receive = new LSReceivePresentAction(new[] { present });
            game.RetriableRequestActions.Add(receive);
            Wait(receive.Execute(true));
            Assert.Equal(1, game.Street.PlayerItems.GetQuantityOfPlayerItems(apple));
            Assert.Empty(Inbox().PresentItems);
        }

        [Fact]
        public void AHungryVisitorCallsUpToThreeFriendsWhoSeeTheCallInTheirInbox()
        {
            var friends = new[] { "4343", "4444", "4545", "4646" };
            var ids = friends.Select(no => SignIn(no, "4242").Player.Id).ToList();
            var game = SignIn("4242", string.Join(",", friends));
            var master = new HarapekoData { Id = 7 };
            game.HarapekoData = new HarapekoDataSet(game, new[] { master });
            var harapeko = new PlayerHarapekoModelData(game, game.Player.Id, master, false);
            bool? created = null;
            harapeko.CreateOnServer(false, ok => created = ok);
            WaitFor(() => created != null);
            Assert.True(created, "" + harapeko.LastUpdateError);

            var called = Friends().OrderBy(f => f.playerId).ToList();
            for (int i = 0; i < 3; i++)
            {
                AskForHelpHarapekoAPI.Response asked = null;
                harapeko.AskForHelp(called[i], r => asked = r);
                WaitFor(() => asked != null);
                Assert.True(asked.Succeeded);
                Assert.Equal(2 - i, harapeko.FriendHelpRemainCount);
            }
            AskForHelpHarapekoAPI.Response refused = null;
            harapeko.AskForHelp(called[3], r => refused = r);
            WaitFor(() => refused != null);
            Assert.False(refused.Succeeded);

            SignIn("4343", "4242");
            var call = Assert.Single(Inbox().HarapekoAskForHelps);
            Assert.Equal(harapeko.Id, call.PlayerHarapekoId);
            var asker = Assert.Single(Friends());
            Assert.True(asker.askedForHarapekoHelpToMe && asker.existsHarapeko);
            SignIn("4646", "4242");
            Assert.Empty(Inbox().HarapekoAskForHelps);
        }

        [Fact]
        public void TheDaysLuckyFriendGivesItsRewardOnceAndItsPresentCarriesTheReward()
        {
            var friendTown = SignIn("4343", "4242");
            int friendId = friendTown.Player.Id;
            friendTown.Street.PlayerScenes.AddScene(scenes_id.Loft, -5, 5); // as its first start has it in the Loft
            friendTown.SaveChanges(true);
            Wait(friendTown.SaveToServer(true));
            SignIn("4242", "4343");
            var friend = Assert.Single(Friends());
            Assert.True(friend.isLuckyFriend);
            // Their town comes with the day's reward (the lucky_friend_rewards master row: a heart).
            var town = Get(PlayerInfoAPI.Instance.GetPlayerInfo(friendId, new List<string> { friend.HashedMid }));
            Assert.Equal(1, town.luckyFriendReward.Id);
            Assert.True(Call(c => PresentItemAPI.Instance.PresentItemsToFriends(new PlayerItemPresent
                { TargetPlayerId = friendId, ActionType = player_item_presents_action_type.LuckyFriend }, c)).IsSucceeded);
            // Given once, the friend is no longer lucky today.
            Assert.False(Assert.Single(Friends()).isLuckyFriend);
            Assert.Null(Get(PlayerInfoAPI.Instance.GetPlayerInfo(friendId, new List<string> { friend.HashedMid })).luckyFriendReward);

            // The friend's present carries the reward, received from its inbox.
            var friendGame = SignIn("4343", "4242");
            int hearts = (int)friendGame.Player.Heart;
            var present = Assert.Single(Inbox().PresentItems).presentItemData;
            Assert.Equal(1, present.ItemId);
            var receive = new LSReceivePresentAction(new[] { present });
            friendGame.RetriableRequestActions.Add(receive);
            Wait(receive.Execute(true));
            Assert.Equal(hearts + 1, (int)friendGame.Player.Heart);
        }
    }
}
