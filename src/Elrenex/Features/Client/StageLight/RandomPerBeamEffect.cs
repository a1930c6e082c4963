/*
 * Gives each beam of a group its own random color and, on each trigger, crossfades every beam from
 * its current color to a fresh random color over the configured transition time. SetParameters
 * sizes the per-beam color arrays and assigns random colors at once. TriggerTransition re-reads
 * the beams' colors from the group, picks new random targets and starts the fade. The nested
 * strategy advances the fade timer each frame while a fade runs and calls ApplyEffectToLights,
 * which lerps the colors and, when the fade ends, adopts the targets as the new current colors.
 */
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class RandomPerBeamEffect : AbstractLightEffect
    {
        /// <summary>
        /// Per-beam colors indexed like the group's beams, holding the start and end of the current
        /// fade; both arrays are reallocated together when the beam count changes.
        /// </summary>
        private Color[] _currentBeamColors;
        private Color[] _targetBeamColors;
        /// <summary>
        /// True from a trigger until its fade ends; the timer only advances while it is set.
        /// </summary>
        private bool _isTransitioning;
        private float _transitionTime;

        private RandomPerBeamColorEffectSettings _settings => _effectSettings as RandomPerBeamColorEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new RandomPerBeamStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);

            _transitionTime = 0f;
            _isTransitioning = false;

            InitBeamColorArrays();
            ApplyRandomPerBeamImmediate();
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            // A duration of 0 is ignored, leaving any running fade as it is.
            if (_settings == null || duration == 0f)
            {
                return;
            }
            
            if (_lightGroup == null || _settings == null)
            {
                return;
            }
            
            // The duration is written into the shared settings object and becomes the fade length
            // read each frame.
            _settings.transitionTime = duration;

            InitBeamColorArrays();
            PrepareRandomPerBeamTransition();
        }

        public override void ApplyEffectToLights(float rotationTime = 0)
        {
            if (_lightGroup == null || _settings == null)
            {
                return;
            }

            ApplyRandomPerBeam();
        }

        private void InitBeamColorArrays()
        {
            // Returns without touching the arrays when the group has no beams or a null list.
            // While the group intensity is 0, the arrays keep their previous colors (all-zero
            // after a fresh allocation) instead of being read from the beams.
            int count = _lightGroup.GetBeams()?.Count ?? 0;
            if (count <= 0)
            {
                return;
            }

            if (_currentBeamColors == null || _currentBeamColors.Length != count)
            {
                _currentBeamColors = new Color[count];
                _targetBeamColors = new Color[count];
            }

            if (_lightGroup.Intensity == 0)
            {
                return;
            }
            
            for (int i = 0; i < count; i++)
            {
                _currentBeamColors[i] = _lightGroup.GetColorOfBeam(i);
            }
        }

        private void PrepareRandomPerBeamTransition()
        {
            int count = _currentBeamColors?.Length ?? 0;
            if (count == 0)
                return;

            for (int i = 0; i < count; i++)
            {
                // Each channel is drawn from Random.value, a float from 0 to 1; the Color
                // constructor without alpha sets alpha to 1.
                _targetBeamColors[i] = new Color(Random.value, Random.value, Random.value);
            }

            _isTransitioning = true;
            _transitionTime = 0f;
        }

        private void ApplyRandomPerBeamImmediate()
        {
            int count = _lightGroup.GetBeams()?.Count ?? 0;
            if (count == 0)
            {
                return;
            }
            
            if (_lightGroup.Intensity == 0)
            {
                return;
            }
            
            for (int i = 0; i < count; i++)
            {
                Color newColor = new Color(Random.value, Random.value, Random.value);
                _lightGroup.SetColorPerBeam(i, newColor);
                // Stored so the colors just applied become the starting point of the first fade.
                _currentBeamColors[i] = newColor;
            }
        }

        private void ApplyRandomPerBeam()
        {
            if (!_isTransitioning || _currentBeamColors == null || _targetBeamColors == null)
                return;

            int count = _currentBeamColors.Length;
            // Elapsed fraction of the fade, with a floored divisor to avoid division by zero; 0.3
            // s into a 1.2 s fade gives t = 0.25, a quarter of the way from each start color to
            // its target.
            float t = Mathf.Clamp01(_transitionTime / Mathf.Max(_settings.transitionTime, 0.0001f));
            
            // While the group intensity is 0 nothing is written and the fade cannot finish here.
            if (_lightGroup.Intensity == 0)
            {
                return;
            }
            
            for (int i = 0; i < count; i++)
            {
                Color colorSource = _currentBeamColors[i];
                Color colorTarget = _targetBeamColors[i];
                Color gradientColor = Color.Lerp(colorSource, colorTarget, t);
                _lightGroup.SetColorPerBeam(i, gradientColor);
            }

            // At the end the targets become the current colors, so the next fade begins from them.
            if (t >= 1f)
            {
                _isTransitioning = false;
                for (int i = 0; i < count; i++)
                {
                    _currentBeamColors[i] = _targetBeamColors[i];
                }
            }
        }

        private class RandomPerBeamStrategy : IEffectStrategy
        {
            private readonly RandomPerBeamEffect _effect;

            public RandomPerBeamStrategy(RandomPerBeamEffect effect)
            {
                _effect = effect;
            }

            /// <summary>
            /// The timer advances before the colors are applied, so the first frame of a fade
            /// already moves by one deltaTime. The completion check below repeats the one in
            /// ApplyRandomPerBeam, but against the raw transition time.
            /// </summary>
            public void Execute(float deltaTime)
            {
                if (_effect._lightGroup.Intensity == 0)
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
                        int count = _effect._currentBeamColors.Length;
                        for (int i = 0; i < count; i++)
                        {
                            _effect._currentBeamColors[i] = _effect._targetBeamColors[i];
                        }
                    }
                }
                else
                {
                    // When no fade is running the call returns at once, so the beams keep their
                    // last colors.
                    _effect.ApplyEffectToLights();
                }
            }
        }
    }
}
