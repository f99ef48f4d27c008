// Stand-in for the Unity engine: the console log, one line per message on standard output.
using System;

namespace UnityEngine
{
    public static partial class Debug
    {
        // A release player: development-only tools stay off.
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void Log(object message, Object context)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception);
        }

        static void Write(string level, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            // Line breaks become " | " so each message stays on one line, whereas Unity keeps the
            // breaks in the message.
            text = text.Replace("\r\n", " | ").Replace("\n", " | ").Replace("\r", " | ");
            Console.Out.WriteLine("[" + level + "] " + text);
        }
    }
}
