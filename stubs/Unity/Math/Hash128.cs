// Stand-in for Unity's Hash128: a 128-bit hash of a string, members the project calls.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>128-bit hash value; ToString gives 32 lowercase hex digits.</summary>
    public struct Hash128
    {
        private readonly byte[] _bytes;

        private Hash128(byte[] bytes) { _bytes = bytes; }

        public static Hash128 Compute(string data) => new Hash128(MD5.HashData(Encoding.UTF8.GetBytes(data)));

        public override string ToString() => Convert.ToHexString(_bytes ?? new byte[16]).ToLowerInvariant();
    }
}
