/*
 * Animates a group of beams as a continuous wave between angleMin and angleMax, with each beam's
 * phase set by a propagation mode: even/odd, a smooth gradient along the row, or distance from the
 * centre. Each frame the strategy's Execute advances _waveTime and recomputes every beam.
 * ApplyEffectToLightsWithJob turns _waveTime into a cycle fraction, a Burst job writes one
 * rotation per beam index into a temporary array, and the main thread mirrors and assigns them.
 * TriggerTransition picks the mode, may change the shared transitionTime and restarts both timers.
 * _currentAngles swings between the endpoints and is what TriggerTransition compares against.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class OptimizedWaveEffect : AbstractLightEffect
    {
        private WaveEffectSettings _settings => _effectSettings as WaveEffectSettings;
        
        private Vector3 _currentAngles; // Góc hiện tại của sóng
        private Vector3 _startAngles; // Góc bắt đầu của transition
        private Vector3 _targetAngles; // Góc đích của transition
        /// <summary>
        /// Seconds elapsed in the current endpoint swing, reset at each reversal. Execute divides
        /// it by transitionTime to get a 0-1 fraction.
        /// </summary>
        private float _transitionTime; // Thời gian transition (0-1)
        private float _waveTime; // Thời gian sóng liên tục
        /// <summary>
        /// The transitionTime seen on the last frame. A change in the settings makes Execute reset
        /// both timers, so the wave restarts from phase zero.
        /// </summary>
        private float _lastTransitionTime;
        private bool _isTransitioning;
        private bool _isActive;
        private WaveEffectSettings.WavePropagationMode _curentModeWave;
        /// <summary>
        /// Sign applied to the centre-outward phase offset, so the wave runs one way or the other
        /// from the centre.
        /// </summary>
        private int _centerDir = 1; // 1 = ngoài ra trái, -1 = ngoài ra phải
        
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedWaveStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            _currentAngles = _settings.angleMin;
            _startAngles = _settings.angleMin;
            _targetAngles = _settings.angleMax;

            _transitionTime = 0f;
            _waveTime = 0f;
            _lastTransitionTime = _settings.transitionTime;
            _isTransitioning = false;
            _isActive = true;
            _curentModeWave = _settings.propagationMode;
            
            // Random.value above 0.5 gives 1, otherwise -1, so each direction is about equally
            // likely.
            _centerDir = UnityEngine.Random.value > 0.5f ? 1 : -1;
        }
        
        public override void ApplyEffectToLights(float t = 0)
        {
            ApplyEffectToLightsWithJob();
        }

        public override void TriggerTransition(
            float duration = 0f,
            ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
        {
            if (_settings == null) return;

            if (_settings.usedRandomModeWave)
            {
                // Random.Range with int bounds excludes the upper bound, so any declared mode can
                // be picked. The pick is written back to the settings, so a later non-random
                // trigger keeps it through the else branch.
                var values = System.Enum.GetValues(typeof(WaveEffectSettings.WavePropagationMode));
                _curentModeWave = (WaveEffectSettings.WavePropagationMode)values.GetValue(
                    UnityEngine.Random.Range(0, values.Length));
                _settings.propagationMode = _curentModeWave;
            }
            else
            {
                _curentModeWave = _settings.propagationMode;
            }

            if (duration > 0)
            {
                _settings.transitionTime = duration;
            }

            _startAngles = _currentAngles;

            // Unity's Vector3 == tolerates only a tiny difference, so a pose caught mid-swing
            // matches neither endpoint and is sent back toward angleMin.
            bool isCurrentMin = _currentAngles == _settings.angleMin;
            bool isCurrentMax = _currentAngles == _settings.angleMax;

            if (isCurrentMin && isCurrentMax)
            {
                _isTransitioning = false;
            }
            else
            {
                _targetAngles = isCurrentMin ? _settings.angleMax : _settings.angleMin;
                _isTransitioning = true;
            }

            // Syncing _lastTransitionTime here keeps Execute from treating a new duration as a
            // settings change and resetting the timers a second time.
            _waveTime = 0f;
            _transitionTime = 0f;
            _lastTransitionTime = _settings.transitionTime;
        }

        public void ApplyEffectToLightsWithJob()
        {
            // Skip nếu intensity = 0
            if (_lightGroup.Intensity == 0f)
                return;

            var beams = _lightGroup.GetBeams();
            if (beams == null || beams.Count == 0) return;

            int beamCount = beams.Count;

            // Tính toán cycle progress
            float cycleTime = _settings.transitionTime;
            // Example: with syncWaveWithTransition off and customWaveCycleTime 0, the cycle falls
            // back to 1 s, so a _waveTime of 2.25 gives a cycleProgress of 0.25.
            float actualCycleTime = _settings.syncWaveWithTransition
                ? cycleTime
                : (_settings.customWaveCycleTime > 0 ? _settings.customWaveCycleTime : 1.0f);
            float cycleProgress = (_waveTime % actualCycleTime) / actualCycleTime;

            // Khởi tạo Job
            var results = new NativeArray<Vector3>(beamCount, Allocator.TempJob);

            // There is one rotation slot per beam index, including indices whose beam is null, so
            // results[i] lines up with beams[i]. The array is freed at the end of this method.
            var job = new WaveCalculationJob
            {
                beamCount = beamCount,
                angleMin = _settings.angleMin,
                angleMax = _settings.angleMax,
                mode = _curentModeWave,
                centerDir = _centerDir,
                cycleProgress = cycleProgress,
                centerOutwardCycles = _settings.centerOutwardCycles,
                centerOutwardPulseAtCenter = _settings.centerOutwardPulseAtCenter,
                results = results
            };

            // Schedule và complete job
            JobHandle jobHandle = job.Schedule(beamCount, 64);
            // Completing at once blocks until every index is computed, which the loop below needs
            // before it reads results. With batches of 64 indices, a group of 64 or fewer beams
            // runs as a single batch.
            jobHandle.Complete();

            // Apply results to beams
            for (int i = 0; i < beamCount; i++)
            {
                VolumetricLightBeamSD beam = beams[i];
                if (beam == null) continue;

                // results[i] holds the unmirrored rotation; the mirror axis is read again for each
                // beam.
                Vector3 beamRotation = results[i];

                // Apply mirror transformation
                var mirrorAxis = _lightGroup.GetMirrorAxis();
                switch (mirrorAxis)
                {
                    case MirrorAxis.X:
                        beamRotation = new Vector3(-beamRotation.x, beamRotation.y, beamRotation.z);
                        break;
                    case MirrorAxis.Y:
                        beamRotation = new Vector3(beamRotation.x, -beamRotation.y, beamRotation.z);
                        break;
                    case MirrorAxis.Z:
                        beamRotation = new Vector3(beamRotation.x, beamRotation.y, -beamRotation.z);
                        break;
                }

                beam.transform.localRotation = Quaternion.Euler(beamRotation);
            }

            // TempJob memory is not freed automatically, so without this call the native array
            // allocated each frame would leak.
            results.Dispose();
        }

        /// <summary>
        /// Computes, for one beam index, how far between angleMin and angleMax that beam sits.
        /// Every input is copied in each frame, so the job reads no managed state.
        /// </summary>
        [BurstCompile]
        private struct WaveCalculationJob : IJobParallelFor
        {
            [ReadOnly] public int beamCount;
            [ReadOnly] public Vector3 angleMin;
            [ReadOnly] public Vector3 angleMax;
            [ReadOnly] public WaveEffectSettings.WavePropagationMode mode;
            [ReadOnly] public int centerDir;
            [ReadOnly] public float cycleProgress;
            [ReadOnly] public float centerOutwardCycles;
            [ReadOnly] public bool centerOutwardPulseAtCenter;

            public NativeArray<Vector3> results;

            public void Execute(int index)
            {
                float waveProgress = 0f;

                // Tính toán waveProgress dựa trên chế độ
                switch (mode)
                {
                    case WaveEffectSettings.WavePropagationMode.EvenOdd:
                        // Even indices use one phase constant and odd indices the other, so
                        // neighbouring beams move with a fixed phase gap.
                        int parity = index % 2;
                        float phaseOffsetEO = parity == 0 ? Constants.PHASE_OFFSET_EVEN : Constants.PHASE_OFFSET_HALF_CYCLE;
                        waveProgress = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress + phaseOffsetEO) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;
                        break;

                    case WaveEffectSettings.WavePropagationMode.SmoothGradient:
                        // Example: 5 beams give offsets of 0, 0.25, 0.5, 0.75 and 1 times the
                        // full-cycle constant for indices 0 to 4. A single beam gets 0, which
                        // avoids dividing by zero.
                        float indexBasedPhaseOffset = beamCount > 1
                            ? (float)index / (beamCount - 1) * Constants.FULL_CYCLE_RADIANS
                            : 0f;
                        waveProgress = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress + indexBasedPhaseOffset) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;
                        break;

                    case WaveEffectSettings.WavePropagationMode.CenterOutward:
                        // With one beam, centerIndex would be 0 and the distance would divide by
                        // zero, so that beam gets the plain, unshifted wave.
                        if (beamCount == 1)
                        {
                            waveProgress = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;
                        }
                        else
                        {
                            float centerIndex = (beamCount - 1) * 0.5f;
                            // Example: 5 beams give a centerIndex of 2. Indices 0 and 4 get
                            // distance 1, indices 1 and 3 get 0.5, and index 2 gets 0, so
                            // mirror-image beams share a phase. With an even count such as 4,
                            // centerIndex is 1.5 and no beam sits at distance 0.
                            float distanceFromCenter = Mathf.Abs(index - centerIndex) / centerIndex;
                            float centerOffset = distanceFromCenter * Constants.FULL_CYCLE_RADIANS * centerOutwardCycles * centerDir;
                            waveProgress = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress + centerOffset) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;

                            if (centerOutwardPulseAtCenter)
                            {
                                float centerInfluence = 1f - distanceFromCenter;
                                // Pulls each beam's progress toward 1 (the angleMax end) by a
                                // share of up to 30 percent. At the centre (influence 1) a value
                                // of 0.4 becomes 0.58; at the edges it is unchanged.
                                waveProgress = Mathf.Lerp(waveProgress, 1f, centerInfluence * 0.3f);
                            }
                        }

                        break;
                }

                // Tính toán rotation
                Vector3 beamRotation = Vector3.Lerp(angleMin, angleMax, waveProgress);
                // Each index writes only its own slot, as IJobParallelFor requires. A mode with no
                // case above leaves waveProgress at 0, so that beam lands at angleMin.
                results[index] = beamRotation;
            }
        }

        private class OptimizedWaveStrategy : IEffectStrategy
        {
            private readonly OptimizedWaveEffect _effect;
            
            public OptimizedWaveStrategy(OptimizedWaveEffect effect)
            {
                _effect = effect;
            }
            
            public void Execute(float deltaTime)
            {
                // Skip update khi intensity = 0 để tối ưu performance
                if (_effect._lightGroup.Intensity == 0f) return;
                
                // The intensity check above returns before _waveTime advances, so the wave freezes
                // in place while the group is dark.
                if (_effect._settings == null || !_effect._isActive)
                    return;

                var settings = _effect._settings;

                // Cập nhật thời gian sóng liên tục
                _effect._waveTime += deltaTime;

                // Catches a transitionTime change made outside TriggerTransition, which already
                // syncs _lastTransitionTime, and restarts the wave and swing timers.
                if (settings.transitionTime != _effect._lastTransitionTime)
                {
                    _effect._lastTransitionTime = settings.transitionTime;
                    _effect._waveTime = 0f;
                    _effect._transitionTime = 0f;
                }

                // Xử lý transition cho angle config
                if (_effect._isTransitioning)
                {
                    _effect._transitionTime += deltaTime;
                    float angleT = Mathf.Clamp01(_effect._transitionTime / settings.transitionTime);
                    _effect._currentAngles = Vector3.Lerp(_effect._startAngles, _effect._targetAngles, angleT);

                    // _isTransitioning stays true, so at each endpoint the endpoints swap and the
                    // swing reverses, repeating until the next trigger.
                    if (angleT >= 1f)
                    {
                        (_effect._startAngles, _effect._targetAngles) = (_effect._targetAngles, _effect._startAngles);
                        _effect._transitionTime = 0f;
                        _effect._isTransitioning = true;
                    }
                }

                // Luôn áp dụng effect với sóng liên tục
                _effect.ApplyEffectToLightsWithJob();
            }
        }
    }
}
