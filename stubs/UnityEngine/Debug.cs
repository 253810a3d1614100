// Stand-in for UnityEngine.Debug (Unity engine): logging to stderr, passed on to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes each message as a line on standard error and passes it to Application's log handlers;
    /// isDebugBuild is fixed at false, whereas Unity gives true in the editor and development
    /// builds.
    /// </summary>
    public static class Debug
    {
        /// <summary>This stand-in plays a release build.</summary>
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write(LogType.Warning, string.Format(format, args), null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args), null);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine("[" + type + "] " + text);
            Application.Raise(text, stackTrace ?? StackTraceUtility.ExtractStackTrace(), type);
        }
    }
}
