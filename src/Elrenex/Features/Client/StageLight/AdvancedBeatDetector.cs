using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Detects beats from the playing AudioSource spectrum, estimates BPM and exposes loudness
    /// values each frame.
    /// </summary>
    public class AdvancedBeatDetector : MonoBehaviour
    {
        #region FFT / Spectrum Settings
        [Header("FFT")]
        public int windowSize = 512;             // power of 2, larger = better freq resolution
        public int historySize = 16;
        #endregion

        #region Beat Detection Threshold
        [Header("Detection")]
        public float sensitivity = 1.8f;
        public float superFluxSensitivity = 6.0f;
        /// <summary>
        /// Seconds; no second beat can be reported sooner than this after the last one.
        /// </summary>
        public float minBeatInterval = 0.8f;

        [Header("SuperFlux Band Weights")]
        public float superFluxWeightLow = 3.0f;   // Bass (Kick) 
        public float superFluxWeightMid = 8.0f;   // Mids 
        public float superFluxWeightHigh = 10.0f;  // Highs 
        #endregion

        #region CGD Phase Hybrid Detection
        [Header("CGD Smoothing (New 2025)")]
        [Range(0.1f, 1.5f)]
        public float chirpAlpha = 0.8f;   // CGD phase smoothing factor
        #endregion

        #region Smoothing & Noise Gate
        [Header("Smoothing")]
        public float smoothingAlpha = 0.25f;   // Lerp factor for spectrum (0.1 = smoother, 1.0 = no smooth)
        public float noiseGateThreshold = 0.002f; // Drop below this = ignore (noise gate)
        #endregion

        #region Beat State
        [Header("Intensity")] public float intensityScale = 300f;  // Scalar output for VFX
        public float intensityScaleLightBeam = 25f;  // Scalar output for VFX
        public float minIntensityThreshold = 0.0005f;
        #endregion

        #region BPM Smoothing
        [Header("BPM")]
        public int maxBeatHistory = 12;
        private float _lastBeatTime = -999f;
        private List<float> _beatTimes = new List<float>(20);
        #endregion

        #region Public Read-Only State
        /// <summary>
        /// Defaults of 120 BPM and 0.5 s period hold until at least three valid intervals are
        /// recorded.
        /// </summary>
        public float EstimatedBPM = 120f;
        public float BeatPeriod = 0.5f;
        public float Intensity;
        public float IntensityLightBeam;
        #endregion

        #region Events
        public event Action<float, GroupLightEffect[]> OnBeatDetected;
        public event Action<float, GroupLightEffect[]> OnBeatStoped;
        public event Action<float> OnBPMUpdated;
        #endregion

        #region Internal Metadata
        [Header("Audio Source (Auto-Assigned)")]
        [SerializeField]
        AudioSource _audioSource;
        private float[] _fftBuffer;
        private float[] _prevBuffer;

        // Ring buffer của spectrum history: [historySize * windowSize] flat array
        private float[] _historyBuffer;
        private int _historyWriteIndex;       // Chỉ số ghi tiếp theo

        // Trạng thái phát nhạc
        private bool _hasInvokedFinished = false;
        private bool _hasEverPlayed = false;

        // Smoothing
        private float _smoothedEnergy;        // Energy sau lerp

        // SuperFlux
        private float _currentOnsetStrength;

        // CGD Hybrid
        private float _predictedNextBeatTime;

        public float TimeToNextBeat => Mathf.Max(0f, _predictedNextBeatTime - Time.time);
        public float CurrentTime => Time.time;

        [Header("Timeline Mode")] public bool UseTimelineMode = false;
        #endregion

        #region Bands
        private int _lowEndBin;
        private int _midEndBin;
        #endregion
        
        private void OnDisable()
        {
            // Giữ lại IsPlaying để biết đã bắt đầu phát chưa
            ResetState();
        }

        public void OnGenreChanged(string genreName)
        {
            if(string.IsNullOrEmpty(genreName))
                return;
            
            Debug.LogWarning("[BeatDetector] Song played! " + genreName);
            
            // Every genre currently sets the same sensitivity, so the genre name only affects the
            // log.
            switch (genreName)
            {
                case "EDM":
                    superFluxSensitivity = 3.0f;
                    break;
                case "Hiphop":
                    superFluxSensitivity = 3.0f;
                    break;
                case "Pop":
                    superFluxSensitivity = 3.0f;
                    break;
                default:
                    superFluxSensitivity = 3.0f;
                    break;
            }
        }

        #region External Setup
        /// <summary>
        /// Gọi từ bên ngoài (vd: từ AdvancedBeatController hoặc một MonoBehaviour khác)
        /// để gán audio source và bắt đầu detect.
        /// </summary>
        public void Setup(AudioSource externalSource)
        {
            if (externalSource == null)
            {
                Debug.LogError("[BeatDetector] AudioSource null!");
                return;
            }

            _audioSource = externalSource;
            // Playback start is left to the caller; Update only analyses while the source is
            // playing.
            _audioSource.playOnAwake = false;

            Initialize();
            ResetState(); // Reset state vì đã bắt đầu phát nhạc mới
            // Sends a stop event with the reset intensity so lights drop to their idle state for
            // the new source.
            OnBeatStoped?.Invoke(Intensity, null);
        }

        private void Initialize()
        {
            int n = windowSize;

            _fftBuffer = new float[n];
            _prevBuffer = new float[n];
            // Flat ring buffer: frame k occupies indices k*windowSize to
            // k*windowSize+windowSize-1.
            _historyBuffer = new float[historySize * n];

            float nyquist = AudioSettings.outputSampleRate / 2f;
            // Spectrum bins span 0 to Nyquist, e.g. 48000 Hz output with 512 bins gives about 46.9
            // Hz per bin.
            float binHz = nyquist / n;

            // Banding dựa trên hằng số frequency (không phụ thuộc SR)
            _lowEndBin = Mathf.CeilToInt(250f / binHz);
            // Bass ends at 250 Hz and mids at 2000 Hz; with 46.9 Hz bins that is bin 6 and bin 43.
            _midEndBin = Mathf.CeilToInt(2000f / binHz);

            // Clamped so a very low sample rate cannot push band edges past the buffer.
            _lowEndBin = Mathf.Min(_lowEndBin, n);
            _midEndBin = Mathf.Min(_midEndBin, n);
        }
        #endregion

        #region Reset State
        private void ResetState()
        {
            _historyWriteIndex = 0;
            _beatTimes?.Clear();
            _lastBeatTime = -999f;
            EstimatedBPM = 120f;
            BeatPeriod = 0.5f;
            _smoothedEnergy = 0f;
            _predictedNextBeatTime = 0f;

            if (_historyBuffer != null && _historyBuffer.Length > 0)
                Array.Clear(_historyBuffer, 0, _historyBuffer.Length);

            if (_prevBuffer != null && _prevBuffer.Length > 0)
                Array.Clear(_prevBuffer, 0, _prevBuffer.Length);
        }
        #endregion

        #region Main Detection Loop
        void Update()
        {
            bool isPlayingNow = _audioSource != null && _audioSource.isPlaying;

            if (isPlayingNow)
                _hasEverPlayed = true;

            // Cả 2 điều kiện phải đạt mới là "kết thúc thật":
            // 1) Đã từng phát (hasEverPlayed)
            // 2) Giờ đang dừng (!isPlayingNow)
            if (!isPlayingNow)
            {
                Intensity = 0f;
                IntensityLightBeam = 0f;
                // The stop event fires once per stop and only after audio has played at least
                // once.
                if (_hasEverPlayed && !_hasInvokedFinished)
                {
                    _hasInvokedFinished = true;
                    OnBeatStoped?.Invoke(Intensity, null);
                    return;
                }

                return;
            }

            _hasInvokedFinished = false; // Đang phát, cho phép invoke lần sau khi dừng

            // Lấy spectrum
            _audioSource.GetSpectrumData(_fftBuffer, 0, FFTWindow.BlackmanHarris);

            // Hòa trộn Stereo (Nếu là Stereo thì trung bình cộng 2 kênh)
            if (_audioSource.clip.channels > 1)
            {
                // Allocated every frame for stereo clips, which adds garbage collector pressure.
                float[] channelRight = new float[windowSize];
                _audioSource.GetSpectrumData(channelRight, 1, FFTWindow.BlackmanHarris);
                for (int i = 0; i < windowSize; i++)
                {
                    _fftBuffer[i] = (_fftBuffer[i] + channelRight[i]) * 0.5f;
                }
            }

            // Compute complementary/weighted onset strength (SuperFlux + CGD Phase)
            ComputePhaseAndOnsetStrength();

            // Compute RMS
            float rms = ComputeRMS();

            // Exponential smoothing
            _smoothedEnergy = Mathf.Lerp(_smoothedEnergy, rms, smoothingAlpha);

            // Noise gate
            if (_smoothedEnergy < noiseGateThreshold)
            {
                // Previous spectrum is still updated while gated so the next flux is not measured
                // against stale data.
                CopyCurrentToPrevious();
                Intensity = 0f;
                IntensityLightBeam = 0f;
                return;
            }

            // Ghi frame còn lại vào history ring buffer
            int writeOffset = (_historyWriteIndex % historySize) * windowSize;
            Array.Copy(_fftBuffer, 0, _historyBuffer, writeOffset, windowSize);
            _historyWriteIndex++;

            // Tính intensity
            Intensity = ComputeRealTimeSpectrumIntensity(intensityScale);
            IntensityLightBeam = ComputeRealTimeSpectrumIntensity(intensityScaleLightBeam);

            // Beat check
            if (!UseTimelineMode && Time.time - _lastBeatTime >= minBeatInterval)
            {
                float adaptedAvg = ComputeAvgOnsetStrength() * superFluxSensitivity;
                float valleyPeakBonus = ComputeValleyPeakDistanceBonus();

                // A beat needs the current onset above the scaled history average plus the
                // peak-to-floor bonus.
                if (_currentOnsetStrength > adaptedAvg + valleyPeakBonus)
                {
                    _lastBeatTime = Time.time;
                    RecordBeat();
                    OnBeatDetected?.Invoke(BeatPeriod, null);
                }
            }

            CopyCurrentToPrevious();
        }

        /// <summary>
        /// Tự reset toàn bộ trạng thái khi detect thấy bài hát mới.
        /// Giải quyết triệt để vấn đề chuyển bài không reset trạng thái cũ.
        /// </summary>
        private void StartNewSong()
        {
            ResetState();
            _hasEverPlayed = false;
            _hasInvokedFinished = false;
            _predictedNextBeatTime = 0f;
        }
        #endregion

        #region Phase & Band-weighted Onset (CGD Hybrid)
        void ComputePhaseAndOnsetStrength()
        {
            _currentOnsetStrength = 0f;

            for (int i = 0; i < windowSize; i++)
            {
                float currentMag = _fftBuffer[i];
                // The tiny offset keeps Atan2 and the subtraction defined when the previous bin is
                // zero.
                float prevMag = _prevBuffer[i] + 1e-8f;
                float positiveFlux = Mathf.Max(0f, currentMag - prevMag);

                // Gán trọng số theo band
                float weight = i < _lowEndBin ? superFluxWeightLow :
                    i < _midEndBin ? superFluxWeightMid :
                    superFluxWeightHigh;

                float weightedFlux = weight * positiveFlux;

                //Calculate phase
                float phase = Mathf.Atan2(currentMag - prevMag, prevMag);

                // CGD (Complementary Group Delay) - Bản đơn giản hóa (Chirp Alpha)
                // Giả lập việc dùng "Instantaneous Frequency" nội suy từ phase
                float chirpFactor = 1f + chirpAlpha * Mathf.Sin(phase * 2f);
                // Floor of 0.3 keeps a negative chirp factor from cancelling or inverting the
                // flux.
                weightedFlux *= Mathf.Max(0.3f, chirpFactor);

                _currentOnsetStrength += weightedFlux;
            }

            // Normalised per bin so the value does not grow with windowSize.
            _currentOnsetStrength /= windowSize;
        }

        /// <summary>
        /// Trung bình SuperFlux onset strength trên cửa sổ history (toàn bộ frames).
        /// </summary>
        float ComputeAvgOnsetStrength()
        {
            int frameCount = Mathf.Min(_historyWriteIndex, historySize);
            // With fewer than two frames there is no pair to diff, so a small fixed average is
            // returned.
            if (frameCount <= 1) return 0.01f;

            float sum = 0f;
            int latestOffset = (_historyWriteIndex - 1) % historySize;

            // Starts at 1 because each step diffs a frame against the one before it, giving
            // frameCount-1 pairs.
            for (int f = 1; f < frameCount; f++)
            {
                // Adding historySize before modulo keeps indices non-negative in C#.
                int offset = (latestOffset - f + 1 + historySize) % historySize;
                int prevOffset = (offset - 1 + historySize) % historySize;
                int baseA = offset * windowSize;
                int baseB = prevOffset * windowSize;
                float frameFlux = 0f;

                for (int i = 0; i < windowSize; i++)
                {
                    float magNow  = _historyBuffer[baseA + i];
                    float magPrev = _historyBuffer[baseB + i];
                    float pos = Mathf.Max(0f, magNow - magPrev);

                    float w = i < _lowEndBin ? superFluxWeightLow :
                              i < _midEndBin ? superFluxWeightMid : superFluxWeightHigh;

                    frameFlux += w * pos;
                }

                sum += frameFlux / windowSize;
            }

            return sum / (frameCount - 1);
        }

        /// <summary>
        /// Valley-Peak Distance Tracker: Dynamic Threshold for fast transient beats.
        /// </summary>
        float ComputeValleyPeakDistanceBonus()
        {
            // Tìm min trong các frame cuối để tạo nền noise local
            float minRecent = float.MaxValue;
            int available = Mathf.Min(_historyWriteIndex, historySize);
            // Needs at least three stored frames before a bonus is applied.
            if (available < 3) return 0f;

            int checkFrames = Mathf.Min(8, available);
            for (int f = 1; f < checkFrames; f++)
            {
                // Tìm onset strength của frame f bước về quá khứ
                // Ta dùng approximating nhanh qua band weighted flux của bin low/mid
                float valley = GetPastOnsetEstimate(f);
                minRecent = Mathf.Min(minRecent, valley);
            }

            // Dynamic threshold proportional to distance between peak and valley noise floor
            return Mathf.Max(0f, _currentOnsetStrength - minRecent) * 0.4f;
        }
        
        float GetPastOnsetEstimate(int stepsBack)
        {
            // Xấp xỉ rẻ tiền cho noise floor
            return _smoothedEnergy * 0.9f;
        }

        void RecordBeat()
        {
            float now = Time.time;
            _beatTimes.Add(now);

            // Keeps up to maxBeatHistory + 4 timestamps, dropping the oldest.
            if (_beatTimes.Count > maxBeatHistory + 4) 
                _beatTimes.RemoveAt(0);

            if (_beatTimes.Count >= 4) 
            {
                float validIntervalSum = 0f;
                int validCount = 0;

                // Only the last ten timestamps, nine intervals, feed the tempo estimate.
                int startIdx = Mathf.Max(0, _beatTimes.Count - 10);
                for (int i = startIdx + 1; i < _beatTimes.Count; i++)
                {
                    float interval = _beatTimes[i] - _beatTimes[i - 1];
                    // Intervals outside 0.18 to 2.0 s, about 30 to 333 BPM, are treated as misses
                    // or doubles and skipped.
                    if (interval > 0.18f && interval < 2.0f) {
                        validIntervalSum += interval;
                        validCount++;
                    }
                }
                
                if (validCount >= 3)
                {
                   float estimatedInterval = validIntervalSum / validCount;
                   float observedBPM = 60f / estimatedInterval;
                   
                   // A jump over 2 BPM replaces the tempo at once and raises OnBPMUpdated; smaller
                   // drift is smoothed without an event.
                   if (Mathf.Abs(observedBPM - EstimatedBPM) > 2.0f || EstimatedBPM <= 0) {
                       // Lập tức đổi nhịp nếu Beak detector đo đc BPM mới
                       EstimatedBPM = observedBPM;
                       BeatPeriod = estimatedInterval;
                       OnBPMUpdated?.Invoke(EstimatedBPM);
                   } else {
                       // Làm mượt BPM nếu nhạc đang cùng tempo
                       EstimatedBPM = Mathf.Lerp(EstimatedBPM, observedBPM, 0.15f);
                       BeatPeriod = 60f / EstimatedBPM;
                   }
                }
            }

            if (_beatTimes.Count >= 2) {
                float instantPeriod = _beatTimes[_beatTimes.Count - 1] - _beatTimes[_beatTimes.Count - 2];
                // Prediction uses only the last interval, not the smoothed period.
                _predictedNextBeatTime = now + instantPeriod; 
            }
        }

        void CopyCurrentToPrevious()
        {
            Array.Copy(_fftBuffer, _prevBuffer, windowSize);
        }
        #endregion

        #region Compute Intensity
        float ComputeRMS()
        {
            float sum = 0f;
            for (int i = 0; i < windowSize; i++)
                sum += _fftBuffer[i] * _fftBuffer[i];
            return Mathf.Sqrt(sum / windowSize);
        }

        float ComputeRealTimeSpectrumIntensity(float intensityScale, SpectrumIntensityMode mode = SpectrumIntensityMode.RMS)
        {
            float value;

            switch (mode)
            {
                case SpectrumIntensityMode.RMS:
                    value = ComputeRMS();
                    break;
                case SpectrumIntensityMode.WeightedRMS:
                    value = ComputeWeightedRMS();
                    break;
                case SpectrumIntensityMode.Peak:
                    value = ComputePeak();
                    break;
                case SpectrumIntensityMode.AdaptiveRMS:
                    value = ComputeAdaptiveRMS();
                    break;
                default:
                    value = ComputeRMS();
                    break;
            }

            float intensityValue = value;

            // Noise gate
            if (intensityValue < minIntensityThreshold)
                return 0f;

            return intensityValue * intensityScale;
        }

        /// <summary>
        /// Weighted RMS: tần số thấp chiếm trọng số lớn hơn (w trong khoảng (1, 1.6]).
        /// </summary>
        float ComputeWeightedRMS()
        {
            float sum = 0f;
            float weightSum = 0f;

            for (int i = 0; i < windowSize; i++)
            {
                // Weight falls linearly from 1.6 at bin 0 toward 1 at the top bin.
                float w = 1f + ((windowSize - i) * 0.6f / windowSize);
                sum += _fftBuffer[i] * _fftBuffer[i] * w;
                weightSum += w;
            }

            return Mathf.Sqrt(sum / weightSum);
        }

        float ComputePeak()
        {
            float peak = 0f;
            for (int i = 0; i < windowSize; i++)
            {
                peak = Mathf.Max(peak, _fftBuffer[i]);
            }
            return peak;
        }

        /// <summary>
        /// Find the most dynamic portion of the spectrum
        /// Useful for tracking energy changes
        /// </summary>
        float ComputeAdaptiveRMS()
        {
            // Scans eighths of the spectrum with half-segment overlap; a windowSize below 16 gives
            // a zero step and never ends.
            int segmentSize = windowSize / 8;
            float maxEnergy = 0f;
            int bestStart = 0;
            int bestEnd = segmentSize;

            for (int i = 0; i < windowSize - segmentSize; i += segmentSize / 2)
            {
                int end = Mathf.Min(i + segmentSize, windowSize);
                float energy = 0f;

                for (int j = i; j < end; j++)
                {
                    energy += _fftBuffer[j] * _fftBuffer[j];
                }

                if (energy > maxEnergy)
                {
                    maxEnergy = energy;
                    bestStart = i;
                    bestEnd = end;
                }
            }

            // Calculate RMS for the most dynamic portion
            float rms = 0f;
            for (int i = bestStart; i < bestEnd; i++)
            {
                rms += _fftBuffer[i] * _fftBuffer[i];
            }

            // Averages only the loudest segment, so a silent spectrum still divides by the segment
            // width.
            return Mathf.Sqrt(rms / (bestEnd - bestStart));
        }

        #endregion
    }
}
