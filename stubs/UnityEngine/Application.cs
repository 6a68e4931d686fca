// Stand-in for the Unity engine: UnityEngine.Application as an Android player. Its folders live under the data folder
// (env TALLAZA_DATA_DIR, default ./data); LoadLevel goes through EngineLoop.SceneLoader.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback registered;

        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always "1.0" here, whereas Unity returns the version set in the project's player
        /// settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        /// <summary>
        /// Only Japanese, Chinese, Thai and Korean are told apart by the current culture and every
        /// other language reports English, whereas Unity reports the device's own language.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "ja": return SystemLanguage.Japanese;
                    case "zh": return SystemLanguage.Chinese;
                    case "th": return SystemLanguage.Thai;
                    case "ko": return SystemLanguage.Korean;
                    default: return SystemLanguage.English;
                }
            }
        }

        // ---- folders ----
        internal static string DataDir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("TALLAZA_DATA_DIR");
                return Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : dir);
            }
        }

        static string Folder(string name)
        {
            var path = Path.Combine(DataDir, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }

        // ---- levels ----
        public static int loadedLevel { get; private set; }
        public static bool isLoadingLevel { get { return EngineLoop.pendingLevel != null; } }

        public static void LoadLevel(string name) { EngineLoop.pendingLevel = name; }
        public static void LoadLevel(int index) { EngineLoop.pendingLevel = index.ToString(); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            return new AsyncOperation { done = () => EngineLoop.pendingLevel == null };
        }

        public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(index.ToString()); }

        internal static void LevelLoaded(string level)
        {
            int index;
            loadedLevel = int.TryParse(level, out index) ? index : -1;
            Time.levelLoadTime = Time.time;
        }

        internal static void ResetLevel()
        {
            loadedLevel = 0;
        }

        // ---- misc ----
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit() { EngineLoop.Quit(); }

        // No rendering: the screenshot file is not written.
        public static void CaptureScreenshot(string filename) { Debug.Log("Application.CaptureScreenshot: " + filename + " (no rendering)"); }
        public static void CaptureScreenshot(string filename, int superSize) { CaptureScreenshot(filename); }

        public static void RegisterLogCallback(LogCallback handler) { registered = handler; }

        // As in Unity, the (non-threaded) callback hears only what is logged on the main thread.
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == EngineLoop.mainThread)
            {
                var r = registered;
                if (r != null) r(condition, stackTrace, type);
            }
        }
    }
}
