/*
 * Holds one network string of up to 512 characters so Fusion can replicate text.
 */
using Fusion;
using System;
using System.Runtime.InteropServices;

namespace Elrenex.Common.Data.Network
{
    [Serializable]
    [StructLayout(LayoutKind.Explicit)]
    public struct ChildComponentStringData : INetworkStruct
    {
        [FieldOffset(0)]
        public NetworkString<_512> content;
    }
}
