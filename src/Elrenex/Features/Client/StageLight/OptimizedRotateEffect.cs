/*
 * Sweeps every beam in a group once, from the settings' angleOrigin to angleTarget. ApplyEffect
 * installs a strategy whose Execute takes a frame delta, advances a timer and writes
 * _currentRotation. ApplyEffectToLights then copies that single rotation, mirrored if the group
 * asks, onto each beam. A sweep starts only through TriggerTransition; SetParameters just poses
 * the beams at the origin and leaves the sweep idle.
 */
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class OptimizedRotateEffect : AbstractLightEffect
    {
        private RotateEffectSettings _settings => _effectSettings as RotateEffectSettings;
        
        private Vector3 _currentRotation;
        private float _transitionTime;
        private bool _isTransitioning;
        private bool _isActive;
        /// <summary>
        /// Length of the active sweep in seconds: TriggerTransition's duration when it is positive,
        /// otherwise settings.transitionTime.
        /// </summary>
        private float _currentTransitionDuration;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new OptimizedRotateStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            _currentRotation = _settings.angleOrigin;
            _transitionTime = 0f;
            _isTransitioning = false;
            _isActive = true;
            ApplyEffectToLights();
        }

        public override void TriggerTransition(float duration = 0f, ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
        {
            if (_settings == null) return;

            _currentTransitionDuration = duration > 0 ? duration : _settings.transitionTime;

            // Any sweep in progress restarts from the origin rather than from the current pose.
            _currentRotation = _settings.angleOrigin;
            _transitionTime = 0f;
            _isTransitioning = true;
            _isActive = true;
        }

        public override void ApplyEffectToLights(float t = 0)
        {
            // The t argument is not read; the pose comes only from _currentRotation.
            ApplyEffectToLightsWithJob();
        }

        public void ApplyEffectToLightsWithJob()
        {
            // Skip nếu intensity = 0
            if (_lightGroup.Intensity == 0f) return;
            
            var beams = _lightGroup.GetBeams();
            if (beams == null || beams.Count == 0) return;

            int beamCount = beams.Count;
            
            // Apply mirror transformation
            Vector3 finalRotation = _currentRotation;
            var mirrorAxis = _lightGroup.GetMirrorAxis();
            switch (mirrorAxis)
            {
                case MirrorAxis.X:
                    finalRotation.x = -finalRotation.x;
                    break;
                case MirrorAxis.Y:
                    finalRotation.y = -finalRotation.y;
                    break;
                case MirrorAxis.Z:
                    finalRotation.z = -finalRotation.z;
                    break;
            }

            // Simple uniform rotation for all beams
            for (int i = 0; i < beamCount; i++)
            {
                var beam = beams[i];
                if (beam == null) continue;
                
                beam.transform.localRotation = Quaternion.Euler(finalRotation);
            }
        }
        
        private class OptimizedRotateStrategy : IEffectStrategy
        {
            private readonly OptimizedRotateEffect _effect;
            
            public OptimizedRotateStrategy(OptimizedRotateEffect effect)
            {
                _effect = effect;
            }
            
            public void Execute(float deltaTime)
            {
                // Returning before the timer advances means a sweep pauses, rather than skipping
                // ahead, while the group is dark.
                if (_effect._lightGroup.Intensity == 0f) return;
                
                if (_effect._settings == null || !_effect._isActive || !_effect._isTransitioning)
                    return;

                _effect._transitionTime += deltaTime;
                var settings = _effect._settings;

                // Example: a 2 s duration with 0.5 s elapsed gives t = 0.25. The 0.01 floor keeps
                // a zero duration from dividing by zero, so such a sweep completes as soon as 0.01
                // s has passed.
                float t = Mathf.Clamp01(_effect._transitionTime / Mathf.Max(_effect._currentTransitionDuration, 0.01f));

                // Simple lerp between start and end rotations
                _effect._currentRotation = Vector3.Lerp(settings.angleOrigin, settings.angleTarget, t);

                _effect.ApplyEffectToLights(t);

                // Snapping to the exact target removes float error left by the lerp. Clearing both
                // flags makes later Execute calls return at once until the next trigger.
                if (t >= 1f)
                {
                    _effect._currentRotation = settings.angleTarget;
                    _effect._isTransitioning = false;
                    _effect._isActive = false;
                }
            }
        }
    }
}
