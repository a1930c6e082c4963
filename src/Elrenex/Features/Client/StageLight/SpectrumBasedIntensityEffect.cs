using VLB;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Sets every beam to the group's overall level, scaled by shape type, on every frame.
    /// </summary>
    public class SpectrumBasedIntensityEffect : AbstractLightEffect
    {
        private ShapeBeamType _currentShapeBeamType;
        private SpectrumBasedIntensityEffectSettings _settings => _effectSettings as SpectrumBasedIntensityEffectSettings;

        /// <inheritdoc />
        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new SpectrumBasedIntensityStrategy(this));
        }

        /// <inheritdoc />
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
        }

        /// <inheritdoc />
        public override void TriggerTransition(float duration = 0f,
            ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            _currentShapeBeamType = shapeBeamType;
            // A zero duration blanks every beam and stops the per-frame update. Any other duration
            // records the shape type and lets the update run.
            if (duration == 0)
            {
                var beams = _lightGroup.GetBeams();
                foreach (var beam in beams)
                {
                    if (beam != null)
                        beam.intensityGlobal = 0;
                }
                SetStrategy(null);
                return;
            }
            SetStrategy(new SpectrumBasedIntensityStrategy(this));
        }

        /// <inheritdoc />
        public override void ApplyEffectToLights(float rotationTime = 0f)
        {
            var beams = _lightGroup.GetBeams();
            var intensity = _lightGroup.Intensity;
            // LaserRay is scaled by 10000 and other shapes by 1.5, so a level of 0.5 gives 5000 or
            // 0.75.
            if (_currentShapeBeamType == ShapeBeamType.LaserRay)
                intensity *= 10000f;
            else
                intensity *= 1.5f;
            foreach (var beam in beams)
            {
                if (beam != null)
                    beam.intensityGlobal = intensity;
            }
        }

        private class SpectrumBasedIntensityStrategy : IEffectStrategy
        {
            private readonly SpectrumBasedIntensityEffect _effect;
            public SpectrumBasedIntensityStrategy(SpectrumBasedIntensityEffect effect) => _effect = effect;

            public void Execute(float deltaTime)
            {
                _effect.ApplyEffectToLights(deltaTime);
            }
        }
    }
}
