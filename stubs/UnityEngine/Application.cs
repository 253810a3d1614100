// Stand-in for UnityEngine.Application (Unity engine): data folder, log event, URLs and quitting.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static bool s_raising;

        /// <summary>Raised by every Debug.Log*; a message logged by a handler is not raised again.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>The folder set by the host or a test (Engine.DataPath).</summary>
        public static string persistentDataPath
        {
            get { return Engine.DataPath ?? string.Empty; }
        }

        /// <summary>Kept only; frames are driven by the host.</summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Prints the address to stdout ("OpenURL: address").</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>At the end of the frame: OnApplicationQuit to every script, then the loop ends (Engine.QuitRequested).</summary>
        public static void Quit()
        {
            Engine.quitPending = true;
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null || s_raising)
            {
                return;
            }
            s_raising = true;
            try
            {
                handlers(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[Exception] " + e);
            }
            finally
            {
                s_raising = false;
            }
        }

        internal static void ClearHandlers()
        {
            logMessageReceived = null;
            targetFrameRate = -1;
        }
    }
}
