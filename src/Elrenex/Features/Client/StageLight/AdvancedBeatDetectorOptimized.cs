/*
 * Detects beats in the audio passing through this object's AudioSource and reports them to
 * main-thread listeners. OnAudioFilterRead averages each buffer to mono into a rolling window. On
 * every hop it runs an FFT, a magnitude/phase pass and a spectral-flux pass on the audio thread,
 * compares a combined onset strength with an adaptive threshold, and queues any onsets. Update
 * copies that queue out under a lock and raises band, global and BPM events. Native buffers are
 * created lazily by Initialize, through StartDetector or the first active audio callback, and
 * released by DisposeNative; dspLock keeps the two from overlapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace Elrenex.Features.Client.StageLight
{
    /// <summary>
    /// Awake fetches the AudioSource from this object, and OnAudioFilterRead only receives samples
    /// from a filter chain on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    /// <summary>
    /// Multiband beat detector with lazy initialization.
    /// - Audio is analysed once per hop on the audio thread by running the FFT/MagPhase/Flux jobs directly.
    /// - Native buffers are allocated once by Initialize() and disposed on disable/destroy.
    /// - Detected onsets are queued from the audio thread and dispatched in Update on the main thread.
    /// </summary>
    public class AdvancedBeatDetectorOptimized : MonoBehaviour
    {
        [Header("Runtime")]
        public bool debugLogs = false;

        /// <summary>
        /// Raised from Update on the main thread, with band index 0 for low, 1 for mid and 2 for
        /// high. The value is that band's current envelope, and the event is raised only when it
        /// exceeds 0.001.
        /// </summary>
        public event Action<int, float> OnBeatBand;    // bandIndex, energyScale [0..1]
        /// <summary>
        /// Raised once per queued onset with the raw combined onset strength, which nothing in this
        /// class rescales.
        /// </summary>
        public event Action<float> OnGlobalBeat;      // global energyScale [0..1]
        /// <summary>
        /// Raised only when an estimate is positive and differs from the last reported value by
        /// more than 0.5.
        /// </summary>
        public event Action<float> OnBPMChanged;      // bpm

        [Header("FFT / Buffer")]
        public int windowSize = 1024; // must be power of two
        /// <summary>
        /// Hop length is floor(windowSize * hopRatio), at least 1, so consecutive windows overlap
        /// by the remaining fraction.
        /// </summary>
        [Range(0.125f, 0.5f)]
        public float hopRatio = 0.25f; // fraction of windowSize
        
        [Header("Band cutoffs (Hz)")]
        public float lowHighHz = 250f;
        public float midHighHz = 4000f;

        [Header("Threshold / Weights")]
        public float sensitivity = 1.6f;
        public float noiseFloor = 0.0001f;
        /// <summary>
        /// Weights of the three terms summed into onsetStrength: positive spectral flux, mean
        /// absolute phase and the largest band magnitude sum.
        /// </summary>
        public float phaseWeight = 0.8f;
        public float fluxWeight = 1.2f;
        public float peakWeight = 0.9f;

        [Header("Envelope (ms)")]
        public float attackMs = 10f;
        /// <summary>
        /// Sets the per-hop multiplicative decay of the band envelopes, applied on the audio
        /// thread.
        /// </summary>
        public float releaseMs = 150f;

        [Header("BPM")]
        public int bpmHistorySize = 64;
        public float minBPM = 40f;
        public float maxBPM = 200f;

        // runtime state
        private AudioSource _audio;
        /// <summary>
        /// Written by Update on the main thread and read by the audio callback; volatile so the
        /// audio thread sees the latest value without taking a lock.
        /// </summary>
        private volatile bool audioActive = false;

        private int hopSize;
        private float sampleRate;

        // DSP thread buffer (rolling, no alloc per frame)
        private float[] dspInputBuffer;
        /// <summary>
        /// Next write slot in dspInputBuffer; since the buffer holds exactly one window, this slot
        /// also holds the oldest sample.
        /// </summary>
        private int dspBufferWritePos = 0;

        // Native arrays allocated in Initialize()
        private NativeArray<float> windowFunc; // window
        private NativeArray<float> real;       // scratch real
        private NativeArray<float> imag;       // scratch imag
        private NativeArray<float> mag;        // half spectrum
        private NativeArray<float> phase;      // half spectrum
        /// <summary>
        /// Overwritten from mag at the end of each hop, so the next hop's flux compares against it.
        /// </summary>
        private NativeArray<float> prevMag;    // previous half spectrum

        // bands (bin ranges)
        private int lowBinEnd, midBinEnd;

        // history for adaptive thresholding
        private RingBufferFloat onsetEnergyHistory;
        /// <summary>
        /// Holds the dspTime of each detected onset; EstimateBPMFromOnsets reads it oldest first.
        /// </summary>
        private RingTimestamps onsetTimestamps;

        // per-band envelope state exposed as scale 0..1
        private float[] bandEnvelope = new float[3];

        // control
        private bool initialized = false;
        private float lastBPM = 0f;

        // events (pushed from DSP thread, dispatched on Update main thread)
        private readonly object mainThreadEventLock = new object();
        // guards native buffers shared by the audio thread and DisposeNative
        private readonly object dspLock = new object();
        /// <summary>
        /// Filled on the audio thread and drained by Update, both under mainThreadEventLock; it is
        /// cleared on each drain so every event is raised once.
        /// </summary>
        private List<PendingBeatEvent> pendingEvents = new List<PendingBeatEvent>(32);

        void Awake()
        {
            _audio = GetComponent<AudioSource>();
            // Read only here; FrequencyToBin and the release coefficient both depend on it, so a
            // later change of output rate is not picked up.
            sampleRate = AudioSettings.outputSampleRate;
            if (debugLogs) Debug.Log("[ABD] Awake (lazy init).");
        }

        void OnDisable()
        {
            // Disposing resets initialized, so after re-enabling, the next active audio callback
            // runs Initialize again and allocates fresh buffers.
            DisposeNative();
        }

        void OnDestroy()
        {
            DisposeNative();
        }

        public void StartDetector()
        {
            // Allows allocation before audio arrives; further calls have no effect because
            // Initialize returns once initialized is set.
            if (!initialized) Initialize();
        }

        private void Initialize()
        {
            if (initialized) return;
            // Outside play mode nothing is allocated and initialized stays false, so the audio
            // callback keeps returning early.
            if (!Application.isPlaying) return;

            // ensure power-of-two
            if (!Mathf.IsPowerOfTwo(windowSize))
            {
                // Example: windowSize 1000 doubles p through 1, 2, 4, ..., 512, 1024 and stops at
                // 1024.
                int p = 1;
                while (p < windowSize) p <<= 1;
                windowSize = p;
            }

            // Example: 1024 * 0.25 gives a hop of 256 samples, so each analysis shares 768 samples
            // with the previous one.
            hopSize = Mathf.Max(1, Mathf.FloorToInt(windowSize * hopRatio));

            dspInputBuffer   = new float[windowSize];
            dspBufferWritePos = 0;

            windowFunc = new NativeArray<float>(windowSize, Allocator.Persistent);
            real       = new NativeArray<float>(windowSize, Allocator.Persistent);
            imag       = new NativeArray<float>(windowSize, Allocator.Persistent);
            mag        = new NativeArray<float>(windowSize / 2, Allocator.Persistent);
            phase      = new NativeArray<float>(windowSize / 2, Allocator.Persistent);
            // Persistent arrays are zero-filled by default, so the first hop's flux is measured
            // against an all-zero spectrum and equals that hop's total magnitude.
            prevMag    = new NativeArray<float>(windowSize / 2, Allocator.Persistent);

            // Nuttall window
            for (int i = 0; i < windowSize; i++)
            {
                // Dividing by windowSize - 1 makes the window symmetric: both ends equal 0.35875 -
                // 0.48829 + 0.14128 - 0.01168 = 0.00006, and the centre comes close to 1.
                float t = 2f * Mathf.PI * i / (windowSize - 1);
                windowFunc[i] =
                    0.35875f
                    - 0.48829f * Mathf.Cos(t)
                    + 0.14128f * Mathf.Cos(2f * t)
                    - 0.01168f * Mathf.Cos(3f * t);
            }

            // Example: at 48000 Hz and 1024 samples, 250 Hz maps to floor(5.33) = 5 and 4000 Hz to
            // floor(85.33) = 85. That makes low bins 0-5, mid 6-85 and high 86-511.
            lowBinEnd = FrequencyToBin(lowHighHz);
            midBinEnd = FrequencyToBin(midHighHz);

            onsetEnergyHistory = new RingBufferFloat(128);
            // The strength history is fixed at 128 hops; at a hop of 256 and 48000 Hz that covers
            // about 0.68 s.
            onsetTimestamps    = new RingTimestamps(bpmHistorySize);

            bandEnvelope = new float[3];

            initialized = true;

            if (debugLogs) Debug.Log($"[ABD] Initialize complete: windowSize={windowSize} hop={hopSize}");
        }

        private void DisposeNative()
        {
            lock (dspLock)
            {
                // Checked inside the lock so disposal cannot run while the audio callback is
                // mid-hop on these arrays, and a second call, such as OnDestroy after OnDisable,
                // does nothing.
                if (!initialized) return;

                if (windowFunc.IsCreated) windowFunc.Dispose();
                if (real.IsCreated) real.Dispose();
                if (imag.IsCreated) imag.Dispose();
                if (mag.IsCreated) mag.Dispose();
                if (phase.IsCreated) phase.Dispose();
                if (prevMag.IsCreated) prevMag.Dispose();

                initialized = false;
            }

            if (debugLogs) Debug.Log("[ABD] Disposed native arrays.");
        }

        /// <summary>
        /// Audio thread callback — pushes frames into the rolling buffer and,
        /// every hop, runs the FFT/MagPhase/Flux jobs and queues detected onsets
        /// for dispatch in Update.
        /// </summary>
        void OnAudioFilterRead(float[] data, int channels)
        {
            // Returns before taking the lock until Update has seen the source playing, so a
            // stopped source triggers no analysis and no allocation.
            if(!audioActive)
                return;
            lock (dspLock)
            {
            if (!initialized)
            {
                // Runs inside dspLock, so a concurrent DisposeNative waits until allocation has
                // finished.
                StartDetector(); // lazy-init on demand if you prefer, or return
                if (!initialized) return;
            }

            int frames = data.Length;

            // data is interleaved, so stepping by channels visits one frame at a time, and the
            // inner loop averages that frame's channels into one sample.
            for (int i = 0; i < frames; i += channels)
            {
                float mono = 0f;
                for (int c = 0; c < channels; c++) mono += data[i + c];
                mono /= channels;

                dspInputBuffer[dspBufferWritePos++] = mono;

                // Wrapping happens before the hop test, so a position of 0 after a full window
                // also triggers analysis. When hopSize divides windowSize, as 256 does 1024,
                // analyses come exactly every hopSize samples.
                if (dspBufferWritePos >= windowSize)
                    dspBufferWritePos = 0;

                // when we've written hopSize new frames since last analysis
                if (dspBufferWritePos % hopSize == 0)
                {
                    // copy with wrap-around into 'real' native scratch
                    int readStart = dspBufferWritePos - windowSize;
                    // After the adjustment readStart equals dspBufferWritePos, the oldest sample,
                    // so the copy below unrolls the ring from oldest to newest while applying the
                    // window.
                    if (readStart < 0) readStart += windowSize;

                    for (int k = 0; k < windowSize; k++)
                    {
                        int idx = readStart + k;
                        if (idx >= windowSize) idx -= windowSize;
                        real[k] = dspInputBuffer[idx] * windowFunc[k];
                        imag[k] = 0f;
                    }

                    // run FFT directly on this thread
                    var fftJob = new FFTJob { N = windowSize, real = real, imag = imag };
                    // Execute is called directly instead of scheduling, so each job runs
                    // synchronously inside the audio callback and its results are ready on the
                    // next line.
                    fftJob.Execute();

                    // run MagPhase job
                    var magphaseJob = new MagPhaseJob { N = windowSize, real = real, imag = imag, magOut = mag, phaseOut = phase };
                    magphaseJob.Execute();

                    // These single-element outputs are allocated and disposed on every hop. They
                    // must be disposed only after the flux job has run.
                    var bandLow = new NativeArray<float>(1, Allocator.TempJob);
                    var bandMid = new NativeArray<float>(1, Allocator.TempJob);
                    var bandHigh = new NativeArray<float>(1, Allocator.TempJob);
                    var fluxTotal = new NativeArray<float>(1, Allocator.TempJob);

                    var fluxJob = new FluxAndBandsJob
                    {
                        halfN = windowSize / 2,
                        mag = mag,
                        prevMag = prevMag,
                        lowBinEnd = lowBinEnd,
                        midBinEnd = midBinEnd,
                        bandLow = bandLow,
                        bandMid = bandMid,
                        bandHigh = bandHigh,
                        fluxTotal = fluxTotal
                    };

                    // runs synchronously on the DSP thread, not the main thread, once per hop
                    fluxJob.Execute();

                    // Values are copied out here because the temporary arrays are disposed just
                    // below.
                    float bl = bandLow[0];
                    float bm = bandMid[0];
                    float bh = bandHigh[0];
                    float flux = fluxTotal[0];

                    // Clean native temp arrays
                    bandLow.Dispose();
                    bandMid.Dispose();
                    bandHigh.Dispose();
                    fluxTotal.Dispose();

                    // Phase consistency (very lightweight)
                    float phaseConsistency = 0f;
                    int halfN = windowSize / 2;
                    // This is the mean absolute phase over the half spectrum, in the range 0 to
                    // pi. It is computed after the jobs have run because phase is written by MagPhaseJob.
                    for (int k = 0; k < halfN; k++)
                        phaseConsistency += math.abs(phase[k]);
                    // Example: halfN is 512 for a 1024 window, so the sum of 512 absolute phases
                    // is divided by 512.
                    phaseConsistency /= halfN;

                    // combined onset strength
                    float onsetStrength =
                        fluxWeight * flux +
                        phaseWeight * phaseConsistency +
                        peakWeight * math.max(bl, math.max(bm, bh));

                    // adaptive threshold from recent onsetHistory
                    float meanOnset = onsetEnergyHistory.Mean() + noiseFloor;
                    // Example: a mean of 2.0, noiseFloor 0.0001 and sensitivity 1.6 give a
                    // threshold of 3.20016. With an empty history the threshold is only 0.00016,
                    // so the first hop with any energy counts as an onset.
                    float threshold = meanOnset * sensitivity;

                    // The current strength is compared before it is pushed, so it never raises its
                    // own threshold.
                    bool isOnset = onsetStrength > threshold;

                    // store history in any case
                    onsetEnergyHistory.Push(onsetStrength);

                    if (isOnset)
                    {
                        // got an onset — compute BPM & push pending event for main thread dispatch
                        double tsDsp = AudioSettings.dspTime; // dsp time (seconds)
                        // dspTime is read when the hop is processed, so hops analysed in one
                        // callback can record the same time; EstimateBPMFromOnsets skips such zero
                        // gaps.
                        onsetTimestamps.Push(tsDsp);

                        // estimate BPM (cheap: from recent onsets)
                        float bpm = EstimateBPMFromOnsets();

                        // push pending event copies (thread-safe)
                        lock (mainThreadEventLock)
                        {
                            // Band sums and strength are copied into the struct, so Update works
                            // from values frozen at detection time.
                            pendingEvents.Add(new PendingBeatEvent
                            {
                                time = tsDsp,
                                low = bl,
                                mid = bm,
                                high = bh,
                                @global = onsetStrength,
                                bpm = bpm
                            });
                        }
                    }

                    // envelope decay in DSP thread to smooth UI output (per-hop release)
                    // compute decay coefficient per hop so release is independent of sample rate
                    float release = 1f - (hopSize / (sampleRate * (releaseMs / 1000f)));
                    // Example: hop 256, 48000 Hz and 150 ms give 1 - 256/7200 = 0.9644 per hop;
                    // the clamp keeps a very short release from going negative.
                    release = math.clamp(release, 0f, 1f);

                    // Decay runs on every hop whether or not an onset was found, while envelopes
                    // rise only in Update.
                    for (int bnd = 0; bnd < 3; bnd++)
                        bandEnvelope[bnd] *= release;

                    // store previous mag for next flux calculation
                    for (int k = 0; k < mag.Length; k++)
                        prevMag[k] = mag[k];
                }
            }
            }
        }

        void Update()
        {
            // Refreshed every frame, before the early return below, so the audio callback starts
            // or stops within a frame of a playback change.
            audioActive = _audio != null && _audio.isPlaying;
            // dispatch events to main thread, apply attack/hold extra decay
            List<PendingBeatEvent> localPending = null;

            lock (mainThreadEventLock)
            {
                if (pendingEvents.Count == 0) return;
                // The queue is copied and cleared under the lock and handlers run outside it, so
                // slow subscribers cannot hold up the audio thread's next enqueue.
                localPending = new List<PendingBeatEvent>(pendingEvents);
                pendingEvents.Clear();
            }

            foreach (var ev in localPending)
            {
                // The three shares sum to 1, and 1e-9 keeps an all-zero event from dividing by
                // zero. Example: low 3, mid 1 and high 0 give 0.75, 0.25 and 0.
                float sum = ev.low + ev.mid + ev.high + 1e-9f;
                float lowNorm = ev.low / sum;
                float midNorm = ev.mid / sum;
                float highNorm = ev.high / sum;

                // --- attack: fast response (no smoothing) ---
                bandEnvelope[0] = Mathf.Max(bandEnvelope[0], lowNorm);
                bandEnvelope[1] = Mathf.Max(bandEnvelope[1], midNorm);
                bandEnvelope[2] = Mathf.Max(bandEnvelope[2], highNorm);

                // Dispatch band events
                if (bandEnvelope[0] > 0.001f)
                    OnBeatBand?.Invoke(0, bandEnvelope[0]); // LOW

                if (bandEnvelope[1] > 0.001f)
                    OnBeatBand?.Invoke(1, bandEnvelope[1]); // MID

                if (bandEnvelope[2] > 0.001f)
                    OnBeatBand?.Invoke(2, bandEnvelope[2]); // HIGH

                // Dispatch global beat
                OnGlobalBeat?.Invoke(ev.@global);

                // BPM change notification
                if (ev.bpm > 0f && Mathf.Abs(ev.bpm - lastBPM) > 0.5f)
                {
                    // lastBPM changes only here, so drifts under 0.5 BPM accumulate against the
                    // last reported value rather than the previous estimate.
                    lastBPM = ev.bpm;
                    OnBPMChanged?.Invoke(ev.bpm);
                }
            }
        }

        // estimate BPM from onsetTimestamps
        private float EstimateBPMFromOnsets()
        {
            // At least three onsets, giving two gaps, are needed before any estimate is made;
            // until then events carry 0 and no BPM event fires.
            if (onsetTimestamps.Count < 3) return 0f;

            var ts = onsetTimestamps.ToArray(); // ascending timestamps
            var diffs = new List<double>();
            for (int i = 1; i < ts.Length; i++) diffs.Add(ts[i] - ts[i - 1]);
            if (diffs.Count == 0) return 0f;

            // cluster diffs into histogram of BPM values
            var bpmHist = new Dictionary<int, int>();
            for (int i = 0; i < diffs.Count; i++)
            {
                double d = diffs[i];
                if (d <= 0) continue;
                // Each gap is folded by octaves into minBPM..maxBPM. Example: a 0.25 s gap gives
                // 240, halved to 120; a 2 s gap gives 30, doubled to 60.
                float bpm = (float)(60.0 / d);

                while (bpm < minBPM) bpm *= 2f;
                while (bpm > maxBPM) bpm *= 0.5f;

                // Rounding to whole BPM puts near-equal gaps in the same bin, so the histogram
                // counts them as one tempo.
                int key = Mathf.RoundToInt(bpm);
                if (!bpmHist.ContainsKey(key)) bpmHist[key] = 0;
                bpmHist[key]++;
            }

            // Picks the most frequent rounded tempo; only a strictly larger count replaces the
            // best, so on a tie the key the dictionary enumerates first wins.
            int bestKey = 0; int bestCount = 0;
            foreach (var kv in bpmHist)
            {
                if (kv.Value > bestCount)
                {
                    bestCount = kv.Value;
                    bestKey   = kv.Key;
                }
            }

            // bestKey stays 0 when every gap was skipped, and 0 is returned to mean no estimate.
            if (bestKey <= 0) return 0f;
            return bestKey;
        }

        // ---------------------- Burst Jobs ----------------------
        [BurstCompile]
        struct FFTJob : IJob
        {
            /// <summary>
            /// Transforms N complex values in place with radix-2 passes; N must be a power of two,
            /// which Initialize ensures, and the output is not scaled by 1/N.
            /// </summary>
            public int N;
            public NativeArray<float> real;
            public NativeArray<float> imag;

            public void Execute()
            {
                // The first loop puts elements into bit-reversed index order, and the i < j test
                // swaps each pair only once. Example for N = 8: index 1 (001) swaps with 4 (100),
                // and 3 (011) with 6 (110).
                int j = 0;
                for (int i = 0; i < N; i++)
                {
                    if (i < j)
                    {
                        float tmpr = real[i]; real[i] = real[j]; real[j] = tmpr;
                        float tmpi = imag[i]; imag[i] = imag[j]; imag[j] = tmpi;
                    }
                    int m = N >> 1;
                    while (m >= 1 && j >= m) { j -= m; m >>= 1; }
                    j += m;
                }

                // Each pass merges transforms of length len into transforms of length 2*len with
                // butterflies; the negative angle gives the forward transform.
                for (int len = 1; len < N; len <<= 1)
                {
                    int step = len << 1;
                    float angle = -Mathf.PI / len;
                    // Twiddles advance by a recurrence with wpr = -2 sin²(θ/2) and wpi = sin θ,
                    // instead of calling sin and cos for every butterfly group.
                    float wpr = Mathf.Sin(0.5f * angle);
                    wpr = -2f * wpr * wpr;
                    float wpi = Mathf.Sin(angle);
                    float cosArr = 1f, sinArr = 0f;
                    for (int m = 0; m < len; m++)
                    {
                        for (int i = m; i < N; i += step)
                        {
                            int jj = i + len;
                            // tpr, tpi is the second element times the twiddle; it is subtracted
                            // to form the upper output and added to form the lower.
                            float tpr = cosArr * real[jj] - sinArr * imag[jj];
                            float tpi = cosArr * imag[jj] + sinArr * real[jj];
                            real[jj] = real[i] - tpr;
                            imag[jj] = imag[i] - tpi;
                            real[i] += tpr;
                            imag[i] += tpi;
                        }
                        float auxc = cosArr;
                        cosArr = cosArr * wpr - sinArr * wpi + cosArr;
                        sinArr = sinArr * wpr + auxc * wpi + sinArr;
                    }
                }
            }
        }

        [BurstCompile]
        struct MagPhaseJob : IJob
        {
            public int N;
            [NativeDisableParallelForRestriction]
            public NativeArray<float> real;
            [NativeDisableParallelForRestriction]
            public NativeArray<float> imag;
            [NativeDisableParallelForRestriction]
            public NativeArray<float> magOut;
            [NativeDisableParallelForRestriction]
            public NativeArray<float> phaseOut;

            public void Execute()
            {
                // Only bins 0..N/2-1 are kept because a real input's upper half mirrors the lower;
                // the Nyquist bin is dropped.
                int half = N / 2;
                for (int i = 0; i < half; i++)
                {
                    float r = real[i];
                    float im = imag[i];
                    magOut[i] = math.sqrt(r * r + im * im);
                    phaseOut[i] = math.atan2(im, r);
                }
            }
        }

        [BurstCompile]
        struct FluxAndBandsJob : IJob
        {
            public int halfN;
            [NativeDisableParallelForRestriction]
            public NativeArray<float> mag;
            [NativeDisableParallelForRestriction]
            public NativeArray<float> prevMag;
            public int lowBinEnd;
            public int midBinEnd;
            // outputs
            [NativeDisableParallelForRestriction]
            public NativeArray<float> bandLow;
            [NativeDisableParallelForRestriction]
            public NativeArray<float> bandMid;
            [NativeDisableParallelForRestriction]
            public NativeArray<float> bandHigh;
            [NativeDisableParallelForRestriction]
            public NativeArray<float> fluxTotal;

            public void Execute()
            {
                float sumFlux = 0f;
                float sumLow = 0f, sumMid = 0f, sumHigh = 0f;

                // Flux is half-wave rectified: only magnitude increases since the previous hop are
                // summed, so decaying sound adds nothing.
                for (int k = 0; k < halfN; k++)
                {
                    float val = mag[k];
                    float prev = (k < prevMag.Length) ? prevMag[k] : 0f;
                    float diff = val - prev;
                    if (diff > 0f) sumFlux += diff;

                    // Band edges are inclusive, so bin lowBinEnd is low and bin midBinEnd is mid;
                    // each value is a plain magnitude sum, so a wider band tends to give a larger
                    // sum.
                    if (k <= lowBinEnd) sumLow += val;
                    else if (k <= midBinEnd) sumMid += val;
                    else sumHigh += val;
                }

                bandLow[0] = sumLow;
                bandMid[0] = sumMid;
                bandHigh[0] = sumHigh;
                fluxTotal[0] = sumFlux;
            }
        }

        // ---------------------- Helpers & different data types ----------------------

        private struct PendingBeatEvent
        {
            /// <summary>
            /// low, mid and high are raw band magnitude sums, global is the onset strength, and bpm
            /// is 0 while no estimate exists.
            /// </summary>
            public double time;
            public float low, mid, high;
            public float @global;
            public float bpm;
        }

        /// <summary>
        /// A fixed-capacity ring; once it is full, each Push overwrites the oldest value.
        /// </summary>
        private class RingBufferFloat
        {
            private float[] buf;
            private int idx;
            private int filled;
            public RingBufferFloat(int cap){ buf = new float[cap]; idx = 0; filled = 0; }
            public void Push(float v){ buf[idx++] = v; if (idx >= buf.Length) idx = 0; if (filled < buf.Length) filled++; }
            /// <summary>
            /// Averages the filled slots, which are exactly the pushed values; order does not
            /// matter for a mean, and an empty ring returns 0.
            /// </summary>
            public float Mean(){ if (filled == 0) return 0f; float s = 0f; for (int i = 0; i < filled; i++) s += buf[i]; return s / filled; }
        }

        /// <summary>
        /// The same ring layout as RingBufferFloat, for double timestamps, with an ordered
        /// read-out.
        /// </summary>
        private class RingTimestamps
        {
            private double[] buf;
            private int idx;
            private int filled;
            public RingTimestamps(int cap){ buf = new double[cap]; idx = 0; filled = 0; }
            public void Push(double t){ buf[idx++] = t; if (idx >= buf.Length) idx = 0; if (filled < buf.Length) filled++; }
            public int Count => filled;
            public double[] ToArray(){
                var arr = new double[filled];
                for (int i = 0; i < filled; i++)
                {
                    // Starts filled entries back from the write index so values come out oldest
                    // first. Example: capacity 4 after t0..t4 holds [t4,t1,t2,t3] with idx 1,
                    // giving t1, t2, t3, t4.
                    int p = (idx - filled + i);
                    if (p < 0) p += buf.Length;
                    arr[i] = buf[p];
                }
                return arr;
            }
        }

        /// <summary>
        /// Clamping keeps the bin inside the half spectrum; windowSize and sampleRate must already
        /// be set, which Initialize ensures by rounding first.
        /// </summary>
        int FrequencyToBin(float freq) => Mathf.Clamp(Mathf.FloorToInt(freq * windowSize / sampleRate), 0, windowSize / 2 - 1);
    }
}
