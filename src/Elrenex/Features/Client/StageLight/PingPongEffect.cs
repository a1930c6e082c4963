using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class PingPongEffect : AbstractLightEffect
    {
        /// <summary>
        /// Null unless the stored settings are PingPongEffectSettings; SetParameters dereferences
        /// it unguarded.
        /// </summary>
        private PingPongEffectSettings _settings => _effectSettings as PingPongEffectSettings;
        
        private Vector3 _currentAngles; // Góc hiện tại của sóng
        private Vector3 _startAngles; // Góc bắt đầu của transition
        private Vector3 _targetAngles; // Góc đích của transition
        private float _transitionTime; // Thời gian transition (0-1)
        private float _pingPongTime; // Thời gian sóng liên tục
        private bool _isTransitioning;
        private bool _isActive;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            
            SetStrategy(new PingPongStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);

            _currentAngles = _settings.angleMin;
            _startAngles = _settings.angleMin;
            _targetAngles = _settings.angleMax;

            _transitionTime = 0f;
            _pingPongTime = 0f;
            _isTransitioning = false;
            _isActive = true;

            // Pushes the phase-0 pose at once, which is the midpoint between min and max, since
            // sin(0) maps to 0.5.
            ApplyEffectToLights();
        }

        public override void TriggerTransition(
            float duration = 0f,
            ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
        {
            if (_settings == null) return;

            // New random angles are drawn only when no transition is running, so endpoints never
            // change mid-sweep.
            if (!_isTransitioning && _settings.randomAngleMode && startSimulation)
            {
                _settings.angleMin = new Vector3(
                    Random.Range(_settings.minAngleX, _settings.maxAngleX),
                    Random.Range(_settings.minAngleY, _settings.maxAngleY),
                    Random.Range(_settings.minAngleZ, _settings.maxAngleZ));

                // The range is kept symmetric about zero, e.g. min (20, -10, 5) gives max (-20,
                // 10, -5).
                _settings.angleMax = -_settings.angleMin;
            }

            if (duration > 0)
            {
                _settings.transitionTime = duration;
            }

            _startAngles = _currentAngles;
            // A 0.001 tolerance is used here instead of exact equality, so a value just short of
            // an end still counts as that end.
            bool isCurrentMin = Vector3.Distance(_currentAngles, _settings.angleMin) < 0.001f;
            bool isCurrentMax = Vector3.Distance(_currentAngles, _settings.angleMax) < 0.001f;

            // Both are true only when min and max lie within 0.001 of each other.
            if (isCurrentMin && isCurrentMax)
            {
                _isTransitioning = false;
            }
            else
            {
                _targetAngles = isCurrentMin ? _settings.angleMax : _settings.angleMin;
                _isTransitioning = true;
            }

            // _pingPongTime is not reset, so the visible sweep carries on without a jump.
            _transitionTime = 0f;
        }

        /// <summary>
        /// The t argument is ignored; the pose depends only on _pingPongTime.
        /// </summary>
        public override void ApplyEffectToLights(float t = 0)
        {
            // Skip nếu intensity = 0
            if (_lightGroup.Intensity == 0f) return;
            
            var beams = _lightGroup.GetBeams();
            if (beams == null || beams.Count == 0) return;

            int beamCount = beams.Count;

            // Tính toán dựa trên thời gian sóng liên tục
            float cycleTime = Mathf.Max(_settings.transitionTime, 0.01f);
            float cycleProgress = (_pingPongTime % cycleTime) / cycleTime;

            // Tạo hiệu ứng sóng mượt mà giữa min và max
            float waveProgress = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;

            // Nội suy giữa góc min và max
            Vector3 beamRotation = Vector3.Lerp(_settings.angleMin, _settings.angleMax, waveProgress);

            // Áp dụng mirror transformation
            var mirrorAxis = _lightGroup.GetMirrorAxis();
            switch (mirrorAxis)
            {
                case MirrorAxis.X:
                    beamRotation = new Vector3(-beamRotation.x, beamRotation.y, beamRotation.z);
                    break;
                case MirrorAxis.Y:
                    beamRotation = new Vector3(beamRotation.x, -beamRotation.y, beamRotation.z);
                    break;
                case MirrorAxis.Z:
                    beamRotation = new Vector3(beamRotation.x, beamRotation.y, -beamRotation.z);
                    break;
            }

            // Áp dụng góc quay cho tất cả beam (đồng bộ)
            for (int i = 0; i < beamCount; i++)
            {
                var beam = beams[i];
                if (beam == null) continue;

                beam.transform.localRotation = Quaternion.Euler(beamRotation);
            }
        }

        private class PingPongStrategy : IEffectStrategy
        {
            private readonly PingPongEffect _effect;
            
            public PingPongStrategy(PingPongEffect effect)
            {
                _effect = effect;
            }
            
            /// <summary>
            /// Advances the sweep clock and the _currentAngles bookkeeping, then redraws every beam
            /// each frame.
            /// </summary>
            public void Execute(float deltaTime)
            {
                // Skip update khi intensity = 0 để tối ưu performance
                if (_effect._lightGroup.Intensity == 0f) return;
                
                if (_effect._settings == null || !_effect._isActive)
                    return;

                var settings = _effect._settings;

                // Cập nhật thời gian sóng liên tục
                _effect._pingPongTime += deltaTime;

                // Xử lý transition
                if (_effect._isTransitioning)
                {
                    _effect._transitionTime += deltaTime;
                    // No floor on transitionTime here, unlike in ApplyEffectToLights.
                    float t = Mathf.Clamp01(_effect._transitionTime / settings.transitionTime);

                    // Cập nhật góc hiện tại dựa trên transition
                    _effect._currentAngles = Vector3.Lerp(_effect._startAngles, _effect._targetAngles, t);

                    // Kiểm tra transition hoàn thành
                    if (t >= 1f)
                    {
                        // _isTransitioning stays true, so the transition direction simply flips
                        // and continues.
                        (_effect._startAngles, _effect._targetAngles) = (_effect._targetAngles, _effect._startAngles);
                        _effect._transitionTime = 0f;
                        _effect._isTransitioning = true;
                    }
                }

                // Áp dụng effect với sóng liên tục
                _effect.ApplyEffectToLights(1f);
            }
        }
    }
}
