// Stand-in for UnityEngine.Debug (Unity engine): messages go to the console and to EngineLoop.Logs.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get; set; } = true;

        static void Write(string text)
        {
            EngineLoop.Logs.Add(text);
            Console.WriteLine(text);
        }

        public static void Log(object message, Object context = null) { Write(message + ""); }
        public static void LogWarning(object message, Object context = null) { Write("Warning: " + message); }
        public static void LogError(object message, Object context = null) { Write("Error: " + message); }
        public static void LogException(Exception exception, Object context = null) { Write("Exception: " + exception); }
    }
}
