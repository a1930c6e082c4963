using System;
using UnityEngine;

namespace Elrenex.Core.Settings.Sound
{
    /// <summary>
    /// Volumes from 0 to 1 and the microphone gain handed to Photon Voice's MicAmplifier.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "GlobalSoundSettings", menuName = "TORREBEX_GLOBAL_SETTINGS/Sound")]
    public class SoundSettings : BaseSettings<SoundSettings>
    {
        [Range(0f, 1f)] [SerializeField] private float _masterVolume = 1f;
        [Range(0f, 1f)] [SerializeField] private float _musicVolume = 1f;
        [Range(0f, 1f)] [SerializeField] private float _effectsVolume = 1f;
        [Range(0f, 1f)] [SerializeField] private float _voiceVolume = 1f;
        [Range(0f, 5f)] [SerializeField] private float _micGain = 1f;

        public float MasterVolume
        {
            get => _masterVolume;
            set { _masterVolume = Mathf.Clamp01(value); ApplySettings(this); }
        }

        public float MusicVolume
        {
            get => _musicVolume;
            set { _musicVolume = Mathf.Clamp01(value); ApplySettings(this); }
        }

        public float EffectsVolume
        {
            get => _effectsVolume;
            set { _effectsVolume = Mathf.Clamp01(value); ApplySettings(this); }
        }

        public float VoiceVolume
        {
            get => _voiceVolume;
            set { _voiceVolume = Mathf.Clamp01(value); ApplySettings(this); }
        }

        public float MicGain
        {
            get => _micGain;
            set { _micGain = Mathf.Clamp(value, 0f, 5f); ApplySettings(this); }
        }

        /// <summary>
        /// Sets the amplifier's factor to the stored mic gain; a missing amplifier is left alone.
        /// </summary>
        public void MicAmplifier(Photon.Voice.Unity.UtilityScripts.MicAmplifier micAmplifier)
        {
            if (micAmplifier == null) return;
            micAmplifier.AmplificationFactor = _micGain;
        }

        /// <summary>
        /// Restores the defaults without raising a change event.
        /// </summary>
        public void Reset()
        {
            _masterVolume = 1f;
            _musicVolume = 1f;
            _effectsVolume = 1f;
            _voiceVolume = 1f;
            _micGain = 1f;
        }
    }
}
