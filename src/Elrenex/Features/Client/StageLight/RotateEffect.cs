/*
 * Sweeps every beam in a group once from the settings' angleOrigin to angleTarget, optionally
 * after choosing a random symmetric pair. ApplyEffect installs a strategy that advances a timer by
 * each frame's delta, lerps _currentRotation and pushes it to the beams. ApplyEffectToLights
 * writes that one rotation, mirrored on the group's axis, to each non-null beam. SetParameters
 * poses the beams at the origin without starting a sweep; TriggerTransition starts one, and the
 * sweep stops itself at the target.
 */
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class RotateEffect : AbstractLightEffect
    {
        private RotateEffectSettings _settings => _effectSettings as RotateEffectSettings;
        
        private Vector3 _currentRotation;
        private float _transitionTime;
        private bool _isTransitioning;
        private bool _isActive;
        private float _currentTransitionDuration;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new RotateStrategy(this));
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
            // Random endpoints are chosen only when idle and simulating, and they are written into
            // the settings. Example: an origin of (20,-45,5) gives a target of (-20,45,-5).
            if (!_isTransitioning && _settings.randomAngleMode && startSimulation)
            {
                _settings.angleOrigin = new Vector3(
                    Random.Range(_settings.minAngleX, _settings.maxAngleX),
                    Random.Range(_settings.minAngleY, _settings.maxAngleY),
                    Random.Range(_settings.minAngleZ, _settings.maxAngleZ));

                _settings.angleTarget = -_settings.angleOrigin;
            }

            // A positive duration applies to this sweep only and leaves settings.transitionTime
            // unchanged.
            _currentTransitionDuration = duration > 0 ? duration : _settings.transitionTime;

            // A trigger during a sweep restarts it from the origin on the next Execute.
            _currentRotation = _settings.angleOrigin;
            _transitionTime = 0f;
            _isTransitioning = true;
            _isActive = true;
        }

        public override void ApplyEffectToLights(float t = 0)
        {
            // Skip nếu intensity = 0
            if (_lightGroup.Intensity == 0f) return;
            
            var beams = _lightGroup.GetBeams();
            if (beams == null || beams.Count == 0) return;

            int beamCount = beams.Count;
            
            // Apply mirror transformation
            Vector3 finalRotation = _currentRotation;
            var mirrorAxis = _lightGroup.GetMirrorAxis();
            // Negating one Euler component gives a mirrored group the opposite swing: MirrorAxis.X
            // turns (30,10,0) into (-30,10,0). Any other axis value leaves the rotation as is.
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

        private class RotateStrategy : IEffectStrategy
        {
            private readonly RotateEffect _effect;
            
            public RotateStrategy(RotateEffect effect)
            {
                _effect = effect;
            }
            
            public void Execute(float deltaTime)
            {
                // Skip update khi intensity = 0 để tối ưu performance
                if (_effect._lightGroup.Intensity == 0f) return;
                
                // Returns when no sweep is running. Together with the intensity check above, this
                // leaves the timer untouched, so a dark group's sweep resumes where it paused.
                if (_effect._settings == null || !_effect._isActive || !_effect._isTransitioning)
                    return;

                _effect._transitionTime += deltaTime;
                var settings = _effect._settings;

                // Example: a 4 s sweep that is 1 s in gives t = 0.25. The 0.01 floor keeps a zero
                // duration from dividing by zero.
                float t = Mathf.Clamp01(_effect._transitionTime / Mathf.Max(_effect._currentTransitionDuration, 0.01f));

                // Simple lerp between start and end rotations
                _effect._currentRotation = Vector3.Lerp(settings.angleOrigin, settings.angleTarget, t);

                // ApplyEffectToLights does not read this t; it uses _currentRotation.
                _effect.ApplyEffectToLights(t);

                // Snapping to angleTarget drops float error. Clearing both flags makes Execute
                // return early until TriggerTransition runs again.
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
