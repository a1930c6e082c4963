/*
 * Lights the beams of a light group one after another up to the full count, then turns them off in
 * reverse, once per transition, ending with every beam dark. TriggerTransition blanks the beams,
 * records the shape type, optionally picks a random direction and arms the timer. Each strategy
 * tick calls ApplyEffectToLights, which maps elapsed time to a lit count t and sets each beam to
 * full intensity or zero. When the timer reaches transitionTime, the effect deactivates until the
 * next trigger.
 */
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Ping-pong intensity effect that moves beam intensity back and forth across lights.
    /// </summary>
    public class PingPongIntensityEffect : AbstractLightEffect
    {
        private float _transitionTimer;
        private bool _isActive;
        /// <summary>
        /// Set by TriggerTransition; decides the intensity multiplier used while lighting beams.
        /// </summary>
        private ShapeBeamType _currentShapeBeamType;

        private PingPongIntensityEffectSettings _settings => _effectSettings as PingPongIntensityEffectSettings;

        /// <inheritdoc />
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new PingPongIntensityStrategy(this));
        }

        /// <inheritdoc />
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            ResetState();
        }

        /// <inheritdoc />
        public override void TriggerTransition(float duration = 0f,
            ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null || _lightGroup == null)
            {
                Debug.LogError("[PingPongIntensityEffect] Settings or LightGroup is null");
                return;
            }

            // With startSimulation, the direction is a coin flip stored back into the settings.
            if (startSimulation)
                _settings.forwardDirection = Random.value >= 0.5f;

            if (duration > 0f)
                _settings.transitionTime = duration;

            _currentShapeBeamType = shapeBeamType;
            _transitionTimer = 0f;
            _isActive = true;

            if (_lightGroup is AbstractLightGroup lightGroup)
            {
                var beams = lightGroup.GetBeams();
                for (int i = 0; i < beams.Count; i++)
                    beams[i].intensityGlobal = 0f;
            }
        }

        private void ResetState()
        {
            _isActive = true;
            _transitionTimer = 0f;
            if (_lightGroup is AbstractLightGroup lightGroup)
            {
                var beams = lightGroup.GetBeams();
                for (int i = 0; i < beams.Count; i++)
                {
                    if (beams[i] != null)
                        beams[i].intensityGlobal = 0f;
                }
            }
        }

        /// <inheritdoc />
        public override void ApplyEffectToLights(float deltaTime = 0f)
        {
            if (!_isActive || _settings == null || _lightGroup == null) return;

            if (_lightGroup.Intensity == 0f)
                return;

            if (_lightGroup is not AbstractLightGroup lightGroup)
                return;

            var beams = lightGroup.GetBeams();
            var count = beams.Count;
            if (count == 0) return;

            float transitionTime = Mathf.Max(_settings.transitionTime, 0.0001f);
            _transitionTimer += deltaTime;
            // Clamping the timer and clearing _isActive makes this the last drawn frame; t is then
            // 0, so every beam ends off.
            if (_transitionTimer >= transitionTime)
            {
                _transitionTimer = transitionTime;
                _isActive = false;
            }

            float maxIntensity = GetAdjustedMaxIntensity(_currentShapeBeamType);
            // The time fraction is scaled to twice the beam count and folded by PingPong. With 4
            // beams and transitionTime 2: 0.5 s gives 2, 1 s gives 4, 1.5 s folds 6 back to 2, and
            // 2 s folds 8 to 0.
            float t = Mathf.PingPong(_transitionTimer / transitionTime * (count * 2), count);

            for (int step = 0; step < count; step++)
            {
                int index = ResolveIndex(step);
                // Steps below t are lit, so a fractional t such as 2.5 lights steps 0, 1 and 2.
                beams[index].intensityGlobal = step < t ? maxIntensity : 0f;
            }

            return;

            // In backward direction, step 0 maps to the last beam.
            int ResolveIndex(int s) => _settings.forwardDirection ? s : count - 1 - s;
        }

        /// <summary>
        /// LaserRay uses 1000 times maxIntensity; every other shape type uses 1.5 times.
        /// </summary>
        private float GetAdjustedMaxIntensity(ShapeBeamType shapeBeamType) =>
            shapeBeamType == ShapeBeamType.LaserRay
                ? _settings.maxIntensity * 1000f
                : _settings.maxIntensity * 1.5f;

        private class PingPongIntensityStrategy : IEffectStrategy
        {
            private readonly PingPongIntensityEffect _effect;

            public PingPongIntensityStrategy(PingPongIntensityEffect effect) => _effect = effect;

            public void Execute(float deltaTime)
            {
                // The property pattern does not match a null group, so a null group reaches
                // ApplyEffectToLights, which returns early.
                if (_effect._lightGroup is { Intensity: 0f })
                    return;
                _effect.ApplyEffectToLights(deltaTime);
            }
        }
    }
}
