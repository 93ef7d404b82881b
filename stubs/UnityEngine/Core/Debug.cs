// Stand-in for UnityEngine.Debug and LogType (Unity engine): prints to the console; the log is kept in
// Debug.Lines so that the host and the tests can read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static readonly List<string> Lines = new List<string>();
        public static bool Echo { get; set; } = true;
        /// <summary>
        /// isDebugBuild is fixed at true here; in Unity it follows the build.
        /// </summary>
        public static bool isDebugBuild => true;

        static void Write(LogType type, object message)
        {
            string line = (type == LogType.Log ? "" : type + ": ") + (message ?? "Null");
            lock (Lines) Lines.Add(line);
            if (Echo) Console.WriteLine(line);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// Unlike Unity, which pauses the editor, Break here only logs a line.
        /// </summary>
        public static void Break() => Write(LogType.Log, "Debug.Break");
        /// <summary>
        /// The DrawLine overloads draw nothing in this stub; Unity draws the line into the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
