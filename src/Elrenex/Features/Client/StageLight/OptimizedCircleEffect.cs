/*
 * Aims each beam of a light group away from the group's centre and pitches it by an angle that
 * moves from a start value to a target value, computing the rotations in a Burst-compiled parallel
 * job. ApplyEffect stores the group, averages the beam positions into _center and installs the
 * nested strategy. TriggerTransition copies the angles from the settings and arms the transition.
 * Each Execute call advances the shared angle and calls ApplyEffectToLights. Within a single call,
 * that method copies positions into native arrays, runs CircleJob to completion, writes the
 * rotations back and disposes the arrays.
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
    public class OptimizedCircleEffect : AbstractLightEffect
    {
        private float _currentAngle;
        private float _startAngle;
        private float _targetAngle;
        private float _transitionTime;
        private bool _isTransitioning;
        private bool _isActive;
        private Vector3 _center = Vector3.zero;
        
        private Vector3[] _originalPositions;
        
        private CircleRotateEffectSettings _settings => _effectSettings as CircleRotateEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            
            List<VolumetricLightBeamSD> beams = _lightGroup.GetBeams();
            if (beams == null || beams.Count == 0) return;

            int beamCount = beams.Count;
            _center = Vector3.zero;
            
            for (int i = 0; i < beamCount; i++)
            {
                _center += beams[i].transform.localPosition;
            }
            // Beams at (-1,0,0) and (3,0,2) give a centre of (1,0,1). It is computed only here, so
            // the job uses this point even if beams move afterwards.
            _center /= beamCount;

            SetStrategy(new OptimizedCircleStrategy(this));
        }
        
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            
            // Reads the _lightGroup that ApplyEffect assigns; the slot of a null beam keeps
            // Vector3.zero.
            List<VolumetricLightBeamSD> beams = _lightGroup.GetBeams();
            if (beams != null)
            {
                _originalPositions = new Vector3[beams.Count];
                for (int i = 0; i < beams.Count; i++)
                {
                    if (beams[i] != null)
                    {
                        _originalPositions[i] = beams[i].transform.localPosition;
                    }
                }
            }
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null) return;

            // A positive duration replaces the stored transitionTime. The angles are used exactly
            // as stored in the settings.
            if (duration > 0) _settings.transitionTime = duration;

            _startAngle = _settings.angleOrigin;
            _targetAngle = _settings.angleTarget;
            _currentAngle = _startAngle;
            _transitionTime = 0f;
            _isTransitioning = true;
            _isActive = true;
        }
        
        private class OptimizedCircleStrategy : IEffectStrategy
        {
            private readonly OptimizedCircleEffect _effect;
            
            public OptimizedCircleStrategy(OptimizedCircleEffect effect) => _effect = effect;
            
            public void Execute(float deltaTime)
            {
                // With zero intensity the frame is skipped before the timer advances, so the
                // transition pauses.
                if (_effect._lightGroup.Intensity == 0) return;
                if (_effect._settings == null || !_effect._isActive) return;
                
                CircleRotateEffectSettings settings = _effect._settings;

                if (_effect._isTransitioning)
                {
                    _effect._transitionTime += deltaTime;
                    // The 0.01 floor prevents division by zero. Example: transitionTime 4 with 1 s
                    // elapsed gives t 0.25, so angles 0 to 40 give 10.
                    float t = Mathf.Clamp01(_effect._transitionTime / Mathf.Max(settings.transitionTime, 0.01f));
                    
                    _effect._currentAngle = Mathf.Lerp(_effect._startAngle, _effect._targetAngle, t);
                    
                    _effect.ApplyEffectToLights(1f);
                    
                    // Once t reaches 1 both flags clear, and Execute writes nothing more until
                    // TriggerTransition arms a new transition.
                    if (t >= 1.0f)
                    {
                        _effect._isTransitioning = false;
                        _effect._isActive = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// The pitch comes from _currentAngle, and the argument is not passed on.
        /// </summary>
        public override void ApplyEffectToLights(float t = 0.0f) => ApplyEffectToLightsWithJob();

        public void ApplyEffectToLightsWithJob()
        {
            List<VolumetricLightBeamSD> beamList = _lightGroup.GetBeams();
            if (beamList == null || beamList.Count == 0) return;

            int beamCount = beamList.Count;
            
            if (_lightGroup.Intensity == 0) return;

            NativeArray<float3> currentPositions = new NativeArray<float3>(beamCount, Allocator.TempJob);
            // TempJob allocations are owned by this method and are disposed after the write-back
            // loop.
            NativeArray<quaternion> results = new NativeArray<quaternion>(beamCount, Allocator.TempJob);

            for (int i = 0; i < beamCount; i++)
            {
                currentPositions[i] = beamList[i].transform.localPosition;
            }

            CircleJob job = new CircleJob
            {
                center = _center,
                currentAngle = _currentAngle,
                currentPositions = currentPositions,
                results = results
            };

            // Work runs in batches of 64 indices. Complete blocks the main thread until every
            // index is written, and that must happen before results is read.
            JobHandle handle = job.Schedule(beamCount, 64);
            handle.Complete();

            for (int i = 0; i < beamCount; i++)
            {
                VolumetricLightBeamSD beam = beamList[i];
                // Null beams are skipped only when writing back; their slots are still computed.
                if (beam == null) continue;

                beam.transform.localRotation = results[i];
            }

            currentPositions.Dispose();
            results.Dispose();
        }

        [BurstCompile]
        private struct CircleJob : IJobParallelFor
        {
            [ReadOnly] public float3 center;
            [ReadOnly] public float currentAngle;
            [ReadOnly] public NativeArray<float3> currentPositions;

            public NativeArray<quaternion> results;

            public void Execute(int index)
            {
                // normalizesafe returns a zero vector for an offset with no length, and the next
                // check catches that case.
                float3 ray = math.normalizesafe(currentPositions[index] - center);

                // A beam sitting at the centre gets the identity rotation instead of an outward
                // aim.
                if (math.all(math.abs(ray) < 1e-06f))
                {
                    results[index] = quaternion.identity;
                    return;
                }

                // The base rotation faces along the ray with world up as up. The pitch of
                // currentAngle degrees about local X is applied on the right, so it tilts the beam
                // in its own frame. The rotation order is irrelevant because only X is non-zero.
                quaternion baseRotation = quaternion.LookRotation(ray, math.up());
                quaternion pitch        = quaternion.Euler(math.radians(currentAngle), 0f, 0f, math.RotationOrder.ZXY);
                quaternion finalRotation = math.mul(baseRotation, pitch);

                results[index] = finalRotation;
            }
        }
    }
}
