// Stand-in for Photon Voice's MicAmplifier: a component on the runner holding the microphone gain.
using UnityEngine;

namespace Photon.Voice.Unity.UtilityScripts
{
    public class MicAmplifier : MonoBehaviour
    {
        /// <summary>
        /// Multiplier applied to each microphone sample.
        /// </summary>
        public float AmplificationFactor { get; set; } = 1f;
    }
}
