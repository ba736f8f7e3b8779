// Stand-in for UnityEngine.Debug: every line goes to the player's log as it comes.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Engine.log.WriteLine(message); }

        public static void LogWarning(object message) { Engine.log.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Engine.log.WriteLine("Error: " + message); }

        public static void LogException(Exception exception) { Engine.log.WriteLine("Exception: " + exception); }
    }
}
