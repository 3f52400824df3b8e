// Stand-in for UnityEngine's Debug (engine not available here): Log only with GAME_VERBOSE set, errors always to stderr.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly bool verbose = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_VERBOSE"));
        static string Text(object m) => m?.ToString() ?? "Null";

        public static bool isDebugBuild => false;
        public static void Log(object message) { if (verbose) Console.Error.WriteLine(Text(message)); }
        public static void LogWarning(object message) { if (verbose) Console.Error.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        /// <summary>
        /// Both draw methods have empty bodies and draw nothing, whereas Unity draws the line in
        /// the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
    }
}
