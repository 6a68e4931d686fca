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
    /// The start as a player plays it: the game server stand-in (a process) and, for each launch of the app, the start
    /// program (a process) on a fresh phone, its actions given on standard input and its frames run back to back
    /// (`--fast`, unless Fast is off). Play returns what the start printed; Db reads the phone's save, Calls the server's
    /// log of calls.
    /// </summary>
    public sealed class StartSession : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "tallaza-start-" + Guid.NewGuid().ToString("N"));
        readonly List<string> calls = new List<string>();
        readonly int port = FreePort();
        Process server;

        /// <summary>The phone's data folder below the session's folder (another name is another phone).</summary>
        public string Phone = "phone";

        /// <summary>Settings for the start beside the data folder and the server's port (and for the server stand-in, those set before it starts).</summary>
        public readonly Dictionary<string, string> Environment = new Dictionary<string, string>();

        /// <summary>Whether a launch runs its frames back to back (`--fast`) rather than in real time, following the clock.</summary>
        public bool Fast = true;

        public void Dispose()
        {
            StopServer();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>One launch of the app: the actions are typed in after it plays (see the start's Actions).</summary>
        public string Play(string actions, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "TallaZa.Start.dll"));
            if (Fast) info.ArgumentList.Add("--fast");
            foreach (var a in args) info.ArgumentList.Add(a);
            info.Environment["TALLAZA_DATA_DIR"] = PhoneData;
            info.Environment["TALLAZA_SERVER_PORT"] = port.ToString();
            info.Environment.Remove("TALLAZA_SERVER_URL");
            foreach (var setting in Environment) info.Environment[setting.Key] = setting.Value;
            using (var game = Process.Start(info))
            {
                var output = game.StandardOutput.ReadToEndAsync();
                game.StandardInput.Write(actions);
                game.StandardInput.Close();
                Assert.True(game.WaitForExit(900000), "the start did not end");
                return output.Result;
            }
        }

        /// <summary>The output cut at each `screen` action: [1] holds what the first one showed (and what followed it).</summary>
        public static string[] Screens(string output)
        {
            return output.Split(new[] { "> screen" }, StringSplitOptions.None);
        }

        /// <summary>The lines the `state` actions printed, in order.</summary>
        public static string[] States(string output)
        {
            return output.Split('\n').Where(l => l.StartsWith("state: ")).ToArray();
        }

        /// <summary>The start's last summary, "start: scene Loft, coins 0, buildings 3", as name → value.</summary>
        public static Dictionary<string, string> Summary(string output)
        {
            var line = output.Split('\n').Select(l => l.Trim()).LastOrDefault(l => l.StartsWith("start: scene "));
            Assert.True(line != null, "the start printed no summary");
            return line.Substring("start: ".Length).Split(',').Select(p => p.Trim().Split(' '))
                .ToDictionary(p => p[0], p => p[1]);
        }

        public string Db(string query)
        {
            var db = Directory.GetFiles(PhoneData, "global.db", SearchOption.AllDirectories)
                .Single(f => !f.Contains("StreamingAssets"));
            var connection = new SQLite4Unity3d.SQLiteConnection(db, SQLite4Unity3d.SQLiteOpenFlags.ReadWrite);
            try { return connection.ExecuteScalar<long>(query).ToString(); }
            finally { connection.Close(); }
        }

        /// <summary>The APIs the server stand-in was called with, in order.</summary>
        public List<string> Calls()
        {
            lock (calls) return calls.ToList();
        }

        public void ClearCalls()
        {
            lock (calls) calls.Clear();
        }

        /// <summary>The phone's data folder (TALLAZA_DATA_DIR).</summary>
        public string PhoneData { get { return Path.Combine(root, Phone); } }

        /// <summary>The server stand-in's data folder (TALLAZA_SERVER_DATA).</summary>
        public string ServerData { get { return Path.Combine(root, "server"); } }

        public void StartServer()
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
            info.Environment["TALLAZA_SERVER_PORT"] = port.ToString();
            info.Environment["TALLAZA_SERVER_DATA"] = ServerData;
            foreach (var setting in Environment) info.Environment[setting.Key] = setting.Value;
            server = Process.Start(info);
            // The server says when it listens: a connection made while its listener starts would end it (a fault of .NET's
            // HttpListener), so none is tried before.
            var listening = new System.Threading.ManualResetEventSlim();
            server.OutputDataReceived += (s, e) =>
            {
                var line = e.Data ?? "";
                if (line.StartsWith("game server stand-in listening")) listening.Set();
                // "HH:mm:ss <api> player=<id>"
                var words = line.Split(' ');
                if (words.Length == 3 && words[2].StartsWith("player=")) lock (calls) calls.Add(words[1]);
            };
            server.BeginOutputReadLine();
            if (!listening.Wait(30000)) throw new TimeoutException("the server stand-in did not start");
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
