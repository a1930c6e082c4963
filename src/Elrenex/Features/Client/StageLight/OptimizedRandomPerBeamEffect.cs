/*
 * Gives each beam of a light group its own random colour and blends the beams between random
 * colours over time. ApplyEffect installs a strategy whose Execute runs every frame. SetParameters
 * resets the blend, sizes the colour arrays and paints fresh random colours at once.
 * TriggerTransition stores the duration, takes the colours now shown as the start and fills new
 * targets in a Burst job. The strategy then advances the timer and lerps toward the targets until
 * the blend ends, when the targets become the new start. Zero intensity pauses both painting and
 * timing.
 */
using UnityEngine;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Gives each beam a random colour and blends each beam from its current colour to a new random
    /// target over the transition time.
    /// </summary>
    public class OptimizedRandomPerBeamEffect : AbstractLightEffect
    {
        /// <summary>
        /// Start colours of the running blend, indexed like the group's beams;
        /// ApplyRandomPerBeamImmediate also stores the colours it paints here.
        /// </summary>
        private Color[] _currentBeamColors;
        /// <summary>
        /// Random end colours filled by PrepareRandomPerBeamTransition, always the same length as
        /// the start array.
        /// </summary>
        private Color[] _targetBeamColors;
        private bool _isTransitioning;
        /// <summary>
        /// Seconds elapsed in the current blend, compared against the settings' transitionTime.
        /// </summary>
        private float _transitionTime;

        private RandomPerBeamColorEffectSettings _settings => _effectSettings as RandomPerBeamColorEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedRandomPerBeamStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            // Clearing the blend flag stops the strategy from lerping toward targets left over
            // from an earlier blend.
            _transitionTime = 0f;
            _isTransitioning = false;
            InitBeamColorArrays();
            ApplyRandomPerBeamImmediate();
        }

        public override void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null || duration == 0f)
            {
                return;
            }

            // A negative duration is stored as is; ApplyRandomPerBeam floors it to 0.0001, so t is
            // 1 on the first frame and the blend finishes at once.
            _settings.transitionTime = duration;
            // Refreshing the arrays here takes the colours shown now as the start, so the blend
            // does not jump from an old target.
            InitBeamColorArrays();
            PrepareRandomPerBeamTransition();
        }

        public override void ApplyEffectToLights(float rotationTime = 0f)
        {
            ApplyRandomPerBeam();
        }

        private void InitBeamColorArrays()
        {
            // Arrays are rebuilt only when the beam count changes; at zero beams they keep their
            // old state.
            int beamCount = _lightGroup.GetBeams()?.Count ?? 0;
            if (beamCount <= 0)
            {
                return;
            }

            if (_currentBeamColors == null || _currentBeamColors.Length != beamCount)
            {
                _currentBeamColors = new Color[beamCount];
                _targetBeamColors = new Color[beamCount];
            }

            // At zero intensity the current colours are not refreshed from the beams, so a blend
            // starts from the stored values.
            if(_lightGroup.Intensity == 0) return;
            
            for (int i = 0; i < beamCount; i++)
            {
                _currentBeamColors[i] = _lightGroup.GetColorOfBeam(i);
            }
        }

        private void PrepareRandomPerBeamTransition()
        {
            // The length comes from the stored array rather than from the group, so the targets
            // match the start array built by InitBeamColorArrays.
            int beamCount = _currentBeamColors?.Length ?? 0;
            if (beamCount == 0) return;

            NativeArray<Color> colorsNative = new NativeArray<Color>(beamCount, Allocator.TempJob);
            // Random.Range excludes its upper bound, so the seed runs from 1 to int.MaxValue - 1.
            // Unity.Mathematics.Random rejects a zero seed, and seed + index stays below 2^32, so
            // no beam's seed wraps to zero.
            GenerateRandomColorsJob job = new GenerateRandomColorsJob
            {
                seed = (uint)UnityEngine.Random.Range(1, int.MaxValue),
                colors = colorsNative
            };

            // With a batch size of 64, up to 64 beams run as one batch; Complete blocks until the
            // colours can be copied and the TempJob array disposed.
            JobHandle handle = job.Schedule(beamCount, 64);
            handle.Complete();

            for (int i = 0; i < beamCount; i++)
            {
                _targetBeamColors[i] = colorsNative[i];
            }

            colorsNative.Dispose();

            _isTransitioning = true;
            _transitionTime = 0f;
        }

        private void ApplyRandomPerBeamImmediate()
        {
            int beamCount = _lightGroup.GetBeams()?.Count ?? 0;
            if (beamCount == 0)
            {
                return;
            }

            // At zero intensity nothing is painted, and the start colours keep their previous
            // values.
            if(_lightGroup.Intensity == 0) return;
            
            NativeArray<Color> colorsNative = new NativeArray<Color>(beamCount, Allocator.TempJob);
            GenerateRandomColorsJob job = new GenerateRandomColorsJob
            {
                seed = (uint)UnityEngine.Random.Range(1, int.MaxValue),
                colors = colorsNative
            };

            JobHandle handle = job.Schedule(beamCount, 64);
            handle.Complete();

            for (int i = 0; i < beamCount; i++)
            {
                _lightGroup.SetColorPerBeam(i, colorsNative[i]);
                _currentBeamColors[i] = colorsNative[i];
            }

            colorsNative.Dispose();
        }

        private void ApplyRandomPerBeam()
        {
            if (!_isTransitioning || _currentBeamColors == null || _targetBeamColors == null)
            {
                return;
            }

            int beamCount = _currentBeamColors.Length;
            // The 0.0001 floor keeps a zero transition time from dividing by zero; t reaches 1 at
            // once.
            float t = Mathf.Clamp01(_transitionTime / Mathf.Max(_settings.transitionTime, 0.0001f));
            
            if(_lightGroup.Intensity == 0) return;
            
            for (int i = 0; i < beamCount; i++)
            {
                // With transitionTime 2 and 0.5 s elapsed, t is 0.25, so each beam sits a quarter
                // of the way from its start colour to its target.
                Color finalColor = Color.Lerp(_currentBeamColors[i], _targetBeamColors[i], t);
                _lightGroup.SetColorPerBeam(i, finalColor);
            }

            // At the end the targets become the current colours, so the next transition starts
            // from what is shown.
            if (t >= 1f)
            {
                _isTransitioning = false;
                for (int i = 0; i < beamCount; i++)
                {
                    _currentBeamColors[i] = _targetBeamColors[i];
                }
            }
        }

        [BurstCompile]
        private struct GenerateRandomColorsJob : IJobParallelFor
        {
            public uint seed;
            public NativeArray<Color> colors;

            public void Execute(int index)
            {
                // Each beam seeds its own generator from seed + index, so its three floats in [0,
                // 1) for red, green and blue differ per beam even though the job runs in parallel;
                // alpha is 1.
                var rand = new global::Unity.Mathematics.Random(seed + (uint)index);
                colors[index] = new Color(rand.NextFloat(), rand.NextFloat(), rand.NextFloat());
            }
        }

        private class OptimizedRandomPerBeamStrategy : IEffectStrategy
        {
            private readonly OptimizedRandomPerBeamEffect _effect;

            public OptimizedRandomPerBeamStrategy(OptimizedRandomPerBeamEffect effect)
            {
                _effect = effect;
            }

            public void Execute(float deltaTime)
            {
                // Returning before the timer update freezes a blend while intensity is zero, so it
                // resumes at the same t.
                if(_effect._lightGroup.Intensity == 0) return;
                
                if (_effect._isTransitioning)
                {
                    _effect._transitionTime += deltaTime;
                    _effect.ApplyEffectToLights();
                    
                    // This check and the t >= 1 branch in ApplyRandomPerBeam both end the blend by
                    // copying the targets into the start colours.
                    if (_effect._transitionTime >= _effect._settings.transitionTime)
                    {
                        _effect._isTransitioning = false;
                        int currentColorsLength = _effect._currentBeamColors.Length;
                        for (int i = 0; i < currentColorsLength; i++)
                        {
                            _effect._currentBeamColors[i] = _effect._targetBeamColors[i];
                        }
                    }
                }
                else
                {
                    // Outside a blend, ApplyRandomPerBeam returns at once, so the beams keep their
                    // last colours.
                    _effect.ApplyEffectToLights();
                }
            }
        }
    }
}
