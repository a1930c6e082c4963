/*
 * Sweeps an angle back and forth across a symmetric range over time and logs it each frame.
 * SetParameters takes speed and range from a ScannerParameters object. The strategy copies these
 * values when ApplyEffect runs, so they must be set before ApplyEffect to have any effect.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class ScannerEffect : AbstractLightEffect
    {
        private float _scanSpeed = 3f;
        private float _scanRange = 180f;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new ScannerStrategy(_lightGroup, _scanSpeed, _scanRange));
        }

        public override void ApplyEffectToLights(float rotationTime = 0)
        {
        }

        public override void SetParameters(object parameters)
        {
            // Any other parameter type is ignored, keeping the defaults of 3 and 180 or the last
            // values set.
            if (parameters is ScannerParameters scannerParams)
            {
                _scanSpeed = scannerParams.ScanSpeed;
                _scanRange = scannerParams.ScanRange;
            }
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
        {
        }

        private class ScannerStrategy : IEffectStrategy
        {
            private ILightGroup _group;
            private float _scanSpeed;
            private float _scanRange;
            private float _time;

            public ScannerStrategy(ILightGroup group, float scanSpeed, float scanRange)
            {
                _group = group;
                _scanSpeed = scanSpeed;
                _scanRange = scanRange;
            }

            public void Execute(float deltaTime)
            {
                _time += deltaTime * _scanSpeed;
                // Mathf.PingPong runs from 0 up to the range and back down. Subtracting half the
                // range centres it, so a range of 180 yields -90 to 90, and at speed 3 one pass
                // across that span takes 60 s.
                float angle = Mathf.PingPong(_time, _scanRange) - _scanRange / 2f;
                Debug.Log($"Scanner effect at angle {angle} with range {_scanRange}");
            }
        }
    }

    public class ScannerParameters
    {
        public float ScanSpeed { get; set; }
        public float ScanRange { get; set; }
    }
}
