/*
 * Plays a group's particle systems in staggered slots over one transition, deciding on the main
 * thread each tick which slot is live. SetParameters caches the group's systems along with a flag
 * list of the same length. TriggerTransition vets the settings and calls StartWaveEffect to work
 * out the slot length. The strategy from ApplyEffect passes every Execute delta to
 * UpdateVFXPlayback, which advances the timer and calls Play or Stop only where a system's flag
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class VFXSimultaneousEffect : AbstractLightEffect
    {
        // Các component dùng chung, không cần lưu trong struct
        private List<ParticleSystem> _vfxs;
        /// <summary>
        /// True while a run is in progress; when false, each tick calls StopAllVFXs.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Seconds into the current run, zeroed by every stop.
        /// </summary>
        private float _timer;

        // Các biến tính toán đồng thời
        private List<bool> _vfxStates;
        /// <summary>
        /// Slot length in seconds, derived in StartWaveEffect.
        /// </summary>
        private float _playDuration;
        /// <summary>
        /// Slot i starts at i * _delay; the single-system branch of StartWaveEffect replaces this
        /// value.
        /// </summary>
        private float _delay;

        /// <summary>
        /// A settings object of another type makes this null, and TriggerTransition then only
        /// stops.
        /// </summary>
        private VFXSimultaneousEffectSettings _settings => _effectSettings as VFXSimultaneousEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new VFXSimultaneousStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            // Refreshes the cached systems, _delay and the flag list whenever parameters change.
            ApplyEffectToLights();
        }

        public override void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null)
            {
                StopAllVFXs();
                return;
            }

            if (!_settings.isEnabled)
            {
                StopAllVFXs();
                return;
            }

            // Nếu duration = 0, dừng hiệu ứng
            if (duration == 0f)
            {
                StopAllVFXs();
                return;
            }

            // Cập nhật duration nếu > 0
            if (duration > 0f)
            {
                // Overwrites transitionTime on the settings object, so the change outlives this
                // call.
                _settings.transitionTime = duration;
            }

            StartWaveEffect();
        }

        public override void ApplyEffectToLights(float t = 0f)
        {
            if (_lightGroup is not VFXsGroup vfxGroup) return;
            var vfxs = vfxGroup.GetVFXs();
            if (vfxs == null || vfxs.Count == 0) return;

            _vfxs = vfxs;
            _delay = _settings.playTime; // _delay được đặt bằng playTime
            // Replaces any previous list with a fresh all-false one sized to the current systems.
            _vfxStates = new List<bool>(new bool[vfxs.Count]);
        }
        
        private void StartWaveEffect()
        {
            if (!_settings.isEnabled)
            {
                StopAllVFXs();
                return;
            }
            
            if (_vfxs == null || _vfxs.Count == 0)
            {
                StopAllVFXs();
                return;
            }

            // Triggering mid-run cancels the run; a following trigger starts a new one.
            if (_isActive)
            {
                StopAllVFXs();
                return;
            }
            
            StopAllVFXs();

            int vfxCount = _vfxs.Count;
            float transitionTime = _settings.transitionTime;
            float maxDelay = 0.05f;

            // With one system the slot covers the whole transition.
            if (vfxCount == 1)
            {
                // Start times are i * _delay and i is 0 here, so this does not change the current
                // run, but it stays in _delay until ApplyEffectToLights runs again.
                _delay = Mathf.Min(maxDelay, transitionTime);
                _playDuration = transitionTime;
            }
            else
            {
                // Example: transitionTime 3 with six systems gives baseDelay 0.5, a provisional
                // 0.05 and remainingTime 2.95, so each slot lasts 2.95 / 5 = 0.59 s.
                float baseDelay = transitionTime / vfxCount;
                _playDuration = Mathf.Min(maxDelay, baseDelay);

                float remainingTime = transitionTime - _playDuration;
                // Only a zero or negative transitionTime lands here.
                if (remainingTime <= 0f)
                {
                    _playDuration = transitionTime;
                }
                else
                {
                    _playDuration = remainingTime / (vfxCount - 1);
                }
            }

            // Brings the flags in line with the systems that were just stopped, otherwise Play
            // would be skipped for them.
            for (int i = 0; i < _vfxStates.Count; i++)
                _vfxStates[i] = false;

            _isActive = true;
            _timer = 0f;
        }

        private void UpdateVFXPlayback(float deltaTime)
        {
            if (!_isActive)
            {
                StopAllVFXs();
                return;
            }

            _timer += deltaTime;

            // Kết thúc hiệu ứng nếu thời gian vượt quá transitionTime
            if (_timer >= _settings.transitionTime)
            {
                StopAllVFXs();
                _isActive = false;
                return;
            }

            // Điều khiển bật/tắt các VFX đồng thời
            for (int i = 0; i < _vfxs.Count; i++)
            {
                // Example: with playTime 0.2 and a slot length of 0.59, system 2 is live for 0.4
                // <= timer < 0.99.
                float start = i * _delay;
                float end = start + _playDuration;
                bool shouldPlay = _timer >= start && _timer < end;

                // Play and Stop fire only on a change of state, leaving running systems alone.
                if (shouldPlay && !_vfxStates[i])
                {
                    _vfxs[i]?.Play();
                    _vfxStates[i] = true;
                }
                else if (!shouldPlay && _vfxStates[i])
                {
                    _vfxs[i]?.Stop();
                    _vfxStates[i] = false;
                }
            }
        }
        
        private void StopAllVFXs()
        {
            if (_vfxs == null || _vfxs.Count == 0) return;
            if (_lightGroup is not VFXsGroup vfxGroup) return;
            // Stops everything through the group and leaves the flags as they are; it returns
            // early, without clearing _isActive, when nothing is cached.
            vfxGroup.SetStatusVfxs(false);
            _isActive = false;
            _timer = 0f;
        }

        private class VFXSimultaneousStrategy : IEffectStrategy
        {
            private readonly VFXSimultaneousEffect _effect;
            public VFXSimultaneousStrategy(VFXSimultaneousEffect effect) => _effect = effect;
            public void Execute(float deltaTime) => _effect.UpdateVFXPlayback(deltaTime);
        }
    }
}
