// Stand-in for Unity's AudioSource: a play head that advances with the frame clock, with spectrum/output data and OnAudioFilterRead.
// Stand-in only: AudioSource.OutputFeed and AudioSource.SpectrumFeed let a run feed synthetic audio
// (see their comments); without them, output comes from the clip's decoded samples (WAV) and the
// spectrum is an FFT of that output, so both are zeros for a clip without samples or when not playing.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Audio;
using UnityStandIn;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>Stand-in only: (source, channel, count) -> the last count output samples of that
        /// channel, ending at the play head (before volume). Null: the clip's samples.</summary>
        public static Func<AudioSource, int, int, float[]> OutputFeed;

        /// <summary>Stand-in only: (source, channel, bins) -> the spectrum magnitudes GetSpectrumData
        /// copies while the source plays. Null: an FFT of the output.</summary>
        public static Func<AudioSource, int, int, float[]> SpectrumFeed;

        private static readonly List<AudioSource> Playing = new List<AudioSource>();
        private static readonly Dictionary<Type, MethodInfo> FilterMethods = new Dictionary<Type, MethodInfo>();

        private AudioClip _clip;
        private double _time;
        private bool _playing, _paused;

        public bool loop;
        public bool playOnAwake = true;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;

        /// <summary>A new clip stops the source, as in Unity.</summary>
        public AudioClip clip
        {
            get => _clip;
            set { if (value != _clip) { Stop(); _clip = value; } }
        }

        public bool isPlaying => _playing && !_paused;

        public float time
        {
            get => (float)_time;
            set => _time = Math.Clamp(value, 0.0, _clip != null ? _clip.length : 0.0);
        }

        public int timeSamples
        {
            get => _clip != null ? (int)(_time * _clip.frequency) : 0;
            set { if (_clip != null && _clip.frequency > 0) time = (float)((double)value / _clip.frequency); }
        }

        /// <summary>Plays from the play head (kept by Pause and by setting time); a source already
        /// playing restarts from the start.</summary>
        public void Play()
        {
            if (_clip == null) return;
            if (isPlaying) _time = 0;
            _playing = true;
            _paused = false;
            if (!Playing.Contains(this)) Playing.Add(this);
            AudioSettings.Hook();
        }

        public void Pause() { if (_playing) _paused = true; }

        public void Stop()
        {
            _playing = _paused = false;
            _time = 0;
            Playing.Remove(this);
        }

        private void OnEnable() { if (playOnAwake && _clip != null) Play(); }

        private void OnDisable() => Stop();

        /// <summary>Advances every playing source by dt seconds (times pitch); a clip that reaches its
        /// end stops with the play head back at 0 unless it loops. Filters on the source's object get
        /// the new output through OnAudioFilterRead.</summary>
        internal static void Advance(float dt)
        {
            foreach (var s in Playing.ToArray())
            {
                if (s == null || s._clip == null) { Playing.Remove(s); continue; }
                if (!s.isPlaying) continue;
                double len = s._clip.length;
                s._time += dt * s.pitch;
                if (s._time >= len)
                {
                    if (s.loop && len > 0) s._time %= len;
                    else { s.Stop(); continue; }
                }
                s.RunFilters(Math.Min((int)Math.Round(dt * AudioSettings.outputSampleRate), 8192));
            }
        }

        private void RunFilters(int frames)
        {
            if (frames <= 0) return;
            object[] args = null;
            foreach (var b in gameObject.GetComponents<MonoBehaviour>())
            {
                if (b == null || !b.enabled) continue;
                var type = b.GetType();
                if (!FilterMethods.TryGetValue(type, out var m))
                {
                    for (var t = type; m == null && t != null; t = t.BaseType)
                        m = t.GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(float[]), typeof(int) }, null);
                    FilterMethods[type] = m;
                }
                if (m == null) continue;
                if (args == null)
                {
                    var data = new float[frames * 2];
                    for (int ch = 0; ch < 2; ch++)
                    {
                        var o = Output(ch, frames);
                        for (int i = 0; i < frames; i++) data[i * 2 + ch] = o[i];
                    }
                    args = new object[] { data, 2 };
                }
                try { m.Invoke(b, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        /// <summary>The last count output samples of a channel, ending at the play head, with volume.</summary>
        private float[] Output(int channel, int count)
        {
            var o = OutputFeed?.Invoke(this, channel, count);
            var r = new float[count];
            float gain = mute ? 0f : volume;
            int rate = AudioSettings.outputSampleRate;
            double len = _clip.length;
            for (int i = 0; i < count; i++)
            {
                float v;
                if (o != null) v = i < o.Length ? o[i] : 0f;
                else
                {
                    double t = _time - (double)(count - 1 - i) / rate;
                    if (t < 0 && loop && len > 0) t += len;
                    v = _clip.Sample((long)Math.Floor(t * _clip.frequency), channel);
                }
                r[i] = v * gain;
            }
            return r;
        }

        /// <summary>samples.Length magnitudes from 0 Hz to the Nyquist frequency: the feed's, else an
        /// FFT of the last 2 * samples.Length output samples under the window (a full-scale sine gives
        /// about 1 at its bin with a rectangular window).</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples);
            if (!isPlaying) return;
            if (SpectrumFeed != null)
            {
                var f = SpectrumFeed(this, channel, samples.Length) ?? Array.Empty<float>();
                Array.Copy(f, samples, Math.Min(f.Length, samples.Length));
                return;
            }
            int n = 2 * samples.Length, size = 1;
            while (size < n) size <<= 1;
            var x = Output(channel, n);
            var re = new double[size];
            var im = new double[size];
            for (int i = 0; i < n; i++) re[i] = x[i] * Window(window, i, n);
            Fft(re, im);
            for (int k = 0; k < samples.Length; k++) samples[k] = (float)(2 * Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / n);
        }

        private static double Window(FFTWindow w, int i, int n)
        {
            double a = 2 * Math.PI * i / (n - 1);
            switch (w)
            {
                case FFTWindow.Triangle: return 1 - Math.Abs((i - (n - 1) / 2.0) / ((n - 1) / 2.0));
                case FFTWindow.Hamming: return 0.54 - 0.46 * Math.Cos(a);
                case FFTWindow.Hanning: return 0.5 - 0.5 * Math.Cos(a);
                case FFTWindow.Blackman: return 0.42 - 0.5 * Math.Cos(a) + 0.08 * Math.Cos(2 * a);
                case FFTWindow.BlackmanHarris: return 0.35875 - 0.48829 * Math.Cos(a) + 0.14128 * Math.Cos(2 * a) - 0.01168 * Math.Cos(3 * a);
                default: return 1;
            }
        }

        /// <summary>In-place radix-2 FFT (length a power of two).</summary>
        private static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j) { (re[i], re[j]) = (re[j], re[i]); (im[i], im[j]) = (im[j], im[i]); }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double ang = -2 * Math.PI / len;
                for (int i = 0; i < n; i += len)
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(ang * k), wi = Math.Sin(ang * k);
                        int a = i + k, b = a + len / 2;
                        double tr = re[b] * wr - im[b] * wi, ti = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - tr; im[b] = im[a] - ti;
                        re[a] += tr; im[a] += ti;
                    }
            }
        }
    }

    /// <summary>Output settings and the audio clock, which advances with the unscaled frame clock.</summary>
    public sealed class AudioSettings
    {
        public static int outputSampleRate => 48000;
        public static double dspTime { get; private set; }

        /// <summary>Hooks the audio clock into the host's frame (again after a Boot may have reset it).</summary>
        internal static void Hook()
        {
            UnityHost.EngineUpdate -= Tick;
            UnityHost.EngineUpdate += Tick;
        }

        private static void Tick()
        {
            dspTime += Time.unscaledDeltaTime;
            AudioSource.Advance(Time.unscaledDeltaTime);
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer group asset a source can route to (no mixing in the stand-in).</summary>
    public class AudioMixerGroup : Object
    {
    }
}
