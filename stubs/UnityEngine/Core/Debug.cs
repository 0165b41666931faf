// Stand-in for UnityEngine.Debug: logging to the console (stdout); Debug.unityLogger.logEnabled switches it off.
using System;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        sealed class ConsoleLogger : ILogger { public bool logEnabled { get; set; } }
        static readonly ConsoleLogger s_Logger = new ConsoleLogger { logEnabled = true };
        static readonly object s_Lock = new object();

        public static ILogger unityLogger { get { return s_Logger; } }

        public static void Log(object message) { Write("Log", message); }
        /// <summary>
        /// The context argument is ignored here, while Unity uses it to link the Console entry to
        /// that object.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception", exception); }

        static void Write(string kind, object message)
        {
            if (!s_Logger.logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock) Console.WriteLine(kind == "Log" ? text : kind + ": " + text);
            UnityHost.WriteLog(kind, text);
        }
    }
}
