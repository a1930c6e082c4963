/*
 * Sets every beam of a light group to one color and can blend to a new color over a set time.
 * TriggerTransition snapshots the current color and stores the target in the settings; each frame
 * the strategy advances elapsed time, and ApplyEffectToLights lerps from the snapshot to that
 * target, then snaps to it when time is up. ApplyEffect must run first, since SetParameters and
 * the strategy read _lightGroup.
 */
using System;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class OptimizedStaticColorEffect : AbstractLightEffect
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
            SetStrategy(new OptimizedStaticColorStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            // Settings must be StaticColorEffectSettings, as staticColor is read without a null
            // check; the color is applied at once with no blend.
            _currentColor = _settings.staticColor;
            _transitionTime = 0f;
            _isTransitioning = false;
            _isActive = true;
            ApplyEffectToLights();
        }

        public override void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null || duration == 0f)
            {
                return;
            }

            Color targetColor = _settings.randomColor ? new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) : _settings.staticColor;
            
            // A target equal to the current color starts nothing; with randomColor off, this is
            // the case once a previous transition has finished.
            if(_currentColor.Equals(targetColor)) return;
            
            _settings.transitionTime = duration;
            _startColor = _currentColor;
            // Writing the target into staticColor makes it both the lerp end point and the color
            // held after the transition.
            _settings.staticColor = targetColor;
            _isTransitioning = true;
            _transitionTime = 0f;
            _isActive = true;
        }

        public override void ApplyEffectToLights(float rotationTime = 0f)
        {
            if(_lightGroup.Intensity == 0) return;
            
            if (_isTransitioning)
            {
                // Example: duration 2 with 0.5 s elapsed gives t = 0.25; the 0.0001 floor guards
                // the division, and Clamp01 holds t at 1 after overrun.
                float t = Mathf.Clamp01(_transitionTime / Mathf.Max(_settings.transitionTime, 0.0001f));
                _currentColor = Color.Lerp(_startColor, _settings.staticColor, t);
            }

            _lightGroup.SetColorAllBeams(_currentColor);
        }

        private class OptimizedStaticColorStrategy : IEffectStrategy
        {
            private readonly OptimizedStaticColorEffect _effect;

            public OptimizedStaticColorStrategy(OptimizedStaticColorEffect effect)
            {
                _effect = effect;
            }

            public void Execute(float deltaTime)
            {
                    // While the group is dark, elapsed time stops, so a transition resumes where
                    // it paused.
                    if(_effect._lightGroup.Intensity == 0) return;
                    
                 if (!_effect._isActive)
                 {
                    return;
                 }
                   
                if (_effect._isTransitioning)
                {
                    _effect._transitionTime += deltaTime;
                    _effect.ApplyEffectToLights();
                    
                    
                    if (_effect._transitionTime >= _effect._settings.transitionTime)
                    {
                        _effect._isTransitioning = false;
                        // Once elapsed time reaches the set duration the blend ends and the
                        // current color is set exactly to the target, so later frames reapply it
                        // unchanged.
                        _effect._currentColor = _effect._settings.staticColor;
                    }
                }
                else
                {
                    // Outside a transition, the held color is sent again every frame.
                    _effect.ApplyEffectToLights();
                }
            }
        }
    }
}
