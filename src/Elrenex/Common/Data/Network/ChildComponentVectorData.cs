/*
 * Carries one Vector3 in a 12-byte explicit layout, room for three 4-byte floats, for Fusion
 * replication.
 */
using Fusion;
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Elrenex.Common.Data.Network
{
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public struct ChildComponentVectorData : INetworkStruct
    {
        [FieldOffset(0)]
        public Vector3 direction;
    }
}
