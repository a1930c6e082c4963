/*
 * Builds a rotation strategy from the current speed and axis. SetParameters copies both from a
 * ScannerRotateEffectSettings object. ApplyEffect passes copies into a new private strategy given
 * to SetStrategy, so later parameter changes need another ApplyEffect.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class ScannerRotateEffect : AbstractLightEffect
    {
        private float _rotationSpeed = 1.5f;
        private Vector3 _rotationAxis = Vector3.up;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new ScannerRotateStrategy(_lightGroup, _rotationSpeed, _rotationAxis));
        }

        public override void SetParameters(object parameters)
        {
            // Other parameter types are ignored, and the previous speed and axis are kept.
            if (parameters is ScannerRotateEffectSettings rotateParams)
            {
                _rotationSpeed = rotateParams.rotationSpeed;
                _rotationAxis = rotateParams.rotationAxis;
            }
        }

        public override void ApplyEffectToLights(float rotationTime = 0)
        {
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
        {
        }

        private class ScannerRotateStrategy : IEffectStrategy
        {
            private ILightGroup _group;
            private float _rotationSpeed;
            private Vector3 _rotationAxis;
            private float _time;

            public ScannerRotateStrategy(ILightGroup group, float rotationSpeed, Vector3 rotationAxis)
            {
                _group = group;
                _rotationSpeed = rotationSpeed;
                _rotationAxis = rotationAxis;
            }

            public void Execute(float deltaTime)
            {
                // Accumulates speed times elapsed time: speed 1.5 and deltaTime 0.02 add 0.03 per
                // call. The value is only logged with the axis and is not sent to the group.
                _time += deltaTime * _rotationSpeed;
                Debug.Log($"Scanner rotate effect at {_time} degrees around {_rotationAxis}");
            }
        }
    }
}
