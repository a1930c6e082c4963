/*
 * Plays a one-shot sweep across a beam group: a cursor moves from the first beam to the last and
 * back over the transition time, and beams positioned below the cursor shine at the maximum
 * intensity while the rest stay off. ApplyEffect installs a strategy that forwards each frame's
 * deltaTime. SetParameters and TriggerTransition blank the beams and restart the timer, and each
 * frame computes the on/off pattern in a Burst parallel job that completes before the values are
 * copied to the beams. When the timer reaches the transition time, the last frame leaves every
 * beam at 0 and the effect stays idle until the next trigger.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class OptimizedPingPongIntensityEffect : AbstractLightEffect
    {
        [BurstCompile]
        private struct PingPongIntensityJob : IJobParallelFor
        {
            [ReadOnly] public int count;
            [ReadOnly] public float cursor;
            [ReadOnly] public float maxI;
            [ReadOnly] public bool forwardDirection;
            /// <summary>
            /// Needed because in reverse mode an index writes a slot other than its own, which the
            /// parallel-for safety checks would otherwise reject.
            /// </summary>
            [NativeDisableParallelForRestriction] public NativeArray<float> intensities;
            
            public void Execute(int index)
            {
                int realIndex = forwardDirection ? index : (count - 1) - index;
                intensities[realIndex] = (index < cursor) ? maxI : 0f;
            }
        }

        private float _transitionTimer;
        private bool _isActive;
        private ShapeBeamType _currentShapeBeamType;

        private PingPongIntensityEffectSettings _settings =>
            _effectSettings as PingPongIntensityEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedPingPongIntensityStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            ResetState();
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null || _lightGroup == null)
            {
                return;
            }

            // A non-positive duration keeps the previous transition time but still restarts the
            // sweep.
            if (duration > 0)
            {
                _settings.transitionTime = duration;
            }
            
            _currentShapeBeamType = shapeBeamType;
                
            _transitionTimer = 0f;
            _isActive = true;
            
            // Beams start dark, so the sweep builds up from zero.
            if (_lightGroup is AbstractLightGroup abstractGroup)
            {
                var beams = abstractGroup.GetBeams();
                for (int i = 0; i < beams.Count; ++i)
                {
                    beams[i].intensityGlobal = 0f;
                }
            }
        }

        public override void ApplyEffectToLights(float deltaTime = 0)
        {
            ApplyEffectToLightsWithJob(deltaTime);
        }

        public void ApplyEffectToLightsWithJob(float deltaTime)
        {
            if (!_isActive || _settings == null || _lightGroup == null)
            {
                return;
            }

            if (_lightGroup.Intensity == 0)
            {
                return;
            }
            
            if (!(_lightGroup is AbstractLightGroup abstractGroup))
            {
                return;
            }

            var beams = abstractGroup.GetBeams();
            int count = beams.Count;
            if (count == 0)
            {
                return;
            }

            float dur = Mathf.Max(_settings.transitionTime, 0.0001f);

            // Once the timer reaches the duration it is clamped there and the effect is marked
            // idle. This frame still runs with the clamped time, which puts the cursor back at 0
            // and turns every beam off.
            _transitionTimer += deltaTime;
            if (_transitionTimer >= dur)
            {
                _transitionTimer = dur;
                _isActive = false;
            }

            float maxI = GetAdjustedMaxIntensity(_currentShapeBeamType);
            // The elapsed fraction is scaled to 2 × count and folded back with PingPong. With 4
            // beams and a 1 s duration, 0.25 s gives cursor 2 (two beams on), 0.5 s gives 4 (all
            // on), and 0.75 s gives 2 again.
            float cursor = Mathf.PingPong(_transitionTimer / dur * (count * 2f), count);
            // A TempJob array sized to the beam count; the job fills it, its values are copied to
            // the beams, and it is disposed in this same call.
            var intensityArr = new NativeArray<float>(count, Allocator.TempJob);

            var job = new PingPongIntensityJob
            {
                count             = count,
                cursor            = cursor,
                maxI              = maxI,
                forwardDirection  = _settings.forwardDirection,
                intensities       = intensityArr
            };

            var handle = job.Schedule(count, 64);
            handle.Complete();

            for (int i = 0; i < count; i++)
            {
                beams[i].intensityGlobal = intensityArr[i];
            }

            intensityArr.Dispose();
        }

        private void ResetState()
        {
            // Marks the effect active so a sweep starts right after SetParameters, from time 0
            // with the beams blanked.
            _isActive = true;
            _transitionTimer = 0f;
            
            if (_lightGroup is AbstractLightGroup abstractGroup)
            {
                var beams = abstractGroup.GetBeams();
                for (int i = 0; i < beams.Count; ++i)
                {
                    beams[i].intensityGlobal = 0f;
                }
            }
        }

        /// <summary>
        /// Maximum intensity for the sweep: the configured level, multiplied by 1000 for a laser
        /// ray.
        /// </summary>
        private float GetAdjustedMaxIntensity(ShapeBeamType shapeBeamType = ShapeBeamType.None)
        {
            float r = _settings.maxIntensity;

            switch (shapeBeamType)
            {
                case ShapeBeamType.LaserRay:
                    return r * 1000;
            }

            return r;
        }

        private class OptimizedPingPongIntensityStrategy : IEffectStrategy
        {
            private readonly OptimizedPingPongIntensityEffect _effect;

            public OptimizedPingPongIntensityStrategy(OptimizedPingPongIntensityEffect effect)
            {
                _effect = effect;
            }

            public void Execute(float deltaTime)
            {
                // A null group compares unequal to 0 here and falls through to
                // ApplyEffectToLights, which returns on its null check.
                if (_effect._lightGroup?.Intensity == 0)
                {
                    return;
                }
                
                _effect.ApplyEffectToLights(deltaTime);
            }
        }
    }
}
