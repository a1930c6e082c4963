using UnityEngine;

namespace Elrenex.Features.Client.SceneTransition
{
    /// <summary>
    /// A black overlay in front of a camera. Alpha 1 is fully black; fades move it over time and a
    /// blink goes black at once, then fades back in.
    /// </summary>
    public class AdvancedCameraFader : MonoBehaviour
    {
        [SerializeField] private float _defaultFadeDuration = 0.5f;
        [SerializeField] private float _blinkDuration = 0.3f;

        private float _from;
        private float _to;
        private float _duration;
        private float _elapsed;

        public float Alpha { get; private set; }

        public bool IsFading => _elapsed < _duration;

        public void StartBlink()
        {
            Alpha = 1f;
            FadeTo(0f, _blinkDuration);
        }

        public void FadeToBlack(float duration)
        {
            FadeTo(1f, duration < 0f ? _defaultFadeDuration : duration);
        }

        /// <summary>A negative duration takes the fader's default.</summary>
        public void FadeFromBlack(float duration)
        {
            FadeTo(0f, duration < 0f ? _defaultFadeDuration : duration);
        }

        public void ClearImmediately()
        {
            FadeTo(0f, 0f);
        }

        private void FadeTo(float target, float duration)
        {
            _from = Alpha;
            _to = target;
            _duration = duration;
            _elapsed = 0f;
            if (duration <= 0f)
                Alpha = target;
        }

        private void Update()
        {
            if (!IsFading)
                return;
            _elapsed += Time.deltaTime;
            Alpha = Mathf.Lerp(_from, _to, Mathf.Clamp01(_elapsed / _duration));
        }
    }
}
