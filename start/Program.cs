using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The start: `TallaZa.Start [--fast] [--frames N | --seconds S]`. Without an argument it runs until the game state
    /// is Playing (at most 10 minutes of game time), then takes the player's actions from standard input, one a line
    /// (see Actions), while the game runs between them; when the input ends or on `quit` the app is paused and quit, as
    /// on the phone. `--fast` runs the frames back to back instead of following the clock. The data folder is
    /// TALLAZA_DATA_DIR, the server TALLAZA_SERVER_URL or http://127.0.0.1:TALLAZA_SERVER_PORT; TALLAZA_RANDOM_SEED, where set, seeds
    /// the engine's random draws (UnityEngine.Random). The game's log goes to stdout.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = -1;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--fast") GamePlayer.RealTime = false;
                if (i + 1 == args.Length) continue;
                if (args[i] == "--frames") frames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                if (args[i] == "--seconds") frames = (int)Math.Ceiling(double.Parse(args[i + 1], CultureInfo.InvariantCulture) / EngineLoop.FrameTime);
            }
            int seed;
            if (int.TryParse(Environment.GetEnvironmentVariable("TALLAZA_RANDOM_SEED"), out seed)) UnityEngine.Random.seed = seed;
            Console.WriteLine("start: server " + MainScene.ServerUrl + ", data folder " + System.IO.Path.GetDirectoryName(Application.persistentDataPath));

            GamePlayer.Launch();
            bool playing;
            if (frames >= 0)
            {
                GamePlayer.RunUntil(() => EngineLoop.HasQuit, frames);
                playing = GamePlayer.GameState == "Playing";
            }
            else
            {
                playing = GamePlayer.RunUntil(() => GamePlayer.GameState == "Playing" || EngineLoop.HasQuit, (int)(600 / EngineLoop.FrameTime));
                if (playing) Play();
            }

            Console.WriteLine("start: game state " + (GamePlayer.GameState ?? "(no game manager)") + " after " + Time.frameCount + " frames");
            if (playing) Console.WriteLine("start: " + GamePlayer.Summary);
            // The player's process ends with the game's threads (the asset bundle import worker's among them).
            Environment.Exit(playing ? 0 : 1);
            return 0;
        }

        /// <summary>The player's actions, read as they come while the frames run; then the app leaves the screen and quits.</summary>
        static void Play()
        {
            var actions = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) actions.Add(line);
                actions.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            while (!EngineLoop.HasQuit && !actions.IsCompleted)
            {
                string action;
                if (!actions.TryTake(out action)) GamePlayer.Frame();
                else if (!Actions.Do(action)) break;
            }
            if (EngineLoop.HasQuit) return;
            EngineLoop.Pause(true);
            GamePlayer.RunUntil(() => false, (int)(1f / EngineLoop.FrameTime));
            Application.Quit();
        }
    }
}
