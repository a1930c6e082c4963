using UnityEngine;

namespace Elrenex.Features.Client.Runner
{
    /// <summary>
    /// The player's rig: its loading camera and main camera, for code that switches between them.
    /// </summary>
    public class HardwareComponentReferences : MonoBehaviour
    {
        public static HardwareComponentReferences Instance { get; private set; }

        public Camera LoadingCamera;
        public Camera MainCameraTransform;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }
    }
}
