/*
 * Drives a group's particle systems through timed slots over one transition, with a Burst job
 * marking live slots each tick. The main thread then maps slots onto systems in either forward or
 * mirrored order. ApplyEffect installs a strategy that hands each delta to UpdateWaveEffect.
 * SetParameters caches the systems, draws a random slot spacing and allocates a persistent flag
 * array, after which TriggerTransition checks the settings and StartWaveEffect computes the slot
 * length and draws the direction. The spacing is drawn once per SetParameters call; the direction
 * is drawn once per run.
 */
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Same slot timing as the simultaneous variant, but the order of systems may be mirrored on
    /// each run.
    /// </summary>
    public class OptimizedVFXWaveEffect : AbstractLightEffect
    {
        // Các component dùng chung, không cần lưu trong struct
        private List<ParticleSystem> _vfxs;
        /// <summary>
        /// Set by a successful start and cleared by the end of the run or any stop; while it is
        /// false, each tick switches the group off again.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Elapsed seconds in the current run, reset to zero on every stop.
        /// </summary>
        private float _timer;

        // Các biến tính toán đồng thời
        private NativeArray<bool> _vfxStates;
        /// <summary>
        /// Seconds each slot stays live, set by StartWaveEffect.
        /// </summary>
        private float _playDuration;
        /// <summary>
        /// Gap between successive slot starts. It is randomised in ApplyEffectToLights and
        /// overwritten when only one system exists.
        /// </summary>
        private float _delay;
        /// <summary>
        /// True maps slot i to system i; false maps it to system count - 1 - i.
        /// </summary>
        private bool _forward;

        /// <summary>
        /// Null whenever the stored settings are not wave settings; TriggerTransition then just
        /// stops.
        /// </summary>
        private VFXWaveEffectSettings _settings => _effectSettings as VFXWaveEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedVFXWaveStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            // Each parameter change redraws the slot spacing and reallocates the flags at the
            // current system count.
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
                // The duration is stored into the settings object itself, so it also applies to
                // later triggers; a negative duration leaves the stored value alone.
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
            // Picks one of two fixed spacings with roughly even odds. With five systems, 0.02
            // starts the slots at 0, 0.02, 0.04, 0.06 and 0.08 s, while the other choice starts
            // them all within a fraction of a millisecond.
            _delay = Random.value > 0.5f ? 0.00001f : 0.02f;
            // Disposes the old persistent array before allocating its replacement.
            if (_vfxStates.IsCreated) _vfxStates.Dispose();
            _vfxStates = new NativeArray<bool>(vfxs.Count, Allocator.Persistent);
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

            // A trigger during a running wave only cancels it; the next trigger then starts a new
            // run.
            if (_isActive)
            {
                StopAllVFXs();
                return;
            }
            
            StopAllVFXs();
            
            int vfxCount = _vfxs.Count;
            float transitionTime = _settings.transitionTime;
            float maxDelay = 0.05f;

            // With one system the slot spans the whole transition.
            if (vfxCount == 1)
            {
                // With one system the start is always 0, so this only replaces the random spacing,
                // which stays replaced until the next ApplyEffectToLights call.
                _delay = Mathf.Min(maxDelay, transitionTime);
                _playDuration = transitionTime;
            }
            else
            {
                // Example: transitionTime 1 with four systems gives baseDelay 0.25, a provisional
                // 0.05 and remainingTime 0.95, so each slot lasts 0.95 / 3 ≈ 0.317 s.
                float baseDelay = transitionTime / vfxCount;
                _playDuration = Mathf.Min(maxDelay, baseDelay);

                float remainingTime = transitionTime - _playDuration;
                // Reached only for a zero or negative transitionTime, because the provisional
                // length never exceeds transitionTime / vfxCount.
                if (remainingTime <= 0f)
                {
                    _playDuration = transitionTime;
                }
                else
                {
                    _playDuration = remainingTime / (vfxCount - 1);
                }
            }

            // Resets the flags to match the systems StopAllVFXs just switched off, so the diff
            // loop will call Play when each slot opens.
            for (int i = 0; i < _vfxStates.Length; i++)
                _vfxStates[i] = false;

            // Direction is drawn once per run, so the slot-to-system mapping stays fixed.
            _forward = Random.value > 0.5f;
            _isActive = true;
            _timer = 0f;
        }

        [BurstCompile]
        private struct CalculateVFXActiveStatesJob : IJobParallelFor
        {
            public float timer;
            public float delay;
            public float playDuration;
            public bool forward;
            public int count;
            public NativeArray<bool> activeStates;
            public void Execute(int i)
            {
                // i is the slot index here, not the system index; the mirroring is applied
                // afterwards on the main thread.
                float start = i * delay;
                float end = start + playDuration;
                activeStates[i] = timer >= start && timer < end;
            }
        }

        private void UpdateWaveEffect(float deltaTime)
        {
            if (!_isActive)
            {
                StopAllVFXs();
                return;
            }
            
            _timer += deltaTime;
            // Reaching transitionTime stops all systems, even if some slots never opened.
            if (_timer >= _settings.transitionTime)
            {
                StopAllVFXs();
                _isActive = false;
                return;
            }

            int count = _vfxs.Count;
            // Per-tick result buffer, disposed before the method returns.
            NativeArray<bool> vfxActiveStates = new NativeArray<bool>(count, Allocator.TempJob);

            var calculateVFXActiveStatesJob = new CalculateVFXActiveStatesJob
            {
                timer = _timer,
                delay = _delay,
                playDuration = _playDuration,
                forward = _forward,
                count = count,
                activeStates = vfxActiveStates
            };

            int innerBatchCount = 64;
            JobHandle jobHandle = calculateVFXActiveStatesJob.Schedule(count, innerBatchCount);
            // Blocks until the job finishes so its results can be consumed immediately.
            jobHandle.Complete();

            for (int i = 0; i < count; i++)
            {
                // Example: with four systems running backwards, slot 0 drives system 3 and slot 3
                // drives system 0; the flags are indexed by system, the same as _vfxs.
                int displayIndex = _forward ? i : count - 1 - i;
                bool shouldPlay = vfxActiveStates[i];
                // Only a change against the cached flag triggers Play or Stop, so running systems
                // are not restarted each tick.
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
            vfxActiveStates.Dispose();
        }
        
        private void StopAllVFXs()
        {
            if (_vfxs == null || _vfxs.Count == 0) return;
            if (_lightGroup is not VFXsGroup vfxGroup) return;
            // Switches off the whole group without touching the flags; StartWaveEffect resets
            // those itself.
            vfxGroup.SetStatusVfxs(false);
            _isActive = false;
            _timer = 0f;
        }
        
        private class OptimizedVFXWaveStrategy : IEffectStrategy
        {
            private readonly OptimizedVFXWaveEffect _effect;
            public OptimizedVFXWaveStrategy(OptimizedVFXWaveEffect effect) => _effect = effect;
            public void Execute(float deltaTime) => _effect.UpdateWaveEffect(deltaTime);
        }
        
        ~OptimizedVFXWaveEffect()
        {
            // Frees the persistent flag array on finalization if it is still allocated.
            if (_vfxStates.IsCreated)
                _vfxStates.Dispose();
        }
    }
}
