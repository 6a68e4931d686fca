// Stand-in for the Unity engine: UnityEngine.Debug, logging to standard output ("[Warning]"/"[Error]" prefixes) and to the
// callback registered with Application.RegisterLogCallback.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object gate = new object();
        [ThreadStatic] static bool inCallback;

        public static void Log(object message) { Write(LogType.Log, Text(message), null); }
        /// <summary>
        /// The context object is ignored, and Console output and the log callback are the same
        /// without it; in Unity it only links the message to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            if (exception == null) return;
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "", exception.ToString());
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

        // The caller's stack, without the logging frames (as Unity gives it to the log callback).
        static string CallerTrace()
        {
            var text = new System.Text.StringBuilder();
            foreach (var frame in new System.Diagnostics.StackTrace(1, true).GetFrames())
            {
                var m = frame.GetMethod();
                if (m == null || m.DeclaringType == typeof(Debug)) continue;
                text.Append("   at ").Append(m.DeclaringType != null ? m.DeclaringType.FullName + "." : "").Append(m.Name);
                if (frame.GetFileName() != null) text.Append(" in ").Append(frame.GetFileName()).Append(":line ").Append(frame.GetFileLineNumber());
                text.AppendLine();
            }
            return text.ToString();
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        static void Write(LogType type, string message, string stack, string printed = null)
        {
            string prefix = type == LogType.Warning ? "[Warning] " : type == LogType.Log ? "" : "[Error] ";
            lock (gate) Console.Out.WriteLine(prefix + (printed ?? message));
            if (inCallback) return;
            inCallback = true;
            // Only errors and asserts get a caller stack here, while logs and warnings pass an
            // empty one to the callback; Unity by default passes a script stack trace for those
            // too.
            if (stack == null) stack = type == LogType.Error || type == LogType.Assert ? CallerTrace() : "";
            try { Application.RaiseLog(message, stack, type); }
            catch (Exception e) { lock (gate) Console.Out.WriteLine("[Error] log callback failed: " + e); }
            finally { inCallback = false; }
        }
    }
}
