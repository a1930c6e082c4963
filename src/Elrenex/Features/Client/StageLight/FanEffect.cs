/*
 * Spreads the beams of a laser array light group across a horizontal arc by giving each beam a
 * yaw, and rotates the whole group by a 3D angle. ApplyEffect stores the group and installs a
 * FanStrategy, and SetParameters resets the state. TriggerTransition picks start and target
 * spreads and group angles, optionally random. The strategy adds deltaTime to a timer and calls
 * ApplyEffectToLights with the fraction t. Each beam's yaw is lerped between the start and target
 * arcs, while the strategy lerps the group angle.
 */
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>Fan effect that distributes beams in a horizontal arc.</summary>
    public class FanEffect : AbstractLightEffect
    {
        private Vector3 _currentAngle;
        private float _currentSpreadAngle;
        /// <summary>
        /// Spread angles captured at transition start; each beam's yaw is lerped between the arcs
        /// these two produce.
        /// </summary>
        private float _startSpreadAngle;
        private float _targetSpreadAngle;
        /// <summary>
        /// Seconds elapsed in the current transition, divided by the settings' transitionTime to
        /// get t.
        /// </summary>
        private float _transitionTime;
        private bool _isTransitioning;
        private bool _isActive;
        private FanEffectSettings _settings => _effectSettings as FanEffectSettings;
        
        /// <inheritdoc />
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new FanStrategy(this));
        }
        
        /// <inheritdoc />
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);

            // The initial pose spans minSpreadAngle to maxSpreadAngle, whereas TriggerTransition
            // reads spreadAngleOrigin and targetSpreadAngle.
            _startSpreadAngle = _settings.minSpreadAngle;
            _targetSpreadAngle = _settings.maxSpreadAngle;

            _currentAngle = _settings.angleOrigin;
            _currentSpreadAngle = _startSpreadAngle;
            _transitionTime = 0f;
            _isTransitioning = true;
            _isActive = true;
            
            // Draws the start arc at once with t = 0.
            ApplyEffectToLights();
        }

        /// <inheritdoc />
        public override void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_effectSettings == null)
                return;
           
            // Needs both random mode and startSimulation. The target mirrors the origin: (0, 30,
            // -10) becomes (0, -30, 10).
            if (_settings.randomAngleMode & startSimulation)
            {
                _settings.angleOrigin = new Vector3(
                    Random.Range(_settings.minAngleX, _settings.maxAngleX),
                    Random.Range(_settings.minAngleY, _settings.maxAngleY),
                    Random.Range(_settings.minAngleZ, _settings.maxAngleZ)
                );
                _settings.angleTarget = -_settings.angleOrigin;
            }

            if (_settings.randomSpreadAngleMode & startSimulation)
            {
                // The random spreads are written back into the settings so later reads of
                // spreadAngleOrigin and targetSpreadAngle match.
                _startSpreadAngle = _settings.spreadAngleOrigin = Random.Range(_settings.minSpreadAngle, _settings.maxSpreadAngle);
                _targetSpreadAngle = _settings.targetSpreadAngle = Random.Range(_settings.minSpreadAngle, _settings.maxSpreadAngle);
            }
            else
            {
                _startSpreadAngle = _settings.spreadAngleOrigin;
                _targetSpreadAngle = _settings.targetSpreadAngle;
            }
            
            bool isSameSpreadAngle = Mathf.Approximately(_startSpreadAngle, _targetSpreadAngle);
            bool isSameAngle = _settings.angleOrigin == _settings.angleTarget;
            
            // When nothing would move, the pose snaps to the origin and the transition is skipped.
            if (isSameSpreadAngle && isSameAngle)
            {
                _currentSpreadAngle = _startSpreadAngle;
                _currentAngle = _settings.angleOrigin;
                _isTransitioning = false;
            }
            else
            {
                _isTransitioning = true;
            }

            // A zero or negative duration keeps the current transitionTime.
            if (duration > 0f)
                _settings.transitionTime = duration;

            // The clock restarts even when no transition will run.
            _transitionTime = 0f;
        }
        
        /// <inheritdoc />
        public override void ApplyEffectToLights(float t = 0f)
        {
            // Groups other than laser arrays are ignored.
            if (_lightGroup is not LaserArrayLightGroup laserArrayLightGroup)
                return;
            
            var beams = laserArrayLightGroup.GetBeams();
            if (beams == null || beams.Count == 0)
                return;
            
            int beamCount = beams.Count;
            float startAngle = _startSpreadAngle / 2f;
            float targetAngle = _targetSpreadAngle / 2f;

            // Beams are spaced evenly over the whole spread. A single beam gets step 0 and sits at
            // minus half the spread.
            float step = beamCount > 1 ? (_startSpreadAngle / (beamCount - 1)) : 0f;
            float targetStep = beamCount > 1 ? (_targetSpreadAngle / (beamCount - 1)) : 0f;
            
            // A group at zero intensity keeps its last pose.
            if (_lightGroup.Intensity == 0f)
                return;
            
            for (int i = 0; i < beamCount; i++)
            {
                var beam = beams[i];
                if (beam == null)
                    continue;

                // Example: 5 beams with spread 60 give yaws -30, -15, 0, 15, 30. A target spread
                // of 20 gives -10, -5, 0, 5, 10, so at t = 0.5 the beams sit at -20, -10, 0, 10,
                // 20.
                float anglePosition = -startAngle + i * step;
                float targetPosition = -targetAngle + i * targetStep;
                // This compares the start and target fields used for the interpolation.
                float yRotationLerp = Mathf.Approximately(_startSpreadAngle, _targetSpreadAngle)
                    ? anglePosition
                    : Mathf.Lerp(anglePosition, targetPosition, t);

                var direction = Quaternion.Euler(0f, yRotationLerp, 0f);
                beam.transform.localRotation = direction;
            }

            // All three components of the group angle are applied here, unlike the cone effect's
            // X/Z tilt.
            laserArrayLightGroup.transform.localRotation = Quaternion.Euler(_currentAngle);
        }

        private class FanStrategy : IEffectStrategy
        {
            private readonly FanEffect _effect;
            public FanStrategy(FanEffect effect) => _effect = effect;

            public void Execute(float deltaTime)
            {
                // Reads _lightGroup without a null check, so ApplyEffect must have run first.
                if (_effect._lightGroup.Intensity == 0f)
                    return;
                
                if (_effect._settings == null || !_effect._isActive) return;
                var settings = _effect._settings;

                if (_effect._isTransitioning)
                {
                    // A non-positive transitionTime snaps to the target instead of dividing by it.
                    if (settings.transitionTime <= 0f)
                    {
                        _effect._isTransitioning = false;
                        _effect._currentAngle = settings.angleTarget;
                        _effect._currentSpreadAngle = settings.targetSpreadAngle;
                        _effect.ApplyEffectToLights(1f);
                        return;
                    }

                    _effect._transitionTime += deltaTime;
                    // Example: transitionTime 4 with 1 s accumulated gives t = 0.25; the clamp
                    // holds t at 1 once time overshoots.
                    float t = Mathf.Clamp01(_effect._transitionTime / settings.transitionTime);

                    _effect._currentAngle = Vector3.Lerp(settings.angleOrigin, settings.angleTarget, t);
                    _effect._currentSpreadAngle =
                        Mathf.Approximately(_effect._startSpreadAngle, _effect._targetSpreadAngle)
                            ? _effect._startSpreadAngle
                            : Mathf.Lerp(_effect._startSpreadAngle, _effect._targetSpreadAngle, t);

                    // Once the flag is cleared, the else branch keeps redrawing with t = 1.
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
