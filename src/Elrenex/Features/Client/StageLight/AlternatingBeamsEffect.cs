/*
 * Swings a beam group between two intensity patterns: in one phase the even-indexed beams go to
 * the bright level and the odd ones to the dim level, and in the next phase the reverse, with each
 * beam lerped from its last value to its new target over the configured transition time.
 * ApplyEffect stores the group and installs a nested strategy that forwards each frame's deltaTime
 * to ApplyEffectToLights. SetParameters sizes the per-beam arrays and primes the first phase, and
 * each finished lerp flips the phase, so the pattern keeps running. TriggerTransition either
 * restarts a phase with a new duration or zeroes every beam and stops updates.
 */
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class AlternatingBeamsEffect : AbstractLightEffect
    {
        /// <summary>
        /// Per-beam intensity buffers, indexed like the group's beam list: the value last written
        /// to each beam, the value the current lerp starts from, and the value it ends at. They
        /// stay null until the group reports at least one beam.
        /// </summary>
        private float[] _currentIntensities;
        private float[] _startIntensities;
        private float[] _targetIntensities;
        /// <summary>
        /// Seconds elapsed in the current lerp; reset to zero whenever a new phase begins.
        /// </summary>
        private float _transitionTimer;
        /// <summary>
        /// Cleared by a non-positive trigger; while false, ApplyEffectToLights writes nothing.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Selects which parity is bright: true makes even indices bright, false makes odd indices
        /// bright.
        /// </summary>
        private bool _currentState;
        private ShapeBeamType _currentShapeBeamType;

        private AlternatingBeamsIntensityEffectSettings _settings =>
            _effectSettings as AlternatingBeamsIntensityEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new AlternatingBeamsStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            InitializeBeams();
            _isActive = true;
            // Set to true and then flipped by PrepareNextTransition, so the first phase runs with
            // _currentState false: odd beams head to bright and even beams to dim.
            _currentState = true;
            PrepareNextTransition();
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            _currentShapeBeamType = shapeBeamType;
            
            if (_settings == null)
            {
                Debug.LogError("[AlternatingBeamsEffect] Settings is null");
                return;
            }

            if (duration > 0)
            {
                // A positive duration updates the lerp length; zero or negative turns every
                // beam off and stops the effect until the next positive trigger.
                _settings.transitionTime = duration;
                _isActive = true;
            }
            else
            {
                var beams = _lightGroup.GetBeams();
                foreach (var beam in beams)
                {
                    if (beam != null)
                    {
                        beam.intensityGlobal = 0;
                    }
                }
                _isActive = false;
                return;
            }

            // The beam list may have changed size since the arrays were built, so they are rebuilt
            // to match before new targets are written.
            int beamCount = _lightGroup?.GetBeams()?.Count ?? 0;
            if (_currentIntensities == null || _currentIntensities.Length != beamCount)
            {
                InitializeBeams();
            }

            if (_currentIntensities == null || _currentIntensities.Length == 0)
            {
                return;
            }

            // Starts a new phase from the intensities last written, so a trigger in mid-lerp
            // continues from the beams' present values instead of jumping.
            _currentState = !_currentState;
            ApplyCurrentState(_currentShapeBeamType);
            _transitionTimer = 0;
        }

        public override void ApplyEffectToLights(float deltaTime = 0)
        {
            if (!_isActive || _lightGroup == null || _settings == null)
            {
                return;
            }

            // A group intensity of exactly 0 freezes the effect: the timer does not advance, so
            // the lerp resumes where it stopped.
            if (_lightGroup.Intensity == 0)
            {
                return;
            }

            _transitionTimer += deltaTime;
            // The floor keeps a zero or negative transition time from dividing by zero; with 0.5 s
            // configured and 0.25 s elapsed, t = 0.5 and each beam sits halfway between start and
            // target.
            float transitionTime = Mathf.Max(_settings.transitionTime, 0.0001f);
            float t = Mathf.Clamp01(_transitionTimer / transitionTime);
            
            if (_lightGroup is AbstractLightGroup abstractGroup)
            {
                if (_currentIntensities == null) return;
                
                int beamCount = _currentIntensities.Length;
                var beams = abstractGroup.GetBeams();

                for (int i = 0; i < beamCount; i++)
                {
                    float intensity = Mathf.Lerp(_startIntensities[i], _targetIntensities[i], t);
                    beams[i].intensityGlobal = intensity;
                    _currentIntensities[i] = intensity;
                }
            }

            // On completion the next phase is prepared in the same frame, so the beams keep
            // swinging back and forth.
            if (t >= 1f)
            {
                PrepareNextTransition();
            }
        }

        /// <summary>
        /// Allocates fresh arrays only when the beam count changes. If the group intensity is 0 the
        /// current values are left as they are (zeros after a fresh allocation); otherwise every
        /// beam's current value is seeded with the bright level as the start of the first lerp.
        /// </summary>
        private void InitializeBeams()
        {
            int count = _lightGroup?.GetBeams()?.Count ?? 0;
            if (count == 0) return;

            if (_currentIntensities == null || _currentIntensities.Length != count)
            {
                _currentIntensities = new float[count];
                _startIntensities = new float[count];
                _targetIntensities = new float[count];
            }
            
            if (_lightGroup.Intensity == 0)
            {
                return;
            }

            if (_lightGroup is AbstractLightGroup)
            {
                for (int i = 0; i < count; i++)
                {
                    _currentIntensities[i] = _settings.brightIntensity;
                }
            }
        }

        private void ApplyCurrentState(ShapeBeamType shapeBeamType = ShapeBeamType.None)
        {
            if (_currentIntensities == null) return;

            int count = _currentIntensities.Length;
            float brightIntensity = _settings.brightIntensity;
            float dimIntensity = _settings.dimIntensity;

            for (int i = 0; i < count; i++)
            {
                // Parity comes from the low bit; with _currentState false, index 0 gets dim and
                // index 1 gets bright.
                bool even = (i & 1) == 0;
                float target = (_currentState ? even : !even) ? brightIntensity : dimIntensity;
                
                // Targets are scaled by shape: a laser ray uses 1000 times the configured level
                // and any other shape 1.5 times, so bright 2 and dim 0.5 give targets of 3 and
                // 0.75.
                if (shapeBeamType == ShapeBeamType.LaserRay)
                {
                    target *= 1000;
                }
                else
                {
                    target *= 1.5f;
                }

                // The new lerp starts from the value last written to each beam.
                _startIntensities[i] = _currentIntensities[i];
                _targetIntensities[i] = target;
            }
        }

        private void PrepareNextTransition()
        {
            if (_currentIntensities == null || _currentIntensities.Length == 0) return;

            _currentState = !_currentState;
            ApplyCurrentState(_currentShapeBeamType);
            _transitionTimer = 0f;
        }

        /// <summary>
        /// Per-frame hook installed by ApplyEffect; it skips the update entirely while the group
        /// intensity is 0.
        /// </summary>
        private class AlternatingBeamsStrategy : IEffectStrategy
        {
            private readonly AlternatingBeamsEffect _effect;

            public AlternatingBeamsStrategy(AlternatingBeamsEffect effect)
            {
                _effect = effect;
            }

            public void Execute(float deltaTime)
            {
                if (_effect._lightGroup.Intensity == 0)
                {
                    return;
                }
                
                _effect.ApplyEffectToLights(deltaTime);
            }
        }
    }
}
