/*
 * Swings a beam group between two intensity patterns, with even-indexed beams bright and odd ones
 * dim in one phase and the reverse in the next, lerping each beam from its last written value to
 * its new target over the configured transition time. The per-beam lerp runs as a Burst-compiled
 * parallel job that is scheduled and completed within the same frame, after which the main thread
 * writes the results to the beams. ApplyEffect installs a nested strategy that forwards each
 * frame's deltaTime. SetParameters sizes the buffers and primes the first phase, and each finished
 * lerp flips the phase, so the pattern runs until a non-positive trigger zeroes the beams and
 * stops it.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class OptimizedAlternatingBeamsEffect : AbstractLightEffect
    {
        /// <summary>
        /// Computes one beam's intensity per index from the start and target buffers at a shared t;
        /// each index writes only its own result slot, so batches can run in parallel.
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
        
        /// <summary>
        /// Per-beam buffers indexed like the group's beam list: last written value, lerp start and
        /// lerp end. They stay null until the group reports at least one beam.
        /// </summary>
        private float[] _currentIntensities;
        private float[] _startIntensities;
        private float[] _targetIntensities;
        private float _transitionTimer;
        private bool _isActive;
        /// <summary>
        /// True makes even indices bright; false makes odd indices bright.
        /// </summary>
        private bool _currentState; // true = яркие лучи горят, false = затухающие
        private ShapeBeamType _currentShapeBeamType;

        private AlternatingBeamsIntensityEffectSettings _settings =>
            _effectSettings as AlternatingBeamsIntensityEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedAlternatingBeamsStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            InitializeBeams();
            _isActive = true;
            // Set to true and then flipped by PrepareNextTransition, so the first phase runs with
            // odd beams heading to bright.
            _currentState = true;
            PrepareNextTransition();
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            _currentShapeBeamType = shapeBeamType;
            
            if (_settings == null)
            {
                Debug.LogError("[OptimizedAlternatingBeamsEffect] Settings is null");
                return;
            }

            // A positive duration becomes the new lerp length; zero or negative zeroes every
            // non-null beam and halts updates until a later positive trigger.
            if (duration > 0)
            {
                _settings.transitionTime = duration;
                _isActive = true;
            }
            else
            {
                var beams = _lightGroup.GetBeams();
                foreach (var beam in beams)
                {
                    if (beam != null)
                    {
                        beam.intensityGlobal = 0;
                    }
                }
                _isActive = false;
                return;
            }

            // Rebuilds the buffers if the beam count changed, so new targets are written for the
            // current list.
            int beamCount = _lightGroup?.GetBeams()?.Count ?? 0;
            if (_currentIntensities == null || _currentIntensities.Length != beamCount)
            {
                InitializeBeams();
            }

            if (_currentIntensities == null || _currentIntensities.Length == 0)
            {
                return;
            }

            // The new phase starts from the values last written, so a trigger in mid-lerp
            // continues from the beams' present intensities.
            _currentState = !_currentState;
            ApplyCurrentState(_currentShapeBeamType);
            _transitionTimer = 0;
        }

        public override void ApplyEffectToLights(float deltaTime = 0)
        {
            if (!_isActive || _lightGroup == null || _settings == null)
            {
                return;
            }

            // While the group intensity is exactly 0 the timer stands still, and the lerp later
            // resumes from the same point.
            if (_lightGroup.Intensity == 0)
            {
                return;
            }

            _transitionTimer += deltaTime;
            // The floor avoids division by zero; with a 2 s transition and 0.5 s elapsed, t =
            // 0.25.
            float transitionTime = Mathf.Max(_settings.transitionTime, 0.0001f);
            float t = Mathf.Clamp01(_transitionTimer / transitionTime);
            if (_lightGroup is AbstractLightGroup abstractGroup)
            {
                if (_currentIntensities == null) return;
                int n = _currentIntensities.Length;
                var beams = abstractGroup.GetBeams();

                // The managed buffers are copied into TempJob native arrays every frame; all three
                // are disposed below, in the same frame, after the job completes.
                var startArr  = new NativeArray<float>(_startIntensities, Allocator.TempJob);
                var targetArr = new NativeArray<float>(_targetIntensities, Allocator.TempJob);
                var results   = new NativeArray<float>(n, Allocator.TempJob);

                var lerpJob = new LerpIntensitiesJob
                {
                    startIntensities = startArr,
                    targetIntensities= targetArr,
                    t                = t,
                    results          = results
                };

                // Indices are handed to worker threads in batches of 64, so a group of 64 or fewer
                // beams runs as a single batch.
                int batch = 64;
                JobHandle lerpHandle = lerpJob.Schedule(n, batch);
                // Complete blocks until every index is computed, which must happen before the
                // results can be read on the main thread.
                lerpHandle.Complete();

                for (int i = 0; i < n; i++)
                {
                    float intensity = results[i];
                    beams[i].intensityGlobal = intensity;
                    _currentIntensities[i]   = intensity;
                }

                startArr.Dispose();
                targetArr.Dispose();
                results.Dispose();
            }

            // Reaching the end prepares the next phase in the same frame, which keeps the swing
            // going.
            if (t >= 1f)
            {
                PrepareNextTransition();
            }
        }

        /// <summary>
        /// Allocates new buffers only when the beam count changes. Unless the group intensity is 0,
        /// it seeds every beam's current value with the bright level as the start of the first
        /// lerp.
        /// </summary>
        private void InitializeBeams()
        {
            int count = _lightGroup?.GetBeams()?.Count ?? 0;
            if (count == 0) return;

            if (_currentIntensities == null || _currentIntensities.Length != count)
            {
                _currentIntensities = new float[count];
                _startIntensities = new float[count];
                _targetIntensities = new float[count];
            }

            if (_lightGroup.Intensity == 0)
            {
                return;
            }
            
            if (_lightGroup is AbstractLightGroup)
            {
                for (int i = 0; i < count; i++)
                {
                    _currentIntensities[i] = _settings.brightIntensity;
                }
            }
        }

        private void ApplyCurrentState(ShapeBeamType shapeBeamType = ShapeBeamType.None)
        {
            if (_currentIntensities == null) return;

            int count = _currentIntensities.Length;
            float brightIntensity = _settings.brightIntensity;
            float dimIntensity = _settings.dimIntensity;

            for (int i = 0; i < count; i++)
            {
                // Parity comes from the low bit; with _currentState true, index 0 targets bright
                // and index 1 targets dim.
                bool even = (i & 1) == 0;
                float target = (_currentState ? even : !even) ? brightIntensity : dimIntensity;
                
                // Only a laser ray is scaled, by 1000, so bright 2 becomes 2000; other shapes use
                // the configured levels unchanged.
                if (shapeBeamType == ShapeBeamType.LaserRay)
                {
                    target *= 1000;
                }

                _startIntensities[i] = _currentIntensities[i];
                _targetIntensities[i] = target;
            }
        }

        private void PrepareNextTransition()
        {
            if (_currentIntensities == null || _currentIntensities.Length == 0) return;

            _currentState = !_currentState;
            ApplyCurrentState(_currentShapeBeamType);
            _transitionTimer = 0f;
        }

        /// <summary>
        /// Per-frame hook from ApplyEffect; it skips the update while the group intensity is 0.
        /// </summary>
        private class OptimizedAlternatingBeamsStrategy : IEffectStrategy
        {
            private readonly OptimizedAlternatingBeamsEffect _effect;

            public OptimizedAlternatingBeamsStrategy(OptimizedAlternatingBeamsEffect effect)
            {
                _effect = effect;
            }

            public void Execute(float deltaTime)
            {
                if (_effect._lightGroup.Intensity == 0)
                {
                    return;
                }
                
                _effect.ApplyEffectToLights(deltaTime);
            }
        }
    }
}
