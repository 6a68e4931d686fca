using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using EVVEVEX.Promise;
using TallaZa.Data;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// Jobs that talk to the game server, against the server stand-in run in-process on 127.0.0.1: the player signs in as
    /// a guest and is created by the starting sequence's CreatePlayer step, as on a first launch.
    /// (In the Boot collection: the save connection is one per process.)
    /// </summary>
    [Collection("Boot")]
    public sealed partial class JobsServerTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "tallaza-jobs-" + Guid.NewGuid().ToString("N"));
        readonly HttpListener listener = new HttpListener();
        readonly GameServer.PlayerStore store;
        readonly string baseUrl;

        public JobsServerTests()
        {
            Environment.SetEnvironmentVariable("TALLAZA_DATA_DIR", root);
            Environment.SetEnvironmentVariable("TALLAZA_HSP_MEMBER_NO", "4242");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            baseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            store = new GameServer.PlayerStore(Path.Combine(root, "server"));
            var server = new GameServer.Server(store,
                GameServer.MasterData.Load(Path.Combine(AppContext.BaseDirectory, "masterdata.json"), baseUrl), Path.Combine(root, "assets"));
            Serve(listener, baseUrl, server);
        }

        /// <summary>The server stand-in in this process: each request the listener takes at the base URL is handled by it.</summary>
        internal static void Serve(HttpListener listener, string baseUrl, GameServer.Server server)
        {
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            new Thread(() => {
                while (listener.IsListening) {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    server.Handle(context);
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
            EngineLoop.Reset();
            SaveDataConnectionProvider.Close();
            Environment.SetEnvironmentVariable("TALLAZA_HSP_MEMBER_NO", null);
            Environment.SetEnvironmentVariable("TALLAZA_LINE_FRIENDS", null);
            // Settings read from this data folder are not kept for the next test.
            typeof(LSApplicationSettingsManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>The main scene on a device with no save data, signed in to the platform; returns the game context.</summary>
        GameContext StartOnNewDevice()
        {
            EngineLoop.Reset();
            SaveDataTests.NoSaveFile();
            PlayerRegistrationDataManager.Instance.ResetRegistrationData();
            File.Delete(Path.Combine(Application.persistentDataPath, "line_profile.xml"));

            ApiCallTests.OpenMainScene(baseUrl);
            var game = LSGameManager.GameContext;
            game.Street.Load<Player>();
            game.Street.Load<OtherStatus>();
            Wait(SE9Singleton<LSHSPManager>.Instance.LoginToHSP(true));
            return game;
        }

        /// <summary>The CreatePlayer step of the starting sequence (with the LINE information it sends).</summary>
        static GameStartingSequence CreatePlayer(GameContext game)
        {
            var sequence = new GameObject("GameStartingSequence").AddComponent<GameStartingSequence>();
            typeof(GameStartingSequence).GetProperty("Context").SetValue(sequence, game);
            Wait((IPromise)typeof(GameStartingSequence).GetMethod("LoadAndSaveLineInformation", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sequence, null));
            Wait(sequence.CreatePlayer());
            return sequence;
        }

        static void Wait(IPromise promise)
        {
            bool done = false;
            object error = null;
            promise.Then(() => done = true).Catch((object e) => { error = e; done = true; });
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!done && DateTime.UtcNow < deadline) { EngineLoop.Step(); Thread.Sleep(2); }
            Assert.True(done, "timed out");
            Assert.Null(error);
        }

        static void LoadAll(GameContext game)
        {
            var load = game.LoadAll();
            while (load.MoveNext()) { }
        }

        // The exchange with marbles to spend (a balance only a test may set; from the start it is refused for want of them).
        [Fact]
        public void MarblesExchangeForCoinsFromTheBalance()
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            JavaSide.HSPUnityPluginActivity.SetCoinBalanceForTest(30);
            try
            {
                long coins = game.Player.Coin;
                LSMarbleActionResult result = null;
                new LSMarbleCoinExchangeAction(game, 10, 10500, 500, "COIN_10").Request(r => result = r);
                EngineLoop.RunUntil(() => result != null, 30);

                Assert.True(result.IsSucceeded, result.ToString());
                Assert.Equal(coins + 10500, game.Player.Coin);
                Assert.Equal(20, (int)game.Player.Marble);
                Assert.Empty(game.PlayerMarbleActionTransactions);
            }
            finally
            {
                JavaSide.HSPUnityPluginActivity.SetCoinBalanceForTest(0);
            }
        }
    }
}
