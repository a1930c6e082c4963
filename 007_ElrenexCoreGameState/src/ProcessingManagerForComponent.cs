using System;
using UnityEngine;

namespace Elrenex.Core.GameState
{
    /// <summary>
    /// Tells when a world has finished loading and when all its components are set up.
    /// </summary>
    public class ProcessingManagerForComponent : MonoBehaviour
    {
        public static event Action OnLoadedAll;
        public static event Action OnAllComponentSetupDone;
    }
}
