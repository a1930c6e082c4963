// Stand-in for Photon Voice's Speaker: the component that plays a remote voice stream (a plain base here).
using UnityEngine;

namespace Photon.Voice.Unity
{
    public class Speaker : MonoBehaviour { }
}
