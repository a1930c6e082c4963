// Stand-in for Unity's Debug: logs to the console, UnityHost.Logs and Application.logMessageReceived.
using System;
using UnityStandIn;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// <summary>Messages go to UnityHost.Logs, the console (UnityHost.EchoLogs) and Application.logMessageReceived.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the message to that object in
        /// the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) =>
            Write(LogType.Exception, $"{exception.GetType().FullName}: {exception.Message}", exception.StackTrace);

        private static void Write(LogType type, object message, string stackTrace = "")
        {
            var text = message?.ToString() ?? "Null";
            UnityHost.AddLog(type, text);
            if (UnityHost.EchoLogs)
            {
                var line = type == LogType.Log ? text : $"[{type}] {text}";
                if (type == LogType.Log || type == LogType.Warning) Console.WriteLine(line);
                else Console.Error.WriteLine(stackTrace == "" ? line : line + Environment.NewLine + stackTrace);
            }
            try { Application.RaiseLog(text, stackTrace ?? "", type); }
            catch (Exception) { }
        }
    }
}
