/*
 * Wraps one int in an explicit-layout Fusion network struct so it can be replicated.
 */
using Fusion;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Elrenex.Common.Data.Network
{
    [Serializable]
    [StructLayout(LayoutKind.Explicit)]
    public struct ChildComponentIntData : INetworkStruct
    {
        [FieldOffset(0)]
        public int number;
    }
}
