using UnityEngine;

namespace Elrenex.Core.GameState
{
    /// <summary>
    /// One log line per step of a scene transition, so the flow can be followed in the log.
    /// </summary>
    public static class SceneTransitionFlowLogger
    {
        public static void Log(string area, string step, string details, Object context = null)
        {
            Debug.Log($"[SceneTransitionFlow] {area}/{step} {details}", context);
        }
    }
}
