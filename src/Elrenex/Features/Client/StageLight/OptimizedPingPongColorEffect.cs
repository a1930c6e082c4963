/*
 * Cycles each beam of a light group between two colors, with beams phase-shifted so the gradient
 * travels across the group. The strategy adds each frame's delta to _pingPongTime and recomputes
 * all beam colors through a Burst job, which runs to completion before the colors are written to
 * the group. ApplyEffect must run before SetParameters, which applies colors at once, and both the
 * colors and the cycle length come from PingPongColorEffectSettings.
 */
using System;
using UnityEngine;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace Elrenex.Features.Client.StageLight
{
    public class OptimizedPingPongColorEffect : AbstractLightEffect
    {
        private float _pingPongTime;
        private bool _isActive;

        private PingPongColorEffectSettings _settings => _effectSettings as PingPongColorEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedPingPongColorStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            // Settings must be PingPongColorEffectSettings, because ApplyEffectToLights reads them
            // without a null check; the phase restarts at 0.
            _pingPongTime = 0f;
            _isActive = true;
            ApplyEffectToLights();
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            // Only non-zero durations restart the cycle; a negative one passes this check and is
            // replaced by the default transition time below.
            if (_settings == null || duration == 0) return;
            
            // In random mode both endpoints are redrawn on every transition; otherwise they keep
            // their configured values.
            _settings.startColor = _settings.randomColorMode ? new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) : _settings.startColor;
            _settings.endColor = _settings.randomColorMode ? new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) : _settings.endColor; 
            _settings.transitionTime = duration;
            
            if (_settings.transitionTime <= 0f)
            {
                _settings.transitionTime = Constants.DEFAULT_TRANSITION_TIME;
            }
            _pingPongTime = 0f;
        }

        public override void ApplyEffectToLights(float rotationTime = 0f)
        {
            ApplyEffectToLightsWithJob();
        }

        public void ApplyEffectToLightsWithJob()
        {
            if (_lightGroup == null || _lightGroup.GetBeams() == null || _lightGroup.GetBeams().Count == 0)
            {
                return;
            }

            int beamCount = _lightGroup.GetBeams().Count;
            
            // Returning before allocation means a dark group gets no color update and allocates
            // nothing.
            if(_lightGroup.Intensity == 0) return;
            
            
            // Mathf.PingPong(x, 1) goes 0 to 1 and back as x runs over 2, so a speed of 2/T makes
            // one round trip take T seconds. Example: T = 4 gives speed 0.5, and beam 0 reaches
            // endColor at 2 s; the 0.01 floor keeps the division finite.
            float pingPongSpeed = 2f / Mathf.Max(_settings.transitionTime, 0.01f);
            // Each beam's time is shifted by index/beamCount seconds; with 4 beams the shifts are
            // 0, 0.25, 0.5 and 0.75.
            float offsetPerBeam = 1f / beamCount;

            // Create NativeArray for job
            NativeArray<Color> colors = new NativeArray<Color>(beamCount, Allocator.TempJob);
            
            // Setup and schedule the job
            PingPongColorJob job = new PingPongColorJob
            {
                pingPongTime = _pingPongTime,
                pingPongSpeed = pingPongSpeed,
                offsetPerBeam = offsetPerBeam,
                startColor = _settings.startColor,
                endColor = _settings.endColor,
                colors = colors 
            };

            // Batch size 64; Complete blocks until the job finishes, so colors can be read on this
            // thread and then disposed, as TempJob memory must be.
            JobHandle handle = job.Schedule(beamCount, 64);
            handle.Complete();

            for (int i = 0; i < beamCount; i++)
            {
                _lightGroup.SetColorPerBeam(i,colors[i]);
            }

            colors.Dispose();
        }

        [BurstCompile]
        private struct PingPongColorJob : IJobParallelFor
        {
            [ReadOnly] public float pingPongTime;
            [ReadOnly] public float pingPongSpeed;
            [ReadOnly] public float offsetPerBeam;
            [ReadOnly] public Color startColor;
            [ReadOnly] public Color endColor;
            
            public NativeArray<Color> colors; // Output array

            /// <summary>
            /// Each index writes only its own slot, which IJobParallelFor requires for parallel
            /// batches.
            /// </summary>
            public void Execute(int index)
            {
                float t = Mathf.PingPong((pingPongTime + index * offsetPerBeam) * pingPongSpeed, 1f);
                colors[index] = Color.Lerp(startColor, endColor, t);
            }
        }

        private class OptimizedPingPongColorStrategy : IEffectStrategy
        {
            private readonly OptimizedPingPongColorEffect _effect;

            public OptimizedPingPongColorStrategy(OptimizedPingPongColorEffect effect)
            {
                _effect = effect;
            }

            public void Execute(float deltaTime)
            {
                // Time advances only while active, with settings and a lit group, so the phase
                // freezes while intensity is 0.
                if (_effect._settings == null || !_effect._isActive)
                {
                    return;
                }
              
                if(_effect._lightGroup.Intensity==0) return;
                
                _effect._pingPongTime += deltaTime;
                _effect.ApplyEffectToLights();
            }
        }
    }
}
