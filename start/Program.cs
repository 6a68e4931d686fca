using System;
using System.Globalization;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The start: `TallaZa.Start [--frames N | --seconds S]`. Without an argument it runs until the game state is Playing
    /// (at most 10 minutes of game time). The data folder is TALLAZA_DATA_DIR, the server TALLAZA_SERVER_URL or
    /// http://127.0.0.1:TALLAZA_SERVER_PORT. The game's log goes to stdout.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = -1;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--frames") frames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                if (args[i] == "--seconds") frames = (int)Math.Ceiling(double.Parse(args[i + 1], CultureInfo.InvariantCulture) / EngineLoop.FrameTime);
            }
            Console.WriteLine("start: server " + MainScene.ServerUrl + ", data folder " + System.IO.Path.GetDirectoryName(Application.persistentDataPath));

            GamePlayer.Launch();
            bool playing;
            if (frames >= 0)
            {
                GamePlayer.RunUntil(() => EngineLoop.HasQuit, frames);
                playing = GamePlayer.GameState == "Playing";
            }
            else
                playing = GamePlayer.RunUntil(() => GamePlayer.GameState == "Playing" || EngineLoop.HasQuit, (int)(600 / EngineLoop.FrameTime));

            Console.WriteLine("start: game state " + (GamePlayer.GameState ?? "(no game manager)") + " after " + Time.frameCount + " frames");
            if (playing) Console.WriteLine("start: " + GamePlayer.Summary);
            // The player's process ends here with the game's threads in it (the bundle import worker never returns).
            Environment.Exit(playing ? 0 : 1);
            return playing ? 0 : 1;
        }
    }
}
