/*
 * Sweeps a light angle back and forth across a range while speed and range ease from origin values
 * to target values over a set time. ApplyEffect resets the current values to the origins. It then
 * gives SetStrategy a private strategy that keeps a reference to this effect. Each Execute
 * therefore advances the transition first and then reads the live speed and range. Unlike the
 * pulse and rotate effects, a later SetParameters call changes what a running sweep moves between.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class ScannerSweepEffect : AbstractLightEffect
    {
        /// <summary>
        /// These serialized defaults are overwritten whenever SetParameters receives a
        /// ScannerSweepEffectSettings object.
        /// </summary>
        [Header("Scanner Sweep Effect Settings")]
        [SerializeField] private float _sweepSpeedOrigin = 1f; // Initial sweep speed
        [SerializeField] private float _sweepSpeedTarget = 4f; // Target sweep speed
        [SerializeField] private float _sweepRangeOrigin = 90f; // Initial sweep range (degrees)
        [SerializeField] private float _sweepRangeTarget = 270f; // Target sweep range (degrees)
        [SerializeField] private float _transitionTime = 2f; // Time to transition from origin to target parameters

        /// <summary>
        /// Live values read by the strategy on each Execute. ApplyEffect sets them to the origins,
        /// and then only UpdateTransition moves them.
        /// </summary>
        private float _currentSweepSpeed;
        private float _currentSweepRange;
        private float _transitionProgress;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            _currentSweepSpeed = _sweepSpeedOrigin;
            _currentSweepRange = _sweepRangeOrigin;
            _transitionProgress = 0f;
            SetStrategy(new ScannerSweepStrategy(_lightGroup, this));
        }

        public override void SetParameters(object parameters)
        {
            if (parameters is ScannerSweepEffectSettings sweepParams)
            {
                _sweepSpeedOrigin = sweepParams.sweepSpeedOrigin;
                _sweepSpeedTarget = sweepParams.sweepSpeedTarget;
                _sweepRangeOrigin = sweepParams.sweepRangeOrigin;
                _sweepRangeTarget = sweepParams.sweepRangeTarget;
                _transitionTime = sweepParams.transitionTime;
            }
        }

        public override void ApplyEffectToLights(float rotationTime = 0)
        {
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
        {
        }

        public void UpdateTransition(float deltaTime)
        {
            if (_transitionProgress < 1f)
            {
                // Example: with a 2 s transition and a 0.5 s step, progress becomes 0.25, giving
                // speed 1.75 and range 135 at the defaults. A zero transition time yields
                // infinity, which the clamp turns into an immediate jump to the targets.
                _transitionProgress += deltaTime / _transitionTime;
                _transitionProgress = Mathf.Clamp01(_transitionProgress);
                _currentSweepSpeed = Mathf.Lerp(_sweepSpeedOrigin, _sweepSpeedTarget, _transitionProgress);
                _currentSweepRange = Mathf.Lerp(_sweepRangeOrigin, _sweepRangeTarget, _transitionProgress);
            }
        }

        private class ScannerSweepStrategy : IEffectStrategy
        {
            private ILightGroup _group;
            private ScannerSweepEffect _sweepEffect;
            private float _time;

            public ScannerSweepStrategy(ILightGroup group, ScannerSweepEffect sweepEffect)
            {
                _group = group;
                _sweepEffect = sweepEffect;
            }

            public void Execute(float deltaTime)
            {
                if (_sweepEffect != null)
                {
                    // The transition must update before the time step so that speed and range are
                    // current for this frame.
                    _sweepEffect.UpdateTransition(deltaTime);
                    _time += deltaTime * _sweepEffect._currentSweepSpeed;
                    // Subtracting half the range centres the sweep on zero. Example: with range 90
                    // and _time 100, PingPong gives 80 and the angle is 35, inside -45 to 45.
                    float angle = Mathf.PingPong(_time, _sweepEffect._currentSweepRange) - (_sweepEffect._currentSweepRange / 2f);

                    Debug.Log($"Scanner sweep effect at angle {angle} with range {_sweepEffect._currentSweepRange}");
                }
            }
        }
    }
}
