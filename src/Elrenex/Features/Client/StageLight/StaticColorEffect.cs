/*
 * Holds every beam of a group at one color taken from the settings, and fades from the last
 * applied color to that color when triggered. SetParameters snaps straight to the configured
 * color. TriggerTransition starts a fade only when the configured color differs from the current
 * one; the nested strategy then advances the fade timer each frame, applies the lerped color, and
 * snaps to the exact target once the time is up. When no fade is running, the strategy reapplies
 * the current color every frame.
 */
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class StaticColorEffect : AbstractLightEffect
    {
        private Color _currentColor;
        private Color _startColor;
        private bool _isTransitioning;
        private bool _isActive;
        private float _transitionTime;

        private StaticColorEffectSettings _settings => _effectSettings as StaticColorEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new StaticColorStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);

            _currentColor = _settings.staticColor;
            _transitionTime = 0f;
            _isTransitioning = false;
            _isActive = true;
            ApplyEffectToLights();
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null || duration == 0f)
            {
                return;
            }

            if (_lightGroup == null || _settings == null)
            {
                return;
            }

            // Color.Equals compares all four channels exactly; since SetParameters already adopted
            // the configured color, a fade starts only after the settings' staticColor has
            // changed.
            if (_currentColor.Equals(_settings.staticColor))
            {
                return;
            }
            
            _settings.transitionTime = duration;
            
            // The fade runs from whatever color was last applied, even if an earlier fade was cut
            // short.
            _startColor = _currentColor;
            _isTransitioning = true;
            _transitionTime = 0f;
            _isActive = true;
        }

        public override void ApplyEffectToLights(float rotationTime = 0)
        {
            if (_lightGroup.Intensity == 0)
            {
                return;
            }

            if (_lightGroup.GetBeams() == null || _lightGroup.GetBeams().Count == 0 || _settings == null)
            {
                return;
            }

            if (_isTransitioning)
            {
                // With a 2 s fade and 0.5 s elapsed, t = 0.25, a quarter of the way from the start
                // color to the configured color; the floor on the divisor avoids division by zero.
                float t = Mathf.Clamp01(_transitionTime / Mathf.Max(_settings.transitionTime, 0.0001f));
                _currentColor = Color.Lerp(_startColor, _settings.staticColor, t);
            }
            
            if (_lightGroup.Intensity == 0)
            {
                return;
            }

            _lightGroup.SetColorAllBeams(_currentColor);
        }

        private class StaticColorStrategy : IEffectStrategy
        {
            private readonly StaticColorEffect _effect;

            public StaticColorStrategy(StaticColorEffect effect)
            {
                _effect = effect;
            }

            public void Execute(float deltaTime)
            {
                if (_effect._lightGroup.Intensity == 0)
                {
                    return;
                }
                
                if (!_effect._isActive)
                {
                    return;
                }

                if (_effect._isTransitioning)
                {
                    _effect._transitionTime += deltaTime;
                    _effect.ApplyEffectToLights();
                    
                    // When time is up the strategy sets the exact configured color and ends the
                    // fade; from then on the idle branch keeps reapplying it.
                    if (_effect._transitionTime >= _effect._settings.transitionTime)
                    {
                        _effect._isTransitioning = false;
                        _effect._currentColor = _effect._settings.staticColor;
                    }
                }
                else
                {
                    _effect.ApplyEffectToLights();
                }
            }
        }
    }
}
