/*
 * Arranges the beams of a laser array light group evenly on a circle. Each beam points outward and
 * is pitched by half the cone angle, and the whole group is tilted by an X/Z angle. ApplyEffect
 * stores the group and installs a ConeStrategy. SetParameters resets the transition state from the
 * settings, and TriggerTransition picks origin and target angles, optionally random. The
 * strategy's Execute adds deltaTime to a timer, interpolates the group angle and calls
 * ApplyEffectToLights with the fraction t. The effect and its strategy share these private fields,
 * so ApplyEffect must run before the strategy executes.
 */
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>Cone effect that places beams on a circle and tilts them to form a cone.</summary>
    public class ConeEffect : AbstractLightEffect
    {
        /// <summary>
        /// Group angle in degrees: x and z tilt the whole array, and y offsets where the first beam
        /// sits on the circle.
        /// </summary>
        private Vector3 _currentAngle;
        private float _currentConeAngle;
        /// <summary>
        /// Cone angles captured when a transition starts; ApplyEffectToLights lerps half of each by
        /// t, so beam pitch comes from these two fields.
        /// </summary>
        private float _startConeAngle;
        private float _targetConeAngle;
        /// <summary>
        /// Seconds elapsed in the current transition, divided by the settings' transitionTime to
        /// get t.
        /// </summary>
        private float _transitionTime;
        private bool _isTransitioning;
        /// <summary>
        /// Gates the strategy; only SetParameters sets it.
        /// </summary>
        private bool _isActive;
        private ConeEffectSettings _settings => _effectSettings as ConeEffectSettings;

        /// <inheritdoc />
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new ConeStrategy(this));
        }

        /// <inheritdoc />
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);

            // Settings are read straight after base.SetParameters, so the parameters are expected
            // to leave _effectSettings as a ConeEffectSettings.
            _startConeAngle = _settings.coneAngleOrigin;
            _targetConeAngle = _settings.coneAngleTarget;

            _currentAngle = _settings.angleOrigin;
            _currentConeAngle = _startConeAngle;
            _transitionTime = 0f;
            _isTransitioning = true;
            _isActive = true;

            // Draws the start pose at once with t = 0, before any strategy tick.
            ApplyEffectToLights();
        }

        /// <inheritdoc />
        public override void TriggerTransition(float duration = 0f,
            ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_effectSettings == null)
                return;
            
            // Needs both random mode and startSimulation (the non-short-circuit & gives the same
            // result). The target mirrors the random origin: origin (10, -20, 5) gives target
            // (-10, 20, -5), so the group swings through zero.
            if (_settings.randomAngleMode & startSimulation)
            {
                _settings.angleOrigin = new Vector3(
                    Random.Range(_settings.minAngleX, _settings.maxAngleX),
                    Random.Range(_settings.minAngleY, _settings.maxAngleY),
                    Random.Range(_settings.minAngleZ, _settings.maxAngleZ)
                );
                _settings.angleTarget = -_settings.angleOrigin;
            }

            if (_settings.randomConeAngleMode & startSimulation)
            {
                // The chained assignment also writes the random cone angles back into the
                // settings, so later reads of coneAngleOrigin and coneAngleTarget match these
                // fields.
                _startConeAngle = _settings.coneAngleOrigin = Random.Range(_settings.minConeAngle, _settings.maxConeAngle);
                _targetConeAngle = _settings.coneAngleTarget = Random.Range(_settings.minConeAngle, _settings.maxConeAngle);
            }
            else
            {
                _startConeAngle = _settings.coneAngleOrigin;
                _targetConeAngle = _settings.coneAngleTarget;
            }

            bool isSameConeAngle = Mathf.Approximately(_startConeAngle, _targetConeAngle);
            bool isSameAngle = _settings.angleOrigin == _settings.angleTarget;

            // When nothing would move, the pose snaps to the origin and no transition runs; the
            // strategy then just redraws with t = 1.
            if (isSameConeAngle && isSameAngle)
            {
                _currentConeAngle = _startConeAngle;
                _currentAngle = _settings.angleOrigin;
                _isTransitioning = false;
            }
            else
            {
                _isTransitioning = true;
            }
            
            // A zero or negative duration keeps the settings' existing transitionTime.
            if (duration > 0f)
                _settings.transitionTime = duration;

            // The clock restarts even when no transition will run.
            _transitionTime = 0f;
        }

        /// <inheritdoc />
        public override void ApplyEffectToLights(float t = 0f)
        {
            // Only laser array groups are arranged; any other group is left untouched.
            if (_lightGroup is not LaserArrayLightGroup laserArrayLightGroup)
                return;

            var beams = laserArrayLightGroup.GetBeams();
            if (beams == null || beams.Count == 0)
                return;

            int beamCount = beams.Count;
            float radius = _settings.radius;
            float startHalfConeAngle = _startConeAngle / 2f;
            float targetHalfConeAngle = _targetConeAngle / 2f;
            // Half angles are lerped by t. A cone going from 20 to 40 degrees at t = 0.5 pitches
            // each beam by lerp(10, 20, 0.5) = 15 degrees.
            float beamHalfConeAngle = Mathf.Approximately(_startConeAngle, _targetConeAngle)
                ? startHalfConeAngle
                : Mathf.Lerp(startHalfConeAngle, targetHalfConeAngle, t);

            // A group at zero intensity keeps its last pose.
            if (_lightGroup.Intensity == 0f)
                return;
            
            for (int i = 0; i < beamCount; i++)
            {
                var beam = beams[i];
                if (beam == null)
                    continue;

                // Beams are spaced by FULL_ROTATION_DEGREES divided by the beam count, with the
                // group's y angle added as a shared offset. The result is converted to radians for
                // Cos and Sin.
                float angle = (Constants.FULL_ROTATION_DEGREES / beamCount * i + _currentAngle.y) * Mathf.Deg2Rad;
                float x = Mathf.Cos(angle) * radius;
                float z = Mathf.Sin(angle) * radius;
                // Places the beam on a circle of the settings' radius in the group's local XZ
                // plane.
                beam.transform.localPosition = new Vector3(x, 0f, z);

                // Point the beam outward from the centre
                var direction = (beam.transform.localPosition - Vector3.zero).normalized;
                var rotation = Quaternion.LookRotation(direction);

                // Raise or lower the beam to form a cone.
                rotation *= Quaternion.Euler(beamHalfConeAngle, 0f, 0f);

                beam.transform.localRotation = rotation;
            }

            // Only x and z tilt the group here; y has already rotated the beam positions around
            // the circle.
            laserArrayLightGroup.transform.localRotation = Quaternion.Euler(_currentAngle.x, 0f, _currentAngle.z);
        }

        private class ConeStrategy : IEffectStrategy
        {
            private readonly ConeEffect _effect;
            public ConeStrategy(ConeEffect effect) => _effect = effect;

            public void Execute(float deltaTime)
            {
                // Reads _lightGroup without a null check, so ApplyEffect must have run first.
                if (_effect._lightGroup.Intensity == 0f)
                    return;
                
                if (_effect._settings == null || !_effect._isActive) return;
                var settings = _effect._settings;

                if (_effect._isTransitioning)
                {
                    // A non-positive transitionTime jumps straight to the target instead of
                    // dividing by it.
                    if (settings.transitionTime <= 0f)
                    {
                        _effect._isTransitioning = false;
                        _effect._currentAngle = settings.angleTarget;
                        _effect._currentConeAngle = settings.coneAngleTarget;
                        _effect.ApplyEffectToLights(1f);
                        return;
                    }

                    _effect._transitionTime += deltaTime;
                    // Example: transitionTime 2 with 0.5 s accumulated gives t = 0.25; the clamp
                    // holds t at 1 once time overshoots.
                    float t = Mathf.Clamp01(_effect._transitionTime / settings.transitionTime);

                    _effect._currentAngle = Vector3.Lerp(settings.angleOrigin, settings.angleTarget, t);
                    _effect._currentConeAngle =
                        Mathf.Approximately(_effect._startConeAngle, _effect._targetConeAngle)
                            ? _effect._startConeAngle
                            : Mathf.Lerp(_effect._startConeAngle, _effect._targetConeAngle, t);

                    // Once the flag is cleared, later ticks take the else branch and keep
                    // redrawing with t = 1.
                    if (t >= 1f)
                        _effect._isTransitioning = false;

                    _effect.ApplyEffectToLights(t);
                }
                else
                {
                    _effect.ApplyEffectToLights(1f);
                }
            }
        }
    }
}
