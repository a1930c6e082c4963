// Stand-in for Unity's textures (Texture, Texture2D, Sprite, ImageConversion): CPU pixels and a real 8-bit PNG encoder/decoder.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Only four of Unity's texture formats exist here, with the same numeric values as in Unity.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>Pixels are kept row by row from the bottom-left corner, as in Unity. The pixel array is
    /// copied before the first write after a memberwise clone (Instantiate).</summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels;
        private int _owner;
        private int _width, _height;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored and no mip levels are kept, unlike Unity, where true allocates a mip
        /// chain. Pixels are always held as float Colors whatever the format, so an RGB24 texture
        /// keeps the alpha and full precision given to SetPixels, while Unity stores only the
        /// format's 8-bit channels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Reset(width, height, new Color[width * height]);
        }

        public TextureFormat format { get; private set; }
        public override int width { get => _width; set => throw new NotSupportedException("Texture2D.width cannot be set."); }
        public override int height { get => _height; set => throw new NotSupportedException("Texture2D.height cannot be set."); }

        internal void Reset(int w, int h, Color[] pixels) { _width = w; _height = h; _pixels = pixels; _owner = GetInstanceID(); }
        internal void SetFormat(TextureFormat f) => format = f;

        private Color[] Writable()
        {
            if (_owner != GetInstanceID()) { _pixels = (Color[])_pixels.Clone(); _owner = GetInstanceID(); }
            return _pixels;
        }

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < _pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data provided.");
            Array.Copy(colors, Writable(), _pixels.Length);
        }

        /// <summary>Uploads to the GPU in Unity; the CPU pixels here are already current.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's bottom-left corner, as in Unity.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    /// <summary>PNG only (8-bit grey, grey+alpha, RGB, RGBA and palette; not interlaced).</summary>
    public static class ImageConversion
    {
        private static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            bool alpha = tex.format != TextureFormat.RGB24;
            int w = tex.width, h = tex.height, bpp = alpha ? 4 : 3;
            var pixels = tex.GetPixels();
            var raw = new byte[h * (w * bpp + 1)];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    var c = pixels[y * w + x];
                    raw[o++] = ToByte(c.r); raw[o++] = ToByte(c.g); raw[o++] = ToByte(c.b);
                    if (alpha) raw[o++] = ToByte(c.a);
                }
            }
            var png = new MemoryStream();
            png.Write(s_signature);
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, w); WriteBE(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(png, "IHDR", ihdr);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Replaces the texture's size and pixels with the decoded image; false (texture
        /// unchanged) when the data is not a PNG this decoder reads.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            // markNonReadable is ignored and the pixels stay readable, whereas Unity drops its CPU
            // copy of the pixels when it is true. JPEG data also returns false here, though
            // Unity's LoadImage reads JPEG as well.
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(s_signature)) return false;
            int w = 0, h = 0, depth = 0, type = -1, interlace = 0, p = 8;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            try
            {
                while (p + 8 <= data.Length)
                {
                    int len = ReadBE(data, p);
                    if (len < 0 || p + 12 + len > data.Length) return false;
                    string name = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                    var body = data.AsSpan(p + 8, len);
                    p += 12 + len;
                    if (name == "IHDR") { w = ReadBE(body, 0); h = ReadBE(body, 4); depth = body[8]; type = body[9]; interlace = body[12]; }
                    else if (name == "PLTE") palette = body.ToArray();
                    else if (name == "tRNS") trns = body.ToArray();
                    else if (name == "IDAT") idat.Write(body);
                    else if (name == "IEND") break;
                }
                int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
                if (w <= 0 || h <= 0 || depth != 8 || channels == 0 || interlace != 0 || (type == 3 && palette == null)) return false;

                int stride = w * channels;
                var raw = new byte[h * (stride + 1)];
                idat.Position = 0;
                using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.ReadExactly(raw);

                var cur = new byte[stride];
                var prev = new byte[stride];
                var pixels = new Color[w * h];
                for (int row = 0; row < h; row++)
                {
                    int filter = raw[row * (stride + 1)];
                    Array.Copy(raw, row * (stride + 1) + 1, cur, 0, stride);
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                        cur[i] = (byte)(cur[i] + filter switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => 0 });
                    }
                    int y = h - 1 - row;
                    for (int x = 0; x < w; x++)
                    {
                        int i = x * channels;
                        pixels[y * w + x] = type switch
                        {
                            0 => new Color(cur[i] / 255f, cur[i] / 255f, cur[i] / 255f, 1f),
                            4 => new Color(cur[i] / 255f, cur[i] / 255f, cur[i] / 255f, cur[i + 1] / 255f),
                            2 => new Color(cur[i] / 255f, cur[i + 1] / 255f, cur[i + 2] / 255f, 1f),
                            6 => new Color(cur[i] / 255f, cur[i + 1] / 255f, cur[i + 2] / 255f, cur[i + 3] / 255f),
                            _ => new Color(palette[cur[i] * 3] / 255f, palette[cur[i] * 3 + 1] / 255f, palette[cur[i] * 3 + 2] / 255f,
                                trns != null && cur[i] < trns.Length ? trns[cur[i]] / 255f : 1f),
                        };
                    }
                    (prev, cur) = (cur, prev);
                }
                tex.Reset(w, h, pixels);
                // The texture always becomes RGBA32 here, while Unity loads PNG data as ARGB32.
                tex.SetFormat(TextureFormat.RGBA32);
                return true;
            }
            catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                return false;
            }
        }

        private static byte ToByte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static int ReadBE(ReadOnlySpan<byte> d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
        private static void WriteBE(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            var head = new byte[8];
            WriteBE(head, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(body);
            var crc = new byte[4];
            WriteBE(crc, 0, (int)Crc32(head.AsSpan(4, 4), body));
            s.Write(crc);
        }

        private static uint[] s_crcTable;

        private static uint Crc32(ReadOnlySpan<byte> type, byte[] body)
        {
            if (s_crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                s_crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (var b in type) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            foreach (var b in body) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
