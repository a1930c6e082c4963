/*
 * Plays a group's particle systems in timed slots across one transition, with a Burst job deciding
 * which slots are live on each tick. SetParameters caches the group's systems and allocates a
 * persistent flag array of the same length. TriggerTransition vets the settings and calls
 * StartWaveEffect to work out slot spacing and length. The strategy installed by ApplyEffect
 * forwards every Execute delta to UpdateVFXPlayback, which advances the timer and plays or stops
 * only the systems whose flag changes. ApplyEffect has to run before SetParameters, because
 * caching reads the stored group.
 */
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class OptimizedVFXSimultaneousEffect : AbstractLightEffect
    {
        // Các component dùng chung, không cần lưu trong struct
        private List<ParticleSystem> _vfxs;
        /// <summary>
        /// True from a successful StartWaveEffect until the transition ends or a stop; while false,
        /// every tick turns the group's systems off again.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Seconds since the current run started; every stop resets it to zero.
        /// </summary>
        private float _timer;
        
        // Các biến tính toán đồng thời
        private NativeArray<bool> _vfxStates;
        /// <summary>
        /// Length of each slot in seconds, computed by StartWaveEffect.
        /// </summary>
        private float _playDuration;
        /// <summary>
        /// Spacing between slot starts (slot i begins at i * _delay). ApplyEffectToLights sets it
        /// from playTime, and the single-system branch of StartWaveEffect overwrites it.
        /// </summary>
        private float _delay;

        /// <summary>
        /// Evaluates to null when the stored settings are of another type, which TriggerTransition
        /// treats as a stop.
        /// </summary>
        private VFXSimultaneousEffectSettings _settings => _effectSettings as VFXSimultaneousEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedVFXSimultaneousStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            // Recaching after each parameter change refreshes _delay from the new playTime and
            // rebuilds the flag array at the current system count.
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
                // This writes into the settings object, so the new time persists for later
                // triggers; a negative duration skips it and keeps the stored time.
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
            _delay = _settings.playTime;
            // The previous persistent array is released before reallocating, so repeated
            // SetParameters calls do not accumulate native allocations.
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

            // A trigger that arrives during a run stops it instead of restarting it. Consecutive
            // triggers therefore alternate between cancelling a run and starting a fresh one.
            if (_isActive)
            {
                StopAllVFXs();
                return;
            }
            
            // Turns every system off through the group before the new run begins.
            StopAllVFXs();

            int vfxCount = _vfxs.Count;
            float transitionTime = _settings.transitionTime;
            float maxDelay = 0.05f;

            // With one system the slot covers the whole transition, so the system plays from
            // the start until transitionTime.
            if (vfxCount == 1)
            {
                // Slot 0 starts at 0 * _delay, so this value does not alter this run's timing, but
                // it stays in _delay until ApplyEffectToLights sets it again.
                _delay = Mathf.Min(maxDelay, transitionTime);
                _playDuration = transitionTime;
            }
            else
            {
                // Example: transitionTime 2 with five systems gives baseDelay 0.4, a provisional
                // 0.05 and remainingTime 1.95, so each slot lasts 1.95 / 4 = 0.4875 s. With
                // playTime 0.1 the slots start at 0, 0.1, 0.2, 0.3 and 0.4.
                float baseDelay = transitionTime / vfxCount;
                _playDuration = Mathf.Min(maxDelay, baseDelay);

                float remainingTime = transitionTime - _playDuration;
                // The provisional length is at most transitionTime / vfxCount, so this branch is
                // reached only when transitionTime is zero or negative.
                if (remainingTime <= 0f)
                {
                    _playDuration = transitionTime;
                }
                else
                {
                    _playDuration = remainingTime / (vfxCount - 1);
                }
            }
            // Clears the flags to match the systems just stopped; a stale true would keep the diff
            // loop from ever calling Play on that system.
            for (int i = 0; i < _vfxStates.Length; i++)
                _vfxStates[i] = false;

            _isActive = true;
            _timer = 0f;
        }

        [BurstCompile]
        private struct CalculateVFXActiveStatesJob : IJobParallelFor
        {
            public float timer;
            public float delay;
            public float playDuration;
            public NativeArray<bool> activeStates;
            public void Execute(int i)
            {
                // A slot is live for start <= timer < end. Because the end is excluded, adjacent
                // slots do not overlap when delay equals playDuration.
                float start = i * delay;
                float end = start + playDuration;
                activeStates[i] = timer >= start && timer < end;
            }
        }

        private void UpdateVFXPlayback(float deltaTime)
        {
            if (!_isActive)
            {
                StopAllVFXs();
                return;
            }
            
            _timer += deltaTime;
            // Once the timer reaches transitionTime everything stops, and a slot whose start lies
            // at or beyond that point never plays.
            if (_timer >= _settings.transitionTime)
            {
                StopAllVFXs();
                _isActive = false;
                return;
            }
            
            int count = _vfxs.Count;
            // Holds this tick's job result only and is disposed at the end of the method.
            NativeArray<bool> vfxActiveStates = new NativeArray<bool>(count, Allocator.TempJob);

            var calculateVFXActiveStatesJob = new CalculateVFXActiveStatesJob
            {
                timer = _timer,
                delay = _delay,
                playDuration = _playDuration,
                activeStates = vfxActiveStates
            };

            int innerBatchCount = 64;
            JobHandle jobHandle = calculateVFXActiveStatesJob.Schedule(count, innerBatchCount);
            // Completing right after scheduling keeps the work synchronous, so the results can be
            // read within this same call.
            jobHandle.Complete();

            for (int i = 0; i < count; i++)
            {
                bool shouldPlay = vfxActiveStates[i];
                // Play or Stop is called only when the result differs from the cached flag, so a
                // live system is not restarted on every tick.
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
            vfxActiveStates.Dispose();
        }
        
        private void StopAllVFXs()
        {
            if (_vfxs == null || _vfxs.Count == 0) return;
            if (_lightGroup is not VFXsGroup vfxGroup) return;
            // Stopping goes through the group as a whole; _vfxStates is left untouched here, which
            // is why StartWaveEffect clears it. When nothing is cached, the method returns without
            // resetting _isActive or _timer.
            vfxGroup.SetStatusVfxs(false);
            _isActive = false;
            _timer = 0f;
        }

        private class OptimizedVFXSimultaneousStrategy : IEffectStrategy
        {
            private readonly OptimizedVFXSimultaneousEffect _effect;
            public OptimizedVFXSimultaneousStrategy(OptimizedVFXSimultaneousEffect effect) => _effect = effect;
            public void Execute(float deltaTime) => _effect.UpdateVFXPlayback(deltaTime);
        }
        
        ~OptimizedVFXSimultaneousEffect()
        {
            // Releases the persistent flag array if it still exists when the object is finalized.
            if (_vfxStates.IsCreated)
                _vfxStates.Dispose();
        }
    }
}
