// Stand-in for the Java side of the crash reporter (com.gmo_as.agcrashreporter.AGCrashReporter): after Init it keeps the
// report of the last crash of the app's Java side in <data folder>/agcrashreporter/last_report until the game removes it.
// No Java code runs here, so nothing crashes on that side and no report is written unless one is left in that file.
using System.IO;
using UnityEngine;

namespace JavaSide
{
    [JavaClass("com.gmo_as.agcrashreporter.AGCrashReporter")]
    public static class AGCrashReporter
    {
        static string ReportFile
        {
            get { return Path.Combine(Path.GetDirectoryName(Application.persistentDataPath), "agcrashreporter", "last_report"); }
        }

        public static void Init()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ReportFile));
        }

        public static bool HasReport() { return File.Exists(ReportFile); }

        public static string GetLastReport() { return HasReport() ? File.ReadAllText(ReportFile) : null; }

        public static void RemoveLastReport()
        {
            if (HasReport()) File.Delete(ReportFile);
        }
    }
}
