/*
 * Swaps an AudioSource's clip for the current language's recording each time a language load
 * completes. Start subscribes to the manager's event, so the manager's Awake must already have set
 * Instance. Each load starts GetLocalizedAudio for LocalizedAudioKey, and the callback either
 * plays the returned clip or puts back the clip captured in Awake.
 */
using UnityEngine;

namespace Elrenex.Core.Localization.Runtime
{
    public class LocalizedAudio : MonoBehaviour
    {
        public string LocalizedAudioKey;

        private AudioSource _audioSource;
        private AudioClip _originalClip;

        private void Awake()
        {
            _audioSource = gameObject.GetComponent<AudioSource>();
            if (_audioSource == null)
            {
                return;
            }

            if (_audioSource.clip == null)
            {
                return;
            }

            // Kept as the fallback for languages without a recording; it stays null when the
            // AudioSource started without a clip.
            _originalClip = _audioSource.clip;
        }

        private void Start()
        {
            LocalizationManager.Instance.OnLocalizationLoaded += ApplyLocalizationAudio;
        }

        private void ApplyLocalizationAudio(System.Globalization.CultureInfo cultureInfo)
        {
            StartCoroutine(LocalizationManager.Instance.GetLocalizedAudio(LocalizedAudioKey ,OnAudioClipLoaded));
        }
        
        // Callback when audio clip is loaded
        private void OnAudioClipLoaded(AudioClip clip)
        {
            if (clip == null)
            {
                // The fallback clip is restored but not played.
                _audioSource.clip = _originalClip;
                Debug.LogError("Failed to load audio clip.");
                return;
            }
            
            // Assign the audio clip to the AudioSource and play it
            _audioSource.clip = clip;
            _audioSource.Play();
        }
        
        private void OnDestroy()
        {
            LocalizationManager.Instance.OnLocalizationLoaded -= ApplyLocalizationAudio;
        }
    }
}
