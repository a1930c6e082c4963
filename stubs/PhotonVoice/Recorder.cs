// Stand-in for Photon Voice's Recorder and Speaker: the microphone sender's on/off switch and the voice player's base.
using UnityEngine;

namespace Photon.Voice.Unity
{
    /// <summary>Sends the microphone while RecordingEnabled is set.</summary>
    public class Recorder : MonoBehaviour
    {
        public bool RecordingEnabled { get; set; }
    }

    /// <summary>Plays a remote voice.</summary>
    public class Speaker : MonoBehaviour { }
}
