/*
 * Part of the ping-pong effect class: one method restarts the swing between the two configured
 * angle poses, and the other sets every beam to one rotation taken from the continuous timer.
 * TriggerTransition may randomize the angle pair. It may also overwrite the shared settings'
 * transitionTime, which sets the cycle length read here. It resets only _transitionTime, so
 * _pingPongTime keeps running across triggers.
 */
using Elrenex.Features.Client.StageLight;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public partial class OptimizedPingPongEffect : AbstractLightEffect
    {
        public override void TriggerTransition(
            float duration = 0f,
            ShapeBeamType shapeBeamType = ShapeBeamType.None,
            bool startSimulation = false)
        {
            if (_settings == null) return;
            
            // Randomizing only when idle and simulating keeps a running swing from having its
            // endpoints moved part-way. The new pair is symmetric: an angleMin of (10,-20,5) gives
            // an angleMax of (-10,20,-5).
            if (!_isTransitioning && _settings.randomAngleMode && startSimulation)
            {
                _settings.angleMin = new Vector3(
                    UnityEngine.Random.Range(_settings.minAngleX, _settings.maxAngleX),
                    UnityEngine.Random.Range(_settings.minAngleY, _settings.maxAngleY),
                    UnityEngine.Random.Range(_settings.minAngleZ, _settings.maxAngleZ));

                _settings.angleMax = -_settings.angleMin;
            }

            if (duration > 0)
            {
                _settings.transitionTime = duration;
            }

            _startAngles = _currentAngles;
            // The 0.001 tolerance lets a pose reached by Lerp still count as an endpoint. If
            // angleMin equals angleMax, both flags hold and no transition starts.
            bool isCurrentMin = Vector3.Distance(_currentAngles, _settings.angleMin) < 0.001f;
            bool isCurrentMax = Vector3.Distance(_currentAngles, _settings.angleMax) < 0.001f;
            
            if (isCurrentMin && isCurrentMax)
            {
                _isTransitioning = false;
            }
            else
            {
                // From angleMin the swing heads to angleMax; from angleMax, or from anywhere in
                // between, it heads back to angleMin.
                _targetAngles = isCurrentMin ? _settings.angleMax : _settings.angleMin;
                _isTransitioning = true;
            }

            _transitionTime = 0f;
        }

        /// <summary>
        /// The t argument is ignored; the pose comes only from _pingPongTime. Main-thread twin of
        /// ApplyEffectToLightsWithJob.
        /// </summary>
        public void ApplyEffectToLightsMainThread(float t = 0)
        {
            // Skip nếu intensity = 0
            if (_lightGroup.Intensity == 0f) return;
            
            var beams = _lightGroup.GetBeams();
            if (beams == null || beams.Count == 0) return;

            int beamCount = beams.Count;

            // Tính toán dựa trên thời gian sóng liên tục
            float cycleTime = Mathf.Max(_settings.transitionTime, 0.01f);
            // Example: transitionTime 2 and _pingPongTime 5 give 5 % 2 = 1, so cycleProgress is
            // 0.5. The 0.01 floor above keeps both the modulo and the division off zero.
            float cycleProgress = (_pingPongTime % cycleTime) / cycleTime;

            // Tạo hiệu ứng sóng mượt mà giữa min và max
            float waveProgress = (Mathf.Sin(Constants.FULL_CYCLE_RADIANS * cycleProgress) + Constants.SIN_OFFSET_TO_POSITIVE) * Constants.SIN_TO_UNIT_SCALE;

            // Nội suy giữa góc min và max
            Vector3 beamRotation = Vector3.Lerp(_settings.angleMin, _settings.angleMax, waveProgress);

            // Áp dụng mirror transformation
            var mirrorAxis = _lightGroup.GetMirrorAxis();
            // Negates one Euler component for a mirrored group; any other axis value leaves the
            // rotation unchanged.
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

            // Apply to all beams
            for (int i = 0; i < beamCount; i++)
            {
                VLB.VolumetricLightBeamSD beam = beams[i];
                if (beam == null) continue;

                beam.transform.localRotation = Quaternion.Euler(beamRotation);
            }
        }
    }
}
