using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using TallaZa.Start;
using UnityEngine;
using Xunit;

namespace TallaZa.Tests
{
    [CollectionDefinition("Boot", DisableParallelization = true)]
    public class BootCollection { }

    /// <summary>
    /// The start as the player sees it: the main scene is loaded on a fresh phone, the start button is tapped, and the
    /// game runs its starting sequence against the game server stand-in (run as its own process) until it plays in the
    /// Loft; a second start finds the registered player; with the server gone the sequence goes to its error dialog.
    /// </summary>
    [Collection("Boot")]
    public sealed class BootTests : IDisposable
    {
        const int MaxFrames = 30 * 120;
        readonly string root = Path.Combine(Path.GetTempPath(), "tallaza-boot-" + Guid.NewGuid().ToString("N"));
        readonly List<string> calls = new List<string>();
        Process server;
        int port;

        public BootTests()
        {
            Environment.SetEnvironmentVariable("TALLAZA_DATA_DIR", Path.Combine(root, "phone"));
            Environment.SetEnvironmentVariable("TALLAZA_SERVER_URL", null);
            port = FreePort();
            Environment.SetEnvironmentVariable("TALLAZA_SERVER_PORT", port.ToString());
        }

        public void Dispose()
        {
            StopServer();
            EngineLoop.Reset();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        [Fact]
        public void FirstStartRegistersThePlayerAndPlaysInTheLoft()
        {
            StartServer();
            Assert.True(Boot(), "the game state did not become Playing (it is " + GamePlayer.GameState + ")");

            foreach (var api in new[] { "create_player", "auth", "sync", "save_player_data" })
                Assert.Contains(api, Calls());
            Assert.Equal("Loft", Static("LSGameManager", "CurrentScene").ToString());
            Assert.Equal(DbCount("player_buildings"), Count(Street().PlayerBuildings));
            Assert.Equal(1, DbCount("players"));
        }

        [Fact]
        public void SecondStartFindsTheRegisteredPlayer()
        {
            StartServer();
            Assert.True(Boot(), "first start: " + GamePlayer.GameState);
            int coins = (int)Player().Coin;
            int buildings = Count(Street().PlayerBuildings);
            EngineLoop.Reset();
            lock (calls) calls.Clear();

            Assert.True(Boot(), "second start: " + GamePlayer.GameState);
            Assert.DoesNotContain("create_player", Calls());
            Assert.Contains("auth", Calls());
            Assert.Equal(coins, (int)Player().Coin);
            Assert.Equal(buildings, Count(Street().PlayerBuildings));
        }

        [Fact]
        public void WithoutTheServerTheStartShowsItsErrorDialog()
        {
            var controller = SceneBuilder.FindType("GameStartingSequenceController");
            Assert.True(controller != null, "GameStartingSequenceController is not in the game's build");
            GamePlayer.Launch();
            Func<object> lastError = () =>
            {
                var instance = controller.GetProperty("Instance").GetValue(null);
                return instance == null ? null : controller.GetProperty("LastError").GetValue(instance);
            };
            Assert.True(GamePlayer.RunUntil(() => lastError() != null, MaxFrames), "no launching error was handled");
            Assert.Equal("Launching", GamePlayer.GameState);
            // A new player's first call to the server is create_player, right after the tap on the start button.
            Assert.Equal("CreatePlayer", ((dynamic)lastError()).TaskToken.ToString());
        }

        bool Boot()
        {
            Assert.True(SceneBuilder.FindType("LSGameManager") != null, "LSGameManager is not in the game's build");
            GamePlayer.Launch();
            return GamePlayer.RunUntil(() => GamePlayer.GameState == "Playing", MaxFrames);
        }

        static object Static(string type, string property)
        {
            var t = SceneBuilder.FindType(type);
            Assert.True(t != null, type + " is not in the game's build");
            return t.GetProperty(property, BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }

        static dynamic Street() { return ((dynamic)Static("LSGameManager", "GameContext")).Street; }
        static dynamic Player() { return ((dynamic)Static("LSGameManager", "GameContext")).Player; }
        static int Count(dynamic set) { return Enumerable.Count((IEnumerable<object>)set); }

        int DbCount(string table)
        {
            var db = Directory.GetFiles(Path.Combine(root, "phone"), "global.db", SearchOption.AllDirectories)
                .Single(f => !f.Contains("StreamingAssets"));
            var connection = new SQLite4Unity3d.SQLiteConnection(db, SQLite4Unity3d.SQLiteOpenFlags.ReadOnly);
            try { return connection.ExecuteScalar<int>("select count(*) from " + table); }
            finally { connection.Close(); }
        }

        List<string> Calls()
        {
            lock (calls) return calls.ToList();
        }

        void StartServer()
        {
            var dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\"") { RedirectStandardOutput = true, UseShellExecute = false };
            info.Environment["TALLAZA_SERVER_PORT"] = port.ToString();
            info.Environment["TALLAZA_SERVER_DATA"] = Path.Combine(root, "server");
            server = Process.Start(info);
            server.OutputDataReceived += (s, e) =>
            {
                // "HH:mm:ss <api> player=<id>"
                var words = (e.Data ?? "").Split(' ');
                if (words.Length == 3 && words[2].StartsWith("player=")) lock (calls) calls.Add(words[1]);
            };
            server.BeginOutputReadLine();
            var until = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < until)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
            throw new TimeoutException("the server stand-in did not start");
        }

        void StopServer()
        {
            if (server == null || server.HasExited) return;
            server.Kill();
            server.WaitForExit();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }
    }
}
