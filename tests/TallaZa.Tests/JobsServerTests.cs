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

        [Fact]
        public void SaveToServerUploadsThePlayersStreet()
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            game.Player.AddCoin(1234, "TEST");
            game.SaveChanges(true);

            Wait(game.SaveToServer(true));

            var saved = store.Find(game.Player.Id.ToString()).Saved;
            Assert.NotNull(saved);
            Assert.Equal(game.Player.Coin, (long)saved["players"]["free_coin"]);
            Assert.Equal(game.Street.OtherStatus.StartGameNumber, game.Street.OtherStatus.LastServerSavedLaunch);
        }

        [Fact]
        public void CreatingThePlayerOnANewDeviceTakesOverTheServerSave()
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            game.Player.AddCoin(777, "TEST");
            game.Player.Name = "Tallan";
            game.SaveChanges(true);
            Wait(game.SaveToServer(true));
            int playerId = game.Player.Id;

            game = StartOnNewDevice();
            var sequence = CreatePlayer(game);

            Assert.Equal(GameStartingSequenceNewOrTransferringState.TransferringPlayer, sequence.NewOrTransferringState);
            Assert.Equal(playerId.ToString(), PlayerRegistrationDataManager.Instance.GetRegistrationData().playerID);
            Assert.Equal(playerId, game.Player.Id);
            Assert.Equal(777, game.Player.Coin);
            Assert.Equal("Tallan", game.Player.Name);
            Assert.True(game.Street.OtherStatus.InitialDownloadFlag);
        }

        [Fact]
        public void AMissionReachingItsGoalPaysItsRewardAndCompletes()
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            game.Rewards = new RewardSet(game, new[] { new Reward { Id = 5, Coin = 300, Heart = 2 } });
            game.RewardItems = new RewardItemSet(game);
            game.Missions = new MissionSet(game, new[] { new Mission { Id = 1, MissionType = missions_mission_type.Quest, RewardId = 5 } });
            game.MissionGoals = new MissionGoalSet(game);
            var street = game.Street;
            var mission = street.PlayerMissions.AddPlayerMissions(1, true);
            game.SaveChanges(true);
            long coins = game.Player.Coin;

            mission.OnGoal();
            EngineLoop.RunUntil(() => !game.PlayerMarbleActionTransactions.Any(), 30);

            Assert.Equal(coins + 300, game.Player.Coin);
            Assert.Equal(2, (int)game.Player.Heart);
            Assert.Equal(player_missions_status.WaitingClosingStage, mission.Status);
            Assert.Empty(game.PlayerMarbleActionTransactions);
            street.PlayerMissions.CompleteMission(mission);
            Assert.True(street.PlayerMissions.IsPlayerMissionsCompleteByMissionId(1));
        }

        [Fact]
        public void AFreeEggIsDrawnRaisedAndHatchesIntoItsLarva()
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            game.PetEvents = new PetEventSet(game, new[] { new PetEvent { Id = 1, StartDatetime = DateTime.Now.AddDays(-1),
                EndDatetime = DateTime.Now.AddDays(30), FreeEggMaxCount = 1, MaxEggMaxCount = 3, IsValid = true } });
            game.PetEggAppearances = new PetEggAppearanceSet(game, new[] { new PetEggAppearance { Id = 1, PetEventId = 1, PetId = 10, AppearanceWeight = 1 } });
            game.PetData = new PetDataSet(game, new[] {
                new PetData { Id = 10, PetState = pet_status.Egg }, new PetData { Id = 11, PetState = pet_status.Larva } });
            game.PetPersonalities = new PetPersonalitySet(game, new[] { new PetPersonality { Id = 1 } });
            game.PetEvolutions = new PetEvolutionSet(game, new[] { new PetEvolution { Id = 1, PetParameterPatternId = 1111, BeforePetId = 10, AfterPetId = 11 } });
            game.EnvironmentSettingsSet = new EnvironmentSettingsSet(game, new[] { new EnvironmentSettings { Id = 1, AssetBundleServerUrl = baseUrl + "/assets" } });
            var pets = new GameObject("PetManager").AddComponent<PetManager>();
            pets.Initialize();

            Assert.Equal(1, pets.GetRestFreeEggsNum());
            var egg = pets.DrawEggLot();
            Assert.Equal(0, pets.GetRestFreeEggsNum());
            Assert.Same(egg, pets.PlayerEggOrLarva);
            Assert.False(pets.IsEvolutionPossible());
            for (int parameter = 1; parameter <= 4; parameter++)
                pets.SetLevel(parameter, 1, 0);
            Assert.True(pets.IsEvolutionPossible());

            pets.StartEvolution();
            Assert.Equal(pet_status.EvolveForLarva, egg.Status);
            EngineLoop.Step();
            Assert.Equal(pet_status.EvolveWaitingForLarva, egg.Status);
            pets.ExecuteEvolutionLarva();

            Assert.Equal(pet_status.Larva, egg.Status);
            Assert.Equal(11, egg.LarvaId);
            Assert.Equal(11, pets.EggOrLarvaTableItem.Id);
        }

        [Fact]
        public void MarblesExchangeForCoinsFromTheBalanceAndAnUnpaidPurchaseGivesNone()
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

                // Buying marbles: the billing stand-in answers unpaid, and no marble is given.
                bool? bought = null;
                SE9Singleton<LSPurchaseManager>.Instance.Purchase(new RealMoneyItem { Id = 1, ProductId = "marble_100", Marble = 100, Price = 120 }, ok => bought = ok);
                EngineLoop.RunUntil(() => bought != null, 30);
                Assert.False(bought);
                Assert.Equal(20, (int)game.Player.Marble);
            }
            finally
            {
                JavaSide.HSPUnityPluginActivity.SetCoinBalanceForTest(0);
            }
        }

        static string ResetAndReload(Action reset)
        {
            string loaded = null;
            EngineLoop.SceneLoader = name => loaded = name;
            reset();
            EngineLoop.Step();
            return loaded;
        }

        [Fact]
        public void ResettingSaveDataWipesItOnTheNextStart()
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            Assert.True(PlayerRegistrationDataManager.Instance.IsPlayerRegistered());
            var manager = LSGameManager.Instance;

            Assert.Equal(LSGameManager.SCENE_NAME_LOADING_TO_RESET, ResetAndReload(() => manager.ResetGame(deleteSaveData: true)));
            Assert.Equal(LSGameState.ReLaunching, LSGameManager.GameState);
            // The main scene again: the new game manager's Awake deletes the save data.
            var go = new GameObject("LSGameManager");
            go.SetActive(false);
            go.AddComponent<LSGameManager>().config = new LSConfiguration { apiBaseUrl = baseUrl };
            go.SetActive(true);

            Assert.False(PlayerRegistrationDataManager.Instance.IsPlayerRegistered());
            Assert.Empty(Directory.GetFiles(SE9IOHelper.GetUserDataPath()));
        }

        [Fact]
        public void SettingsAreSavedAndAChangedLanguageIsKeptOnThePlayerAcrossTheRestart()
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            typeof(LSGameManager).GetProperty("GameState").SetValue(null, LSGameState.Playing);
            // The settings dialog's sound switches, saved on close.
            var settings = LSApplicationSettingsManager.Instance.Settings;
            settings.SoundBGM = false;
            LSApplicationSettingsManager.Instance.Save(settings);
            var confirm = new GameObject("LSResetConfirmOverlap").AddComponent<LSResetConfirmOverlap>();
            confirm.Language = new LSUserLanguage(LSUserLanguageCode.th);

            Assert.Equal(LSGameManager.SCENE_NAME_LOADING_TO_RESET, ResetAndReload(() =>
                typeof(LSResetConfirmOverlap).GetMethod("OkClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(confirm, null)));

            SaveDataConnectionProvider.Open(true);
            var again = new GameContext(SaveDataConnectionProvider.Get());
            again.Street.Load<Player>();
            Assert.Equal(LSUserLanguageCode.th, again.Player.Language.Code);
            // A new process reads the settings back from their file.
            typeof(LSApplicationSettingsManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Assert.False(LSApplicationSettingsManager.Instance.Settings.SoundBGM);
            Assert.True(LSApplicationSettingsManager.Instance.Settings.SoundEffect);
        }

        [Fact]
        public void ANoticesIncentiveIsGivenOnceFromItsButton()
        {
            var game = StartOnNewDevice();
            CreatePlayer(game);
            LoadAll(game);
            var notice = new Notice { Id = 3, Url = "http://127.0.0.1/notice/3" };
            game.Notices = new NoticeSet(game, new[] { notice });
            game.NoticeIncentives = new NoticeIncentiveSet(game, new[] { new NoticeIncentive { Id = 1, NoticeId = 3,
                IncentiveType = 4, IncentiveQuantity = 500, IncentiveButtonUrl = "http://127.0.0.1/notice/3/button" } });
            var go = new GameObject("LSNoticeDialog");
            go.SetActive(false);
            var dialog = go.AddComponent<LSNoticeDialog>();
            dialog.incentiveButton = new GameObject("incentiveButton");
            dialog.indicator = new GameObject("indicator");
            go.SetActive(true);
            dialog.SetInfo(notice);
            long coins = game.Player.Coin;

            UIEventListener.Get(dialog.incentiveButton).onClick(dialog.incentiveButton);
            UIEventListener.Get(dialog.incentiveButton).onClick(dialog.incentiveButton);

            Assert.Equal(coins + 500, game.Player.Coin);
            Assert.True(game.Street.PlayerNotices.Get(notice).ReceivedIncentive);
        }
    }
}
