/*
 * Network form of a resource reference: type, key and version as fixed-capacity strings packed one
 * after another in an explicit layout.
 */
using System;
using Fusion;

namespace Elrenex.Common.Data.Network
{
    [Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    public struct ResourceSceneObject : INetworkStruct
    {
        [System.Runtime.InteropServices.FieldOffset(0)]
        public NetworkString<_8> type;

        /// <summary>
        /// Each offset skips 4*(capacity+1) bytes of the string before it, so key starts at 36 and
        /// version at 36+260=296.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0 + 4 * 9)]
        public NetworkString<_64> key;

        [System.Runtime.InteropServices.FieldOffset(0 + 4 * 9 + 4 * 65)]
        public NetworkString<_64> version;
    }
}
