using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace TallaZa.Tests
{
    /// <summary>
    /// The start as a player's launches of the app: each start is its own process (the start program, which loads the
    /// main scene, taps the start button and skips the opening), against the game server stand-in, also a process, on a
    /// fresh phone. The first start registers the player and plays in the Loft; a second start finds the registered
    /// player; with the server gone the starting sequence goes to its error dialog.
    /// </summary>
    [Collection("Boot")]
    public sealed class BootTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "tallaza-boot-" + Guid.NewGuid().ToString("N"));
        readonly List<string> calls = new List<string>();
        readonly int port = FreePort();
        Process server;

        public void Dispose()
        {
            StopServer();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        [Fact]
        public void FirstStartRegistersThePlayerAndPlaysInTheLoft()
        {
            StartServer();
            var output = Start();

            Assert.Contains("start: game state Playing", output);
            foreach (var api in new[] { "create_player", "auth", "sync", "save_player_data" })
                Assert.Contains(api, Calls());
            var shown = Summary(output);
            Assert.Equal("Loft", shown["scene"]);
            Assert.Equal(Db("select sum(free_coin + pay_coin) from players"), shown["coins"]);
            Assert.Equal(Db("select count(*) from player_buildings"), shown["buildings"]);
        }

        [Fact]
        public void SecondStartFindsTheRegisteredPlayer()
        {
            StartServer();
            var first = Summary(Start());
            lock (calls) calls.Clear();

            var output = Start();
            Assert.Contains("start: game state Playing", output);
            Assert.DoesNotContain("create_player", Calls());
            Assert.Contains("auth", Calls());
            Assert.Equal(first, Summary(output));
        }

        [Fact]
        public void WithoutTheServerTheStartShowsItsErrorDialog()
        {
            var output = Start("--seconds", "10");
            Assert.Contains("error occured while launching at CreatePlayer", output);
            Assert.Contains("start: game state Launching", output);
        }

        string Start(params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "TallaZa.Start.dll"));
            foreach (var a in args) info.ArgumentList.Add(a);
            info.Environment["TALLAZA_DATA_DIR"] = Path.Combine(root, "phone");
            info.Environment["TALLAZA_SERVER_PORT"] = port.ToString();
            info.Environment.Remove("TALLAZA_SERVER_URL");
            using (var game = Process.Start(info))
            {
                var output = game.StandardOutput.ReadToEndAsync();
                Assert.True(game.WaitForExit(60000), "the start did not end");
                return output.Result;
            }
        }

        // "start: scene Loft, coins 0, buildings 3"
        static Dictionary<string, string> Summary(string output)
        {
            var line = output.Split('\n').Select(l => l.Trim()).LastOrDefault(l => l.StartsWith("start: scene "));
            Assert.True(line != null, "the start printed no summary");
            return line.Substring("start: ".Length).Split(',').Select(p => p.Trim().Split(' '))
                .ToDictionary(p => p[0], p => p[1]);
        }

        string Db(string query)
        {
            var db = Directory.GetFiles(Path.Combine(root, "phone"), "global.db", SearchOption.AllDirectories)
                .Single(f => !f.Contains("StreamingAssets"));
            var connection = new SQLite4Unity3d.SQLiteConnection(db, SQLite4Unity3d.SQLiteOpenFlags.ReadWrite);
            try { return connection.ExecuteScalar<long>(query).ToString(); }
            finally { connection.Close(); }
        }

        List<string> Calls()
        {
            lock (calls) return calls.ToList();
        }

        void StartServer()
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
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
