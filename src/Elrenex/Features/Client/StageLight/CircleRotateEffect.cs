/*
 * Aims each beam of a light group outward from the group's centre and pitches it by an angle that
 * moves from a start value to a target value over time. ApplyEffect stores the group, averages the
 * beam positions into _center and installs the nested strategy. TriggerTransition loads the angles
 * from the settings and arms the transition. The strategy's Execute takes a frame's delta time,
 * advances the shared angle and calls ApplyEffectToLights to write the rotations. _isActive is set
 * only by TriggerTransition, so Execute does nothing until that has run.
 */
using System.Collections.Generic;
using UnityEngine;
using VLB;

namespace Elrenex.Features.Client.StageLight
{
    public class CircleRotateEffect : AbstractLightEffect
    {
        private float _currentAngle;
        private float _startAngle;
        private float _targetAngle;
        private float _transitionTime;
        private bool _isTransitioning;
        private bool _isActive;
        private Vector3 _center = Vector3.zero;
        
        private Vector3[] _originalPositions;
        
        /// <summary>
        /// Null when the assigned settings are not CircleRotateEffectSettings; TriggerTransition
        /// and Execute then return at once.
        /// </summary>
        private CircleRotateEffectSettings _settings => _effectSettings as CircleRotateEffectSettings;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            
            List<VolumetricLightBeamSD> beams = _lightGroup.GetBeams();
            if (beams == null || beams.Count == 0) return;

            int beamCount = beams.Count;
            
            // _center is reset before summing, so applying the effect again starts from the
            // new beams only.
            _center = Vector3.zero;
            for (int i = 0; i < beamCount; i++)
            {
                _center += beams[i].transform.localPosition;
            }
            // Mean of the local positions: beams at (0,0,0), (2,0,0) and (1,0,3) give (1,0,1). It
            // is fixed here, so beams that move later are still aimed from this point.
            _center /= beamCount;

            SetStrategy(new CircleRotateStrategy(this));
        }
        
        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            
            // Reads the _lightGroup that ApplyEffect assigns; the slot of a null beam keeps
            // Vector3.zero.
            List<VolumetricLightBeamSD> beams = _lightGroup.GetBeams();
            if (beams != null)
            {
                _originalPositions = new Vector3[beams.Count];
                for (int i = 0; i < beams.Count; i++)
                {
                    if (beams[i] != null)
                    {
                        _originalPositions[i] = beams[i].transform.localPosition;
                    }
                }
            }
        }

        public override void TriggerTransition(float duration = 0, ShapeBeamType shapeBeamType = ShapeBeamType.None, bool startSimulation = false)
        {
            if (_settings == null) return;
            
            // New random angles are drawn only when no transition is running, randomAngle is set
            // and startSimulation is true. They are written into the settings object, so later
            // calls without startSimulation reuse them.
            if (!_isTransitioning && _settings.randomAngle && startSimulation)
            {
                _settings.angleOrigin = Random.Range(_settings.minAngle, _settings.maxAngle);
                _settings.angleTarget = Random.Range(_settings.minAngle, _settings.maxAngle);
            }

            // A positive duration replaces the stored transitionTime, so it carries over to later
            // transitions.
            if (duration > 0) _settings.transitionTime = duration;

            _startAngle = _settings.angleOrigin;
            _targetAngle = _settings.angleTarget;
            _currentAngle = _startAngle;
            _transitionTime = 0f;
            _isTransitioning = true;
            _isActive = true;
        }
        
        private class CircleRotateStrategy : IEffectStrategy
        {
            private readonly CircleRotateEffect _effect;
            
            public CircleRotateStrategy(CircleRotateEffect effect) => _effect = effect;
            
            public void Execute(float deltaTime)
            {
                // With zero intensity the frame is skipped before the timer advances, so a running
                // transition pauses instead of jumping ahead.
                if (_effect._lightGroup.Intensity == 0) return;
                if (_effect._settings == null || !_effect._isActive) return;
                
                CircleRotateEffectSettings settings = _effect._settings;

                if (_effect._isTransitioning)
                {
                    _effect._transitionTime += deltaTime;
                    // The 0.01 floor prevents division by zero, so a transitionTime of 0 finishes
                    // once 0.01 s has passed. Example: transitionTime 2 with 0.5 s elapsed gives t
                    // 0.25, so angles 10 to 50 give 20.
                    float t = Mathf.Clamp01(_effect._transitionTime / Mathf.Max(settings.transitionTime, 0.01f));
                    
                    _effect._currentAngle = Mathf.Lerp(_effect._startAngle, _effect._targetAngle, t);
                    
                    _effect.ApplyEffectToLights(1f);
                    
                    // Clearing both flags stops updates until TriggerTransition runs again, and
                    // the last rotation stays on the beams.
                    if (t >= 1.0f)
                    {
                        _effect._isTransitioning = false;
                        _effect._isActive = false;
                    }
                }
            }
        }
        
        public override void ApplyEffectToLights(float t = 0.0f)
        {
            List<VolumetricLightBeamSD> beams = _lightGroup.GetBeams();
            if (beams == null || beams.Count == 0) return;

            int beamCount = beams.Count;
            
            if (_lightGroup.Intensity == 0) return;
            
            for (int i = 0; i < beamCount; i++)
            {
                VolumetricLightBeamSD beam = beams[i];
                if (beam == null) continue;
                
                // A beam lying exactly on the centre yields a zero ray and keeps its current
                // rotation.
                Vector3 ray = (beam.transform.localPosition - _center).normalized;
                
                if (ray != Vector3.zero)
                {
                    // The beam's forward points along the ray, with -Vector3.forward as up.
                    // Multiplying on the right then pitches the beam about its own local X axis by
                    // _currentAngle degrees.
                    Quaternion rotation = Quaternion.LookRotation(ray, -Vector3.forward);
                    rotation *= Quaternion.Euler(_currentAngle, 0, 0);
                    
                    beam.transform.localRotation = rotation;
                }
            }
        }
    }
}
