/*
 * Sweeps each beam's colour back and forth between a start colour and an end colour, with the
 * beams phase-shifted along the group. ApplyEffect installs a strategy whose Execute adds frame
 * time to a shared clock and repaints. SetParameters and TriggerTransition reset that clock to 0,
 * and TriggerTransition also sets the cycle length from its duration. All work stops while the
 * group's intensity is zero.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Non-job version of the ping-pong sweep; it skips null beams but keeps their slots in the
    /// phase offsets.
    /// </summary>
    public  class PingPongColorEffect : AbstractLightEffect
    {
        private float _pingPongTime;
        private bool _isActive;

        private PingPongColorEffectSettings _settings => _effectSettings as PingPongColorEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            if (lightGroup == null)
            {
                // Without a group no strategy is installed, so the effect stays idle.
                Debug.LogError("[PingPongColorEffect] LightGroup is null in ApplyEffect!");
                return;
            }
            _lightGroup = lightGroup;
            SetStrategy(new PingPongColorStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            if (_settings == null)
            {
                // _isActive is not set to true on this path, so unless it already was, the
                // strategy's Execute returns at once.
                Debug.LogError("[PingPongColorEffect] Settings is null in SetParameters!");
                return;
            }
            _pingPongTime = 0f;
            _isActive = true;
            ApplyEffectToLights();
        }
        
        public override void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null || duration == 0f)
            {
                return;
            }

            // Random colours are rerolled only when a simulation starts, unlike the job version,
            // which rerolls on every trigger.
            if (startSimulation)
            {
                _settings.startColor = _settings.randomColorMode ? new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) : _settings.startColor;
                _settings.endColor = _settings.randomColorMode ? new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) : _settings.endColor;
            }
            
            // This value is stored on the settings object, and ApplyEffectToLights reads it on
            // every repaint.
            _settings.transitionTime = duration;
            if (_settings.transitionTime <= 0f)
            {
                Debug.LogWarning($"[PingPongColorEffect] Transition time invalid ({_settings.transitionTime}), using default value {Constants.DEFAULT_TRANSITION_TIME}!");
                _settings.transitionTime = Constants.DEFAULT_TRANSITION_TIME;
            }
            _pingPongTime = 0f;
        }

        public override void ApplyEffectToLights(float rotationTime = 0f)
        {
        
            if (_lightGroup == null || _lightGroup.GetBeams() == null || _lightGroup.GetBeams().Count == 0)
            {
                return;
            }

            var beams = _lightGroup.GetBeams();
            int beamCount = beams.Count;
            
            if(_lightGroup.Intensity == 0) return;
            
            // The 0.01 floor bounds the speed at 200 cycles per time unit when the transition time
            // is tiny.
            float pingPongSpeed = 2f / Mathf.Max(_settings.transitionTime, 0.01f);
            // Null beams still count here, so the other beams keep the spacing they would have
            // with every slot filled.
            float offsetPerBeam = 1f / beamCount;

            for (int i = 0; i < beamCount; i++)
            {
                if (beams[i] == null) continue;

                // With transitionTime 2 the speed is 1. At time 0, beam 1 of 4 gets PingPong(0.25,
                // 1) = 0.25, and at time 1.5 it gets PingPong(1.75, 1) = 0.25 again on the way
                // back.
                float t = Mathf.PingPong((_pingPongTime + i * offsetPerBeam) * pingPongSpeed, 1f);
                Color color = Color.Lerp(_settings.startColor, _settings.endColor, t);
               
                // The index passed is the beam's slot, not a count of non-null beams, so the
                // colours line up with GetBeams.
                _lightGroup.SetColorPerBeam(i,color);
            }
        }

        private class PingPongColorStrategy : IEffectStrategy
        {
            private readonly PingPongColorEffect _effect;

            public PingPongColorStrategy(PingPongColorEffect effect)
            {
                _effect = effect;
            }

            public void Execute(float deltaTime)
            {
                if (_effect._settings == null || !_effect._isActive)
                {
                    return;
                }
                // Returning before the clock update freezes the sweep while intensity is zero.
                if(_effect._lightGroup.Intensity==0) return;
                
                _effect._pingPongTime += deltaTime;
                _effect.ApplyEffectToLights();
            }
        }
    }
}
