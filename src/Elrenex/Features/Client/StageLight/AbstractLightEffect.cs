/*
 * Base for light effects: subclasses bind an ILightGroup in ApplyEffect and install an
 * IEffectStrategy through SetStrategy, and UpdateEffect forwards each frame's Time.deltaTime to
 * that strategy.
 */
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public abstract class AbstractLightEffect : ILightEffect
    {
        protected ILightGroup _lightGroup;
        protected IEffectStrategy _strategy;
        protected EffectSettings _effectSettings;

        public abstract void ApplyEffect(ILightGroup lightGroup);
        public abstract void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false);
        public abstract void ApplyEffectToLights(float rotationTime = 0f);

        public virtual void UpdateEffect()
        {
            if (_strategy != null)
            {
                _strategy.Execute(Time.deltaTime);
            }
        }

        /// <summary>
        /// Other types are ignored and the previous _effectSettings stays, so a subclass's typed
        /// cast may see null or stale values.
        /// </summary>
        public virtual void SetParameters(object parameters)
        {
            if (parameters is EffectSettings settings)
            {
                _effectSettings = settings;
            }
        }

        protected void SetStrategy(IEffectStrategy strategy) => _strategy = strategy;
    }
}
