using System;
using System.Reflection;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The Unity player's part: loads the main scene, runs frames, and does what the person holding the phone does at
    /// the title screen (taps the start button when it shows). It reads the game's state the way a watcher would,
    /// through LSGameManager.GameState.
    /// </summary>
    public static class GamePlayer
    {
        static int framesButtonShown;
        static float frameStart;

        /// <summary>Frames follow the clock (FrameTime each), as on the phone; false runs them back to back.</summary>
        public static bool RealTime = true;

        /// <summary>Starts the app: the scene loader is set and the main scene (build index 1) is loaded by the first frame.</summary>
        public static void Launch()
        {
            EngineLoop.SceneLoader = MainScene.Load;
            framesButtonShown = 0;
            Application.LoadLevel(MainScene.MainLevelIndex);
            EngineLoop.Step();
        }

        /// <summary>One frame, then the player's look at the screen: a start button that has just appeared gets tapped.</summary>
        public static void Frame()
        {
            if (RealTime)
            {
                float wait = frameStart + EngineLoop.FrameTime - Time.realtimeSinceStartup;
                if (wait > 0) System.Threading.Thread.Sleep((int)(wait * 1000));
                frameStart = Time.realtimeSinceStartup;
            }
            EngineLoop.Step();
            // The button is tapped on the frame after it appears, and once for each time it appears.
            var button = GameObject.Find("TitleSplash/Panel/GameStartButton");
            framesButtonShown = button != null && button.activeInHierarchy ? framesButtonShown + 1 : 0;
            if (framesButtonShown == 2)
            {
                Debug.Log("Player: tap the start button");
                button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>Runs frames until `done` holds or `maxFrames` have run; true if it held.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Frame();
            }
            return done();
        }

        /// <summary>LSGameManager.GameState by name ("Launching", "Playing", ...), or null before the game manager exists.</summary>
        public static string GameState
        {
            get
            {
                var type = SceneBuilder.FindType("LSGameManager");
                var p = type == null ? null : type.GetProperty("GameState", BindingFlags.Public | BindingFlags.Static);
                return p == null ? null : p.GetValue(null).ToString();
            }
        }
    }
}
