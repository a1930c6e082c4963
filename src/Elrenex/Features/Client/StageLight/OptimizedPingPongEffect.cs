/*
 * Swings every non-null beam of a light group together, back and forth between two Euler
 * orientations taken from the settings, timed by a running clock. SetParameters resets the clocks,
 * marks the effect active and applies the first pose. Each Execute call advances _pingPongTime and
 * calls ApplyEffectToLights. That method derives one angle from the clock and negates one
 * component for a mirrored group. A Burst job copies the angle into every slot, and the result is
 * written as each beam's local rotation.
 */
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public partial class OptimizedPingPongEffect : AbstractLightEffect
    {
        private Vector3 _currentAngles;
        private Vector3 _startAngles; 
        private Vector3 _targetAngles;
        private float _transitionTime;
        /// <summary>
        /// Grows without bound; the modulo in ApplyEffectToLightsWithJob folds it back into a
        /// single cycle.
        /// </summary>
        private float _pingPongTime;
        private bool _isTransitioning;
        private bool _isActive;
        
        private PingPongEffectSettings _settings => _effectSettings as PingPongEffectSettings;
        
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedPingPongStrategy(this));
        }
        
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            
            _currentAngles = _settings.angleMin;
            _startAngles   = _settings.angleMin;
            _targetAngles  = _settings.angleMax;
            _transitionTime = 0f;
            _pingPongTime   = 0f;
            // The transition branch in Execute starts disabled. The swing is driven by
            // _pingPongTime either way.
            _isTransitioning = false;
            _isActive = true;
            
            ApplyEffectToLights(0f);
        }
        
        private class OptimizedPingPongStrategy : IEffectStrategy
        {
            private readonly OptimizedPingPongEffect _effect;
            
            public OptimizedPingPongStrategy(OptimizedPingPongEffect effect) => _effect = effect;
            
            public void Execute(float deltaTime)
            {
                if (_effect._lightGroup.Intensity == 0) return;
                if (_effect._settings == null || !_effect._isActive) return;
                
                PingPongEffectSettings settings = _effect._settings;

                // The clock advances before the transition check, so it runs on every active frame
                // that has non-zero intensity.
                _effect._pingPongTime += deltaTime;

                if (_effect._isTransitioning)
                {
                    _effect._transitionTime += deltaTime;
                    float t = Mathf.Clamp01(_effect._transitionTime / settings.transitionTime);
                    _effect._currentAngles = Vector3.Lerp(_effect._startAngles, _effect._targetAngles, t);

                    // Swapping start and target and resetting the timer reverses the direction
                    // while keeping _isTransitioning true, so _currentAngles shuttles between the
                    // two ends, for example from (0,0,0) to (0,30,0) and back.
                    if (t >= 1.0f)
                    {
                        (_effect._startAngles, _effect._targetAngles)
                            = (_effect._targetAngles, _effect._startAngles);
                        _effect._transitionTime = 0f;
                        _effect._isTransitioning = true;
                    }
                }

                // The pose written comes from _pingPongTime and the settings, not from
                // _currentAngles.
                _effect.ApplyEffectToLights(1f);
            }
        }
        
        public override void ApplyEffectToLights(float t = 0.0f) => ApplyEffectToLightsWithJob();

        public void ApplyEffectToLightsWithJob()
        {
            if (_lightGroup.Intensity == 0) return;

            List<VolumetricLightBeamSD> beamList = _lightGroup.GetBeams();
            if (beamList == null || beamList.Count == 0) return;

            int beamCount = beamList.Count;

            float transitionDuration = Mathf.Max(_settings.transitionTime, 0.01f);
            // Example: transitionTime 2 with a clock of 3 gives progress 0.5. The 0.01 floor
            // avoids a modulo and division by zero.
            float cycleProgress  = (_pingPongTime % transitionDuration) / transitionDuration;
            // The sine of the progress times Constants.FULL_CYCLE_RADIANS is shifted by
            // SIN_OFFSET_TO_POSITIVE and scaled by SIN_TO_UNIT_SCALE to give a blend factor.
            // Vector3.Lerp clamps that factor to 0..1.
            float mixedPingPong  = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;

            Vector3 beamAngle = Vector3.Lerp(_settings.angleMin, _settings.angleMax, mixedPingPong);
            
            MirrorAxis mirrorAxis = _lightGroup.GetMirrorAxis();
            // Negates the chosen Euler component for mirrored groups; any other MirrorAxis value
            // leaves the angle unchanged.
            switch (mirrorAxis)
            {
                case MirrorAxis.X:
                    beamAngle = new Vector3(-beamAngle.x, beamAngle.y, beamAngle.z);
                    break;
                case MirrorAxis.Y:
                    beamAngle = new Vector3(beamAngle.x, -beamAngle.y, beamAngle.z);
                    break;
                case MirrorAxis.Z:
                    beamAngle = new Vector3(beamAngle.x, beamAngle.y, -beamAngle.z);
                    break;
            }


            NativeArray<Vector3> results = new NativeArray<Vector3>(beamCount, Allocator.TempJob);

            PingPongJob job = new PingPongJob
            {
                beamAngle = beamAngle,
                results   = results
            };

            JobHandle handle = job.Schedule(beamCount, 64);
            // Complete must finish before results is read and disposed.
            handle.Complete();

            for (int i = 0; i < beamCount; i++)
            {
                VolumetricLightBeamSD beam = beamList[i];
                if (beam == null) continue;
                beam.transform.localRotation = Quaternion.Euler(results[i]);
            }

            results.Dispose();
        }

        [BurstCompile]
        private struct PingPongJob : IJobParallelFor
        {
            [ReadOnly] public Vector3 beamAngle;

            public NativeArray<Vector3> results;

            public void Execute(int index)
            {
                // Every index receives the same angle, so all beams point alike.
                results[index] = beamAngle;
            }
        }
    }
}
