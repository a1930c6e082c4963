/*
 * Spreads the beams of a laser array group across a flat fan whose total width moves between a
 * start spread angle and a target spread angle, and rotates the whole group through Euler angles.
 * SetParameters loads the spread limits, marks the effect active and applies the start pose.
 * TriggerTransition reloads the spreads and decides whether a transition is needed. Each Execute
 * call advances the shared timer and passes the progress t to ApplyEffectToLights. That method
 * runs FanJob to get one yaw per beam, writes those yaws to the beams and then sets the group
 * rotation.
 */
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using Unity.Mathematics;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class OptimizedFanEffect : AbstractLightEffect
    {
        /// <summary>
        /// Full Euler angles, applied as a whole to the group's transform.
        /// </summary>
        private Vector3 _currentAngle;
        private float _currentSpreadAngle;
        private float _startSpreadAngle;
        private float _targetSpreadAngle;
        private float _transitionTime;
        private bool _isTransitioning;
        /// <summary>
        /// Set only in SetParameters, so Execute does nothing until SetParameters has run.
        /// </summary>
        private bool _isActive;
        
        private FanEffectSettings _settings => _effectSettings as FanEffectSettings;
        
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedFanStrategy(this));
        }
        
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            
            // SetParameters starts from minSpreadAngle and maxSpreadAngle. TriggerTransition
            // instead reloads from spreadAngleOrigin and targetSpreadAngle.
            _startSpreadAngle = _settings.minSpreadAngle;
            _targetSpreadAngle = _settings.maxSpreadAngle;
            _currentAngle = _settings.angleOrigin;
            _currentSpreadAngle = _startSpreadAngle;
            _transitionTime = 0f;
            _isTransitioning = true;
            _isActive = true;
            
            // Passing t 0 shows the start spread at once.
            ApplyEffectToLights(0f);
        }
        
        public override void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_effectSettings == null) return;
            
            _startSpreadAngle = _settings.spreadAngleOrigin;
            _targetSpreadAngle = _settings.targetSpreadAngle;
            
            bool spreadAnglesMatch = Mathf.Approximately(_startSpreadAngle, _targetSpreadAngle);
            bool anglesMatch = _settings.angleOrigin == _settings.angleTarget;

            // When neither the spreads nor the group angles differ, the current values snap to the
            // origin and no transition is started.
            if (spreadAnglesMatch && anglesMatch)
            {
                _currentSpreadAngle = _startSpreadAngle;
                _currentAngle = _settings.angleOrigin;
                _isTransitioning = false;
            }
            else
            {
                _isTransitioning = true;
            }

            if (duration > 0) _settings.transitionTime = duration;
            
            // The timer restarts at zero, so every new transition begins from the origin values.
            _transitionTime = 0f;
        }
        
        private class OptimizedFanStrategy : IEffectStrategy
        {
            private readonly OptimizedFanEffect _effect;
            
            public OptimizedFanStrategy(OptimizedFanEffect effect) => _effect = effect;
            
            public void Execute(float deltaTime)
            {
                if (_effect._lightGroup.Intensity == 0) return;
                if (_effect._settings == null || !_effect._isActive) return;
                
                FanEffectSettings settings = _effect._settings;

                if (_effect._isTransitioning)
                {
                    // A non-positive transitionTime jumps straight to the targets in one frame.
                    if (settings.transitionTime <= 0.0f)
                    {
                        _effect._isTransitioning = false;
                        _effect._currentAngle = settings.angleTarget;
                        _effect._currentSpreadAngle = settings.targetSpreadAngle;
                        _effect.ApplyEffectToLights(1.0f);
                        return;
                    }
                    
                    _effect._transitionTime += deltaTime;
                    // Example: transitionTime 4 with 1 s elapsed gives t 0.25, and that same t
                    // drives both the group angles and the per-beam yaws.
                    float t = Mathf.Clamp01(_effect._transitionTime / settings.transitionTime);

                    _effect._currentAngle = Vector3.Lerp(settings.angleOrigin, settings.angleTarget, t);

                    if (!Mathf.Approximately(_effect._startSpreadAngle, _effect._targetSpreadAngle))
                    {
                        _effect._currentSpreadAngle = Mathf.Lerp(_effect._startSpreadAngle, _effect._targetSpreadAngle, t);
                    }
                    else
                    {
                        _effect._currentSpreadAngle = _effect._startSpreadAngle;
                    }

                    // After t reaches 1, later frames take the else branch and reapply the pose
                    // with t 1 while the effect is active.
                    if (t >= 1.0f)
                    {
                        _effect._isTransitioning = false;
                    }

                    _effect.ApplyEffectToLights(t);
                }
                else
                {
                    _effect.ApplyEffectToLights(1.0f);
                }
            }
        }
        
        public override void ApplyEffectToLights(float t = 0.0f) => ApplyEffectToLightsWithJob(t);

        public void ApplyEffectToLightsWithJob(float t = 0.0f)
        {
            // Only a LaserArrayLightGroup is moved; any other group type is left unchanged.
            if (_lightGroup is not LaserArrayLightGroup arrayLightGroup) return;
            
            List<VolumetricLightBeamSD> beamList = arrayLightGroup.GetBeams();
            if (beamList == null || beamList.Count == 0) return;

            int   beamCount        = beamList.Count;
            float startHalfSpread  = _startSpreadAngle / 2.0f;
            float targetHalfSpread = _targetSpreadAngle / 2.0f;

            // This is the gap between neighbouring beams, so the first beam sits at minus half the
            // spread and the last at plus half. Example: 5 beams with a spread of 40 give a step
            // of 10 and angles -20, -10, 0, 10, 20. With fewer than two beams the step is 0, which
            // avoids division by zero.
            float startAngleStep = beamCount > 1 ? _startSpreadAngle / (beamCount - 1) : 0f;
            float targetAngleStep= beamCount > 1 ? _targetSpreadAngle / (beamCount - 1) : 0f;

            if (_lightGroup.Intensity == 0) return;

            NativeArray<float> beamAngles = new NativeArray<float>(beamCount, Allocator.TempJob);

            FanJob job = new FanJob
            {
                beamCount        = beamCount,
                startHalfSpread  = startHalfSpread,
                targetHalfSpread = targetHalfSpread,
                startAngleStep   = startAngleStep,
                targetAngleStep  = targetAngleStep,
                t                = t,
                angles           = beamAngles
            };

            JobHandle handle = job.Schedule(beamCount, 64);
            // Complete must finish before beamAngles is read and disposed.
            handle.Complete();

            for (int i = 0; i < beamCount; i++)
            {
                if (beamList[i] == null) continue;
                
                // Each beam only yaws about local Y, and this replaces any earlier rotation on its
                // other axes.
                Quaternion targetRotation = Quaternion.Euler(0, beamAngles[i], 0f);
                beamList[i].transform.localRotation = targetRotation;
            }

            beamAngles.Dispose();

            arrayLightGroup.transform.localRotation = Quaternion.Euler(_currentAngle);
        }

        [BurstCompile]
        private struct FanJob : IJobParallelFor
        {
            [ReadOnly] public int   beamCount;
            [ReadOnly] public float startHalfSpread;
            [ReadOnly] public float targetHalfSpread;
            [ReadOnly] public float startAngleStep;
            [ReadOnly] public float targetAngleStep;
            [ReadOnly] public float t;
            
            public NativeArray<float> angles;

            public void Execute(int index)
            {
                float startAngle = startAngleStep * index - startHalfSpread;
                float targetAngle= targetAngleStep * index - targetHalfSpread;

                // Each beam's angle is blended between its own start slot and target slot.
                // Example: with 3 beams, spreads 20 and 60 give -10, 0, 10 and -30, 0, 30, so t
                // 0.5 yields -20, 0, 20. When the spreads are equal the blend is skipped.
                float currentAngle = Mathf.Approximately(startHalfSpread * 2.0f, targetHalfSpread * 2.0f)
                    ? startAngle
                    : Mathf.Lerp(startAngle, targetAngle, t);

                angles[index] = currentAngle;
            }
        }
    }
}
