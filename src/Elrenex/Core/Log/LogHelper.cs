using UnityEngine;

namespace Elrenex.Core.Log
{
    /// <summary>
    /// The client's log calls: each goes to the Unity log at its level.
    /// </summary>
    public static class LogHelper
    {
        public static void Log(object message)
        {
            Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            Debug.LogWarning(message);
        }

        public static void LogError(object message)
        {
            Debug.LogError(message);
        }
    }
}
