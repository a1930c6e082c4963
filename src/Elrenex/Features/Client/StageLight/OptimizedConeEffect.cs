/*
 * Places the beams of a laser array group evenly on a flat ring and tilts each one outward by half
 * a cone angle, which moves between a start value and a target value; the whole group is also
 * tilted. SetParameters loads the settings, marks the effect active and applies the start pose.
 * TriggerTransition reloads the cone angles and decides whether a transition is needed. Each
 * Execute call advances the shared timer and passes the progress t to ApplyEffectToLights. That
 * method fills native arrays in a Burst-compiled parallel job, writes each beam's local position
 * and rotation, then sets the group's rotation.
 */
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class OptimizedConeEffect : AbstractLightEffect
    {
        /// <summary>
        /// Euler angles: x and z tilt the group's transform, and y is added to every beam's azimuth
        /// in the job.
        /// </summary>
        private Vector3 _currentAngle;
        private float _currentConeAngle;
        private float _startConeAngle;
        private float _targetConeAngle;
        private float _transitionTime;
        private bool _isTransitioning;
        /// <summary>
        /// Set only in SetParameters, so Execute does nothing until SetParameters has run.
        /// </summary>
        private bool _isActive;

        private ConeEffectSettings _settings => _effectSettings as ConeEffectSettings;
        
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedConeStrategy(this));
        }
        
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            
            _startConeAngle = _settings.coneAngleOrigin;
            _targetConeAngle = _settings.coneAngleTarget;
            _currentAngle = _settings.angleOrigin;
            _currentConeAngle = _startConeAngle;
            _transitionTime = 0f;
            _isTransitioning = true;
            _isActive = true;
            
            // Passing t 0 places the beams at the start half-angle immediately.
            ApplyEffectToLights(0f);
        }
        
        public override void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_effectSettings == null) return;
            
            _startConeAngle = _settings.coneAngleOrigin;
            _targetConeAngle = _settings.coneAngleTarget;
            
            bool coneAnglesMatch = Mathf.Approximately(_startConeAngle, _targetConeAngle);
            bool anglesMatch = _settings.angleOrigin == _settings.angleTarget;

            // When neither the cone angles nor the group angles differ, the current values snap to
            // the origin and no transition is started.
            if (coneAnglesMatch && anglesMatch)
            {
                _currentConeAngle = _startConeAngle;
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
        
        private class OptimizedConeStrategy : IEffectStrategy
        {
            private readonly OptimizedConeEffect _effect;
            
            public OptimizedConeStrategy(OptimizedConeEffect effect) => _effect = effect;
            
            public void Execute(float deltaTime)
            {
                if (_effect._lightGroup.Intensity == 0) return;
                
                if (_effect._settings == null || !_effect._isActive) return;
                
                ConeEffectSettings settings = _effect._settings;

                if (_effect._isTransitioning)
                {
                    // A non-positive transitionTime jumps straight to the target values in one
                    // frame.
                    if (settings.transitionTime <= 0.0f)
                    {
                        _effect._isTransitioning = false;
                        _effect._currentAngle = settings.angleTarget;
                        _effect._currentConeAngle = settings.coneAngleTarget;
                        _effect.ApplyEffectToLights(1.0f);
                        return;
                    }
                    
                    _effect._transitionTime += deltaTime;
                    // Example: transitionTime 2 with 0.5 s elapsed gives t 0.25.
                    float t = Mathf.Clamp01(_effect._transitionTime / settings.transitionTime);

                    _effect._currentAngle = Vector3.Lerp(settings.angleOrigin, settings.angleTarget, t);

                    if (!Mathf.Approximately(_effect._startConeAngle, _effect._targetConeAngle))
                    {
                        _effect._currentConeAngle = Mathf.Lerp(_effect._startConeAngle, _effect._targetConeAngle, t);
                    }
                    else
                    {
                        _effect._currentConeAngle = _effect._startConeAngle;
                    }

                    // After t reaches 1, later frames take the else branch and reapply the pose
                    // with t 1 for as long as the effect is active.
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

            int beamCount = beamList.Count;
            float radius = _settings.radius;
            float startHalfAngle = _startConeAngle / 2.0f;
            float targetHalfAngle = _targetConeAngle / 2.0f;
            // The elevation is recomputed here from t instead of being read from
            // _currentConeAngle. Example: cone angles 30 to 60 at t 0.5 give half-angles 15 and
            // 30, so the elevation is 22.5.
            float elevationAngle = Mathf.Approximately(_startConeAngle, _targetConeAngle)
                ? startHalfAngle
                : Mathf.Lerp(startHalfAngle, targetHalfAngle, t);

            if (_lightGroup.Intensity == 0) return;

            NativeArray<Vector3> localPositions = new NativeArray<Vector3>(beamCount, Allocator.TempJob);
            NativeArray<quaternion> localRotations = new NativeArray<quaternion>(beamCount, Allocator.TempJob);

            ConeJob job = new ConeJob
            {
                beamCount       = beamCount,
                radius          = radius,
                elevationAngle  = elevationAngle,
                azimuthalBase   = _currentAngle.y,
                positions       = localPositions,
                rotations       = localRotations
            };

            JobHandle handle = job.Schedule(beamCount, 64);
            // Complete must finish before the arrays are read and disposed below.
            handle.Complete();

            for (int i = 0; i < beamCount; i++)
            {
                VolumetricLightBeamSD beam = beamList[i];
                if (beam == null) continue;
                beam.transform.localPosition = localPositions[i];
                beam.transform.localRotation = localRotations[i];
            }

            localPositions.Dispose();
            localRotations.Dispose();

            // Only x and z of _currentAngle go to the group, because y was already used as the
            // azimuth base.
            arrayLightGroup.transform.localRotation = Quaternion.Euler(_currentAngle.x, 0f, _currentAngle.z);
        }

        [BurstCompile]
        private struct ConeJob : IJobParallelFor
        {
            [ReadOnly] public int     beamCount;
            [ReadOnly] public float   radius;
            [ReadOnly] public float   elevationAngle;
            [ReadOnly] public float   azimuthalBase;

            public NativeArray<Vector3>   positions;
            public NativeArray<quaternion> rotations;

            public void Execute(int index)
            {
                // Beams are spaced by Constants.FULL_ROTATION_DEGREES divided by the beam count
                // and shifted by azimuthalBase. With 4 beams, index 2 sits at half that constant
                // plus the base. The result is converted to radians.
                float azimuthalAngle = (Constants.FULL_ROTATION_DEGREES / (float)beamCount * index + azimuthalBase) * Mathf.Deg2Rad;

                float x = math.cos(azimuthalAngle) * radius;
                float z = math.sin(azimuthalAngle) * radius;
                // radius sets the distance from the group origin, and y stays 0, so the ring lies
                // in the local XZ plane.
                positions[index] = new Vector3(x, 0f, z);

                // Forward points from the group origin through the beam's position, with world up
                // as up. The beam is then pitched about its local X axis by elevationAngle
                // degrees.
                float3     localFwd = math.normalize(new float3(x, 0f, z));
                quaternion lookRot  = quaternion.LookRotation(localFwd, math.up());
                lookRot = math.mul(lookRot, quaternion.Euler(math.radians(elevationAngle), 0f, 0f));

                rotations[index] = lookRot;
            }
        }
    }
}
