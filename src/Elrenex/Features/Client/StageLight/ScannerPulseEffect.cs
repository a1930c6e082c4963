/*
 * Drives a light group's intensity as a repeating triangle wave between a minimum and a maximum.
 * SetParameters copies the speed and bounds from a ScannerPulseEffectSettings object. ApplyEffect
 * then passes copies of them into a new private strategy given to SetStrategy, so later parameter
 * changes need another ApplyEffect. Each Execute advances the wave by the elapsed time and sends
 * the result to the group.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class ScannerPulseEffect : AbstractLightEffect
    {
        private float _pulseSpeed = 3f;
        private float _minIntensity;
        private float _maxIntensity = 1f;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new ScannerPulseStrategy(_lightGroup, _pulseSpeed, _minIntensity, _maxIntensity));
        }

        public override void SetParameters(object parameters)
        {
            // Any other parameter type is ignored, and the previous values stay in place.
            if (parameters is ScannerPulseEffectSettings pulseParams)
            {
                _pulseSpeed = pulseParams.pulseSpeed;
                _minIntensity = pulseParams.minIntensity;
                _maxIntensity = pulseParams.maxIntensity;
            }
        }

        public override void ApplyEffectToLights(float rotationTime = 0)
        {
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
        {
        }

        private class ScannerPulseStrategy : IEffectStrategy
        {
            private ILightGroup _group;
            private float _pulseSpeed;
            private float _minIntensity;
            private float _maxIntensity;
            private float _time;

            public ScannerPulseStrategy(ILightGroup group, float pulseSpeed, float minIntensity, float maxIntensity)
            {
                _group = group;
                _pulseSpeed = pulseSpeed;
                _minIntensity = minIntensity;
                _maxIntensity = maxIntensity;
            }

            public void Execute(float deltaTime)
            {
                _time += deltaTime * _pulseSpeed;
                // PingPong folds the running time into 0 to 1 and back again, so one full cycle
                // spans 2 time units, which is 2/3 of a second at speed 3. Example: _time 1.5
                // gives 0.5 on the way down.
                float intensity = Mathf.PingPong(_time, 1f);
                float finalIntensity = Mathf.Lerp(_minIntensity, _maxIntensity, intensity);

                // A null group still advances the time and logs, so the wave stays in phase.
                if (_group != null)
                {
                    _group.UpdateIntensityLights(finalIntensity);
                }

                Debug.Log($"Scanner pulse effect with intensity {finalIntensity}");
            }
        }
    }
}
