// Stand-in for UnityEngine.Debug: writes log lines to the console.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Fixed at false, whereas Unity reports true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n"
            + string.Join("\n", (exception.StackTrace ?? "").Split('\n').Where(line => !line.Contains(" System.Reflection."))));
    }
}
