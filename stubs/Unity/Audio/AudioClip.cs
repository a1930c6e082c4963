// Stand-in for Unity's AudioClip: sample data decoded from WAV (RIFF PCM/float); other formats keep a length a run may set.
using System;
using System.Text;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    /// <summary>A clip made from a WAV file holds its interleaved samples; a clip from another
    /// format holds none, and its length (stand-in only: the <see cref="length"/> setter) is 0
    /// until a run sets it.</summary>
    public sealed class AudioClip : Object
    {
        internal float[] Data; // interleaved, null when not decoded

        internal AudioClip(string name, int samples, int channels, int frequency, float[] data)
        {
            this.name = name;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
            Data = data;
        }

        public int samples { get; private set; }
        public int channels { get; }
        public int frequency { get; }

        /// <summary>Seconds; the setter is stand-in only (sets samples at the clip's frequency).</summary>
        public float length
        {
            get => frequency > 0 ? (float)samples / frequency : 0f;
            set => samples = (int)Math.Round(value * (double)frequency);
        }

        /// <summary>Sample of channel ch at frame i (0 without data or out of range).</summary>
        internal float Sample(long i, int ch)
        {
            if (Data == null || i < 0 || i >= samples) return 0f;
            return Data[i * channels + ch % channels];
        }

        /// <summary>The clip that bytes of the given type make, or null when they cannot be decoded.
        /// WAV is decoded in full; Ogg Vorbis and MPEG give a clip without samples whose length is
        /// read from the headers (0 when unreadable); other types give an empty clip.</summary>
        internal static AudioClip FromBytes(byte[] b, AudioType type, string name)
        {
            var wav = FromWav(b, name);
            if (wav != null || type == AudioType.WAV) return wav;
            int ch = 2, rate = 44100;
            long frames = 0;
            if (type == AudioType.OGGVORBIS && b.Length > 58 && Encoding.ASCII.GetString(b, 0, 4) == "OggS")
            {
                int body = 27 + b[26]; // vorbis identification header: 0x01 "vorbis" version channels rate
                if (body + 16 <= b.Length && b[body] == 1) { ch = b[body + 11]; rate = BitConverter.ToInt32(b, body + 12); }
                for (int p = b.Length - 14; p >= 0; p--)
                    if (b[p] == (byte)'O' && Encoding.ASCII.GetString(b, p, 4) == "OggS") { frames = BitConverter.ToInt64(b, p + 6); break; }
            }
            else if (type == AudioType.MPEG)
            {
                int p = b.Length > 10 && Encoding.ASCII.GetString(b, 0, 3) == "ID3" ? 10 + (b[6] << 21 | b[7] << 14 | b[8] << 7 | b[9]) : 0;
                while (p + 4 <= b.Length && !(b[p] == 0xFF && (b[p + 1] & 0xE0) == 0xE0)) p++;
                if (p + 4 <= b.Length)
                {
                    int version = (b[p + 1] >> 3) & 3, bIdx = b[p + 2] >> 4, rIdx = (b[p + 2] >> 2) & 3; // version 3 = MPEG1, 2 = MPEG2, 0 = MPEG2.5
                    int[] v1 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 }, v2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };
                    int kbps = (version == 3 ? v1 : v2)[bIdx];
                    rate = rIdx < 3 ? new[] { 44100, 48000, 32000 }[rIdx] >> (version == 3 ? 0 : version == 2 ? 1 : 2) : 44100;
                    ch = (b[p + 3] >> 6) == 3 ? 1 : 2;
                    if (kbps > 0) frames = (long)((b.Length - p) * 8.0 / (kbps * 1000) * rate); // constant-bitrate estimate
                }
            }
            return new AudioClip(name, (int)Math.Min(frames, int.MaxValue), ch, rate, null);
        }

        /// <summary>Decodes a RIFF WAV (PCM 8/16/24/32-bit or 32-bit float); returns null when the
        /// bytes are not one.</summary>
        internal static AudioClip FromWav(byte[] b, string name)
        {
            if (b == null || b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
                return null;
            int format = 0, channels = 0, rate = 0, bits = 0;
            for (int p = 12; p + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, p, 4);
                int size = BitConverter.ToInt32(b, p + 4), body = p + 8;
                if (id == "fmt " && size >= 16)
                {
                    format = BitConverter.ToUInt16(b, body);
                    channels = BitConverter.ToUInt16(b, body + 2);
                    rate = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToUInt16(b, body + 14);
                    if (format == 0xFFFE && size >= 26) format = BitConverter.ToUInt16(b, body + 24); // WAVE_FORMAT_EXTENSIBLE: sub-format
                }
                else if (id == "data" && channels > 0 && bits >= 8)
                {
                    int width = bits / 8, count = Math.Min(size, b.Length - body) / (width * channels);
                    var data = new float[count * channels];
                    for (int i = 0; i < data.Length; i++)
                    {
                        int o = body + i * width;
                        data[i] = format == 3 && width == 4 ? BitConverter.ToSingle(b, o)
                            : width == 1 ? (b[o] - 128) / 128f
                            : width == 2 ? BitConverter.ToInt16(b, o) / 32768f
                            : width == 3 ? ((b[o] | b[o + 1] << 8 | (sbyte)b[o + 2] << 16)) / 8388608f
                            : BitConverter.ToInt32(b, o) / 2147483648f;
                    }
                    return new AudioClip(name, count, channels, rate, data);
                }
                p = body + size + (size & 1);
            }
            return null;
        }
    }
}
