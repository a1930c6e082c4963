using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Sets every beam to the group's current intensity each frame, so beam brightness follows
    /// whatever drives that value.
    /// </summary>
    public class OptimizedSpectrumBasedIntensityEffect : AbstractLightEffect
    {
        private ShapeBeamType _currentShapeBeamType;

        private SpectrumBasedIntensityEffectSettings _settings =>
            _effectSettings as SpectrumBasedIntensityEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedSpectrumBasedIntensityStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            _currentShapeBeamType = shapeBeamType;
            
            // Zero duration turns all beams off and stops the per-frame update; any other duration
            // stores the shape type and lets the update run.
            if (duration == 0)
            {
                var beams = _lightGroup.GetBeams();
                foreach (var beam in beams)
                {
                    if (beam != null)
                    {
                        beam.intensityGlobal = 0;
                    }
                }
                SetStrategy(null);
                return;
            }
            SetStrategy(new OptimizedSpectrumBasedIntensityStrategy(this));
        }

        public override void ApplyEffectToLights(float rotationTime = 0)
        {
            var beams = _lightGroup.GetBeams();
            float intensity = _lightGroup.Intensity;

            if (_currentShapeBeamType == ShapeBeamType.LaserRay)
            {
                // Laser beams are scaled by 10000, ten times the factor the other intensity
                // effects use for lasers.
                intensity *= 10000;
            }
            
            foreach (var beam in beams)
            {
                if (beam != null)
                {
                    beam.intensityGlobal = intensity;
                }
            }
        }

        private class OptimizedSpectrumBasedIntensityStrategy : IEffectStrategy
        {
            private readonly OptimizedSpectrumBasedIntensityEffect _effect;

            public OptimizedSpectrumBasedIntensityStrategy(OptimizedSpectrumBasedIntensityEffect effect)
            {
                _effect = effect;
            }

            /// <summary>
            /// No zero-intensity guard here, so a group intensity of 0 is written to the beams and
            /// darkens them.
            /// </summary>
            public void Execute(float deltaTime)
            {
                _effect.ApplyEffectToLights(deltaTime);
            }
        }
    }
}
