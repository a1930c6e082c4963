using System;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class WaveEffect : AbstractLightEffect
    {
        /// <summary>
        /// Null unless the stored settings are WaveEffectSettings; SetParameters dereferences it
        /// unguarded.
        /// </summary>
        private WaveEffectSettings _settings => _effectSettings as WaveEffectSettings;

        private Vector3 _currentAngles; // Góc hiện tại của sóng
        private Vector3 _startAngles; // Góc bắt đầu của transition
        private Vector3 _targetAngles; // Góc đích của transition
        private float _transitionTime; // Thời gian transition (0-1)
        private float _waveTime; // Thời gian sóng liên tục
        private float _lastTransitionTime;
        private int
            _centerDir = 1; // Hướng đối xứng ngẫu nhiên cho beam giữa: 1 = ngoài ra trái, -1 = ngoài ra phải

        private bool _isTransitioning;
        private bool _isActive;
        private WaveEffectSettings.WavePropagationMode _curentModeWave;

        public override void ApplyEffect(ILightGroup lightGroup)
        {
            _lightGroup = lightGroup;
            SetStrategy(new WaveStrategy(this));
        }

        public override void SetParameters(object parameters)
        {
            base.SetParameters(parameters);
            _currentAngles = _settings.angleMin;
            _startAngles = _settings.angleMin;
            _targetAngles = _settings.angleMax;

            _transitionTime = 0f;
            _waveTime = 0f;
            _lastTransitionTime = _settings.transitionTime;
            _isTransitioning = false;
            _isActive = true;
            _curentModeWave = _settings.propagationMode;

            // Random.value lies in [0, 1], so each sign is chosen about half the time.
            _centerDir = UnityEngine.Random.value > 0.5f ? 1 : -1;
            // Apply ngay lập tức với giá trị min
            ApplyEffectToLights();
        }

        public override void TriggerTransition(
            float duration = 0,
            ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
        {
            if (_settings == null) return;

            // There is no _isTransitioning check here, so every simulated trigger redraws the
            // endpoints, even mid-transition.
            if (_settings.randomAngleMode && startSimulation)
            {
                // Random góc và đảm bảo tính đối xứng
                _settings.angleMin = new Vector3(
                    UnityEngine.Random.Range(_settings.minAngleX, _settings.maxAngleX),
                    UnityEngine.Random.Range(_settings.minAngleY, _settings.maxAngleY),
                    UnityEngine.Random.Range(_settings.minAngleZ, _settings.maxAngleZ)
                );

                // maxAngle = -minAngle
                _settings.angleMax = -_settings.angleMin;
            }

            // Here the random mode is only chosen for simulated triggers; other triggers keep the
            // configured mode.
            if (_settings.usedRandomModeWave && startSimulation)
            {
                // Thêm các giá trị từ WavePropagationMode
                var values = Enum.GetValues(typeof(WaveEffectSettings.WavePropagationMode));
                // The chosen mode is written back into the shared settings.
                _curentModeWave = (WaveEffectSettings.WavePropagationMode)values.GetValue(
                    UnityEngine.Random.Range(0, values.Length));
                _settings.propagationMode = _curentModeWave;
            }
            else
            {
                _curentModeWave = _settings.propagationMode;
            }

            // Cập nhật thời gian transition nếu có
            if (duration > 0)
            {
                // A positive duration is stored permanently in the settings.
                _settings.transitionTime = duration;
            }

            // Bắt đầu transition cho angle config
            _startAngles = _currentAngles;

            // Check xem có cần transition hay không - so sánh với cả 2 trường hợp
            bool isCurrentMin = _currentAngles == _settings.angleMin;
            bool isCurrentMax = _currentAngles == _settings.angleMax;

            // Both are true only when angleMin equals angleMax, so there is nothing to animate.
            if (isCurrentMin && isCurrentMax)
            {
                _isTransitioning = false;
            }
            else
            {
                _targetAngles = isCurrentMin ? _settings.angleMax : _settings.angleMin;
                _isTransitioning = true;
            }

            _waveTime = 0f;

            _transitionTime = 0f;
            // Syncing this value keeps the strategy from treating the new duration as an external
            // edit and resetting again.
            _lastTransitionTime = _settings.transitionTime;
        }

        public override void ApplyEffectToLights(float t = 0)
        {
            // Skip nếu intensity = 0
            if (_lightGroup.Intensity == 0f) return;
            
            var beams = _lightGroup.GetBeams();
            // An empty list passes this check; the loop below then simply runs zero times.
            if (beams == null) return;

            int beamCount = beams.Count;

            // Tính toán dựa trên thời gian sóng liên tục và chế độ sóng
            float cycleTime = _settings.transitionTime;
            // A zero transitionTime with sync on makes the modulo NaN and so the angles NaN.
            float actualCycleTime =
                _settings.syncWaveWithTransition ? cycleTime :
                _settings.customWaveCycleTime > 0 ? _settings.customWaveCycleTime : 1.0f;

            // Tính toán chu kỳ hiện tại (0-1)
            float cycleProgress = (_waveTime % actualCycleTime) / actualCycleTime;

            // Duyệt qua từng beam
            for (int i = 0; i < beamCount; i++)
            {
                var beam = beams[i];
                if (beam == null) continue;

                Vector3 beamRotation;

                // Tính toán dựa trên chế độ lan truyền
                float waveProgress = 0f;

                switch (_curentModeWave)
                {
                    case WaveEffectSettings.WavePropagationMode.EvenOdd:
                        // Tính toán dựa trên index chẵn/lẻ
                        int parity = i % 2;
                        // Odd beams are offset by π, so neighbouring beams swing in opposite
                        // directions.
                        float phaseOffsetEO = parity == 0 ? Constants.PHASE_OFFSET_EVEN : Constants.PHASE_OFFSET_HALF_CYCLE;
                        waveProgress = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress + phaseOffsetEO) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;
                        break;

                    case WaveEffectSettings.WavePropagationMode.SmoothGradient:
                        // Tính toán gradient mượt mà với offset
                        float indexBasedPhaseOffset = beamCount > 1
                            ? (float)i / (beamCount - 1) * Constants.FULL_CYCLE_RADIANS
                            : 0f;
                        waveProgress = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress + indexBasedPhaseOffset) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;
                        break;

                    case WaveEffectSettings.WavePropagationMode.CenterOutward:
                        // Tính toán dựa trên khoảng cách từ beam giữa
                        if (beamCount == 1)
                        {
                            waveProgress = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;
                        }
                        else
                        {
                            // For 4 beams the center index is 1.5 and distances are 1, 1/3, 1/3,
                            // 1.
                            float centerIndex = (beamCount - 1) * 0.5f;
                            float distanceFromCenter = Mathf.Abs(i - centerIndex) / centerIndex;

                            // Tính toán offset dựa trên khoảng cách từ center với số chu kỳ tùy chỉnh và hướng đối xứng
                            float centerOffset = distanceFromCenter * Constants.FULL_CYCLE_RADIANS * _settings.centerOutwardCycles *
                                                 _centerDir;
                            waveProgress =
                                (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress + centerOffset) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;

                            // Cho beam ở center luôn ở trạng thái max nếu được bật
                            if (_settings.centerOutwardPulseAtCenter)
                            {
                                float centerInfluence = 1f - distanceFromCenter; // 1.0 ở center, 0.0 ở edge
                                // The pull toward 1 is at most 30% at the center and zero at the
                                // ends.
                                waveProgress = Mathf.Lerp(waveProgress, 1f, centerInfluence * 0.3f);
                            }
                        }
                        break;
                }

                // Nội suy giữa góc min và max
                beamRotation = Vector3.Lerp(_settings.angleMin, _settings.angleMax, waveProgress);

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

                // Áp dụng góc quay cho từng beam
                beam.transform.localRotation = Quaternion.Euler(beamRotation);
            }
        }

        private class WaveStrategy : IEffectStrategy
        {
            private readonly WaveEffect _effect;
            
            public WaveStrategy(WaveEffect effect)
            {
                _effect = effect;
            }
            
            public void Execute(float deltaTime)
            {
                // Skip update khi intensity = 0 để tối ưu performance
                if (_effect._lightGroup.Intensity == 0f) return;
                
                if (_effect._settings == null || !_effect._isActive)
                    return;

                var settings = _effect._settings;

                // Cập nhật thời gian sóng liên tục
                _effect._waveTime += deltaTime;

                // An external change to transitionTime restarts both clocks so the wave phase
                // begins again from 0.
                if (settings.transitionTime != _effect._lastTransitionTime)
                {
                    _effect._lastTransitionTime = settings.transitionTime;
                    _effect._waveTime = 0f;
                    _effect._transitionTime = 0f;
                }

                // Xử lý transition cho angle config
                if (_effect._isTransitioning)
                {
                    _effect._transitionTime += deltaTime;
                    // There is no floor on transitionTime here; at 0 the clamp yields 1 or 0 for
                    // Infinity or NaN.
                    float angleT = Mathf.Clamp01(_effect._transitionTime / settings.transitionTime);
                    _effect._currentAngles = Vector3.Lerp(_effect._startAngles, _effect._targetAngles, angleT);

                    // The endpoints swap and the flag stays on, so _currentAngles oscillates
                    // forever; beam poses come only from the wave.
                    if (angleT >= 1f)
                    {
                        (_effect._startAngles, _effect._targetAngles) = (_effect._targetAngles, _effect._startAngles);
                        _effect._transitionTime = 0f;
                        _effect._isTransitioning = true;
                    }
                }

                // Luôn áp dụng effect với sóng liên tục
                _effect.ApplyEffectToLights();
            }
        }
    }
}
