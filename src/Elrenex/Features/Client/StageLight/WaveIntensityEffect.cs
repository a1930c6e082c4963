/*
 * Swings each beam between the settings' minimum and maximum intensity, with even and odd beams in
 * opposite phase, and lerps on the calling thread. TriggerTransition either blanks the beams and
 * deactivates or seeds per-beam start and target values. ApplyEffectToLights adds time to the
 * timer and writes lerped values to the beams and to _currentIntensities. At the end of each leg,
 * PrepareNextTransition turns those values into the next leg's start and target.
 */
using VLB;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Alternates beam intensity between minimum and maximum, with neighbouring beams in opposite phase.
    /// </summary>
    public class WaveIntensityEffect : AbstractLightEffect
    {
        /// <summary>
        /// Parallel per-beam arrays; InitializeBeams reallocates all three together when the beam
        /// count changes.
        /// </summary>
        private float[] _currentIntensities;
        private float[] _startIntensities;
        private float[] _targetIntensities;
        private float _transitionTimer;
        private bool _isActive;

        private WaveIntensityEffectSettings _settings => _effectSettings as WaveIntensityEffectSettings;

        /// <inheritdoc />
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new WaveIntensityStrategy(this));
        }

        /// <inheritdoc />
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            InitializeBeams();
            _isActive = true;
            // Arrays must exist before the first leg is chosen. Fresh arrays hold zeros, so
            // prevStart equals prevTarget: beams starting at maxIntensity head to min, unless min
            // equals max.
            PrepareNextTransition();
        }

        /// <inheritdoc />
        public override void TriggerTransition(float duration = 0f,
            ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null)
            {
                Debug.LogError("[PingPongColorEffect] Settings is null");
                return;
            }

            // The braces below form an ordinary block; only a positive duration goes on to reseed
            // the beams.
            if (_lightGroup == null) return;
            {
                if (duration > 0f)
                {
                    _settings.transitionTime = duration;
                    _isActive = true;
                }
                else
                {
                    // A non-positive duration blanks every beam and stops updates until a positive
                    // duration arrives.
                    foreach (var beam in _lightGroup.GetBeams())
                    {
                        if (beam != null)
                            beam.intensityGlobal = 0f;
                    }

                    _isActive = false;
                    return;
                }
            }

            // May reallocate the arrays if the beam count changed; the loop below overwrites the
            // current values.
            InitializeBeams();
            if (_currentIntensities == null || _currentIntensities.Length == 0) return;

            int length = _currentIntensities.Length;
            float min = _settings.minIntensity;
            float max = _settings.maxIntensity;

            for (int i = 0; i < length; i++)
            {
                if ((i & 1) == 0)
                {
                    switch (shapeBeamType)
                    {
                        case ShapeBeamType.Normal:
                        case ShapeBeamType.LaserScanner:
                            // For Normal and LaserScanner, even beams are scaled by 1.5 but odd
                            // beams are not. With min 0.2 and max 1, even beams run 0.3 to 1.5 and
                            // odd beams run 1 to 0.2.
                            _startIntensities[i] = min * 1.5f;
                            _targetIntensities[i] = max * 1.5f;
                            break;
                        case ShapeBeamType.LaserRay:
                            // LaserRay scales both phases by 1000. Shape types other than the
                            // three cases keep the slot's previous start and target.
                            _startIntensities[i] = min * 1000f;
                            _targetIntensities[i] = max * 1000f;
                            break;
                    }
                }
                else
                {
                    switch (shapeBeamType)
                    {
                        case ShapeBeamType.Normal:
                        case ShapeBeamType.LaserScanner:
                            _startIntensities[i] = max;
                            _targetIntensities[i] = min;
                            break;
                        case ShapeBeamType.LaserRay:
                            _startIntensities[i] = max * 1000f;
                            _targetIntensities[i] = min * 1000f;
                            break;
                    }
                }

                _currentIntensities[i] = _startIntensities[i];
            }

            _transitionTimer = 0f;
        }

        /// <inheritdoc />
        public override void ApplyEffectToLights(float deltaTime = 0f)
        {
            if (!_isActive || _lightGroup == null || _settings == null) return;

            _transitionTimer += deltaTime;
            // A floor of 0.0001 s keeps the division finite when transitionTime is zero.
            float transitionTime = Mathf.Max(_settings.transitionTime, 0.0001f);
            float t = Mathf.Clamp01(_transitionTimer / transitionTime);

            // The timer has already advanced, so time at zero group intensity still counts toward
            // the leg.
            if (_lightGroup.Intensity == 0f)
                return;

            if (_lightGroup is AbstractLightGroup lightGroup)
            {
                if (_currentIntensities == null) return;
                int count = _currentIntensities.Length;
                var beams = lightGroup.GetBeams();
                // Beams are indexed by the array length, which matches the beam count from the
                // last InitializeBeams.
                for (int i = 0; i < count; i++)
                {
                    float newIntensity = Mathf.Lerp(_startIntensities[i], _targetIntensities[i], t);
                    beams[i].intensityGlobal = newIntensity;
                    _currentIntensities[i] = newIntensity;
                }
            }

            // A finished leg immediately chains into the next one from the values just written.
            if (t >= 1f)
                PrepareNextTransition();
        }

        private void InitializeBeams()
        {
            // A null group or null beam list counts as zero beams and leaves the arrays as they
            // were.
            int count = _lightGroup?.GetBeams()?.Count ?? 0;
            if (count == 0) return;

            if (_currentIntensities == null || _currentIntensities.Length != count)
            {
                _currentIntensities = new float[count];
                _startIntensities = new float[count];
                _targetIntensities = new float[count];
            }

            // At zero group intensity the arrays keep whatever values they hold.
            if (_lightGroup.Intensity == 0f)
                return;

            if (_lightGroup is AbstractLightGroup)
            {
                for (int i = 0; i < count; i++)
                    _currentIntensities[i] = _settings.maxIntensity;
            }
        }

        private void PrepareNextTransition()
        {
            if (_currentIntensities == null || _currentIntensities.Length == 0) return;

            int length = _currentIntensities.Length;
            float min = _settings.minIntensity;
            float max = _settings.maxIntensity;

            for (int i = 0; i < length; i++)
            {
                // Example: an even beam that ran from 0.3 to 1.5 ends at 1.5, matching prevTarget,
                // so it heads back to 0.3.
                float prevStart = _startIntensities[i];
                float prevTarget = _targetIntensities[i];
                _startIntensities[i] = _currentIntensities[i];
                // After a finished cycle each beam heads back to its previous start; otherwise
                // only a value exactly equal to min heads to max.
                _targetIntensities[i] = (prevStart != prevTarget && Mathf.Approximately(_currentIntensities[i], prevTarget))
                    ? prevStart
                    : ((_startIntensities[i] == min) ? max : min);
            }

            _transitionTimer = 0f;
        }

        private class WaveIntensityStrategy : IEffectStrategy
        {
            private readonly WaveIntensityEffect _effect;

            public WaveIntensityStrategy(WaveIntensityEffect effect) => _effect = effect;

            public void Execute(float deltaTime)
            {
                // Reads _lightGroup without a null check, so ApplyEffect must have run first.
                if (_effect._lightGroup.Intensity == 0f) return;
                _effect.ApplyEffectToLights(deltaTime);
            }
        }
    }
}
