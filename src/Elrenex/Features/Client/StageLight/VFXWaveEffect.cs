/*
 * Runs a group's particle systems through staggered slots over one transition, choosing a random
 * slot spacing per SetParameters call and a random forward or mirrored order per run. ApplyEffect
 * installs a strategy whose Execute feeds each delta to UpdateWaveEffect. SetParameters caches the
 * systems with a matching flag list. TriggerTransition vets the settings before StartWaveEffect
 * computes the slot length and draws the direction. Each tick the timing is evaluated by slot and
 * applied to the system that the slot maps to.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Managed wave effect. Slot timing matches the simultaneous variant, and direction is drawn
    /// at random once per run.
    /// </summary>
    public class VFXWaveEffect : AbstractLightEffect
    {
        // Các component dùng chung, không cần lưu trong struct
        private List<ParticleSystem> _vfxs;
        /// <summary>
        /// Raised by StartWaveEffect and cleared on completion or stop; while it is down, each tick
        /// switches the group off.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Time into the current run, reset on every stop.
        /// </summary>
        private float _timer;

        // Các biến tính toán đồng thời
        private List<bool> _vfxStates;
        /// <summary>
        /// How long each slot stays live, set per run.
        /// </summary>
        private float _playDuration;
        /// <summary>
        /// Gap between consecutive slot starts.
        /// </summary>
        private float _delay;
        /// <summary>
        /// Chooses whether slot i drives system i or system count - 1 - i.
        /// </summary>
        private bool _forward;

        private VFXWaveEffectSettings _settings => _effectSettings as VFXWaveEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new VFXWaveStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            // Every parameter change redraws the spacing and resizes the flag list.
            ApplyEffectToLights();
        }

        public override void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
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
                // The new time is stored in the settings and kept for subsequent triggers;
                // negative values leave it unchanged.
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
            // Even odds between the two spacings. At 0.02 with three systems the slots start at 0,
            // 0.02 and 0.04 s; the other value makes the starts nearly coincide.
            _delay = Random.value > 0.5f ? 0.00001f : 0.02f;
            // New all-false flags, one per cached system.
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

            // A trigger mid-run cancels the wave rather than restarting it.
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
                // Leaves the current run's timing unchanged, since the only slot starts at 0, but
                // discards the random spacing until ApplyEffectToLights draws a new one.
                _delay = Mathf.Min(maxDelay, transitionTime);
                _playDuration = transitionTime;
            }
            else
            {
                // Example: transitionTime 1.5 with three systems gives baseDelay 0.5, a
                // provisional 0.05 and remainingTime 1.45, so each slot lasts 0.725 s.
                float baseDelay = transitionTime / vfxCount;
                _playDuration = Mathf.Min(maxDelay, baseDelay);

                float remainingTime = transitionTime - _playDuration;
                if (remainingTime <= 0f)
                {
                    _playDuration = transitionTime;
                }
                else
                {
                    _playDuration = remainingTime / (vfxCount - 1);
                }
            }

            // Syncs the flags with the systems that were just turned off, so each one gets Play
            // when its slot opens.
            for (int i = 0; i < _vfxStates.Count; i++)
                _vfxStates[i] = false;

            // Direction is drawn once per run, so the slot-to-system mapping stays fixed.
            _forward = Random.value > 0.5f;
            _isActive = true;
            _timer = 0f;
        }

        private void UpdateWaveEffect(float deltaTime)
        {
            if (!_isActive)
            {
                StopAllVFXs();
                return;
            }

            _timer += deltaTime;
            if (_timer >= _settings.transitionTime)
            {
                StopAllVFXs();
                _isActive = false;
                return;
            }

            int count = _vfxs.Count;
            for (int i = 0; i < count; i++)
            {
                // Example: with five systems running backwards, slot 1 maps to system 3.
                int displayIndex = _forward ? i : count - 1 - i;

                // Timing uses the slot index, not displayIndex, so reversing the order changes
                // which system plays when but not the slot schedule.
                float start = i * _delay;
                float end = start + _playDuration;
                bool shouldPlay = _timer >= start && _timer < end;
                // Play and Stop are issued only on a change against that system's flag.
                if (shouldPlay && !_vfxStates[displayIndex])
                {
                    _vfxs[displayIndex]?.Play();
                    _vfxStates[displayIndex] = true;
                }
                else if (!shouldPlay && _vfxStates[displayIndex])
                {
                    _vfxs[displayIndex]?.Stop();
                    _vfxStates[displayIndex] = false;
                }
            }
        }
        
        private void StopAllVFXs()
        {
            if (_vfxs == null || _vfxs.Count == 0) return;
            if (_lightGroup is not VFXsGroup vfxGroup) return;
            // Turns the whole group off and resets the run state, but leaves the flags for
            // StartWaveEffect to clear.
            vfxGroup.SetStatusVfxs(false);
            _isActive = false;
            _timer = 0f;
        }
        
        private class VFXWaveStrategy : IEffectStrategy
        {
            private readonly VFXWaveEffect _effect;
            public VFXWaveStrategy(VFXWaveEffect effect) => _effect = effect;
            public void Execute(float deltaTime) => _effect.UpdateWaveEffect(deltaTime);
        }
    }
}
