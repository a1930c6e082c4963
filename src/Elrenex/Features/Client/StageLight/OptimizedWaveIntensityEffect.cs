/*
 * Swings each beam of a light group between the settings' minimum and maximum intensity, with even
 * and odd beams in opposite phase. TriggerTransition either blanks the beams and deactivates
 * (non-positive duration) or seeds per-beam start and target values. ApplyEffectToLights adds time
 * to a shared timer, lerps every beam in a Burst-compiled parallel job and writes the results to
 * the beams. When a leg ends, PrepareNextTransition makes each beam's end value the next start and
 * picks a new target. The three arrays are indexed by beam position and are reallocated together
 * when the beam count changes.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>Alternates beam intensity between minimum and maximum, with neighbouring beams in opposite phase.</summary>
    public class OptimizedWaveIntensityEffect : AbstractLightEffect
    {
        /// <summary>
        /// Parallel per-beam arrays whose length follows the group's beam count as seen by
        /// InitializeBeams.
        /// </summary>
        private float[] _currentIntensities;
        private float[] _startIntensities;
        private float[] _targetIntensities;
        /// <summary>
        /// Seconds into the current leg; TriggerTransition and PrepareNextTransition reset it.
        /// </summary>
        private float _transitionTimer;
        private bool _isActive;

        private WaveIntensityEffectSettings _settings => _effectSettings as WaveIntensityEffectSettings;

        /// <inheritdoc />
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedWaveIntensityStrategy(this));
        }

        /// <inheritdoc />
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            // InitializeBeams must come before PrepareNextTransition so the arrays exist; the
            // first leg is then chosen from the values it leaves.
            InitializeBeams();
            _isActive = true;
            PrepareNextTransition();
        }

        /// <inheritdoc />
        public override void TriggerTransition(float duration = 0f,
            ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            // Validate settings before proceeding
            if (_settings == null)
            {
                Debug.LogError("[OptimizedWaveIntensityEffect] Settings is null");
                return;
            }

            // The braces below form an ordinary block; only a positive duration goes on to reseed
            // the beams.
            if (_lightGroup == null) return;
            {
                if (duration > 0f)
                {
                    _settings.transitionTime = duration;
                    _isActive = true;
                }
                else
                {
                    // A non-positive duration switches the effect off: every beam is blanked and
                    // ApplyEffectToLights does nothing until a positive duration arrives.
                    foreach (VolumetricLightBeamSD beam in _lightGroup.GetBeams())
                    {
                        if (beam != null)
                            beam.intensityGlobal = 0f;
                    }

                    _isActive = false;
                    return;
                }
            }

            // Reallocates the arrays if the beam count changed; the loop below overwrites the
            // current values it sets.
            InitializeBeams();
            if (_currentIntensities == null || _currentIntensities.Length == 0) return;

            int length = _currentIntensities.Length;
            float min = _settings.minIntensity;
            float max = _settings.maxIntensity;

            for (int i = 0; i < length; i++)
            {
                // Even indices rise from min to max and odd ones fall from max to min, so
                // neighbours move in opposite phase.
                if ((i & 1) == 0)
                {
                    switch (shapeBeamType)
                    {
                        case ShapeBeamType.Normal:
                        case ShapeBeamType.LaserScanner:
                            _startIntensities[i] = min;
                            _targetIntensities[i] = max;

                            break;
                        // LaserRay values are scaled by 1000. Shape types other than the three
                        // cases match nothing and keep the slot's previous start and target.
                        case ShapeBeamType.LaserRay:
                            _startIntensities[i] = min * 1000;
                            _targetIntensities[i] = max * 1000;
                            break;
                    }
                }
                else
                {
                    switch (shapeBeamType)
                    {
                        case ShapeBeamType.Normal:
                        case ShapeBeamType.LaserScanner:
                            _startIntensities[i] = max;
                            _targetIntensities[i] = min;
                            break;
                        case ShapeBeamType.LaserRay:
                            _startIntensities[i] = max * 1000;
                            _targetIntensities[i] = min * 1000;
                            break;
                    }
                }

                _currentIntensities[i] = _startIntensities[i];
            }

            _transitionTimer = 0f;
        }

        /// <inheritdoc />
        public override void ApplyEffectToLights(float deltaTime = 0f)
        {
            if (!_isActive || _lightGroup == null || _settings == null) return;

            _transitionTimer += deltaTime;
            // A floor of 0.0001 s keeps the division finite when transitionTime is zero.
            float transitionTime = math.max(_settings.transitionTime, 0.0001f);
            float t = math.clamp(_transitionTimer / transitionTime, 0f, 1f);

            // The timer has already advanced, so time spent at zero group intensity still counts
            // toward the leg.
            if (_lightGroup.Intensity == 0f) return;

            if (_lightGroup is AbstractLightGroup lightGroup)
            {
                if (_currentIntensities == null) return;
                
                int count = _currentIntensities.Length;
                var beams = lightGroup.GetBeams();

                // Each call copies the managed arrays into TempJob native arrays and disposes them
                // below.
                var startArray = new NativeArray<float>(_startIntensities, Allocator.TempJob);
                var targetArray = new NativeArray<float>(_targetIntensities, Allocator.TempJob);
                var results = new NativeArray<float>(count, Allocator.TempJob);

                var job = new LerpIntensitiesJob
                {
                    startIntensities = startArray,
                    targetIntensities = targetArray,
                    t = t,
                    results = results
                };

                // Batch size 64 splits the index range for the worker threads. Complete blocks
                // until every lerp is done, so results can be read right after.
                var handle = job.Schedule(count, 64, default(JobHandle));
                handle.Complete();

                // Beams are indexed by the intensity array length, which matches the beam count
                // from the last InitializeBeams.
                for (int i = 0; i < count; i++)
                {
                    float newIntensity = results[i];
                    beams[i].intensityGlobal = newIntensity;
                    _currentIntensities[i] = newIntensity;
                }

                startArray.Dispose();
                targetArray.Dispose();
                results.Dispose();
            }

            // At the end of a leg, the next leg starts from the values just written.
            if (t >= 1f)
                PrepareNextTransition();
        }

        private void InitializeBeams()
        {
            // A null group or null beam list counts as zero beams and leaves the arrays as they
            // were.
            int count = _lightGroup?.GetBeams()?.Count ?? 0;
            if (count == 0) return;

            if (_currentIntensities == null || _currentIntensities.Length != count)
            {
                _currentIntensities = new float[count];
                _startIntensities = new float[count];
                _targetIntensities = new float[count];
            }

            // At zero group intensity the arrays keep whatever values they hold.
            if (_lightGroup.Intensity == 0f) return;

            if (_lightGroup is AbstractLightGroup)
            {
                for (int i = 0; i < count; i++)
                    _currentIntensities[i] = _settings.maxIntensity;
            }
        }

        private void PrepareNextTransition()
        {
            if (_currentIntensities == null || _currentIntensities.Length == 0) return;

            int length = _currentIntensities.Length;
            float min = _settings.minIntensity;
            float max = _settings.maxIntensity;

            for (int i = 0; i < length; i++)
            {
                // Example: a beam that ran from 0.2 to 1 ends at 1, which matches prevTarget, so
                // its next target is 0.2 and it swings back.
                float prevStart = _startIntensities[i];
                float prevTarget = _targetIntensities[i];
                _startIntensities[i] = _currentIntensities[i];
                // After a finished cycle each beam heads back to its previous start; otherwise
                // only a beam sitting exactly at min heads to max.
                _targetIntensities[i] = (prevStart != prevTarget && Mathf.Approximately(_currentIntensities[i], prevTarget))
                    ? prevStart
                    : ((_startIntensities[i] == min) ? max : min);
            }

            _transitionTimer = 0f;
        }

        /// <summary>
        /// Every index is computed independently, so the job can run its indices in parallel.
        /// </summary>
        [BurstCompile]
        private struct LerpIntensitiesJob : IJobParallelFor
        {
            [ReadOnly] public NativeArray<float> startIntensities;
            [ReadOnly] public NativeArray<float> targetIntensities;
            public float t;
            public NativeArray<float> results;

            public void Execute(int index)
            {
                results[index] = math.lerp(startIntensities[index], targetIntensities[index], t);
            }
        }

        private class OptimizedWaveIntensityStrategy : IEffectStrategy
        {
            private readonly OptimizedWaveIntensityEffect _effect;

            public OptimizedWaveIntensityStrategy(OptimizedWaveIntensityEffect effect) => _effect = effect;

            public void Execute(float deltaTime)
            {
                // Reads _lightGroup without a null check, so ApplyEffect must have run first.
                if (_effect._lightGroup.Intensity == 0f) return;
                _effect.ApplyEffectToLights(deltaTime);
            }
        }
    }
}
