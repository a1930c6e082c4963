/*
 * A Photon Voice Speaker, registered for injection in the client root scope, that on Start
 * replaces its serialized AudioSource with the one on its own GameObject.
 */
using Elrenex.Core.Ioc;
using Photon.Voice;
using Photon.Voice.Unity;
using UnityEngine;
using UnityEngine.Audio;

namespace Elrenex.Features.Client.XR
{
    
    [Injectable(Scope.CLIENT_ROOT)]
    public class AdvancedFusionSpeakerWithMixer : Speaker
    {
        [SerializeField] private AudioSource _audioSource;

        private void Start()
        {
            _audioSource = GetComponent<AudioSource>();
        }
    }
}
