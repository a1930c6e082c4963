// Stand-in for XRI's XRRayInteractor: what the ray is over is set by a run (the raycasts' part).
using UnityEngine;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRRayInteractor : MonoBehaviour
    {
        /// <summary>The 3D hit under the ray, if any, and whether the ray is over UI.</summary>
        public RaycastHit? current3DHit { get; set; }
        public bool overUI { get; set; }

        public bool IsOverUIGameObject() => overUI;

        public bool TryGetCurrent3DRaycastHit(out RaycastHit raycastHit)
        {
            raycastHit = current3DHit ?? default;
            return current3DHit.HasValue;
        }
    }
}
