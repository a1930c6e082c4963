// Stand-in for Unity.Mathematics: float3, bool3, quaternion, math and Random as the stage-light jobs use them.
using System;

namespace Unity.Mathematics
{
    public struct bool3
    {
        public bool x, y, z;
        public bool3(bool x, bool y, bool z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct float3
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static float3 operator -(float3 a, float3 b) => new float3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static bool3 operator <(float3 a, float b) => new bool3(a.x < b, a.y < b, a.z < b);
        public static bool3 operator >(float3 a, float b) => new bool3(a.x > b, a.y > b, a.z > b);
        public static implicit operator float3(UnityEngine.Vector3 v) => new float3(v.x, v.y, v.z);
    }

    public struct quaternion
    {
        internal float x, y, z, w;
        public quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        /// <summary>Radians; ZXY applies z, then x, then y (q = qy * qx * qz).</summary>
        public static quaternion Euler(float x, float y, float z, math.RotationOrder order = math.RotationOrder.ZXY)
        {
            // The order argument is never read, so every call composes z, then x, then y;
            // Unity.Mathematics instead builds the rotation in whichever order is passed.
            var qx = new quaternion(math.sin(x * 0.5f), 0f, 0f, math.cos(x * 0.5f));
            var qy = new quaternion(0f, math.sin(y * 0.5f), 0f, math.cos(y * 0.5f));
            var qz = new quaternion(0f, 0f, math.sin(z * 0.5f), math.cos(z * 0.5f));
            return math.mul(qy, math.mul(qx, qz));
        }

        /// <summary>Rotation whose z axis is forward and whose y axis leans to up.</summary>
        public static quaternion LookRotation(float3 forward, float3 up)
        {
            float3 f = forward;
            float3 r = math.normalize(Cross(up, f));
            float3 u = Cross(f, r);
            // Matrix columns r, u, f to a quaternion.
            float trace = r.x + u.y + f.z;
            if (trace > 0f)
            {
                float s = math.sqrt(trace + 1f) * 2f;
                return new quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (r.x > u.y && r.x > f.z)
            {
                float s = math.sqrt(1f + r.x - u.y - f.z) * 2f;
                return new quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (u.y > f.z)
            {
                float s = math.sqrt(1f + u.y - r.x - f.z) * 2f;
                return new quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            float t = math.sqrt(1f + f.z - r.x - u.y) * 2f;
            return new quaternion((f.x + r.z) / t, (f.y + u.z) / t, 0.25f * t, (r.y - u.x) / t);
        }

        static float3 Cross(float3 a, float3 b) => new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.x, q.y, q.z, q.w);
    }

    public static class math
    {
        public enum RotationOrder { ZXY }

        public static float abs(float x) => Math.Abs(x);
        public static float3 abs(float3 v) => new float3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        public static bool all(bool3 b) => b.x && b.y && b.z;
        public static float atan2(float y, float x) => MathF.Atan2(y, x);
        public static float clamp(float x, float a, float b) => Math.Max(a, Math.Min(b, x));
        public static float cos(float x) => MathF.Cos(x);
        public static float sin(float x) => MathF.Sin(x);
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static float lerp(float a, float b, float t) => a + (b - a) * t;
        public static float max(float a, float b) => Math.Max(a, b);
        public static float radians(float degrees) => degrees * (MathF.PI / 180f);
        public static float3 up() => new float3(0f, 1f, 0f);

        public static float3 normalize(float3 v)
        {
            float len = sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
            return new float3(v.x / len, v.y / len, v.z / len);
        }

        /// <summary>Like normalize, but a (near) zero vector gives zero instead of NaN.</summary>
        public static float3 normalizesafe(float3 v)
        {
            float lenSq = v.x * v.x + v.y * v.y + v.z * v.z;
            // Unlike Unity.Mathematics' normalizesafe, this stub takes no default-value argument,
            // so a near-zero vector always yields the zero vector rather than a caller-chosen
            // fallback.
            return lenSq > 1e-30f ? normalize(v) : new float3(0f, 0f, 0f);
        }

        public static quaternion mul(quaternion a, quaternion b) => new quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    /// <summary>Seeded xorshift generator; the same seed gives the same sequence.</summary>
    public struct Random
    {
        uint state;
        /// <summary>
        /// Here a zero seed is silently replaced by a fixed nonzero state, while Unity.Mathematics
        /// requires a nonzero seed; a zero state would make the xorshift return zero forever.
        /// </summary>
        public Random(uint seed) { state = seed == 0 ? 0x6E624EB7u : seed; }

        uint Next()
        {
            uint s = state;
            s ^= s << 13; s ^= s >> 17; s ^= s << 5;
            state = s;
            return s;
        }

        /// <summary>Uniform in [0, 1).</summary>
        public float NextFloat() => (Next() >> 8) * (1f / 16777216f);
    }
}
